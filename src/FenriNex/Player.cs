/*
 * Controls the player character in a fight where enemies and flying items close in from a left
 * lane and a right lane. Attack is driven by the A/D keys or by outside callers. It checks the
 * cooldown and game state, then either hands the tap to one-on-one mode, fires a pre-attack skill,
 * or picks the nearest reachable target and dashes to it. The dash goes through the ready state,
 * and the hit lands only if that state still holds when the tween ends. StateToInjured weighs
 * blocking buffs, knockback against a rear enemy, HP loss and a one-second invulnerability window.
 * Awake hides the object, StateToInit rebuilds HP, skin, skills and slots, and StateToStart shows
 * it. The int stateNow, shared by all transitions, and timing from tweens, coroutines and Invoke
 * tie these steps together.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using UnityGameFramework.Runtime;
using System.Collections.Generic;
using GameFramework.DataTable;
using System.Linq;
using Spine.Unity;
using Spine;

namespace FenriNex
{
    /// <summary>
    /// Acts as the single scene player: Awake stores itself in Instance, and other code here reads
    /// reach through that static rather than through this.
    /// </summary>
    public class Player : PlayerBase
    {
        /// <summary>
        /// Replaced by whichever Player ran Awake last; GetAttackAbleEnemy measures reach with
        /// Instance.disAttak.
        /// </summary>
        public static Player Instance { get; private set; }
        /// <summary>
        /// While true, StateToInjured skips HP loss and the camera shake; set by IsTest during
        /// Awake and for one second after each damaging hit.
        /// </summary>
        internal bool isWudi;
        /// <summary>
        /// 是否测试模式
        /// </summary>
        public bool IsTest { get; set; }
        /// <summary>
        /// 攻击距离
        /// </summary>
        public float disAttak
        {
            get
            {
                // Base reach plus the extension; for example a base of 2 and an extension of 0.5
                // give 2.5. StateToInit resets the extension to 0.
                return Globe.DistancePlayerAttack + disAttak_Extend;
            }
        }
        /// <summary>
        /// 攻击距离修正
        /// </summary>
        public float disAttak_Extend { get; set; }
        /// <summary>
        /// Holds the target of the dash in progress, which is an Enemy from StateToAttackReady or a
        /// FlyItem from StateToAttackReady_Flyitem.
        /// </summary>
        public MonoBehaviour goAttackReady { get; set; }
        /// <summary>
        /// When null, melee hits deal base damage only; a WeaponType of 2 turns every attack into a
        /// throw. StateToInit clears it.
        /// </summary>
        public WeaponEquip weaponEquip;

        //-- 技能
        // 编队技能
        public Dictionary<string, List<Skill>> SkillList_Equip = new Dictionary<string, List<Skill>>();
        // 主动技能
        public List<Skill> SkillList_Active { get; set; } = new List<Skill>();
        //-- 技能槽位
        public bool[] SkillSlotUnlock { get; set; } = new bool[4];
        /// <summary>
        /// 装备技能
        /// </summary>
        public int[] SkillSlotEquip { get; set; } = new int[4];

        //-- 连击检测
        private int lastHit = 0;


        /// <summary>
        /// stateNow takes these values. The dash callbacks compare against STATE_ATTACK_READY, so
        /// any transition made during the dash cancels its hit.
        /// </summary>
        public const int STATE_INIT = 0;
        public const int STATE_IDLE = 1;
        public const int STATE_MOVE = 10;
        public const int STATE_ATTACK_READY = 20;
        public const int STATE_ATTACK = 21;
        public const int STATE_INJURED = 30;
        public const int STATE_DIE = 40;
        public const int STATE_HIDE = 50;

        /// <summary>
        /// Mirrors HP as text; rewritten on init, on each damaging hit and on recovery.
        /// </summary>
        [SerializeField]
        private TextMesh hpValue;
        /// <summary>
        /// Needs at least two entries: index 0 marks the left lane and index 1 the right, matching
        /// GetAttackAbleEnemy(i == 1) in Update.
        /// </summary>
        [SerializeField]
        public GameObject[] atk_bgs;
        /// <summary>
        /// Marker shown by WeiJiZhong_Show and hidden after 0.8 seconds or by WeiJiZhong_Clear.
        /// </summary>
        [SerializeField]
        private RectTransform weiJiZhong;

        //
        public bool IsFaceRight
        {
            get
            {
                // Facing comes from the sign of the skeleton's ScaleX; Attack flips that sign
                // toward the tapped side, and UseSlotSkill aims skills with it.
                return anim.skeleton.ScaleX > 0;
            }
        }


        //
        private float timeActionCd = 0f;

        /// <summary>
        /// base.Awake runs first, then this becomes Instance, and the object is hidden until
        /// StateToStart. IsTest is read only here to set isWudi, so setting it later does not grant
        /// invulnerability, though it still suppresses the camera shake on injury.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Instance = this;
            //
            if (IsTest)
            {
                isWudi = true;
            }
            //
            sizeX = Globe.PlayerSizeX;
            sizeY = Globe.PlayerSizeY;
            AssetName = "player_1";
            IsPlayer = true;
            gameObject.SetActive(false);
        }
        public override void Update()
        {
            base.Update();

            #region test攻击
            // Keyboard path into Attack, checked each frame alongside any other callers: A attacks
            // left and D attacks right.
            if (Input.GetKeyDown(KeyCode.A))
            {
                Attack(false);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                Attack(true);
            }
            #endregion
            //
            if (timeActionCd > 0)
            {
                // timeActionCd counts down the attack lockout and is clamped at zero; for example,
                // 0.1 left with a 0.16 frame gives -0.06, stored as 0.
                timeActionCd -= Time.deltaTime;
                if (timeActionCd < 0)
                {
                    timeActionCd = 0;
                }
            }

            //-- 攻击范围圈
            if (!GameController.Instance.isDanTiao)
            {
                // One indicator per lane, where i == 0 is the left lane and i == 1 is the right;
                // each is shown only while that lane has a reachable target.
                for (int i = 0; i < 2; i++)
                {
                    var emy = GetAttackAbleEnemy(i == 1);
                    if (emy == null)
                    {
                        atk_bgs[i].SetActive(false);
                    }
                    else
                    {
                        atk_bgs[i].SetActive(true);
                        float dis = Mathf.Abs(emy.transform.position.x - transform.position.x);
                        float rectW;
                        // Width is fixed at 1.25 inside the base reach; farther targets, which are
                        // reachable only through disAttak_Extend, scale with distance. For
                        // example, a distance of 3.27 gives 3.27 / 0.545 - 0.3 = 5.7.
                        if (dis <= Globe.DistancePlayerAttack)
                        {
                            rectW = 1.25f;
                        }
                        else
                        {
                            rectW = dis / 0.545f - 0.3f;
                        }

                        //
                        var rect = atk_bgs[i].GetComponent<RectTransform>();
                        // Only the width changes; the current height is kept.
                        rect.sizeDelta = new Vector2(rectW, rect.rect.height);
                    }
                }
            }
            else
            {
                // One-on-one mode hides both lane indicators.
                for (int i = 0; i < 2; i++)
                {
                    atk_bgs[i].SetActive(false);
                }
            }

            //-- 技能
            foreach (var skills in SkillList_Equip)
            {
                // Every equipped skill in every condition group is ticked each frame, whatever the
                // player's state.
                foreach (var skill in skills.Value)
                {
                    skill.Update();
                }
            }
            //
            if (weaponEquip != null)
            {
                // The weapon is ticked each frame while one is held.
                weaponEquip.Update();
            }
        }
        /// <summary>
        /// Order matters: cooldown, then game state, then the one-on-one route, which returns
        /// before facing is flipped. After the flip, a pre-attack skill may replace the whole
        /// attack. Only then is a target searched for, and the target type chooses between a throw,
        /// a fly item hit and a melee dash.
        /// </summary>
        public void Attack(bool isRightAtk)
        {
            //-- 攻击冷却判断
            if (timeActionCd > 0)
            {
                return;
            }
            //-- 状态判断
            if (!IsStateAttackAble())
            {
                return;
            }
            //
            if (GameController.Instance.isDanTiao)
            {
                if (DanTiao.Instance != null && DanTiao.Instance.isStart)
                {
                    DanTiao.Instance.playerAttack(isRightAtk);
                }
                // Returns even when one-on-one mode exists but has not started, so those taps are
                // dropped.
                return;
            }


            //-- 切换面部朝向
            if (isRightAtk)
            {
                // Multiplying by -1 flips direction and keeps the scale's magnitude; it only
                // happens when facing the other way.
                if (anim.skeleton.ScaleX < 0)
                {
                    anim.skeleton.ScaleX *= -1;
                }
            }
            else
            {
                if (anim.skeleton.ScaleX > 0)
                {
                    anim.skeleton.ScaleX *= -1;
                }
            }
            var skillUse = SelectUseSkill("atkBefore");
            // A skill of "OneSide" range under the "atkBefore" condition fires without any target
            // or range check and skips the normal attack.
            if (skillUse != null && skillUse.SkillCfg.UseRange == "OneSide")
            {
                StateToSkillAttack(isRightAtk, skillUse);
                return;
            }

            //-- 检测攻击距离
            var emyAttack = GetAttackAbleEnemy(isRightAtk);
            // Miss path: the combo ends and 0.26 seconds of lockout are added. If the nearest
            // enemy on that side is within half the world width, a miss is shown, 0.4 more is
            // added (0.66 in total) and that enemy is told to get ready to attack.
            if (emyAttack == null)
            {
                //
                LastHitNum_End();
                //
                timeActionCd += 0.26f;
                var goNearest = GameController.Instance.GetNearestEnemy(isRightAtk);
                if (goNearest != null && Mathf.Abs(goNearest.transform.position.x - transform.position.x) < Globe.WorldWidth / 2)
                {
                    GameForm.Instance.PlayMiss();
                    //
                    timeActionCd += 0.4f;
                    goNearest.StateToAttackReay();
                }
                StateToIdle();
                return;
            }
            //
            if (isRightAtk)
            {
                // Tap effects start by name before any branch below, so they play for every
                // outcome that follows.
                StartCoroutine("RightAtk");
            }
            else
            {
                StartCoroutine("LeftAtk");
            }
            //-- 切换状态
            if (weaponEquip != null && weaponEquip.WeaponCfg.WeaponType == 2)
            {
                StateToFlyitemAttack(isRightAtk, emyAttack);
                return;
            }
            //
            if (emyAttack is FlyItem)
            {
                //FlyItem去子弹中
                StateToAttackReady_Flyitem(isRightAtk, (FlyItem)emyAttack);
                return;
            }
            // GetAttackAbleEnemy only returns an Enemy or a FlyItem, so once the FlyItem case has
            // returned, this target is an Enemy.
            var emy = emyAttack as Enemy;
            // A foe switching sides is not attacked at all, but the side tap effect above has already
            // started.
            if (emy.stateNow == Enemy.STATE_SWITCH_SIDE)
            {
                return;
            }
            //
            if (weiJiZhong.gameObject.activeSelf)
            {
                // Any miss marker still shown is cleared before the melee dash starts.
                WeiJiZhong_Clear();
            }
            //
            StateToAttackReady(isRightAtk, emy);
        }

        private IEnumerator RightAtk()
        {
            // Moves the right tap effect to the mouse position, grows it to 2, then shrinks it
            // away after 0.15 seconds; it uses the mouse position even when the A/D keys triggered
            // the attack.
            GameForm.Instance.rightEffect.DOMove(Input.mousePosition, 0.1f);
            GameForm.Instance.rightEffect.DOScale(2f, 0.3f);
            yield return new WaitForSeconds(0.15f);
            GameForm.Instance.rightEffect.DOScale(0f, 0.3f);
        }
        private IEnumerator LeftAtk()
        {
            // Same as RightAtk with shorter timings: grows over 0.2, waits 0.1 and shrinks over
            // 0.2.
            GameForm.Instance.leftEffect.DOMove(Input.mousePosition, 0.1f);
            GameForm.Instance.leftEffect.DOScale(2f, 0.2f);
            yield return new WaitForSeconds(0.1f);
            GameForm.Instance.leftEffect.DOScale(0f, 0.2f);
        }
        /// <summary>
        /// 角色进入到攻击预备状态
        /// </summary>
        /// <param name="isRightAtk"></param>
        public void StateToAttackReady(bool isRightAtk, Enemy emyAttack)
        {
            // Entering the ready state cancels pending Invoke calls, such as the idle scheduled by
            // a fly item hit, and kills running tweens on the transform, so any earlier dash or
            // knockback stops here.
            stateNow = STATE_ATTACK_READY;
            goAttackReady = emyAttack;
            //
            CancelInvoke();
            transform.DOKill();
            // The end point sits DistanceAnimAttack on the player's side of the enemy: attacking
            // right places the player to its left. The whole Vector3 is copied, so the player also
            // takes the enemy's y and z.
            var endValue = emyAttack.transform.position + (isRightAtk ? Vector3.left : Vector3.right) * Globe.DistanceAnimAttack;
            float dis = Mathf.Abs(endValue.x - transform.position.x);
            //
            if (dis < Globe.DistanceAnimAttack && !IsOnAire)
            {
                transform.position = endValue;
                StateToAttack(emyAttack);
                return;
            }
            // The value serves as the tween duration, distance / 20 clamped to 0.04 to 0.2
            // seconds. For example, 2 units take 0.1 s, 10 units are capped at 0.2 s, and 0.5
            // units rise to 0.04 s.
            float speed = dis / 20f;
            if (speed < 0.04f)
            {
                speed = 0.04f;
            }
            else if (speed > 0.2f)
            {
                speed = 0.2f;
            }

            transform.DOMove(endValue, speed).SetEase(Ease.Linear).OnComplete(() =>
            {
                // The hit lands only if nothing, such as an injury, changed the state during the
                // dash.
                if (stateNow == STATE_ATTACK_READY)
                {
                    StateToAttack(emyAttack);
                }
            });
        }
        /// <summary>
        /// 角色进入到攻击进行状态
        /// </summary>
        /// <param name="emyAttack"></param>
        void StateToAttack(Enemy emyAttack)
        {
            // The first BuffAttackDis found is consumed on every strike. A boss hit outside
            // one-on-one mode starts that mode instead of dealing damage here.
            stateNow = STATE_ATTACK;
            //
            var attackBuff = BuffList.FirstOrDefault(a => a is BuffAttackDis) as BuffAttackDis;
            if (attackBuff != null)
            {
                attackBuff.Use();
            }
            //
            if (!GameController.Instance.isDanTiao && emyAttack.enemyCfg.IsBoss)
            {
                //
                emyAttack.timeScale = 1;
                // The boss's timeScale is reset to 1 before the controller takes over the duel.
                GameController.Instance.DanTiaoStart(emyAttack);
            }
            else
            {
                PlayAnim("atk");
                //
                Utils.DelayAction_ByCo(this, () =>
                {
                    // Damage starts at 1, adds the AttackForce buff's AddNum and the weapon's
                    // AddDamageVal; for example, 1 + 2 + 1 = 4. The loop does not break, so when
                    // several buffs share a type, the last one in BuffList is used.
                    int damageVal = 1;
                    BuffSuckHP buffSuck = null;
                    BuffAttackForce buffForce = null;
                    foreach (var buff in BuffList)
                    {
                        if (buff.BuffType == FightEffectType.SuckHpBuff)
                        {
                            buffSuck = buff as BuffSuckHP;
                        }
                        else if (buff.BuffType == FightEffectType.AttackForce)
                        {
                            buffForce = buff as BuffAttackForce;
                        }
                    }
                    if (buffForce != null)
                    {
                        buffForce.Use();
                        damageVal += buffForce.AddNum;
                    }
                    if (weaponEquip != null)
                    {
                        if (weaponEquip.WeaponCfg.AddDamageVal > 0)
                        {
                            damageVal += weaponEquip.WeaponCfg.AddDamageVal;
                        }
                        // The weapon is used on every melee hit, even when it adds no damage.
                        weaponEquip.Use();
                    }
                    emyAttack.StateToInjured(damageVal);
                    if (buffSuck != null)
                    {
                        // A SuckHpBuff heals 1 HP after the damage is applied and is then
                        // consumed.
                        RecoveryHP(1);
                        buffSuck.Use();
                    }
                });
                //
                Utils.DelayAction_ByTweener(transform, 1f, () =>
                {
                    // Returns to idle one second after the strike began.
                    StateToIdle();
                });
                //-- 添加连击计算
                LastHitNum_Add();
                //-- 播放特效
                PlayEffect_Attack(emyAttack, true);
            }
        }
        /// <summary>
        /// 角色进入到飞行道具攻击状态
        /// </summary>
        void StateToFlyitemAttack(bool isRightAtk, MonoBehaviour emyAttack)
        {
            // Without a weapon the attack falls back to the melee dash.
            if (weaponEquip == null)
            {
                StateToAttackReady(isRightAtk, (Enemy)emyAttack);
                return;
            }
            //
            stateNow = STATE_ATTACK;
            //
            var attackBuff = BuffList.FirstOrDefault(a => a is BuffAttackDis) as BuffAttackDis;
            if (attackBuff != null)
            {
                attackBuff.Use();
            }
            //
            // 使用飞刀/石头 武器，执行下
            if (weaponEquip.LeftUseCount == 1)
            {
                // A LeftUseCount of 1 picks the alternate throw animation and FlyitemId1; any
                // other count uses FlyitemId2.
                PlayAnim("atk", false, null, "ani_throw3");
            }
            else
            {
                PlayAnim("atk");
            }
            if (weaponEquip != null)
            {
                // The item id and damage are read before weaponEquip.Use is called, so they
                // reflect the weapon as it was at the moment of the throw.
                var flyitemId = weaponEquip.LeftUseCount == 1 ? weaponEquip.WeaponCfg.FlyitemId1 : weaponEquip.WeaponCfg.FlyitemId2;
                //
                int damageVal = weaponEquip.WeaponCfg.AddDamageVal;
                //
                weaponEquip.Use();
                Utils.DelayAction_ByCo(this, () =>
                {
                    // The thrown item carries only the weapon's AddDamageVal, without the base 1
                    // or any AttackForce buff, and spawns after the delay.
                    GameController.Instance.BornFlyitem(flyitemId, this, isRightAtk, 0, damageVal);
                });
            }
            //
            Utils.DelayAction_ByTweener(transform, 0.5f, () =>
            {
                // Throws free the player after 0.5 seconds, half the melee recovery.
                StateToIdle();
            });
        }
        /// <summary>
        /// 角色进入技能攻击状态
        /// </summary>
        /// <param name="isRightAtk"></param>
        void StateToSkillAttack(bool isRightAtk, Skill skUse)
        {
            // Skill attacks check no target or range: they stop movement tweens, play the skill's
            // animation, apply the skill toward the given side and return to idle after
            // PlayingPauseTime.
            stateNow = STATE_ATTACK;
            //
            transform.DOKill();
            //
            var animName = skUse.SkillCfg.PlayerAnim;
            var pauseTime = skUse.SkillCfg.PlayingPauseTime;
            PlayAnim("atk", false, null, animName);

            skUse.Use(isRightAtk);
            ////
            Utils.DelayAction_ByTweener(transform, pauseTime, () =>
            {
                StateToIdle();
            });
        }
        //
        public void StateToInjured(Enemy emy)
        {
            //
            if (HP <= 0) return;
            //
            stateNow = STATE_INJURED;
            //
            BuffFightBack buffFightBack = null;
            // Priority: a FightBack buff is used when the attacker is known, otherwise a Shield
            // buff, and otherwise the hit counts. Both buffs bypass knockback, combo reset and HP
            // loss, and the first buff of each type found in BuffList is the one used.
            BuffShield buffShield = null;
            foreach (var buff in BuffList)
            {
                if(buffShield == null && buff is BuffShield)
                {
                    buffShield = buff as BuffShield;
                }
                if (buffFightBack == null && buff is BuffFightBack)
                {
                    buffFightBack = buff as BuffFightBack;
                }
            }
            //
            if (emy != null && buffFightBack != null)
            {
                buffFightBack.Use();
                Utils.DelayAction_ByCo(this, () =>
                {
                    // Retaliation deals 1 damage to the attacker after a delay.
                    emy.StateToInjured(1);
                });
            }
            //
            else if (buffShield != null)
            {
                buffShield.Use();
            }
            else
            {
                //
                if (emy != null && !GameController.Instance.isDanTiao)
                {
                    //--模拟打击感
                    var emyList = GameController.Instance.enemyList[emy.isRightPos ? 0 : 1];
                    // Knockback pushes the player DistanceEnemyAttack away from the attacker; for
                    // example, x = 0 hit from the right with a distance of 1 gives -1.
                    float endValue = transform.position.x + Globe.DistanceEnemyAttack * (emy.isRightPos ? -1 : 1);
                    /// 判断是否有后置挡板
                    /// 如果有需要计算，重置位移位置
                    Enemy emyBack = null;
                    if (emyList.Count > 0)
                    {
                        // 后排敌人
                        emyBack = emyList[0];
                        //
                        if (emyBack.isRightPos)
                        {
                            // 敌人防止玩家
                            // 敌人处于右侧
                            if (endValue >= emyBack.transform.position.x - emyBack.sizeX / 2 - sizeX / 2)
                            {
                                // Keeps the two bodies half a width each apart; for example, a
                                // blocker at 1.5 with sizeX 1 and a player sizeX of 1 cap the end
                                // point at 1.5 - 0.5 - 0.5 = 0.5.
                                endValue = emyBack.transform.position.x - emyBack.sizeX / 2 - sizeX / 2;
                            }
                        }
                        else
                        {
                            // 敌人处于左侧
                            if (endValue < emyBack.transform.position.x + emyBack.sizeX / 2 + sizeX / 2)
                            {
                                // Mirror case for a blocker on the left: with the blocker at -1.5,
                                // the end point may not fall below -0.5, so -1 becomes -0.5.
                                endValue = emyBack.transform.position.x + emyBack.sizeX / 2 + sizeX / 2;
                            }
                        }
                    }
                    // No tween when the clamp removed all movement or pushed the end point back
                    // toward the attacker.
                    if (endValue != transform.position.x  // 存在位移距离修正
                        && ((emy.isRightPos && endValue < transform.position.x) || (!emy.isRightPos && endValue > transform.position.x))) // 击退方向一致
                    {
                        // OutBack overshoots, and the blocker may move during the 0.2 s, so each
                        // update recomputes the limit from the blocker's current position. If the
                        // end point now overlaps it, the tween is killed and the player stays
                        // where they are.
                        transform.DOMoveX(endValue, 0.2f).SetEase(Ease.OutBack).OnUpdate(() =>
                        {
                            if (emyBack == null)
                            {
                                return;
                            }
                            if (emyBack.isRightPos)
                            {
                                // 敌人防止玩家
                                // 敌人处于右侧
                                if (endValue >= emyBack.transform.position.x - emyBack.sizeX / 2 - sizeX / 2)
                                {
                                    transform.DOKill();
                                    endValue = emyBack.transform.position.x - emyBack.sizeX / 2 - sizeX / 2;
                                }
                            }
                            else
                            {
                                // 敌人处于左侧
                                if (endValue < emyBack.transform.position.x + emyBack.sizeX / 2 + sizeX / 2)
                                {
                                    transform.DOKill();
                                    endValue = emyBack.transform.position.x + emyBack.sizeX / 2 + sizeX / 2;
                                }
                            }
                        });
                    }
                }
                //
                PlayAnim("inj", false);
                PlayAnim("idle", true);
                //-- 播放特效
                if (emy != null)
                {
                    PlayEffect_Attack(emy, false);
                }
                //
                LastHitNum_End();
                //
                if (!IsTest && emy != null && !GameController.Instance.isDanTiao && !isWudi)
                {
                    GameCamera.Instance.ShakeStart_Injured(emy.isRightPos, 0.2f, 20);
                }
                //
                if (timeActionCd > 0)
                {
                    // A hit clears any attack lockout so the player can respond at once.
                    timeActionCd = 0;
                }
                if (!isWudi)
                {
                    // Each damaging hit costs 1 HP and 1 round point. Reaching 0 goes to
                    // StateToDie and skips the buff below; otherwise the player is invulnerable
                    // for one second.
                    HP--;
                    GameController.Instance.ChangePointRound(-1);
                    hpValue.text = HP.ToString();
                    GameForm.Instance.HPLess(HP);
                    if (HP <= 0)
                    {
                        StateToDie();
                        return;
                    }
                    else
                    {
                        isWudi = true;
                        StartCoroutine("WuDi");
                    }
                }
                //-- 附加攻击距离buff
                if (!GameController.Instance.isDanTiao)
                {
                    // Outside one-on-one mode, every hit that passes the buff checks adds a new
                    // attack distance buff, even during invulnerability.
                    BuffAttackDis buff = new BuffAttackDis(11f);
                    AddAndStartBuff(buff);
                }
            }
        }
        private IEnumerator WuDi()
        {
            // Ends the invulnerability window one second after it began.
            yield return new WaitForSeconds(1);
            isWudi = false;
        }
        /// <summary>
        /// 初始化状态
        /// </summary>
        public void StateToInit()
        {
            // Must run before StateToStart. HPMax is set before HP is filled, the skin comes from
            // the saved avatar setting, and skills and slots are rebuilt from saved progress.
            stateNow = STATE_INIT;
            disAttak_Extend = 0;
            InitDataBase();
            //
            if (weaponEquip != null)
            {
                weaponEquip = null;
            }
            HPMax = Globe.ConstDefine.InitPlayerHP;
            //
            var avatarId = SettingUtility.GetAvatarId();
            var avatarInfo = GameEntry.DataTable.GetAvatarCfg(avatarId);
            anim.skeleton.SetSkin(avatarInfo.Skin);
            HP = HPMax;
            hpValue.text = HP.ToString();
            //
            GameForm.Instance.ShowHPInfo(HP, HPMax);
            //-- 技能
            //
            SkillList_Equip.Clear();
            SkillList_Active.Clear();
            var skillIDsLearned = SettingUtility.GetSkillList_Learned();
            foreach (int skillId in skillIDsLearned)
            {
                var lv = SettingUtility.GetSkillLevel_Learned(skillId);
                if (lv > 0)
                {
                    var skill = new Skill(skillId, lv);
                    // The Condition key is created for every learned skill, not just type 3;
                    // EquipSlotSkill relies on this when it indexes the dictionary with an active
                    // skill's Condition.
                    if (!SkillList_Equip.ContainsKey(skill.SkillCfg.Condition))
                    {
                        SkillList_Equip[skill.SkillCfg.Condition] = new List<Skill>();
                    }
                    // Type 3 skills are equipped into their condition group; all other types go to
                    // the active list used by slots and drops.
                    if (skill.SkillCfg.SkillType == 3)
                    {
                        SkillList_Equip[skill.SkillCfg.Condition].Add(skill);
                    }
                    else
                    {
                        SkillList_Active.Add(skill);
                    }
                }
            }
            //-- 技能槽位
            for (int i = 0; i < 4; i++)
            {
                // Slot unlocks come from saved settings, and every slot starts empty (0) each
                // round.
                SkillSlotUnlock[i] = SettingUtility.IsUnlockSkillSlot(i);
                SkillSlotEquip[i] = 0;
            }
            GameForm.Instance.InitSkillSlot();
        }
        public void StateToStart()
        {
            gameObject.SetActive(true);
            // Shows the object, plays the entry animation and allows idle after 0.3 seconds; until
            // then stateNow keeps its previous value.
            PlayAnim("show", false);
            Utils.DelayAction_ByTweener(transform, 0.3f, () =>
            {
                stateNow = STATE_IDLE;
            });
        }
        public void StateToIdle()
        {
            stateNow = STATE_IDLE;
            PlayAnim("idle");
            //-- 添加连击计算归零计时器
            if (lastHit > 0)
            {
                // Every idle entry with a live combo schedules a reset one second later; the reset
                // is not skipped if new hits arrive before it fires.
                Utils.DelayAction_ByTweener(transform, 1, () =>
                {
                    LastHitNum_End();
                });
            }
            //
            if (IsOnAire)
            {
                // An airborne player drops to the floor height over 0.4 seconds.
                transform.DOMoveY(Globe.posY_Floor, 0.4f);
            }
        }
        public void StateToDie()
        {
            stateNow = STATE_DIE;
            // Plays the death animation and reports a lost round to the controller.
            PlayAnim("die");
            //
            GameController.Instance.State2End(false);
        }

        /// <summary>
        /// 角色进入到远程子弹攻击预备状态
        /// </summary>
        /// <param name="isRightAtk"></param>
        public void StateToAttackReady_Flyitem(bool isRightAtk, FlyItem flyitem)
        {
            // Same dash as StateToAttackReady, but the end point keeps the player's own y and z
            // and stops DistanceAnimAttack short of the fly item on the x axis.
            stateNow = STATE_ATTACK_READY;
            goAttackReady = flyitem;
            //
            CancelInvoke();
            transform.DOKill();

            var endValue = new Vector3(flyitem.transform.position.x + Globe.DistanceAnimAttack * (isRightAtk ? -1 : 1), transform.position.y, transform.position.z);
            float dis = Mathf.Abs(endValue.x - transform.position.x);
            //
            if (dis < Globe.DistanceAnimAttack && !IsOnAire)
            {
                transform.position = endValue;
                StateToAttack_Flyitem(flyitem);
                return;
            }
            float speed = dis / 20f;
            if (speed < 0.04f)
            {
                speed = 0.04f;
            }
            else if (speed > 0.2f)
            {
                speed = 0.2f;
            }

            transform.DOMove(endValue, speed).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (stateNow == STATE_ATTACK_READY)
                {
                    StateToAttack_Flyitem(flyitem);
                }
            });
        }
        /// <summary>
        /// 角色进入到远程子弹攻击进行状态
        /// </summary>
        /// <param name="flyitem"></param>
        public void StateToAttack_Flyitem(FlyItem flyitem)
        {
            stateNow = STATE_ATTACK;
            //
            var attackBuff = BuffList.FirstOrDefault(a => a is BuffAttackDis) as BuffAttackDis;
            if (attackBuff != null)
            {
                attackBuff.Use();
            }
            // FlyItemEffect 3 replaces the attack animation with a blink: alpha fades to 0 and
            // back, 0.3 seconds each way.
            if (flyitem.FlyItemEffect == 3)
            {
                DOTween.To(() => anim.skeleton.A, x => anim.skeleton.A = x, 0, 0.3f).SetLoops(2, LoopType.Yoyo);// 闪烁
            }
            else
            {
                PlayAnim("atk");
            }
            flyitem.Injured();
            // Idle is scheduled with Invoke, so the CancelInvoke in the ready methods drops it
            // when a new dash begins within 0.5 seconds.
            Invoke("StateToIdle", 0.5f);
            LastHitNum_Add();
        }
        /// <summary>
        /// 获取可攻击敌人
        /// </summary>
        /// <param name="isRightPos"></param>
        /// <returns></returns>
        MonoBehaviour GetAttackAbleEnemy(bool isRightPos)
        {
            // Lane list index 1 is the right lane and 0 the left. A fly item qualifies when it
            // moves toward the player, has not hit the player, lies on the chosen side and is
            // within reach; the first match in list order is taken, not the nearest.
            var emyList = GameController.Instance.enemyList[isRightPos ? 1 : 0];
            Enemy emyAttack = null;
            FlyItem flyitemAttack = null;

            var flyitemList = GameController.Instance.FlyItemList;
            foreach (var f in flyitemList)
            {
                if (isRightPos != f.IsRightFly && f.IsPlayers == false) //-- 飞行方向一致&&未打到玩家
                {
                    if ((isRightPos && f.transform.position.x > transform.position.x) || (!isRightPos && f.transform.position.x < transform.position.x))
                    {
                        //-- 距离够
                        var dis = Mathf.Abs(f.transform.position.x - transform.position.x);
                        if (dis <= Instance.disAttak)
                        {
                            flyitemAttack = f;
                            break;
                        }
                    }
                }
            }
            for (int i = 0; i < emyList.Count; i++)
            {
                var emy = emyList[i];
                // The first living enemy in list order within reach wins; enemies flagged
                // isEnemy_FlyItem are skipped.
                if (emy.HP > 0 && !emy.isEnemy_FlyItem && Mathf.Abs(emy.transform.position.x - transform.position.x) <= Instance.disAttak)
                {
                    emyAttack = emy;
                    break;
                }
            }

            //判断
            if (emyAttack == null && flyitemAttack == null) { return null; }
            if (emyAttack == null && flyitemAttack != null) { return flyitemAttack; }
            if (emyAttack != null && flyitemAttack == null) { return emyAttack; }
            // With both candidates, the one closer to the player wins: on the right the smaller x,
            // on the left the larger. For example, an enemy at 3 and an item at 2 on the right
            // return the item.
            if (isRightPos)
            {
                return emyAttack.transform.position.x < flyitemAttack.transform.position.x ? emyAttack : flyitemAttack;
            }
            else
            {
                return emyAttack.transform.position.x > flyitemAttack.transform.position.x ? emyAttack : flyitemAttack;
            }

        }
        /// <summary>
        /// 未击中出现
        /// </summary>
        /// <param name="isRightAtk"></param>
        private void WeiJiZhong_Show(bool isRightAtk)
        {
            weiJiZhong.gameObject.SetActive(true);
            // Places the marker 0.87 units toward the tapped side. The earlier tweens on it are
            // killed first so a previous hide timer cannot hide the new marker early.
            weiJiZhong.localPosition = new Vector3((isRightAtk ? 1 : -1) * 0.87f, 0, 0);
            weiJiZhong.DOKill();
            Utils.DelayAction_ByTweener(weiJiZhong, 0.8f, () =>
            {
                weiJiZhong.gameObject.SetActive(false);
            });

            //
            SoundExtension.PlaySound(GameEntry.Sound, 1019);
            //
            GameForm.Instance.TipsShow("攻击距离不足", 1.8f);
        }
        /// <summary>
        /// 未击中隐藏
        /// </summary>
        private void WeiJiZhong_Clear()
        {
            // Does nothing if the marker is hidden; otherwise stops its timer, hides it and clears
            // the tips node that also shows the combo count.
            if (!weiJiZhong.gameObject.activeSelf)
            {
                return;
            }
            //
            weiJiZhong.DOKill();
            weiJiZhong.gameObject.SetActive(false);
            //
            GameForm.Instance.TipsNodeClear();
        }

         

        public void RecoveryHP(int addNum)
        {
            // No-op at full HP; otherwise the gain is clamped to the missing amount. For example,
            // HP 2 of 3 with addNum 5 adds 1 and shows "HP+1".
            if (HP >= HPMax)
            {
                return;
            }
            if (HP + addNum > HPMax)
            {
                addNum = HPMax - HP;
            }
            var syH = HP;
            HP += addNum;
            hpValue.text = HP.ToString();
            //
            GameForm.Instance.HPAdd(syH, HP);
            //
            GameForm.Instance.TipsShow("HP+" + addNum, 1);

        }

        void PlayEffect_Attack(Enemy emy, bool isByAttack)
        {
            //
            if (emy.enemyCfg.IsSwitchSide) { return; }
            //
            var eftType = isByAttack ? "atk" : "inj";
            // An attack effect faces the enemy and sits one player width toward it at half the
            // renderer's height; an injury effect faces away from the attacker at the player's
            // center height.
            var isEffterRight = isByAttack ? emy.isRightPos : !emy.isRightPos;
            Vector3 pos;
            var sizeTarget = GetComponent<Renderer>().bounds.size;
            if (isByAttack)
            {
                pos = transform.position + new Vector3(sizeX * (emy.isRightPos ? 1 : -1), sizeTarget.y * 0.5f);
            }
            else
            {
                pos = transform.position + new Vector3(0, sizeTarget.y * 0.5f);
            }
            PlayEffectAnim(eftType, isEffterRight, pos);
        }
        public void PlayEffectAnim(string eftType, bool isEftRight, Vector3 pos, Action<string, SkeletonAnimation> actionComplete = null)
        {
            //-- 查找id
            DRAttackEffectAnim eftCfg = null;
            var dt = GameEntry.DataTable.GetDataTable<DRAttackEffectAnim>();
            List<DRAttackEffectAnim> list = new List<DRAttackEffectAnim>();
            dt.GetDataRows(a => a.EftType == eftType, list);
            if (list.Count > 0)
            {
                // One matching row is picked at random; with no row for the type, a warning is
                // logged and nothing spawns.
                eftCfg = Utils.RandAttackEffectAnim(list, true);
            }
            if (eftCfg == null)
            {
                Log.Warning("找不到配置的特效" + eftType);
                return;
            }

            //
            var spName = "AttackEffectAnim_" + eftCfg.AssetName;
            // Pool key is per effect asset, so objects of one asset are reused across hits.
            GameEntry.MyObjectPool.Spawn_Async(spName
                , AssetUtility.GetEntityEffectAsset(eftCfg.AssetName)
                , (obj, isFirst) =>
                {
                    var animEft = obj.GetOrAddComponent<SkeletonAnimation>();
                    if (isFirst)
                    {
                        // The completion handler is attached only on first spawn so a reused
                        // object does not collect extra handlers; it returns non-looping effects
                        // to the pool, while looping ones stay out until released elsewhere.
                        animEft.state.Complete += (TrackEntry trackEntry) =>
                        {
                            //
                            if (!animEft.state.GetCurrent(0).Loop)
                            {
                                GameEntry.MyObjectPool.Unspawn(spName, obj);
                            }
                        };
                    }
                    animEft.state.SetAnimation(0, eftCfg.AnimName, eftCfg.IsLoop);
                    //
                    animEft.skeleton.ScaleX = eftCfg.Scale * (isEftRight ? 1 : -1);
                    animEft.skeleton.ScaleY = eftCfg.Scale;
                    //
                    if (eftCfg.IsFullScreen)
                    {
                        // Full-screen effects anchor at the screen's horizontal middle, 60% of the
                        // way up, instead of at pos.
                        Vector3 posEft = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.6f));
                        animEft.transform.position = new Vector3(posEft.x + (isEftRight ? 1 : -1) * eftCfg.OffsetX, posEft.y + eftCfg.OffsetY, 0);
                    }
                    else
                    {
                        animEft.transform.position = new Vector3(pos.x + (isEftRight ? 1 : -1) * eftCfg.OffsetX, pos.y + eftCfg.OffsetY, 0);
                    }
                    //
                    if (actionComplete != null)
                    {
                        // actionComplete runs as soon as the effect is placed, not when its
                        // animation ends.
                        actionComplete(spName, animEft);
                    }
                }
                , null);
        }
        //
        bool IsStateAttackAble()
        {
            //-- 播放中，不可攻击
            if (GameController.Instance.IsPlayingEffect())
            {
                // Attacks are blocked while the controller plays an effect or is not in the Gaming
                // state; the player's own stateNow is not checked.
                return false;
            }
            if (GameController.Instance.stateNow != GameController.GameState.Gaming)
            {
                return false;
            }
            //
            return true;
        }
        //
        void LastHitNum_Add(int addNum = 1)
        {
            // Hits are counted in one-on-one mode too, but the counter shows only outside it and
            // from the fourth hit on.
            lastHit += addNum;
            //
            if (GameController.Instance.isDanTiao) return;
            //
            if (lastHit > 3)
            {
                //
                GameForm.Instance.TipsNodeShow_LastHitNum(lastHit);
            }
        }
        void LastHitNum_End()
        {
            // Resets the combo and clears the shared tips node.
            lastHit = 0;
            //
            GameForm.Instance.TipsNodeClear();
        }

        /// <summary>
        /// 处理技能掉落
        /// </summary>
        public void HandleFallSkill(Enemy emy)
        {
            //-- 检查空的可用槽位
            int slotNo = -1;
            // Takes the first unlocked slot holding 0, since 0 marks an empty slot; with none
            // free, nothing drops.
            for (int i = 0; i < SkillSlotUnlock.Length; i++)
            {
                bool isUnlock = SkillSlotUnlock[i];
                if (isUnlock && SkillSlotEquip[i] == 0)
                {
                    slotNo = i;
                    break;
                }
            }
            if (slotNo == -1)
            {
                return;
            }
            //-- 随机可用技能
            foreach (var sk in Utils.RandomSortList(SkillList_Active))
            {
                // Active skills are tried in shuffled order; the first one that passes
                // CheckUseRandomAble and is not already in any slot is assigned and flown from the
                // enemy's position.
                if (sk.CheckUseRandomAble() && !SkillSlotEquip.Contains(sk.SkillId))
                {
                    SkillSlotEquip[slotNo] = sk.SkillId;
                    GameForm.Instance.SkillFlyToSlot(sk.SkillId, slotNo, emy.transform.position);
                    return;
                }
            }

        }

        /// <summary>
        /// 装备技能
        /// </summary>
        /// <param name="skillId"></param>
        public void EquipSlotSkill(int skillId)
        {
            // Equips an active skill into its condition group. OnClose is called on any existing
            // instance with the same id, and a fresh instance at the same level is appended.
            var skillInfo = SkillList_Active.FirstOrDefault(a => a.SkillCfg.Id == skillId);
            if (skillInfo != null)
            {
                //-- 删除旧的技能
                var lst = SkillList_Equip[skillInfo.SkillCfg.Condition];
                var sk = lst.FirstOrDefault(a => a.SkillCfg.Id == skillInfo.SkillCfg.Id);
                //
                if (sk != null)
                {
                    sk.OnClose();
                }
                //-- 添加新的
                sk = new Skill(skillId, skillInfo.Level);
                lst.Add(sk);
            }
        }
        /// <summary>
        /// 使用槽位技能
        /// </summary>
        /// <param name="slotNO"></param>
        public void UseSlotSkill(int slotNO)
        {
            // A slot value of 0 means empty. The sound id is derived from the skill id; for
            // example, skill 3 plays 1000 + 3 + 6 = 1009.
            var skillId = SkillSlotEquip[slotNO];
            if (skillId > 0)
            {
                //-- 技能音效
                SoundExtension.PlaySound(GameEntry.Sound, 1000 + skillId + 6);

                //
                SkillSlotEquip[slotNO] = 0;
                // The slot is emptied before the skill runs, so each slotted skill is used once.
                GameForm.Instance.ClearSkillSlot(slotNO);
                //
                var skillInfo = SkillList_Active.FirstOrDefault(a => a.SkillId == skillId);
                if (skillInfo != null)
                {

                    // "Self" skills fire at once in the facing direction; "OneSide" skills are
                    // equipped into their condition group for Attack to pick up later; any other
                    // range runs a skill attack now.
                    if (skillInfo.SkillCfg.UseRange == "Self")
                    {
                        skillInfo.Use(IsFaceRight);

                    }
                    else if (skillInfo.SkillCfg.UseRange == "OneSide")
                    {
                        EquipSlotSkill(skillInfo.SkillId);
                    }
                    else
                    {
                        StateToSkillAttack(IsFaceRight, skillInfo);
                    }
                }
            }
        }

        /// <summary>
        /// 挑选技能
        /// </summary>
        /// <param name="skillCondition"></param>
        /// <returns></returns>
        Skill SelectUseSkill(string skillCondition)
        {
            //-- 单挑时，不触发技能
            if (GameController.Instance.isDanTiao)
            {
                // Returns the first skill in the group in insertion order, or null when the group
                // is missing or empty.
                return null;
            }
            //
            if (SkillList_Equip.ContainsKey(skillCondition))
            {
                var lst = SkillList_Equip[skillCondition];
                foreach (var se in lst)
                {
                    return se;
                }
            }
            //
            return null;
        }
    }
}
