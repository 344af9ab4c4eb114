/*
 * Runs one battle scene in either level mode (a positive level number) or survival mode. It moves
 * through GameState values: State2Init loads the round and any revival data, State2Start begins
 * play, Update spawns enemies and ends rounds, State2SwitchRound banks points, and State2End saves
 * the result. Enemies are kept in two lists, one for each side of the player, and are spawned from
 * object pools. Requests tagged "StartGame" and "SaveGameResult" come back through the shared
 * web-request events; the id returned by the first is sent with the second.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.Event;
using LitJson;
using UnityEngine;
using UnityGameFramework.Runtime;
using Utility = GameFramework.Utility;

namespace FenriNex
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// The numbers are spaced into groups: setup states, interludes that pause play, active
        /// play, and the end state. Update only does work in Gaming.
        /// </summary>
        public enum GameState
        {
            Init = 0,
            Guide = 50,
            SkillUp = 51,
            Gaming = 100,
            SwitchRound = 101,
            End = 200,
        }
        public static GameController Instance { get; private set; }

        public GameState stateNow { get; set; }

        /// <summary>
        /// 是否是关卡模式
        /// </summary>
        public bool IsModeLevel
        {
            // Survival mode is marked by a level number of zero or less.
            get { return curLevel > 0; }
        }

        /// <summary>
        /// curGameLogId
        /// </summary>
        int GameLogId { get; set; }
        /// <summary>
        /// 当前关卡等级
        /// </summary>
        public int curLevel { get; set; }

        /// <summary>
        /// 当前局数
        /// </summary>
        public int curRoundNO { get; set; }
        /// <summary>
        /// Set from LevelRoundCfg.MaxRound in State2Start for level mode. Survival keeps the
        /// default of 5.
        /// </summary>
        int maxRoundNO = 5;
        /// <summary>
        /// Makes SaveLocalGameData run once per controller, although both State2End and ExitFight
        /// call it.
        /// </summary>
        bool isDone_SaveLocalGameData;
        /// <summary>
        /// Points earned in the current round through ChangePointRound. They are added to
        /// curPointGet at each round switch and then reset to zero.
        /// </summary>
        int curPointRound { get; set; }
        int initPoint = 20;
        /// <summary>
        /// Total banked points. It starts at initPoint, or at the revival value, and sets the star
        /// count in State2End.
        /// </summary>
        int curPointGet { get; set; }
        public void ChangePointRound(int num)
        {
            curPointRound+=num;
        }
        /// <summary>
        /// 当前回合的配置
        /// </summary>
        public DRBattleLevel LevelRoundCfg { get; private set; }
        /// <summary>
        /// Has two uses. In survival it counts down to the next spawn. In level mode it counts the
        /// time elapsed since the round began, and BornTime is compared against it.
        /// </summary>
        float curEmyBornTime = 0;
        /// <summary>
        /// Counts async spawns that have not finished loading. This keeps the round from ending in
        /// the gap between taking an entry off the schedule and the enemy appearing in enemyList.
        /// </summary>
        int emyLoadingCount = 0;

        /// <summary>
        /// While true, Update stops spawning, round switching, floor-weapon updates and survival
        /// scaling. The effect timer keeps running.
        /// </summary>
        internal bool isDanTiao;

        /// <summary>
        /// Index 0 holds enemies on the left and index 1 holds enemies on the right, as chosen by
        /// Enemy.isRightPos. Both lists are kept in the order the enemies were added.
        /// </summary>
        public List<Enemy>[] enemyList = new List<Enemy>[2];
        /// <summary>
        /// The round's spawn schedule. Entries are consumed from the front only.
        /// </summary>
        List<EmyBornTimeData> EmyBornTimeList = new List<EmyBornTimeData>();

        struct EmyBornTimeData
        {
            public int EnemyId { get; set; }
            public float BornTime { get; set; }
        }
        public  List<FlyItem> FlyItemList = new List<FlyItem>();
        public  List<FloorWeapon> FloorWeaponList = new List<FloorWeapon>();
        /// <summary>
        /// Subscribes to the web events here and unsubscribes in OnDestroy, so responses reach only
        /// a live controller.
        /// </summary>
        void Awake()
        {
            GameEntry.Event.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
            Instance = this;
            for (int i = 0; i < 2; i++)
            {
                enemyList[i] = new List<Enemy>();
            }
        }

        public void State2Init()
        {
            stateNow = GameState.Init;
            // The revival array holds round, points and score, in the order State2Fuhuo writes
            // them.
            curLevel = SettingUtility.GetLevelFighting();
            int[] curFb = SettingUtility.GetFuhuoData();
            Log.Info("curLevel==="+curLevel);

            if (curFb == null)
            {
                curRoundNO = 1;
            }
            else
            {
                curRoundNO = curFb[0];
                curPointGet = curFb[1];
                scoreKill = curFb[2];
                Log.Info(curFb);
                GameForm.Instance.ChangeScore(scoreKill);
            }

            int imgBg;

            if (!IsModeLevel)
            {
                // Random.Range with int arguments excludes the upper bound, so the background is
                // one of 1 to 7.
                imgBg = Random.Range(1, 8);//随机背景
                var emyCfg=GameEntry.DataTable.RandomSurivalEmyGroupCfg();
                surival_GroupEmyIds = Utils.String2IntArr(emyCfg.Enemys, ',');
            }
            else
            {
                LevelRoundCfg = GameEntry.DataTable.GetBattleLevelCfg(curLevel, curRoundNO);
                // With no config for this level and round, backgrounds, player setup and the
                // StartGame request are all skipped. State2Start then shows the error dialog.
                if (LevelRoundCfg == null)
                {
                    return;
                }
                imgBg = LevelRoundCfg.MapId;
            }
            // Each parallax layer exists in two copies, and both copies get the same sprite.
            for (int i = 0; i < 2; i++)
            {
                GameCamera.Instance.bgFloor_transformArr[i].GetComponent<SpriteRenderer>().SetSprite_Async(AssetUtility.GetUISpriteAsset(string.Format("bg/bg{0}/bgFloor", imgBg)));
                GameCamera.Instance.bgNear_transformArr[i].GetComponent<SpriteRenderer>().SetSprite_Async(AssetUtility.GetUISpriteAsset(string.Format("bg/bg{0}/bgNear", imgBg)));
                GameCamera.Instance.bgMid_transformArr[i].GetComponent<SpriteRenderer>().SetSprite_Async(AssetUtility.GetUISpriteAsset(string.Format("bg/bg{0}/bgMid", imgBg)));
                GameCamera.Instance.bgFar_transformArr[i].GetComponent<SpriteRenderer>().SetSprite_Async(AssetUtility.GetUISpriteAsset(string.Format("bg/bg{0}/bgFar", imgBg)));
            }

            Player.Instance.StateToInit();

            // The starting points are set only without revival data, so the points restored
            // from that data are kept.
            if (curFb == null)
                curPointGet = initPoint;
            curPointRound = 0;
            InitRound();

            // Mode 1 is level mode and mode 2 is survival. The reply is matched by the "StartGame"
            // tag in OnWebRequestSuccess, which stores GameLogId.
            NetHandle.StartGame("StartGame", IsModeLevel ? 1 : 2, curLevel.ToString());
            DataLog.Instance.StartLevel(curLevel);
        }

        public void State2Start()
        {
            if (IsModeLevel && LevelRoundCfg == null)
            {
                GameEntry.UI.OpenDialog(new DialogParams
                {
                    Mode = 1,
                    Title = "抱歉出错了",
                    Message = "当前关卡尚未配置",
                    ConfirmText = "确认",
                    OnClickConfirm = (object usData) =>
                    {
                        ExitFight();
                    },
                });
                return;
            }
            Player.Instance.StateToStart();


            GameEntry.Sound.PlayMusic((int)MusicId.Game);
            GameEntry.Sound.PlaySound((int)SoundExtension.SoundId.SoundStart);
            // Level mode starts play at once. Survival waits 1.5 seconds for the start animation
            // to finish.
            if (IsModeLevel)
            {
                maxRoundNO = LevelRoundCfg.MaxRound;
                GameForm.Instance.TipsShow(string.Format("第{0}/{1}回合", curRoundNO, maxRoundNO), 2);
                stateNow = GameState.Gaming;
            }
            else
            {
                GameForm.Instance.PlayStartAnim();
                this.DelayAction_ByCo(() =>
                 {
                     stateNow = GameState.Gaming;
                 }, 1.5f);
            }
        }

        /// <summary>
        /// Update calls this when a level round is cleared. The state stays SwitchRound for 0.1
        /// seconds, which pauses Update while the next round is set up.
        /// </summary>
        public void State2SwitchRound(int roundNo)
        {
            stateNow = GameState.SwitchRound;

            curPointGet += curPointRound;
            curPointRound = 0;
            // For example, with MaxRound 3, clearing round 3 asks for round 4, which is more than
            // 3, so the level is won.
            if (roundNo > maxRoundNO)
            {
                State2End(true);//胜利
                return;
            }

            curRoundNO = roundNo;
            LevelRoundCfg = GameEntry.DataTable.GetBattleLevelCfg(curLevel, curRoundNO);
            InitRound();

            GameForm.Instance.TipsShow(string.Format("第{0}/{1}回合", curRoundNO, maxRoundNO), 2);
            transform.DelayAction_ByTweener(0.1f,()=>
            {
                stateNow = GameState.Gaming;
                // Going into round 4 also opens the skill upgrade form.
                if(roundNo==4)
                    GameEntry.UI.OpenUIForm(UIFormId.SkillUpForm,this);
            } );
        }

        public void State2End(bool isWin)
        {
            stateNow = GameState.End;
            // Resets the time scale to normal in case it was changed during play.
            Time.timeScale = 1;
            if (IsModeLevel)
            {
                if (isWin)
                {
                    // Unlocks the next level, but never lowers an unlock that is already higher.
                    if (SettingUtility.GetLevelCurrent() < curLevel + 1)
                    {
                        SettingUtility.SetLevelCurrent(curLevel + 1);
                    }

                    int starGet;
                    // Thresholds for banked points: 0–4 gives 1 star, 5–10 gives 2, 11–14 gives 3,
                    // 15–17 gives 4, and 18 or more gives 5. For example, 12 points earns 3 stars.
                    if (curPointGet < 5)//<5
                        starGet = 1;
                    else if (curPointGet < 11)
                        starGet = 2;
                    else if (curPointGet < 15)//<15
                        starGet = 3;
                    else if (curPointGet < 18)
                        starGet = 4;
                    else
                        starGet = 5;

                    var starOld = SettingUtility.GetLevelStar(curLevel);
                    var starAppend = 0;
                    // Only an improvement is stored and added to the user's total. For example, 2
                    // stars before and 4 now adds 2. Replaying for 2 or fewer adds 0.
                    if (starOld < starGet)
                    {
                        starAppend = starGet - starOld;
					
                        SettingUtility.SetLevelStar(curLevel,starGet);
                        SettingUtility.AddUserStar(starAppend);
                    }
                    
                    // GameLogId is the value from the StartGame reply. If that reply has not been
                    // handled, it keeps its earlier value, which is 0 on a new controller.
                    NetHandle.SaveGameResult("SaveGameResult", GameLogId, starGet);//stars{1,2,3,4,5}




                    SaveLocalGameData(true);

                    // The win form opens after half a second, with both the stars earned and the
                    // stars added.
                    Utils.DelayAction_ByTweenerGlobe(0.5f, ()=>
                    {//启动下一关按钮
                        GameEntry.UI.OpenUIForm(UIFormId.GameWinForm, new GameWinForm.data_GameWinForm()
                        {
                            starAppend = starAppend,
                            starGet = starGet
                        });
                    });
                }
                else
                {
                    NetHandle.SaveGameResult("SaveGameResult", GameLogId, 0);//闯关失败(0)
                    //重来，继续战斗，放弃，返回按钮
                    GameEntry.UI.OpenUIForm(UIFormId.GameLoseForm);

                    SaveLocalGameData(false);
                }
            }
            else//surival
            {
                //请求服务器 endSurival
                NetHandle.SaveGameResult("SaveGameResult", GameLogId, scoreKill);//无尽刷怪保存本局得分
                    
                SaveLocalGameData(true);
            }
        }

        void SaveLocalGameData(bool isWin)
        {
            if (isDone_SaveLocalGameData)//保证只执行一次
            {
                return;
            }
            isDone_SaveLocalGameData = true;

            DataLog.Instance.OverLevel(curLevel, isWin);
            // gamePlaySeconds only grows while Update is in Gaming and outside DanTiao, so it
            // counts active play time.
            SettingUtility.SaveLoginPlayData((int)gamePlaySeconds);
        }

        /// <summary>
        /// 死亡续命起始时间
        /// </summary>
        public void State2Fuhuo()
        {
            // Saves round, points and score, then reloads the game scene. State2Init in the new
            // scene reads them back so play continues.
            SettingUtility.SetFuhuoData(curRoundNO, curPointGet, scoreKill);
            Utils.ChangeScene(SceneId.Game);
        }

        float gamePlaySeconds;
        void Update()
        {
            if (stateNow != GameState.Gaming)
            {
                return;
            }
            // The effect timer runs only in Gaming. When it reaches zero it clears the flag that
            // SetPlayingEffect set.
            if (timeLeft_PlayingEffect > 0)
            {
                timeLeft_PlayingEffect -= Time.deltaTime;
                if (timeLeft_PlayingEffect <= 0)
                {
                    SetPlayingEffect(false, 0);
                }
            }
            if (isDanTiao)
            {//断掉不更新，类似多线程区分
                return;
            }

            BornEnemy_Update();

            if (IsModeLevel)
            {
                // A round only ends when every scheduled spawn has happened and loaded and both
                // sides of the screen are empty. Any enemy left alive blocks the switch.
                if (EmyBornTimeList.Count == 0 && emyLoadingCount == 0 && enemyList[0].Count == 0 && enemyList[1].Count == 0)//生成完并且场上没有敌人，进行下一局
                {
                    State2SwitchRound(curRoundNO + 1);
                }
            }

            // When Update returns true the index is stepped back, so the same slot is visited
            // again in case its entry was taken out of the list.
            for (int i = 0; i < FloorWeaponList.Count; i++)//更新所有的地面武器技能状态
            {
                if (FloorWeaponList[i].Update())
                    i--;
            }
            #region 无尽模式:玩家受到的伤害随时间增加，敌人的生成速度随时间增加
            gamePlaySeconds += Time.deltaTime;
            if (!IsModeLevel)
            {
                // Looks up a new speed segment only when there is none, or when play time has left
                // the current segment's range.
                if (curSurivalTimeSpeedCfg == null || curSurivalTimeSpeedCfg.StartTime > gamePlaySeconds || curSurivalTimeSpeedCfg.EndTime < gamePlaySeconds)
                {
                    curSurivalTimeSpeedCfg = GameEntry.DataTable.GetSurivalTimeSpeedCfg(gamePlaySeconds);
                    if (curSurivalTimeSpeedCfg == null)
                    {
                        // When no segment covers the current time, the speed is set to twice the
                        // base. Because the config stays null, the lookup is tried again every
                        // frame.
                        moveSpeed_Surival = moveSpeed_Xishu * 2;
                        return;
                    }
                    Log.Info("moveSpeed_Surival=="+moveSpeed_Surival);
                }
                // Linear interpolation inside the segment. For example, StartTime 0, EndTime 60,
                // StartXishu 1, EndXishu 2, at 30 seconds gives 1.5, so the speed is 1.5 times
                // moveSpeed_Xishu.
                float xishu = curSurivalTimeSpeedCfg.StartXishu + (curSurivalTimeSpeedCfg.EndXishu - curSurivalTimeSpeedCfg.StartXishu) / (curSurivalTimeSpeedCfg.EndTime - curSurivalTimeSpeedCfg.StartTime) * (gamePlaySeconds - curSurivalTimeSpeedCfg.StartTime);
                moveSpeed_Surival = moveSpeed_Xishu * xishu;
            }
            #endregion


        }

        public float moveSpeed_Surival { get; set; } 
        [SerializeField]
        float moveSpeed_Xishu = 1f;
        int[] surival_GroupEmyIds;

        DRSurivalTimeSpeed curSurivalTimeSpeedCfg;

        [SerializeField]
        float surival_EmyBornCd = 0.1f;
        /// <summary>
        /// 生成回合的入口
        /// </summary>
        void InitRound()
        {
            curEmyBornTime = 0;
            EmyBornTimeList.Clear();

            if (LevelRoundCfg == null)
            {
                return;
            }

            // EnemyBorn holds groups of "time@id,id" separated by '#'. For example, "1.5@3,4#4@5"
            // gives enemy 3 and enemy 4 at 1.5 seconds and enemy 5 at 4 seconds, in that order.
            var items = LevelRoundCfg.EnemyBorn.Split('#');
            foreach (var item in items)
            {
                string[] item2 = item.Split('@');
                // Parsing with the invariant culture makes "1.5" read the same on any device
                // locale.
                float btNum = System.Convert.ToSingle(item2[0], System.Globalization.CultureInfo.InvariantCulture);
                var enemys = item2[1].Split(',');
                foreach (var emy in enemys)
                {
                    EmyBornTimeList.Add(new EmyBornTimeData()
                    {
                        EnemyId = System.Convert.ToInt32(emy),
                        BornTime = btNum
                    });
                }
            }
        }

        void BornEnemy_Update()
        {
            // No new spawn starts while both sides together hold 12 or more enemies.
            if (enemyList[0].Count + enemyList[1].Count >= 12)//同屏最多12个敌人
            {
                return;
            }

            if (!IsModeLevel)//surival 随机即可,无尽的，随时间敌人越来越厉害
            {
                if (curEmyBornTime > 0)
                {
                    curEmyBornTime -= Time.deltaTime;
                }
                else
                {
                    // Survival spawns one random enemy from the group each time the cooldown runs
                    // out. The default cooldown is 0.1 seconds.
                    curEmyBornTime = surival_EmyBornCd;

                    int enemyId = surival_GroupEmyIds[Random.Range(0, surival_GroupEmyIds.Length)];
                    DREnemy enemyCfg = GameEntry.DataTable.GetEnemyCfg(enemyId);
                    GameEntry.MyObjectPool.Spawn_Async(enemyCfg.AssetName, AssetUtility.GetEntityAsset(enemyCfg.AssetName), (GameObject obj, bool isFirst) =>
                    {
                        Enemy emy = obj.GetOrAddComponent<Enemy>();
                        emy.InitData(enemyCfg);
                        enemyList[emy.isRightPos ? 1 : 0].Add(emy);
                    });
                }
            }
            else
            {
                if (EmyBornTimeList.Count > 0)//生成敌人
                {
                    curEmyBornTime += Time.deltaTime;
                    // Only the first entry is checked, so enemies appear in the order of the
                    // string, and at most one spawn starts per frame.
                    if (EmyBornTimeList[0].BornTime <= curEmyBornTime)
                    {
                        var curEmyId = EmyBornTimeList[0].EnemyId;
                        EmyBornTimeList.RemoveAt(0);
                        DREnemy enemyCfg = GameEntry.DataTable.GetEnemyCfg(curEmyId);
                        emyLoadingCount++;
                        GameEntry.MyObjectPool.Spawn_Async(enemyCfg.AssetName, AssetUtility.GetEntityAsset(enemyCfg.AssetName), (GameObject obj, bool isFirst) =>
                        {
                            emyLoadingCount--;
                            Enemy emy = obj.GetOrAddComponent<Enemy>();
                            emy.InitData(enemyCfg);
                            enemyList[emy.isRightPos ? 1 : 0].Add(emy);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Takes a projectile from the pool, or creates one from Flyitem_Prefab with a FlyItem
        /// added. It places the projectile in front of the shooter and adds it to FlyItemList.
        /// </summary>
        public void BornFlyitem(int flyitemId, PlayerBase player, bool isFlyRight, int enemyFlyItemEffect = 0, int damageVal = 1)
        {
            var cfgFlyitem = GameEntry.DataTable.GetFlyItemCfg(flyitemId);
            GameObject obj = GameEntry.MyObjectPool.Spawn(cfgFlyitem.AssetName, () =>
            {
                GameObject obj2 = GameObject.Instantiate<GameObject>(Flyitem_Prefab);
                obj2.AddComponent<FlyItem>();
                return obj2;
            });

            // The x offset is mirrored by direction. For example, OffsetX 0.3 facing left gives
            // −0.5. The height is 60% of the shooter's sizeY plus OffsetY.
            Vector3 beginPos = player.transform.position + new Vector3((0.2f + cfgFlyitem.OffsetX) * (isFlyRight ? 1 : -1), player.sizeY * 0.6f + cfgFlyitem.OffsetY);//武器发射点
            FlyItem fly = obj.GetComponent<FlyItem>();
            fly.InitData(isFlyRight, beginPos, cfgFlyitem, enemyFlyItemEffect, damageVal);
            FlyItemList.Add(fly);
        }
        public void UnspawnEnemy(bool isRightPos, Enemy emy)
        {
            // The enemy is hidden at once and taken out of its side's list before being handed
            // back for reuse.
            emy.gameObject.SetActive(false);//立即隐藏，直到回收
            int index = isRightPos ? 1 : 0;
            enemyList[index].Remove(emy);
            emy.Unspawn();
        }
        public void FinishKill(Enemy emy)
        {
            // After the level has ended, later kills, such as those caused by killing the last
            // boss, add no score.
            if (stateNow == GameState.End)//杀死最后一个boss后，关卡会马上结束
            {
                return;
            }
            //游戏得分 
            if (IsModeLevel)
            {
                // Level mode counts kills. Survival adds each enemy's configured KillScore.
                scoreKill++;
            }
            else
            {
                scoreKill += emy.enemyCfg.KillScore;
            }
            GameForm.Instance.ChangeScore(scoreKill);
        }

        /// <summary>
        /// 杀死所有的敌人
        /// </summary>
        public void KillAllEnemys()
        {
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < enemyList[j].Count; i++)
                {
                    var emy = enemyList[j][i];
                    if (emy.HP > 0)
                    {
                        // Reactivates enemies that may be hidden before calling StateToDie on
                        // them.
                        emy.gameObject.SetActive(true);//Boss.
                        emy.StateToDie();
                    }
                }
            }
        }

        /// <summary>
        /// Walks backward from emy in its side's list and returns the first enemy that is not dead,
        /// skipping fly-item enemies unless they are requested. Returns null if emy is first in the
        /// list or is not in it.
        /// </summary>
        public Enemy GetForwardEnemy_ByEnemy(Enemy emy, bool isRightPos, bool includeFlyitemEmy = false)//pos为emy所在的位置
        {
            int index = isRightPos ? 1 : 0;
            int curIndex = enemyList[index].IndexOf(emy);
            if (curIndex <= 0)
            {
                return null;
            }
            for (int i = curIndex - 1; i >= 0; i--)
            {
                Enemy emp2 = enemyList[index][i];
                if (emp2.stateNow == Enemy.STATE_DIE)
                    continue;
                if (includeFlyitemEmy || !emp2.isEnemy_FlyItem)
                {
                    return emp2;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first enemy in list order on that side that is not dead, with the same rule
        /// for fly-item enemies. Returns null if there is none.
        /// </summary>
        public Enemy GetNearestEnemy(bool isRightPos, bool includeFlyitemEmy = false)//isRightPos敌人所在的位置
        {
            List<Enemy> list = enemyList[isRightPos ? 1 : 0];
            for (int i = 0; i < list.Count; i++)
            {
                var emp = list[i];
                if (emp.stateNow == Enemy.STATE_DIE)
                    continue;
                if (includeFlyitemEmy || !emp.isEnemy_FlyItem)
                {
                    return emp;
                }
            }
            return null;
        }

        /// <summary>
        /// 断掉所有流程，只进行滑翻
        /// </summary>
        /// <param name="emyInfo"></param>
        public void DanTiaoStart(Enemy emyInfo)
        {
            isDanTiao = true;
            // The DanTiao node is activated only when no instance exists. After that the call goes
            // to DanTiao.Instance.
            if (DanTiao.Instance == null)
            {
                nodeDantiao.SetActive(true);
            }
            DanTiao.Instance.StartDanTiao(emyInfo);
        }
        /// <summary>
        /// 退出关卡
        /// </summary>
        public void ExitFight()
        {
            // Leaving counts as a loss for the local log, unless State2End has already saved.
            SaveLocalGameData(false);

            if (IsModeLevel)
            {
                Utils.ChangeScene(SceneId.LevelMap);
            }
            else
            {
                Utils.ChangeScene(SceneId.Menu);
            }
        }

        void UnspawnAll()
        {
            for (int j = 0; j < 2; j++)
            {
                foreach (var emy in enemyList[j])
                {
                    emy.Unspawn();
                }
            }
            // Fly items are returned from the end of the list toward the start.
            for (int i = FlyItemList.Count - 1; i >= 0; i--)
            {
                var it = FlyItemList[i];
                GameEntry.MyObjectPool.Unspawn(it.assetName, it.gameObject);
            }
        }
        void OnDestroy()
        {
            GameEntry.Event.Unsubscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            GameEntry.Event.Unsubscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);

            UnspawnAll();
        }

        private void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            WebRequestSuccessEventArgs ne = (WebRequestSuccessEventArgs)e;
            // These events are shared by every web request. A null tag means the request is not
            // one of this controller's.
            if (ne.UserData == null) return;

            string curAct = ne.UserData.ToString();
            Log.Info("name"+curAct);
            if (curAct == "StartGame")//战斗进入记录数据
            {
                JsonData resJson;
                int resCode = NetHandle.parseApiData(ne.GetWebResponseBytes(), out resJson);
                if (resCode == 0)
                {
                    GameLogId = resJson["ModelObject"]["GameLogId"].ToInt();
                }
            }
            else if (curAct == "SaveGameResult")
            {
                // Only survival reacts to the save reply, by showing the score and any awarded
                // stars as "score,stars". Level mode already opened its win or lose form in
                // State2End.
                if (!IsModeLevel)//无尽模式
                {
                    JsonData resJson;
                    int resCode = NetHandle.parseApiData(ne.GetWebResponseBytes(), out resJson);
                    int awardST = 0;
                    if (resCode == 0)
                    {
                        awardST = resJson["ModelObject"]["AwardStar"].ToInt();
                    }
                    GameEntry.UI.OpenUIForm(UIFormId.SurivalResultForm, string.Format("{0},{1}", scoreKill, awardST));
                }
            }

        }
        private void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            WebRequestFailureEventArgs ne = (WebRequestFailureEventArgs)e;
            if (ne.UserData == null) return;
            string curAct = ne.UserData.ToString();
            Log.Info("name" + curAct);
            if (curAct == "StartGame")//战斗进入记录数据
            {
                Log.Warning("api request error=> '{0}'.", ne.ErrorMessage);
            }
            else if (curAct == "SaveGameResult")
            {
                Log.Warning("api request error=> '{0}'.", ne.ErrorMessage);

                // If saving fails in survival, the result form still opens, with 0 awarded stars.
                if (!IsModeLevel)//无尽模式
                    GameEntry.UI.OpenUIForm(UIFormId.SurivalResultForm, string.Format("{0},0", scoreKill));
            }
        }

        //特效
        public List<GameObject> EffectPrefabs;

        [SerializeField]
        GameObject nodeDantiao;

        [SerializeField]
        internal GameObject Enemy_Flyitem1_Prefab;

        [SerializeField]
        internal GameObject Flyitem_Prefab;

        [SerializeField]
        public GameObject[] EnemyHp_Prefabs;

        [SerializeField]
        internal GameObject EnemyMoveState_Prefab;


        bool isPlayingEffect;
        float timeLeft_PlayingEffect;


        public int scoreKill { get; set; }
        /// <summary>
        /// With isPlay true and a keepTime of zero or less, the countdown never runs, so the flag
        /// stays on until SetPlayingEffect(false, …) is called.
        /// </summary>
        public void SetPlayingEffect(bool isPlay, float keepTime)
        {
            isPlayingEffect = isPlay;
            timeLeft_PlayingEffect = isPlay ? keepTime : 0;
        }
        public bool IsPlayingEffect()
        {
            return isPlayingEffect;
        }
    }
}
