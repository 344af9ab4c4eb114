/*
 * Drives the level-select map: lays out level slots by progress, splits the map into six districts
 * with a completion bar, and sends level clicks through optional story dialogue before the game
 * scene loads. Start walks the slots tagged levelSlot and numbers them in order. It compares each
 * number with the current level from settings to mark the slot as passed, current or locked, then
 * scrolls the map and unlocks districts. EnterFightLevel is the single way into a level, and the
 * story panel's click calls it again with the same level until the dialogue ends. ChangeMap and
 * JieFangDu share lockBlock and the district arrays, which are indexed 0 to 5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityGameFramework.Runtime;
using DG.Tweening;

namespace FenriNex
{
    /// <summary>
    /// 选关界面。
    /// </summary>
    public class LevelMapForm : UGuiForm
    {
        /// <summary>
        /// Index of the next story line to show. Within this form it is only ever incremented.
        /// </summary>
        int talkCount = 0;
        /// <summary>
        /// 关卡按钮。
        /// </summary>
        [SerializeField] private Transform[] levelSlotArr = null;
        /// <summary>
        /// Content of the scrolling map. Awake reads its height, and Start uses that height for
        /// scroll targets.
        /// </summary>
        [SerializeField] private RectTransform scrollContentTrans = null;
        [SerializeField] private RectTransform[] mapTrans = null;

        /// <summary>
        /// Per-district buttons and toggles, indexed like mapTrans and people. Start, LockBlock and
        /// ChangeMap expect six entries in each.
        /// </summary>
        [SerializeField] private CommonButton[] block = null;
        [SerializeField] private Toggle[] blockTog = null;

        [SerializeField] private Transform fight_kaishi = null;

        [SerializeField] private GameObject storyPanel = null;
        [SerializeField] private Text content = null;
        [SerializeField] private Text talkName = null;

        [SerializeField] private Image[] Npc = null;

        [SerializeField] private SkeletonGraphic sign = null;//签到

        [SerializeField] private Image jieFangDu = null;//解放度
        [SerializeField] private Text jieFangDuTex = null;//解放度

        [SerializeField] private GameObject[] people = null;

        [SerializeField] private Transform startBtn = null;

        float lvStar;
        float jiefangdu;
        /// <summary>
        /// Highest district index the player may open. LockBlock sets it, and ChangeMap checks
        /// against it.
        /// </summary>
        int lockBlock;
        /// <summary>
        /// Level the player is on, read from settings in Start. Slots numbered below it count as
        /// passed.
        /// </summary>
        int CurrentLevel;
        /// <summary>
        /// Ends true only when Start finds no current or locked slot.
        /// </summary>
        bool isPassAll;
        float mapHeight;
        private EventComponent m_EventComponent;
        private void Awake()
        {
            // Places the content so that its top part is on screen. For example, a height of 3000
            // with a screen height of 1920 gives y = 1080.
            mapHeight = scrollContentTrans.rect.height;
            scrollContentTrans.localPosition = new Vector3(0, mapHeight - Screen.height);
            // A loop count of -1 with Yoyo pulses the start button between its current scale and
            // 1.2 forever, until the form is destroyed.
            DOTween.Sequence().Append(startBtn.DOScale(1.2f, 1f).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Yoyo).SetTarget(startBtn);
            DataLog.Instance.PageBegin(PageId.LevelMap);
        }
        // Start is called before the first frame update
        void Start()
        {

            sign.AnimationState.SetAnimation(0, "animation", true);
            CurrentLevel = SettingUtility.GetLevelCurrent();
            int[] list = SettingUtility.GetLevelStarList();
            int levelCount = levelSlotArr.Length;
            int allLv = 0;
            Transform moveTarget = null;
            isPassAll = true;
            // Each click on the story panel re-enters EnterFightLevel with the stored level. That
            // call shows the next line or starts the fight.
            storyPanel.GetComponent<Button>().onClick.AddListener(() =>
            {
                EnterFightLevel(toFightLevel);
            });
            // allLv counts tagged slots only, so untagged entries in levelSlotArr do not shift
            // level numbers.
            for (int i = 0; i < levelCount; i++)
            {
                if (levelSlotArr[i].CompareTag("levelSlot"))
                {
                    allLv++;
                    Transform currLv = levelSlotArr[i];
                    if (allLv < CurrentLevel)
                    {
                        currLv.gameObject.SetActive(true);
                        currLv.Find("slotGray").gameObject.SetActive(false);
                        Transform slotLight = currLv.Find("slotLight");
                        slotLight.gameObject.SetActive(true);
                        currLv.Find("num").GetComponent<Text>().text = allLv.ToString();
                        int clickLevel = allLv;
                        slotLight.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            EnterFightLevel(clickLevel);
                        });
                        //刷新关卡评分
                        int star = SettingUtility.GetLevelStar(allLv);                      
                        Component starList = levelSlotArr[i].Find("starList");
                        starList.gameObject.SetActive(true);
                        // Index 0 is starList itself, so indices 1 to 5 and 6 to 10 are taken as
                        // two rows of five. This assumes the stars have no children and star is
                        // between 0 and 5. For 3 stars, entries 1 to 3 and 9 to 10 are hidden,
                        // which leaves two in the first row and three in the second.
                        Transform[] list2 = starList.GetComponentsInChildren<Transform>();
                        print(list2.Length);
                        for (int j = 0; j < star; j++)
                        {                            
                            list2[1 + j].gameObject.SetActive(false);
                        }
                        for (int j = star; j < 5; j++)
                        {
                            list2[6 + j].gameObject.SetActive(false);
                        }
                    }
                    else if (allLv == CurrentLevel)
                    {
                        // The current level is lit and clickable, and the fight marker sits 65
                        // units above it. It is not passed yet.
                        moveTarget = currLv;
                        isPassAll = false;
                        Transform slotLight = currLv.Find("slotLight");
                        slotLight.gameObject.SetActive(true);
                        currLv.Find("num").GetComponent<Text>().text = allLv.ToString();
                        int clickLevel = allLv;
                        slotLight.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            EnterFightLevel(clickLevel);
                        });
                        fight_kaishi.position = levelSlotArr[i].position + new Vector3(0, 65f);
                    }
                    else
                    {
                        // A slot past the current level means that not every level is passed.
                        if (isPassAll)
                        {
                            isPassAll = false;
                        }
                        currLv.Find("num").GetComponent<Text>().text = allLv.ToString();
                    }
                }
            }
            // With every level passed there is no current slot, so the marker is hidden and the
            // map scrolls back to y = 0.
            if (isPassAll)//全部过关了
            {
                fight_kaishi.gameObject.SetActive(false);
                //显示所有关卡
                scrollContentTrans.DOLocalMoveY(0, 0.3f);
                    
            }
            else if (moveTarget != null)//定位到当前正要过的关卡
            {
                // Scrolls so that the current slot lands near mid-screen. For example, mapHeight
                // 3000, slot y 800 and screen height 1920 give 3000 - 800 - 960 = 1240.
                // Screen.height / 2 is integer division.
                float moveTo = mapHeight - moveTarget.position.y - Screen.height / 2;
                scrollContentTrans.DOLocalMoveY(moveTo, 0.3f);

            }

            // All districts start hidden with their toggles disabled. Only the first map is shown,
            // and LockBlock then re-enables the toggles that are unlocked.
            for (int i = 0; i < 6; i++)
            {
                mapTrans[i].gameObject.SetActive(false);
                blockTog[i].interactable = false;
            }
            mapTrans[0].gameObject.SetActive(true);
            LockBlock();
            JieFangDu(0);
        }
        /// <summary>
        /// Unlocks districts in steps of ten levels: level 1 opens district 0, level 11 opens
        /// district 1, and so on up to level 51 for district 5. lockBlock ends as the highest
        /// unlocked index, so CurrentLevel 23 unlocks 0 to 2 and sets it to 2. Below level 1 it
        /// keeps its default of 0.
        /// </summary>
        void LockBlock()
        {
            if (CurrentLevel >= 1)
            {
                people[0].SetActive(true);
                blockTog[0].interactable = true;
                lockBlock = 0;
            }
            if (CurrentLevel >= 11)
            {
                block[1].transform.GetComponentInChildren<Image>().color = Color.white;
                blockTog[1].interactable = true;
                lockBlock = 1;
            }
            if (CurrentLevel >= 21)
            {
                block[2].transform.GetComponentInChildren<Image>().color = Color.white;
                blockTog[2].interactable = true;
                lockBlock = 2;
            }
            if (CurrentLevel >= 31)
            {
                block[3].transform.GetComponentInChildren<Image>().color = Color.white;
                blockTog[3].interactable = true;
                lockBlock = 3;
            }
            if (CurrentLevel >= 41)
            {
                block[4].transform.GetComponentInChildren<Image>().color = Color.white;
                blockTog[4].interactable = true;
                lockBlock = 4;
            }
            if (CurrentLevel >= 51)
            {
                block[5].transform.GetComponentInChildren<Image>().color = Color.white;
                blockTog[5].interactable = true;
                lockBlock = 5;
            }
        }
        /// <summary>
        /// Shows one story line per call while the level has story config, talkCount is within that
        /// config, and saved story progress is below lvId. Otherwise it stores the level to fight
        /// and switches to the game scene.
        /// </summary>
        public void EnterFightLevel(int lvId)
        {
            toFightLevel = lvId;
            DRStory[] storyCfgs = GameEntry.DataTable.GetStoryCfg(lvId);
            if (storyCfgs != null && talkCount < storyCfgs.Length)
            {
                if (SettingUtility.GetStoryNum() < lvId)
                {
                    // Both portraits are dimmed to half alpha. The speaker's portrait, picked by
                    // using HeadDir as an index into Npc, is then set back to full alpha.
                    Npc[0].color = new Color(1f, 1f, 1f, 0.5f);
                    Npc[1].color = new Color(1f, 1f, 1f, 0.5f);
                    storyPanel.SetActive(true);
                    // Turns literal backslash-n sequences in the table text into real line breaks.
                    content.text = storyCfgs[talkCount].Content.Replace("\\n", "\n");
                    // An empty NickName in the config falls back to the player's nickname from
                    // settings.
                    if (storyCfgs[talkCount].NickName != "")
                    {
                        talkName.text = storyCfgs[talkCount].NickName;
                    }
                    else
                    {
                        talkName.text = SettingUtility.GetNickName();
                    }
                    Npc[storyCfgs[talkCount].HeadDir].color = new Color(1f, 1f, 1f, 1f);
                    talkCount++;
                    // After the last line, the first entry's Level is saved as story progress.
                    // Once that progress reaches lvId, later entries skip the dialogue.
                    if (talkCount == storyCfgs.Length)
                    {
                        SettingUtility.SetStoryNum(storyCfgs[0].Level);
                    }

                    // Returns without starting the fight, and the next panel click carries on.
                    return;
                }
            }
            // Stores which level the game scene should play, before the scene changes.
            SettingUtility.SetLevelFighting(lvId);
            Utils.ChangeScene(SceneId.Game);
        }
        int toFightLevel = 0;
        /// <summary>
        /// When every level is passed, CurrentLevel is past all slots, so CurrentLevel - 1 is
        /// entered instead.
        /// </summary>
        public void EnterFight()
        {
            if (isPassAll)
            {
                EnterFightLevel(CurrentLevel-1);
            }
            else
            {
                EnterFightLevel(CurrentLevel);
            }
        }
        public void EnterSkill()
        {
            Utils.ChangeScene(SceneId.Skill);
        }
        public void Back()
        {
            Utils.ChangeScene(SceneId.Menu);
        }
        public void EnterSign()
        {
            GameEntry.UI.OpenUIForm(UIFormId.SignForm, this);
        }

        /// <summary>
        /// Rejects districts above lockBlock with a message. Otherwise it shows only the chosen
        /// district's map and people, bounces its button once (to 1.1 and back over 0.2 s) and
        /// refreshes the bar.
        /// </summary>
        public void ChangeMap(int index)
        {
            if (index > lockBlock)
            {
                Utils.ShowMsg("请解放上一街区", 1f);
                return;
            }
            for (int i = 0; i < 6; i++)
            {
                mapTrans[i].gameObject.SetActive(false);
                people[i].SetActive(false);
            }
            people[index].SetActive(true);
            mapTrans[index].gameObject.SetActive(true);
            block[index].transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo);
            JieFangDu(index);
        }

        /// <summary>
        /// Sums the stars of every level placed under the district's map and fills the bar with the
        /// total over 50. For example, 37 stars gives 0.74 and shows "74%".
        /// </summary>
        void JieFangDu(int index)
        {
            lvStar = 0;
            jiefangdu = 0;
            for (int i = 0; i < mapTrans[index].childCount; i++)
            {
                string lvStr = mapTrans[index].GetChild(i).name;
                // Takes the number between the parentheses of the child's name. For example, "slot
                // (12)" gives 12, so every child must carry such a number.
                int lv = Utils.ToInt(lvStr.Substring(lvStr.IndexOf("(") + 1, lvStr.IndexOf(")") - (lvStr.IndexOf("(") + 1)));
                lvStar += SettingUtility.GetLevelStar(lv);
            }

            jiefangdu = lvStar / 50f;
            jieFangDu.fillAmount = jiefangdu;
            jieFangDuTex.text = Mathf.RoundToInt(jiefangdu * 100f) + "%";
        }

        private void OnDestroy()
        {
            // Pairs with PageBegin and the pulse in Awake.
            DataLog.Instance.PageEnd(PageId.LevelMap);
            startBtn.DOKill();
        }

    }
}
