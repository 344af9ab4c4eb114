/*
 * Shows two paged leaderboards, selected by rankType 0 or 1, and loads each from the server ten
 * entries at a time. ShowRank switches the visible board and asks for its first page only when
 * none has loaded and none is pending. Scrolling to the bottom asks for the next page at the
 * offset kept in doneNumArr. Replies arrive through the shared web event handlers, tagged
 * "ShowRank" plus the board index, and rows are added only for the board on screen. OnClose
 * unsubscribes and clears all paging state and rows.
 */
using DG.Tweening;
using GameFramework.Event;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 排行榜界面。
    /// </summary>
    public class RankForm : UGuiForm
    {
        [SerializeField] private Text btn1Text = null;
        [SerializeField] private Image[] btnArr = null;
        [SerializeField] private ScrollRect[] ScrollNodeArr = null;
        [SerializeField] private GameObject rankItem_Prefab = null;
        [SerializeField] private Transform[] ScrollContent = null;
        [SerializeField] private Text[] myRankNum = null;
        [SerializeField] private Image myRankHead = null;
        [SerializeField] private Text myRankName = null;
        [SerializeField] private Text[] myRankScore = null;

        private int rankType;
        /// <summary>
        /// Entries loaded so far per board, used as the offset of the next page request.
        /// </summary>
        private int[] doneNumArr = new int[2];
        /// <summary>
        /// A first page is on its way for the board, indexed by rankType; showing the board again
        /// does not ask for it twice.
        /// </summary>
        private bool[] loadingFirstArr = new bool[2];
        /// <summary>
        /// Page size for every rank request.
        /// </summary>
        private const int takeNum = 10;
        /// <summary>
        /// 界面打开时被调用。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetAutoLogPage(PageId.Rank);

            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            myRankName.text = SettingUtility.GetNickName();
            // Board 0 is shown first on every open.
            ShowRank(0);
        }
        protected override void OnClose(bool isShutdown, object userData)
        {
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            base.OnClose(isShutdown, userData);

            // Reset so that reopening rebuilds both boards from the first page. Replies still on
            // their way are no longer received.
            doneNumArr[0] = doneNumArr[1] = 0;
            loadingFirstArr[0] = loadingFirstArr[1] = false;
            isLoadingNext = false;
            btn1Text.text = "";
            for (int i = 0; i < 2; i++)
            {
                ScrollContent[i].ClearChild();
            }
        }
        public void ShowRank(int rankType)
         {
            this.rankType = rankType;

            if (doneNumArr[rankType] == 0 && !loadingFirstArr[rankType])
            {
                loadingFirstArr[rankType] = true;
                // The server board id is rankType + 1. The tag lets the handlers tell which board
                // a reply belongs to.
                NetHandle.GetRank("ShowRank" + rankType, rankType + 1, 0, takeNum);
            }
            if (rankType == 0)
            {
                btn1Text.gameObject.SetActive(true);
                ResourceUtility.SetImage_Async(btnArr[0], AssetUtility.GetUISpriteAsset("rank/btn1_r"), null);
                ResourceUtility.SetImage_Async(btnArr[1], AssetUtility.GetUISpriteAsset("rank/btn2"), null);
            }
            else
            {
                btn1Text.gameObject.SetActive(false);
                ResourceUtility.SetImage_Async(btnArr[0], AssetUtility.GetUISpriteAsset("rank/btn1"), null);
                ResourceUtility.SetImage_Async(btnArr[1], AssetUtility.GetUISpriteAsset("rank/btn2_r"), null);
            }
            
            // 1 - rankType picks the other board, so exactly one of each pair is visible.
            ScrollNodeArr[rankType].gameObject.SetActive(true);
            ScrollNodeArr[1 - rankType].gameObject.SetActive(false);
            myRankNum[rankType].gameObject.SetActive(true);
            myRankNum[1 - rankType].gameObject.SetActive(false);
            myRankScore[rankType].gameObject.SetActive(true);
            myRankScore[1 - rankType].gameObject.SetActive(false);
        }
        public void ShowHelp()
        {
            if (rankType == 0)
            {
                GameEntry.UI.OpenDialog2(new DialogParams
                {
                    Mode = 4,
                    Title = "限时榜",
                    Message = GameEntry.Localization.GetString("Rank1Help")
                });
            } else{
                GameEntry.UI.OpenDialog2(new DialogParams
                {
                    Mode = 4,
                    Title = "永久榜",
                    Message = GameEntry.Localization.GetString("Rank2Help")
                });
            }
                        
        }
        /// <summary>
        /// Holds back further page requests until a reply or failure clears it. Both boards share
        /// it.
        /// </summary>
        private bool isLoadingNext = false;
        public void OnScrollValueChange1(Vector2 vector2)
        {
            // A vertical normalized position of 0 means the list is scrolled to its bottom.
            if (vector2.y <= 0)
            {   
                // Paging stops once 100 entries are loaded for a board, which is ten pages.
                if(doneNumArr[rankType] >= 100)
                {
                    return;
                }
                if (!isLoadingNext)
                {
                    isLoadingNext = true;
                    NetHandle.GetRank("ShowRank" + rankType, rankType + 1, doneNumArr[rankType], takeNum);
                }

            }
        }
        private void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs ne = (WebRequestSuccessEventArgs)e;
            if(ne.UserData == null)
            {
                return;
            }
            string opType = ne.UserData.ToString();

            // A reply for the board not on screen clears its pending flag but is dropped. Its
            // doneNumArr stays unchanged, so showing that board with nothing loaded asks for the
            // first page again.
            if (opType == "ShowRank0")
            {
                loadingFirstArr[0] = false;
                if(rankType != 0)
                {
                    isLoadingNext = false;
                    return;
                }
            }
            else if (opType == "ShowRank1")
            {
                loadingFirstArr[1] = false;
                if (rankType != 1)
                {
                    isLoadingNext = false;
                    return;
                }
            }
            else
            {
                // Other requests' replies are not rank data.
                return;
            }

            JsonData res;            
            NetHandle.parseApiData(ne.GetWebResponseBytes(), out res);
            foreach (JsonData item in res["ModelObject"]["RankList"])
            {
                GameObject rankItem = Instantiate(rankItem_Prefab, ScrollContent[rankType]);
                int rank = item["Rank"].ToInt();
                // Ranks 1 to 3 show a medal icon in place of the number.
                if (rank <= 3)
                {
                    rankItem.transform.Find("rank").gameObject.SetActive(false);
                    ResourceUtility.SetImage_Async(rankItem.transform.Find("iconRank").GetComponent<Image>(), AssetUtility.GetUISpriteAsset(string.Format("rank/icon{0}", rank)), null);
                }
                else
                {
                    rankItem.transform.Find("iconRank").gameObject.SetActive(false);
                    rankItem.transform.FindChild_ByLoop<Text>("rank").text = rank.ToString();
                }
                rankItem.transform.Find("nickName").GetComponent<Text>().text = item["NickName"].ToString();
                rankItem.transform.Find("Point").GetComponent<Text>().text = item["Score"].ToString();
                Image headImg = rankItem.transform.FindChild_ByLoop<Image>("head");
                int headId = item["HeadId"].ToInt();
                ResourceUtility.SetImage_Async(headImg, AssetUtility.GetHeadAsset(headId), null);
            }

            // The player's own rank and score are filled only from a board's first page. The
            // player's head image is set only for board 0.
            if (doneNumArr[rankType] == 0)
            {
                if (rankType == 0)
                {
                    int headId = SettingUtility.GetHeadId();
                    ResourceUtility.SetImage_Async(myRankHead, AssetUtility.GetHeadAsset(headId), null);
                }
                int myRank = Utils.ToInt(res["ModelObject"]["MyRank"]["Rank"]);
                // A rank of 0 from the server is shown as "-".
                if (myRank == 0)
                {
                    myRankNum[rankType].text = "-";
                }
                else
                {
                    myRankNum[rankType].text = myRank.ToString();
                }
                myRankScore[rankType].text = res["ModelObject"]["MyRank"]["Score"].ToString();
            }
            if (rankType == 0)
            {
                // Remaining time is shown with minutes rounded up. For example, 3725 s gives h =
                // 1, 125 s left gives m = 2, and the extra 5 s raise it to 3.
                int leftSec = Utils.ToInt(res["ModelObject"]["LeftSeconds"]);
                int h = leftSec / 3600;
                int m = (leftSec % 3600) / 60;
                if(leftSec % 60 > 0)
                {
                    m++;
                }
                btn1Text.text = string.Format("距离下次刷新：{0}小时{1}分钟", h, m);
            }
            // Moves the offset on by a full page even when fewer rows came back.
            doneNumArr[rankType] += takeNum;
            // The flag clears only after 0.04 s, so scroll events in that span send no further
            // request.
            Utils.DelayAction_ByTweenerGlobe(0.04f, () =>
            {
                isLoadingNext = false;
            });
        }
        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs ne = (WebRequestFailureEventArgs)e;

            Log.Warning("api request error=> '{0}'.", ne.ErrorMessage);
            // A failed rank request can be sent again: by showing the board, or at the bottom.
            if (ne.UserData != null && ne.UserData.ToString().StartsWith("ShowRank"))
            {
                // Any ShowRank tag other than ShowRank0 clears the flag for board 1.
                loadingFirstArr[ne.UserData.ToString() == "ShowRank0" ? 0 : 1] = false;
                isLoadingNext = false;
            }
        }
    }
}
