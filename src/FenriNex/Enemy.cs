/*
 * Runs one enemy unit: it spawns just off a screen edge, walks toward the player, dashes in to
 * attack, and loses stacked HP blocks when hit. It can also switch sides, die, and drop buffs or
 * weapons. The inherited stateNow holds the current STATE_ code. Update acts only in idle or move,
 * and the StateTo methods change state and start tweens or delayed callbacks that lead to the next
 * state. GameController.Instance.enemyList holds two lists, index 0 for the left side and 1 for
 * the right, each read in order from nearest the player to farthest. Born, StateToSwitchSide,
 * death and buff drops read or reorder these lists. Enemies whose config has FlyItemId above zero
 * take a separate path: they get no HP blocks, walk in to the screen edge, throw one flying item,
 * then walk back out and are unspawned.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using GameFramework.DataTable;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    public class Enemy : PlayerBase
    {
        /// <summary>
        /// Handle of the pending tween that sets timeScale back to 1, kept so a newer slow-down can
        /// cancel it.
        /// </summary>
        private Tween tween_ForTimeScale;
        internal const int STATE_INIT = 0;
        internal const int STATE_IDLE = 1;
        internal const int STATE_MOVE = 10;
        /// <summary>
        /// 做好近身攻击/射击前的准备过程
        /// </summary>
        internal const int STATE_ATTACK_READY = 20;
        internal const int STATE_ATTACK = 21;
        /// <summary>
        /// 被玩家攻击到了
        /// </summary>
        internal const int STATE_INJURED = 30;
        internal const int STATE_DIE = 40;

        /// <summary>
        /// Entered only from StateToInjured, when a switch-side enemy takes odd damage.
        /// </summary>
        internal const int STATE_SWITCH_SIDE = 101;    //左右切换


        /// <summary>
        /// The three speeds below are read by GetMoveSpeed in level mode: OutScreen when far away,
        /// and a range between Min and Max when on screen. OutScreen is also the fixed walk speed
        /// of flying-item enemies.
        /// </summary>
        [SerializeField]
        private float moveSpeed_OutScreen = 1.2f;
        [SerializeField]
        private float moveSpeed_Max = 0.8f;
        [SerializeField]
        private float moveSpeed_Min = 0.4f;
        /// <summary>
        /// Serves two purposes: the cooldown loaded after an attack or injury, and the delay before
        /// the enemy returns to idle after attacking or being hit.
        /// </summary>
        private float timeAttackCdMax = 0.8f;

        public DREnemy enemyCfg { get; set; }
        /// <summary>
        /// Config decides the enemy type, so this is false until InitData has assigned enemyCfg.
        /// </summary>
        public bool isEnemy_FlyItem { get { return enemyCfg != null && enemyCfg.FlyItemId > 0; } }
        private bool isMoveNoCollide { get { return isEnemy_FlyItem; } }

        /// <summary>
        /// 飞道具敌人有特别含义：是否已经声场第一个飞道具了
        /// </summary>
        private bool isOwnFlyItem = false;
        /// <summary>
        /// The side this enemy belongs to; it is set from position in InitData and flipped only by
        /// StateToSwitchSide. It can differ from isRightPos_ToPlayer, which is computed live from
        /// positions, while the enemy is crossing over.
        /// </summary>
        public bool isRightPos { get; set; }     //放在右边的我，左边进攻的
        public bool isRightPos_ToPlayer { get { return playerTransform.position.x < transform.position.x; } }

        /// <summary>
        /// Fixes the collision size from global values and marks the unit as non-player before any
        /// InitData call.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            sizeX = Globe.PlayerSizeX;
            sizeY = Globe.PlayerSizeY;
            IsPlayer = false;
        }
        /// <summary>
        /// Reads the singleton on each access, so Player.Instance must exist whenever an enemy
        /// measures distance.
        /// </summary>
        private Transform playerTransform { get { return Player.Instance.transform; } }

        /// <summary>
        /// 攻击cd，小于等于0 才能攻击
        /// </summary>
        private float timeAttackCd = 0;
        /// <summary>
        /// Default wait between reaching attack position and striking; StateToAttackReay uses it
        /// unless given another value.
        /// </summary>
        private const float timeAttackReady = 0.3f;
        /// <summary>
        /// Resets a spawned or pooled enemy for a new life. The steps are: place it with Born, fill
        /// HP from config, pick its side from its spawn position, add the buff icon if it carries
        /// one, face it toward the player, start moving, and rebuild the HP block stack. Must run
        /// before Update can use enemyCfg or moveState_r.
        /// </summary>
        public void InitData(DREnemy enemyCfg)
        {
            // The state is set before InitDataBase and Born, so nothing left from a previous life
            // in the pool stays active during setup.
            this.stateNow = STATE_INIT;
            base.InitDataBase();

            this.enemyCfg = enemyCfg;
            this.Born(enemyCfg);

            this.HPMax = enemyCfg.HP;
            this.HP = this.HPMax;
            this.timeAttackCd = 0;

            // Born has already placed the enemy off screen, so this compares against that spawn
            // point.
            this.isRightPos = this.playerTransform.position.x < this.transform.position.x;
            var sideIndex = this.isRightPos ? 1 : 0;

            // Enemies that drop a buff show a background and an icon chosen by buff id in
            // BuffGroup; FallBuff clears them when the buff is released on death.
            if (enemyCfg.FallBuff > 0)
            {
                GameObject buffBg = ResourceUtility.CreateSprite("buffBg", AssetUtility.GetUISpriteAsset("buff/playerBg"), -1, -1);
                buffBg.transform.SetParent(BuffGroup.transform);
                buffBg.transform.localPosition = new Vector3(0, 1.32f);
                buffBg.transform.localScale = Vector3.one;

                GameObject obj = ResourceUtility.CreateSprite("buffIcon", AssetUtility.GetUISpriteAsset($"buff/icon{enemyCfg.FallBuff}"), 1, -1);
                obj.transform.SetParent(BuffGroup.transform);
                obj.transform.localPosition = new Vector3(0, Globe.PlayerHeadSizeH);
                obj.transform.localScale = Vector3.one;
            }
            if (this.isEnemy_FlyItem)
            {
                this.isOwnFlyItem = true;
            }

            // Multiplying mirrors the skeleton only for right-side enemies, so they face left
            // toward the player.
            anim.skeleton.ScaleX *= isRightPos ? -1 : 1;

            this.StateToMove();

            // A pooled enemy may still have HP blocks as children, so they are returned before
            // fresh ones are spawned.
            var allBlock = GetComponentsInChildren<Transform>();
            foreach (var item in allBlock)
            {
                if (item.tag == "hpBlock")
                    DeleteHpBlock(item);
            }
            if (this.isEnemy_FlyItem == false)//普通敌人才有血
            {
                // One block per HP point, stacked downward from y -0.38 in steps of 0.22. For
                // example, HP 3 puts blocks at -0.38, -0.60 and -0.82.
                for (int i = 0; i < this.HP; i++)
                {
                    var hpWho = sideIndex;
                    // Switch-side enemies alternate block prefabs. For a right-side enemy
                    // (sideIndex 1), blocks 0 and 2 use prefab 1 and block 1 uses prefab 0.
                    if (enemyCfg.IsSwitchSide && i % 2 == 1)
                    {
                        hpWho = 1 - sideIndex;
                    }
                    // The pool key hp_0 or hp_1 must match the one DeleteHpBlock derives from the
                    // block's name. Otherwise blocks go back to the wrong pool.
                    var hpObj = GameEntry.MyObjectPool.Spawn($"hp_{hpWho}",
                        () =>
                        {
                            return UnityEngine.Object.Instantiate(GameController.Instance.EnemyHp_Prefabs[hpWho]);
                        },
                        this.transform);
                    hpObj.transform.localPosition = new Vector3(0, -0.38f - i * 0.22f, 0);
                    hpObj.transform.localScale = Vector3.one;
                }
            }
            // This child is shown for a living enemy and hidden again at the start of StateToDie.
            this.transform.GetChild(1).gameObject.SetActive(true);

        }
        /// <summary>
        /// Created once per object and kept across pool reuse; Update turns it on only while the
        /// player is within attack distance.
        /// </summary>
        GameObject moveState_r = null;
        /// <summary>
        /// Chooses the spawn side and places the enemy one sizeX beyond that screen edge on the
        /// floor line. It keeps at least two sizeX of spacing behind the last enemy already queued
        /// on that side.
        /// </summary>
        private void Born(DREnemy emyCfg)
        {
            this.AssetName = emyCfg.AssetName;
            this.anim.skeleton.SetSkin(emyCfg.AnimSkin);
            this.anim.skeleton.A = 1;
            var isRightBorn = false;
            // Outside level mode, or when BornDir is 2, the side is random. BornDir 1 means right,
            // and any other value leaves it on the left.
            if (GameController.Instance.IsModeLevel == false || emyCfg.BornDir == 2)
                isRightBorn = UnityEngine.Random.value < 0.5f;  //0左1右
            else
            {
                if (emyCfg.BornDir == 1)
                {
                    isRightBorn = true;
                }
            }
            // The viewport x of 0 or 1 gives the world x of the left or right screen edge at the
            // depth of the plane through the world origin.
            var pos = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(isRightBorn ? 1 : 0, 0, -UnityEngine.Camera.main.transform.position.z));
            var posBorn = new Vector3(pos.x + this.sizeX * (isRightBorn ? +1 : -1), Globe.posY_Floor);
            // The last list entry is the farthest from the player, so a new enemy is pushed out
            // past it. For example, a left enemy last at x -5 with sizeX 0.5 forces the spawn to x
            // -6 or lower.
            if (isRightBorn == false)
            {
                var enemyList = GameController.Instance.enemyList[0];
                if (enemyList.Count > 0)
                {
                    if (posBorn.x >= enemyList[enemyList.Count - 1].transform.position.x - this.sizeX * 2)
                    {
                        posBorn.x = enemyList[enemyList.Count - 1].transform.position.x - this.sizeX * 2;
                    }
                }
            }
            else
            {
                var enemyList = GameController.Instance.enemyList[1];
                if (enemyList.Count > 0)
                {
                    if (posBorn.x <= enemyList[enemyList.Count - 1].transform.position.x + this.sizeX * 2)
                    {
                        posBorn.x = enemyList[enemyList.Count - 1].transform.position.x + this.sizeX * 2;
                    }
                }
            }
            this.transform.position = posBorn;
            if (this.moveState_r == null)
            {
                var obj = UnityEngine.Object.Instantiate(GameController.Instance.EnemyMoveState_Prefab, this.transform);
                obj.transform.localPosition = new Vector3(0, -0.21f, 0);
                // FindChild_ByLoop looks up the child by name, so the prefab must contain an
                // object called moveState_r.
                this.moveState_r = this.transform.FindChild_ByLoop("moveState_r").gameObject;
            }
        }

        /// <summary>
        /// Runs every frame, but only while the game is in the Gaming state, no effect is playing
        /// and the enemy is on the floor. Idle and moving enemies either walk, stop behind the
        /// enemy in front, or start an attack when near the player. Flying-item enemies walk in,
        /// throw, and walk out.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (GameController.Instance.stateNow != GameController.GameState.Gaming) return;
            if (GameController.Instance.IsPlayingEffect()) return;
            if (this.IsOnAire) return;

            // In duel mode every enemy except the duel opponent is idled and lifted off screen.
            // The method then returns for every enemy, including the opponent.
            if (GameController.Instance.isDanTiao)
            {
                if (DanTiao.Instance != null && DanTiao.Instance.emyInfo != this)
                {
                    if (this.stateNow != STATE_IDLE && this.stateNow != STATE_DIE)
                        this.StateToIdle();
                    this.Hide();
                }
                return;
            }

            // A dying enemy runs at normal speed so its death animation is not slowed by an
            // earlier buff.
            if (this.stateNow == STATE_DIE)
            {
                this.timeScale = 1;
            }
            
            // timeScale drives both movement and the Spine animation, so a slowed enemy moves and
            // animates at the same reduced rate.
            var timeDelta = UnityEngine.Time.deltaTime * this.timeScale;
            this.anim.timeScale = this.timeScale;
            this.anim.state.TimeScale = this.timeScale;

            if (this.stateNow == STATE_IDLE || this.stateNow == STATE_MOVE)
            {
                if (this.isEnemy_FlyItem)
                {
                    var should = this.moveSpeed_OutScreen * timeDelta;
                    // Still holding its item: walk in until one sizeX inside the screen edge, then
                    // throw. StateToAttackReay goes straight to StateToAttack for these enemies,
                    // and StateToMove 0.8s later starts the walk back out.
                    if (this.isOwnFlyItem)
                    {
                        var pos = Camera.main.ViewportToWorldPoint(new Vector3(isRightPos ? 1 : 0, 0, -UnityEngine.Camera.main.transform.position.z));
                        if (isRightPos)
                        {
                            if (this.transform.position.x <= pos.x - this.sizeX)
                            {
                                StateToAttackReay();
                                Utils.DelayAction_ByCo(this, () => { this.StateToMove(); }, 0.8f);
                                return;
                            }
                            else
                            {
                                transform.Translate(Vector3.left * should);
                                if(this.anim.skeleton.ScaleX > 0)
                                {
                                    this.anim.skeleton.ScaleX *= -1;
                                }
                            }
                        }
                        else
                        {
                            if (this.transform.position.x >= pos.x + this.sizeX)
                            {
                                StateToAttackReay();
                                Utils.DelayAction_ByCo(this, () => { this.StateToMove(); }, 0.8f);
                                return;
                            }
                            else
                            {
                                transform.Translate(Vector3.right * should);
                                if (this.anim.skeleton.ScaleX < 0)
                                {
                                    this.anim.skeleton.ScaleX *= -1;
                                }
                            }
                        }
                    }
                    else
                    {
                        //当有第一个飞道具敌人死亡时
                        if (isRightPos ? this.anim.skeleton.ScaleX < 0 : this.anim.skeleton.ScaleX > 0)
                        {
                            // After the throw the skeleton faces the player, so the first frame of
                            // this branch flips it outward. The same frame schedules a 0.5s delay,
                            // a 0.5s alpha fade and then the unspawn. Because the flip makes the
                            // test false afterwards, the fade is scheduled only once.
                            Utils.DelayAction_ByTweener(this.transform, 0.5f,
                                () =>
                                {
                                    DOTween.To(() => { return this.anim.skeleton.A; }, (x) => { this.anim.skeleton.A = x; }, 0, 0.5f)
                                    .OnComplete(() =>
                                    {
                                        GameController.Instance.UnspawnEnemy(isRightPos, this);
                                    });
                                });
                            this.anim.skeleton.ScaleX *= -1;
                        }
                        this.transform.Translate((isRightPos ? Vector3.right : Vector3.left) * should);
                    }
                    return;
                }

                // The cooldown counts down only in idle or move. For example, after an attack the
                // enemy waits 0.8s before returning to idle and then another 0.8s before it may
                // attack again.
                if (this.timeAttackCd > 0)
                {
                    this.timeAttackCd -= timeDelta;
                }
                #region 玩家与枪手之间的距离
                // Inside attack range the enemy never walks. It starts the attack if the cooldown
                // is over and the player is on the ground; otherwise it stands idle.
                if (Mathf.Abs(this.playerTransform.position.x - this.transform.position.x) <= Globe.DistanceEnemyAttack && this.isEnemy_FlyItem == false)
                {
                    if (this.timeAttackCd <= 0)
                    {
                        if ((this.stateNow == STATE_IDLE || this.stateNow == STATE_MOVE)
                            && Player.Instance.IsOnAire == false)
                        {
                            this.StateToAttackReay();
                            return;
                        }
                    }
                    this.StateToIdle();
                    return;
                }
                #endregion

                float shouldSpeed = GetMoveSpeed() * timeDelta;

                #region 碰到前面的枪手要停下来
                // Keeps a gap of 1.2 sizeX behind the next enemy on the same side. For example,
                // with sizeX 0.5, a gap of 0.65 and a step of 0.1, the step is cut to 0.05. A step
                // at or below 0.001 switches the enemy to idle.
                var frontEnemy = GameController.Instance.GetForwardEnemy_ByEnemy(this, this.isRightPos, false);
                if (frontEnemy != null && Mathf.Abs(frontEnemy.transform.position.x - this.transform.position.x) <= this.sizeX * 1.2f + shouldSpeed)
                {
                    shouldSpeed = Mathf.Abs(frontEnemy.transform.position.x - this.transform.position.x) - this.sizeX * 1.2f;
                }
                #endregion

                if (shouldSpeed > 0.001)
                {
                    if (this.stateNow != STATE_MOVE)
                        this.StateToMove();
                }
                else
                {
                    if (this.stateNow != STATE_IDLE)
                        this.StateToIdle();
                }
                // Left-side enemies walk right and face right. Right-side enemies walk left and
                // face left.
                if (!this.isRightPos)
                {
                    this.transform.Translate(Vector3.right * shouldSpeed);
                    if (this.anim.skeleton.ScaleX < 0)
                    {
                        this.anim.skeleton.ScaleX *= -1;
                    }
                }
                else
                {
                    this.transform.Translate(Vector3.left * shouldSpeed);
                    if (this.anim.skeleton.ScaleX > 0)
                    {
                        this.anim.skeleton.ScaleX *= -1;
                    }
                }
                // moveState_r is shown only while the enemy is within the player's attack
                // distance.
                if (Mathf.Abs(this.transform.position.x - this.playerTransform.position.x) > Globe.DistancePlayerAttack)//碰撞才可以攻击
                {
                    if (this.moveState_r.activeSelf)
                        this.moveState_r.SetActive(false);
                }
                else
                {
                    if (!this.moveState_r.activeSelf)
                        this.moveState_r.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns the walk speed per second. In level mode it depends on how far the enemy stands
        /// in front of the player on its own side; in survival mode it is a single global value.
        /// </summary>
        private float GetMoveSpeed()
        {
            if (GameController.Instance.IsModeLevel)
            {
                float speed;
                #region 关卡模式
                // Positive when the enemy is on its own side of the player, and measured along the
                // direction it approaches from.
                var absDis = (this.transform.position.x - Player.Instance.transform.position.x) * (isRightPos ? 1 : -1);
                if (absDis > Globe.WorldWidth / 2)
                {
                    speed = this.moveSpeed_OutScreen;
                }
                else
                {
                    // Speed peaks at moveSpeed_Max at a quarter of the world width and falls
                    // linearly to moveSpeed_Min at 0 and at half width. With WorldWidth 8, a
                    // distance of 1 gives 0.8 - 0.4 * 1/2 = 0.6. The result is not clamped: a
                    // distance of -2 gives 0.
                    var midDis = Globe.WorldWidth / 4;
                    var diValue = Mathf.Abs(absDis - midDis);
                    speed = moveSpeed_Max - (moveSpeed_Max - moveSpeed_Min) * diValue / midDis;
                }
                #endregion
                return speed;
            }
            else
            {
                return GameController.Instance.moveSpeed_Surival;
            }
        }
        /// <summary>
        /// Slows this enemy to timeScaleValue for keepTime seconds. A newer call always replaces an
        /// older one, so a short slow cancels the rest of a longer one.
        /// </summary>
        public void AddBuff_SetTimeScale(float keepTime, float timeScaleValue)
        {
            this.timeScale = timeScaleValue;
            // Kill(false) drops the old restore tween without running it, so only the newest timer
            // puts timeScale back to 1.
            if (this.tween_ForTimeScale.IsActive())
                this.tween_ForTimeScale.Kill(false);
            this.tween_ForTimeScale = Utils.DelayAction_ByTweenerGlobe(keepTime, () => { this.timeScale = 1; });
        }

        /// <summary>
        /// Moves the enemy to attack position and schedules StateToAttack. If it is already close,
        /// it only waits timeReady; otherwise it dashes in while every other living enemy is
        /// slowed.
        /// </summary>
        public void StateToAttackReay(float timeReady = timeAttackReady)
        {
            this.stateNow = STATE_ATTACK_READY;

            if (this.isEnemy_FlyItem)
            {
                StateToAttack();
                return;
            }
            // The target point is DistanceEnemyAttack from the player, on this enemy's side.
            var posTo = this.playerTransform.position + (isRightPos ? Vector3.right : Vector3.left) * Globe.DistanceEnemyAttack;
            var distance = Mathf.Abs(posTo.x - this.transform.position.x);

            if (distance < Globe.DistanceEnemyAttack && this.IsOnAire == false)
            {
                Utils.DelayAction_ByTweener(this.transform, timeReady,
                    () =>
                    {
                        this.StateToAttack();
                    });
                return;
            }
            // The dash takes distance / 20 seconds, clamped to 0.04..0.2 and then multiplied by 4,
            // so it lasts 0.16 to 0.8s. For example, a distance of 2 gives 0.1 * 4 = 0.4s.
            var timeExrc = distance / 20;
            if (timeExrc < 0.04f)
                timeExrc = 0.04f;
            else if (timeExrc > 0.2f)
                timeExrc = 0.2f;
            var dotween = this.transform.DOMove(posTo, timeExrc * 4);
            // Slows all other living enemies to 0.1 speed for 4s, or until a later
            // AddBuff_SetTimeScale call replaces that.
            for (int side = 0; side < 2; side++)
            {
                foreach (var otherEmy in GameController.Instance.enemyList[side])
                {
                    if (otherEmy != this && otherEmy.stateNow != STATE_DIE)
                        otherEmy.AddBuff_SetTimeScale(4f, 0.1f);
                }
            }
            dotween.OnComplete(() =>
            {
                // An injury during the dash changes the state, so the attack is dropped instead of
                // landing late.
                if (this.stateNow == STATE_ATTACK_READY)
                {
                    Utils.DelayAction_ByTweener(this.transform, timeReady,
                    () =>
                    {
                        this.StateToAttack();
                    });
                }
            });
        }

        /// <summary>
        /// Carries out the attack. Flying-item enemies throw their item; others play the strike,
        /// injure the player 0.1s later, and go idle after timeAttackCdMax.
        /// </summary>
        private void StateToAttack()
        {
            // Delayed callbacks may arrive after an injury or death, so only an enemy still in the
            // ready state attacks.
            if (this.stateNow != STATE_ATTACK_READY) return;

            this.stateNow = STATE_ATTACK;
            // Stops tweens that target the transform, such as an unfinished dash.
            this.transform.DOKill(false);
            this.timeAttackCd = this.timeAttackCdMax;

            if (this.isEnemy_FlyItem)
            {
                // Clearing this flag switches Update to the walk-out branch.
                this.isOwnFlyItem = false;
                this.PlayAnim("Flyitem_throw", false);
                Utils.DelayAction_ByCo(this, () =>
                {
                    GameController.Instance.BornFlyitem(this.enemyCfg.FlyItemId, this, !this.isRightPos_ToPlayer, this.enemyCfg.FlyItemEffect);
                }, 0.1f);
            }
            else
            {
                this.PlayAnim("atk", false);
                Utils.DelayAction_ByCo(this, () =>
                {
                    Player.Instance.StateToInjured(this);
                }, 0.1f);

                Utils.DelayAction_ByTweener(this.transform, timeAttackCdMax,
                        () =>
                        {
                            this.StateToIdle();
                        }
                    );

                PlayEffect_Attack(true);
            }
        }

        /// <summary>
        /// Applies damage, removes the same number of HP blocks, and then dies, switches side on
        /// odd damage for switch-side enemies, or plays the hurt animation and returns to idle
        /// after timeAttackCdMax.
        /// </summary>
        public void StateToInjured(int damage = 1)
        {
            // Ignored once HP is gone, so repeated hits on a dying enemy do nothing.
            if (this.HP <= 0) return;
            this.stateNow = STATE_INJURED;
            this.transform.DOKill(false);
            PlayEffect_Attack(false);       //玩家对枪手造成伤害

            // Damage is capped at the remaining HP, so no more blocks are removed than exist. For
            // example, damage 5 against HP 2 removes 2.
            if (damage > this.HP)
                damage = this.HP;
            this.HP -= damage;
            // The array includes the enemy's own transform and other children; only transforms
            // tagged hpBlock are treated as blocks.
            var trans = GetComponentsInChildren<Transform>();
            if (this.HP <= 0)
            {
                foreach (var item in trans)
                {
                    if (item.tag == "hpBlock")
                        DeleteHpBlock(item);
                }
            }
            else
            {
                if (damage > 0)
                {
                    if (this.enemyCfg.IsSwitchSide)
                    {
                        var damageTemp = damage;
                        // Switch-side enemies lose blocks from the start of the array. Removed
                        // entries are set to null so the restack pass below skips them.
                        for (var i = 0; i < trans.Length; i++)
                        {
                            if (trans[i].tag == "hpBlock")
                            {
                                DeleteHpBlock(trans[i]);
                                trans[i] = null;
                                damageTemp--;
                                if (damageTemp <= 0)
                                    break;
                            }
                        }
                        // The remaining blocks are moved up to -0.38, -0.60 and so on, so the
                        // stack has no gap.
                        int block = 0;
                        for (int i = 0; i < trans.Length; i++)
                        {
                            if (trans[i] != null && trans[i].tag == "hpBlock")
                            {
                                trans[i].localPosition = new Vector3(0, -0.38f - block * 0.22f, 0);
                                block++;
                            }
                        }
                    }
                    else
                    {
                        int block = 0;
                        // Other enemies lose blocks from the end of the array and the rest stay
                        // where they are.
                        for (int i = trans.Length - 1; i >= 0; i--)
                        {
                            if (trans[i].tag == "hpBlock")
                            {
                                DeleteHpBlock(trans[i]);
                                block++;
                                if (block >= damage)
                                    break;
                            }
                        }
                    }
                }
            }

            if (this.HP <= 0)
            {
                this.StateToDie();
            }
            else
            {
                // Being hit resets the attack cooldown as well.
                this.timeAttackCd = this.timeAttackCdMax;
                // The parity of the capped damage decides the switch: 1 or 3 moves the enemy
                // across, 2 does not.
                if (this.enemyCfg.IsSwitchSide && damage % 2 == 1)
                {
                    this.StateToSwitchSide();
                }
                else
                {
                    PlayAnim("inj", false);
                    Utils.DelayAction_ByTweener(this.transform, timeAttackCdMax,
                        () =>
                        {
                            this.StateToIdle();
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Kills the enemy: it disappears and is unspawned when its fade or death animation ends.
        /// Death is also reported to the controller and the player, other enemies are briefly
        /// slowed, and a buff or weapon may drop. Can be called with HP left, which is then zeroed.
        /// </summary>
        public void StateToDie()
        {
            this.transform.GetChild(1).gameObject.SetActive(false);
            this.stateNow = STATE_DIE;
            // Clears any slow-down so the fade or death animation runs at normal speed.
            this.timeScale = 1;

            if (this.isEnemy_FlyItem)
            {
                DOTween.To(() => { return this.anim.skeleton.A; }, (x) => { this.anim.skeleton.A = x; }, 0, 0.3f)
                    .OnComplete(() =>
                    {
                        GameController.Instance.UnspawnEnemy(isRightPos, this);
                    });
            }
            else
                PlayAnim("die", false, () =>
            {
                GameController.Instance.UnspawnEnemy(isRightPos, this);
            });

            // Reached when StateToDie is called directly rather than through StateToInjured, so
            // any leftover blocks still have to be returned.
            if (this.HP > 0)
            {
                this.HP = 0;
                foreach (var block in this.gameObject.GetComponentsInChildren<Transform>())
                {
                    if (block.tag == "hpBlock")
                        DeleteHpBlock(block);
                }
            }

            GameController.Instance.FinishKill(this);

            // A 0.3s slow at 0.3 speed. It replaces any longer slow the other enemies had, such as
            // the 4s dash slow.
            for (int side = 0; side < 2; side++)
            {
                foreach (var otherEmy in GameController.Instance.enemyList[side])
                {
                    if (otherEmy != this && otherEmy.stateNow != STATE_DIE)
                        otherEmy.AddBuff_SetTimeScale(0.3f, 0.3f);
                }
            }

            if (this.enemyCfg.FallBuff > 0)
            {
                this.FallBuff();
            }
            if (this.enemyCfg.FallWeapon > 0)
            {
                var cfg = GameEntry.DataTable.GetWeaponCfg(this.enemyCfg.FallWeapon);
                // Random.Range(0, 100) returns 0..99, so FallGailv is a percentage: 30 drops 30%
                // of the time, and 100 or more always drops.
                if (UnityEngine.Random.Range(0, 100) < cfg.FallGailv)
                {
                    this.FallWeapon(cfg);
                }
            }
            Player.Instance.HandleFallSkill(this);  //击杀后收集数值
        }
        /// <summary>
        /// Flying-item enemies never stand idle and are sent to StateToMove instead. Others play
        /// idle and, if airborne, drop to the floor over 0.3s.
        /// </summary>
        public void StateToIdle()
        {
            this.stateNow = STATE_IDLE;

            if (this.isEnemy_FlyItem)
            {
                StateToMove();
                return;
            }
            this.PlayAnim("idle", false);
            if (this.IsOnAire)
            {
                this.transform.DOMoveY(Globe.posY_Floor, 0.3f);
            }
        }

        /// <summary>
        /// Picks the walk animation by enemy type: a flying-item enemy uses one animation while
        /// still holding its item and another after the throw. Like StateToIdle, it brings an
        /// airborne enemy down to the floor.
        /// </summary>
        private void StateToMove()
        {
            this.stateNow = STATE_MOVE;

            if (this.isEnemy_FlyItem)
            {
                if (this.isOwnFlyItem)
                    this.PlayAnim("Flyitem_idle", false);
                else
                    this.PlayAnim("Flyitem_run", false);
            }
            else
                this.PlayAnim("ani_go1", false);
            if (this.IsOnAire)
            {
                this.transform.DOMoveY(Globe.posY_Floor, 0.2f);
            }
        }

        #region 左右切换
        /// <summary>
        /// Moves the enemy to the other side of the player. It finds a free slot in the other
        /// side's list, updates both lists, and slides there while fading out and in. On arrival it
        /// turns around, reloads the cooldown and goes idle.
        /// </summary>
        public void StateToSwitchSide()
        {
            // Stops any dash or pending tween before the move.
            this.transform.DOKill(false);
            this.stateNow = STATE_SWITCH_SIDE;

            var from = isRightPos ? 1 : 0;
            var to = 1 - from;

            var isSort = false;
            float posX = 0;
            int listIndex = 0;

            var toCount = GameController.Instance.enemyList[to].Count;
            // With no enemies on the target side, the slot is right beside the player, separated
            // by half of each width plus 0.02.
            if (toCount == 0)
            {
                isSort = true;
                listIndex = 0;
                posX = this.playerTransform.position.x + (isRightPos ? -1 : 1)
                    * (Player.Instance.sizeX / 2 + this.sizeX / 2 + 0.02f);     //将士会跳到玩家旁边，玩家当然是掩体，x轴进行位置挪移
            }
            else
            {
                // Scans the target side from nearest to farthest and takes the first gap wide
                // enough for this enemy, skipping dead ones. Each gap needs this enemy's width
                // plus half of each neighbour's width plus 0.04. For example, with every sizeX 0.5
                // the gap must exceed 1.04.
                for (int i = 0; i < toCount; i++)
                {
                    var toEnemy = GameController.Instance.enemyList[to][i];
                    if (toEnemy.HP <= 0) continue;
                    // The nearest living enemy has no one ahead of it, so its gap is measured to
                    // the player; any other enemy's gap is measured to the enemy ahead of it.
                    var toEnemyForwardEmy = GameController.Instance.GetForwardEnemy_ByEnemy(toEnemy, toEnemy.isRightPos);
                    if (toEnemyForwardEmy == null)
                    {
                        var thisClearance = this.sizeX / 2 + Player.Instance.sizeX / 2 + 0.02f;
                        var otherClearance = this.sizeX / 2 + toEnemy.sizeX / 2 + 0.02f;
                        if (Mathf.Abs(toEnemy.transform.position.x - this.playerTransform.position.x) > thisClearance + otherClearance)
                        {
                            isSort = true;
                            listIndex = 0;
                            posX = this.playerTransform.position.x + (isRightPos ? -1 : 1) * thisClearance;
                            break;
                        }
                    }
                    else
                    {
                        var thisClearance = this.sizeX / 2 + toEnemyForwardEmy.sizeX / 2 + 0.02f;
                        var otherClearance = this.sizeX / 2 + toEnemy.sizeX / 2 + 0.02f;
                        if (Mathf.Abs(toEnemy.transform.position.x - toEnemyForwardEmy.transform.position.x) > thisClearance + otherClearance)
                        {
                            isSort = true;
                            listIndex = i;
                            // Inserting at i places this enemy just behind the enemy ahead, before
                            // toEnemy, matching the chosen position.
                            posX = toEnemyForwardEmy.transform.position.x + (isRightPos ? -1 : 1) * thisClearance;
                            break;
                        }
                    }
                }

                // With no gap found, the enemy joins the back of the queue, behind the last entry.
                if (!isSort)
                {
                    listIndex = toCount;
                    var toEnemy = GameController.Instance.enemyList[to][toCount - 1];
                    isSort = true;
                    var thisClearance = this.sizeX / 2 + toEnemy.sizeX / 2 + 0.02f;
                    posX = toEnemy.transform.position.x + (isRightPos ? -1 : 1) * thisClearance;
                }
            }

            // The list order has to match the new position, because Born and the slot search treat
            // list order as distance from the player.
            GameController.Instance.enemyList[from].Remove(this);
            if (listIndex >= toCount)
                GameController.Instance.enemyList[to].Add(this);
            else
                GameController.Instance.enemyList[to].Insert(listIndex, this);

            this.isRightPos = !this.isRightPos;
            this.PlayAnim("idle", false);
            var pos = new Vector3(posX, Globe.posY_Floor);
            // Total time is 0.4s per unit of distance, at least 0.4s. For example, a distance of 3
            // gives 1.2s: the move takes 0.6s while the fade out and fade in take 0.6s each.
            var timeExc = Mathf.Abs(posX - this.transform.position.x) * 0.4f;
            if (timeExc < 0.4f)
                timeExc = 0.4f;
            this.transform.DOMove(pos, timeExc / 2);

            // SetTarget ties this sequence to the transform, so transform.DOKill elsewhere also
            // stops the fade.
            var sq = DOTween.Sequence()
                .Append(DOTween.To(() => { return this.anim.skeleton.A; }, (x) => { this.anim.skeleton.A = x; }, 0, timeExc / 2))
                .Append(DOTween.To(() => { return this.anim.skeleton.A; }, (x) => { this.anim.skeleton.A = x; }, 1, timeExc / 2))
                .OnComplete(() =>
                {
                    // If the player has moved so that the enemy ended up on the wrong side, it is
                    // snapped to one sizeX from the player on its new side.
                    if (this.isRightPos != this.isRightPos_ToPlayer)
                    {
                        this.transform.position = new Vector3(Player.Instance.transform.position.x + (this.isRightPos ? this.sizeX : -this.sizeX), this.transform.position.y);
                    }
                    this.anim.skeleton.A = 1;

                    this.timeAttackCd = timeAttackCdMax;
                    // isRightPos flipped at the start of the switch, so flipping the skeleton here
                    // turns the enemy to face the player again.
                    this.anim.skeleton.ScaleX *= -1;
                    this.StateToIdle();

                })
                .SetTarget(this.transform);
        }
        #endregion

        /// <summary>
        /// Drops the configured weapon on the floor at the enemy's position.
        /// </summary>
        private void FallWeapon(DRWeapon weaponCfg)
        {
            var w = new FloorWeapon(weaponCfg);
            w.FallToFloor(this.transform.position);
        }
        /// <summary>
        /// Applies the dropped buff. Each config field works on its own, so one buff can shield,
        /// freeze, extend range, heal, add fight-back and deal damage all at once.
        /// </summary>
        private void FallBuff()
        {
            ClearBuffObj();
            var buffId = enemyCfg.FallBuff;
            var buffCfg = GameEntry.DataTable.GetBuffCfg(buffId);
            GameForm.Instance.ShowBuffName(buffCfg.Id);
            if (buffCfg.ShieldVal > 0)
            {
                var bt = new BuffShield(buffCfg.KeepTime, buffCfg.ShieldVal);
                Player.Instance.AddAndStartBuff(bt);
            }
            if (buffCfg.FrozenTime > 0)
            {
                // Each other living enemy gets its own freeze instance, so their timers run
                // independently.
                for (int i = 0; i < 2; i++)
                {
                    foreach (var emy in GameController.Instance.enemyList[i])
                    {
                        if (emy == this || emy.stateNow == STATE_DIE) continue;
                        var bt = new BuffFrozenTime(buffCfg.KeepTime, buffCfg.FrozenTime);
                        emy.AddAndStartBuff(bt);
                    }
                }
                Player.Instance.PlayEffectAnim("drop_skill2", true, Player.Instance.transform.localPosition);
            }
            if (buffCfg.AttackNoDistance)
            {
                var bt = new BuffAttackDis(buffCfg.KeepTime);
                Player.Instance.AddAndStartBuff(bt);
            }
            if (buffCfg.RecoveryHP > 0)
            {
                Player.Instance.PlayEffectAnim("drop_skill3", true, Player.Instance.transform.localPosition);
                Player.Instance.RecoveryHP(buffCfg.RecoveryHP);
            }
            if (buffCfg.FightBack > 0)
            {
                var bt = new BuffFightBack(buffCfg.KeepTime, buffCfg.FightBack);
                Player.Instance.AddAndStartBuff(bt);
            }
            if (buffCfg.FullDamage > 0)
            {
                // 换边的敌人会在两个列表间移动，先取副本
                var emyLists = new[] { GameController.Instance.enemyList[0].ToArray(), GameController.Instance.enemyList[1].ToArray() };
                // The hits go through StateToInjured, so targets may die or switch side as usual,
                // while the snapshot keeps this loop's iteration intact.
                for (int i = 0; i < 2; i++)
                {
                    foreach (var emy in emyLists[i])
                    {
                        if (emy == this || emy.stateNow == STATE_DIE) continue;
                        emy.StateToInjured(buffCfg.FullDamage);
                    }
                }
                Player.Instance.PlayEffectAnim("drop_skill5", true, Player.Instance.transform.localPosition);
            }
        }
        /// <summary>
        /// Plays a random attack or hurt effect for this enemy from a pooled Spine object.
        /// isByAttack picks rows of type atk or inj.
        /// </summary>
        private void PlayEffect_Attack(bool isByAttack)
        {
            var attackEftDt = GameEntry.DataTable.GetDataTable<DRAttackEffectAnim>();
            var dts = new List<DRAttackEffectAnim>();
            var eftType = isByAttack ? "atk" : "inj";
            attackEftDt.GetDataRows((a) => { return a.EftType == eftType; }, dts);
            var cfg = Utils.RandAttackEffectAnim(dts, false);
            if (cfg == null)
            {
                Log.Warning("找不到配置的特效");
                return;
            }
            if (GameController.Instance.EffectPrefabs != null && GameController.Instance.EffectPrefabs.Count > 0)
            {
                #region 对象池
                // Prefabs are indexed by config Id minus one, so effect Ids must start at 1 and
                // follow the order of EffectPrefabs.
                GameObject prefab = GameController.Instance.EffectPrefabs[cfg.Id - 1];
                var poolKeyName = "AttackEffect_" + cfg.AssetName;
                // The Complete handler is added only when an instance is first created. Every
                // later reuse still returns itself to the pool when its animation ends.
                var obj = GameEntry.MyObjectPool.Spawn(poolKeyName, () =>
                {
                    GameObject goTemp = UnityEngine.Object.Instantiate(prefab);
                    goTemp.GetComponent<SkeletonAnimation>().state.Complete += (trackEntry) =>
                    {
                        GameEntry.MyObjectPool.Unspawn(poolKeyName, goTemp);
                    };
                    return goTemp;
                });
                var goAnim = obj.GetComponent<SkeletonAnimation>();
                goAnim.state.SetAnimation(0, cfg.AssetName, false);
                // The effect is placed at half this enemy's renderer height plus the config's y
                // offset.
                var bounds = this.GetComponent<Renderer>().bounds;
                // The attack effect appears sizeX + OffsetX in front of the enemy, toward the
                // player. The hurt effect sits OffsetX on the far side and is mirrored to match.
                if (isByAttack)
                {
                    obj.transform.position = this.transform.position + new Vector3((this.sizeX + cfg.OffsetX)
                        * (!this.isRightPos ? 1 : -1), bounds.size.y * 0.5f + cfg.OffsetY);
                    goAnim.skeleton.ScaleX = (!this.isRightPos ? 1 : -1);
                }
                else
                {
                    obj.transform.position = this.transform.position + new Vector3(cfg.OffsetX
                        * (this.isRightPos ? 1 : -1), bounds.size.y * 0.5f + cfg.OffsetY);
                    goAnim.skeleton.ScaleX = (this.isRightPos ? 1 : -1);
                }
                #endregion
            }
        }
        /// <summary>
        /// Chooses the pool by name: names starting with hpEmy1 go to hp_1 and all others to hp_0.
        /// </summary>
        private void DeleteHpBlock(Transform hpBlockTranform)
        {
            var hpWho = hpBlockTranform.name.IndexOf("hpEmy1") == 0 ? 1 : 0;
            GameEntry.MyObjectPool.Unspawn($"hp_{hpWho}", hpBlockTranform.gameObject);
        }
        /// <summary>
        /// HP blocks go back to their own pools first, so they do not stay attached to the enemy
        /// object when it is pooled under its asset name.
        /// </summary>
        public void Unspawn()
        {
            var allBlock = GetComponentsInChildren<Transform>();
            foreach (var item in allBlock)
            {
                if (item.tag == "hpBlock")
                    DeleteHpBlock(item);
            }
            GameEntry.MyObjectPool.Unspawn(this.enemyCfg.AssetName, this.gameObject);
        }
        /// <summary>
        /// Lifts the enemy to twice the world height to move it off screen while keeping its x;
        /// UnHide puts it back on the floor at the same x.
        /// </summary>
        public void Hide()
        {
            transform.position = new Vector3(this.transform.position.x, Globe.WorldHeight * 2);
        }
        public void UnHide()
        {
            transform.position = new Vector3(this.transform.position.x, Globe.posY_Floor);

        }
    }
}
