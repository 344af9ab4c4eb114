/*
 * Builds a skill from its DRSkill row and level by parsing the effect string and applying the
 * level bonus to chance, use count, keep time or effect values. Update, called per frame, counts
 * down the cooldown and handles the HpOne, HpFull and HpChange conditions by reading
 * Player.Instance HP and widening its disAttak_Extend. Use shows the skill, then turns each effect
 * into delayed damage, enemy slow buffs, player buffs through AddPlayerBuff, or healing.
 * CheckUseRandomAble gates a use on cooldown, chance and use count. OnClose removes the skill from
 * Player.Instance.SkillList_Equip under its Condition key.
 */
using GameFramework.DataTable;
using System;
using System.Collections.Generic;
using UnityEngine;
using static FenriNex.Utils;

namespace FenriNex
{
    /// <summary>
    /// 技能
    /// </summary>
    public class Skill
    {
        /// <summary>
        /// 技能ID，用于FormExt的AddSkillAtk区分是不是同一个技能，如是同一个技能则AddUseCount
        /// </summary>
        public int SkillId { get { return SkillCfg.Id; } }
        /// <summary>
        /// 技能表数据
        /// </summary>
        public DRSkill SkillCfg { get; set; }
        /// <summary>
        /// 效果列表
        /// </summary>
        public List<FightEffectList> EftList { get; set; }
        /// <summary>
        /// 概率
        /// </summary>
        public float Gailv { get; set; }
        /// <summary>
        /// 使用次数
        /// </summary>
        public int UseCount { get; set; }
        /// <summary>
        /// 功能保持时间
        /// </summary>
        public float KeepTime { get; set; }
        /// <summary>
        /// 当前CD，CD按cd为-1计算，大于0倒数，当小于等于0后则尝试释放
        /// </summary>
        public float LeftColdTime { get; set; }
        /// <summary>
        /// 等级，3级升级1次，满级3次
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Holds the HP seen on the previous Update; starting at -1 makes the first Update treat HP
        /// as changed.
        /// </summary>
        private int LastHP = -1;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="skillId"></param>
        /// <param name="skillLv"></param>
        public Skill(int skillId, int skillLv)
        {
            SkillCfg = GameEntry.DataTable.GetSkillCfg(skillId);
            Level = skillLv;
            EftList = new List<FightEffectList>();
            // The format is "id,val#id,val": empty segments such as a trailing '#' are skipped,
            // and a missing value gives 0. For example, "3,5#7" yields (3,5) and (7,0). Invariant
            // culture makes '.' the decimal separator.
            var effectList = SkillCfg.FightEffectList.Split('#');
            foreach (var effect in effectList)
            {
                if (effect.Length == 0)
                    continue;
                var effect_Single = effect.Split(',');
                var effct = new FightEffectList()
                {
                    EftId = Convert.ToInt32(effect_Single[0]),
                    EftVal = effect_Single.Length <= 1 ? 0 : Convert.ToSingle(effect_Single[1], System.Globalization.CultureInfo.InvariantCulture)
                };
                EftList.Add(effct);
            }
            float val = 0;
            // The bonus is the level's entry in the comma list LvUpEftVal, at index level-1. For
            // example, "5,10,20" at level 2 gives 10; a list shorter than the level gives 0.
            if (skillLv > 0)
            {
                var lvUpList = SkillCfg.LvUpEftVal.Split(',');
                if (lvUpList.Length >= skillLv)
                    val = Convert.ToSingle(lvUpList[skillLv - 1], System.Globalization.CultureInfo.InvariantCulture);
            }
            Gailv = SkillCfg.InitGailv;
            UseCount = SkillCfg.UseCount;
            KeepTime = SkillCfg.KeepTime;
            // The bonus goes to exactly one field chosen by LvUpEftType, and an unmatched type
            // discards it.
            if (SkillCfg.LvUpEftType == "Gailv")
                Gailv += val;
            else if (SkillCfg.LvUpEftType == "UseCount")
                UseCount += (int)val;
            else if (SkillCfg.LvUpEftType == "KeepTime")
                KeepTime += val;
            else if (SkillCfg.LvUpEftType == "EftValue")
            {
                foreach (var eft in EftList)
                    eft.EftVal += val;
            }
            // Turns a zero count into -1, so CheckUseRandomAble, which rejects only 0, still
            // allows use.
            if (UseCount == 0) UseCount = -1;
        }

        public void OnClose()
        {
            Player.Instance.SkillList_Equip[SkillCfg.Condition].Remove(this);
        }
        /// <summary>
        /// condition为always的每帧刷新特定效果
        /// </summary>
        /// <returns>True-移除该技能</returns>
        public virtual bool Update()
        {
            // While the cooldown is positive it only ticks down; the HpOne check runs from the
            // next frame after it reaches zero or below.
            if (LeftColdTime > 0)//不管怎样，先cd时间
            {
                LeftColdTime -= Time.deltaTime;
            }
            else if (SkillCfg.Condition == "HpOne")
            {
                // Fires at exactly 1 HP, then sets a cooldown of 100000000 seconds, so in practice
                // it fires once.
                if (Player.Instance.HP == 1)
                {
                    Use();
                    LeftColdTime = 100000000f;
                    PlayEffectAnim_ByPlayerSelf();
                }
            }
            // HpFull and HpChange are checked every frame, whatever the cooldown.
            if (SkillCfg.Condition == "HpFull")
            {
                if (Player.Instance.HP >= Player.Instance.HPMax)
                {
                    // At full HP the reach is reapplied every frame, but the effect plays only
                    // when HP differs from the last frame, that is, on reaching full.
                    Use_WithUpdate();
                    if (LastHP != Player.Instance.HP)
                        PlayEffectAnim_ByPlayerSelf();
                }
            }else if (SkillCfg.Condition == "HpChange")
            {
                // The reach grows with missing HP and only ever raises disAttak_Extend. Example:
                // EftVal 0.5 with HPMax 5 and HP 3 gives 1.0.
                var hpLess = Player.Instance.HPMax - Player.Instance.HP;
                foreach (var eft in EftList)
                {
                    if (eft.EftId == (int)FightEffectType.AttackDistance)//对远程的距离扩大
                    {
                        var eftVal = eft.EftVal * hpLess;
                        if (eftVal > Player.Instance.disAttak_Extend)
                            Player.Instance.disAttak_Extend = eftVal;
                        if (hpLess > 0 && LastHP == Player.Instance.HPMax && LastHP != Player.Instance.HP)//如果是从满血变成半血的话，特效
                            PlayEffectAnim_ByPlayerSelf();
                    }
                }
            }
            if (LastHP != Player.Instance.HP)
                 LastHP = Player.Instance.HP;
            // Always returns false, so Update never asks for the skill to be removed.
            return false;
        }

        void Use_WithUpdate()
        {
            // Only AttackDistance effects are used here, raising the player's reach to the raw
            // EftVal.
            foreach (var eftList in EftList)
            {
                var eft = (FightEffectType)eftList.EftId;
                if (eft == FightEffectType.AttackDistance && eftList.EftVal > Player.Instance.disAttak_Extend)
                {
                    Player.Instance.disAttak_Extend = eftList.EftVal;
                }
            }
        }
        /// <summary>
        /// 使用技能
        /// </summary>
        /// <param name="isRightAtk">玩家是否朝向右边</param>
        public virtual void Use(bool isRightAtk = true)
        {
            // Presentation runs only when EffectAnimShow is 0. An "All" range places the effect at
            // the player's x with y 0; other ranges use the player's full position.
            if (SkillCfg.EffectAnimShow == 0)
            {
                if (SkillCfg.PlayingPauseTime > 0)
                    GameController.Instance.SetPlayingEffect(true, SkillCfg.PlayingPauseTime);
                GameForm.Instance.ShowSkillName(SkillCfg.Id);
                var effectPos = SkillCfg.UseRange == "All" ? new Vector3(Player.Instance.transform.position.x, 0) : Player.Instance.transform.position;
                Player.Instance.PlayEffectAnim(SkillCfg.AssetName, isRightAtk, effectPos);
                if (SkillCfg.Id == 6)
                    GameCamera.Instance.ShakeStart(1, 0.3f, 1);
                GameEntry.Sound.PlaySound(SkillCfg.EffectSound);
            }
            foreach (var eftList in EftList)
            {
                var eft = (FightEffectType)eftList.EftId;
                var eftVal = eftList.EftVal;
                switch (eft)
                {
                    case FightEffectType.DamageOneSide:
                    case FightEffectType.Damage:
                    case FightEffectType.DamageScreen:
                        // Damage is at least 1. It lands after EffectStartWait through a coroutine
                        // on the player, and the targets are gathered at that moment rather than
                        // at cast time.
                        if (eftVal <= 0)
                            eftVal = 1;
                        Utils.DelayAction_ByCo(Player.Instance, delegate ()
                        {
                            foreach (var enemy in GetEffectEnemyList(isRightAtk))
                                enemy.StateToInjured((int)eftVal);
                        }, SkillCfg.EffectStartWait);
                        break;
                    case FightEffectType.Slow:
                        // After PlayingPauseTime, each target gets its own BuffFrozenTime built
                        // from KeepTime and the effect value.
                        Utils.DelayAction_ByTweenerGlobe(SkillCfg.PlayingPauseTime, delegate ()
                        {
                            foreach (var enemy in GetEffectEnemyList(isRightAtk))
                            {
                                var buff = new BuffFrozenTime(KeepTime, eftVal);
                                enemy.AddAndStartBuff(buff);
                            }
                        });
                        break;
                    case FightEffectType.SuckHpBuff:
                        AddPlayerBuff(new BuffSuckHP(KeepTime, UseCount));
                        break;
                    case FightEffectType.AttackForce:
                        // AttackForce and AttackDistance truncate their value to int.
                        AddPlayerBuff(new BuffAttackForce(KeepTime, UseCount, (int)eftList.EftVal));
                        break;
                    case FightEffectType.DamageBackBuff:
                        AddPlayerBuff(new BuffFightBack(KeepTime, UseCount));
                        break;
                    case FightEffectType.Shield:
                        AddPlayerBuff(new BuffShield(KeepTime, UseCount));
                        break;
                    case FightEffectType.AttackDistance:
                        AddPlayerBuff(new BuffAttackDis(KeepTime, UseCount, (int)eftVal));
                        break;
                    case FightEffectType.RecoveryHP:
                        Player.Instance.RecoveryHP((int)eftVal);
                        break;
                }
            }
            // A OneSide skill removes itself from the equipped list after a single use.
            if (SkillCfg.UseRange == "OneSide")
                OnClose();
        }

        /// <summary>
        /// 获得特效能放到的对象
        /// </summary>
        /// <param name="isRightAtk">玩家的朝向</param>
        /// <returns></returns>
        List<Enemy> GetEffectEnemyList(bool isRightAtk)
        {
            List<Enemy> enemyList = new List<Enemy>();
            // enemyList has two sides, 0 and 1. OneSide skips side 0 when facing right and side 1
            // when facing left, so facing right hits only side 1; Single picks the same side. Dead
            // enemies and fly items are excluded, and any other UseRange returns an empty list.
            if (SkillCfg.UseRange == "All" || SkillCfg.UseRange == "OneSide")
            {
                for (int i = 0; i < 2; i++)
                    if (SkillCfg.UseRange == "OneSide" && (isRightAtk && i == 0 || !isRightAtk && i == 1))
                        continue;
                    else
                    {
                        foreach (var enemy in GameController.Instance.enemyList[i])
                            if (enemy.stateNow != Enemy.STATE_DIE && !enemy.isEnemy_FlyItem)//隐藏的敌人boss，没必要做这么高效的判断
                                enemyList.Add(enemy);
                    }
            }
            else if (SkillCfg.UseRange == "Single")
            {
                foreach (var enemy in GameController.Instance.enemyList[isRightAtk ? 1 : 0])
                    if (enemy.stateNow != Enemy.STATE_DIE && !enemy.isEnemy_FlyItem)//飞行物是无法接受技能Buff效果的
                        enemyList.Add(enemy);
                //暂定近距离只有半屏有效果
            }
            return enemyList;
        }


        void AddPlayerBuff(Buff buff)
        {
            // The buff is applied after PlayingPauseTime. Shields are not bound to the skill
            // config, and the "<AssetName>_buff" effect type is bound only when an attack effect
            // config exists for it.
            Utils.DelayAction_ByTweenerGlobe(SkillCfg.PlayingPauseTime, delegate ()
            {
                var buffEftType = SkillCfg.AssetName + "_buff";
                if (!(buff is BuffShield))
                    buff.Bind_SkillCfg = SkillCfg;
                if (GameEntry.DataTable.GetAttackEffectAnimCfg(buffEftType) != null)
                    buff.Bind_AttackEffectAnim_EftType = buffEftType;
                Player.Instance.AddAndStartBuff(buff);
            });
        }

        void PlayEffectAnim_ByPlayerSelf()
        {
            GameEntry.Sound.PlaySound(SkillCfg.EffectSound);
            Player.Instance.PlayEffectAnim(SkillCfg.AssetName, Player.Instance.IsFaceRight, Player.Instance.transform.position);
        }

        public void ShowName()
        {
            GameForm.Instance.TipsShow(SkillCfg.SkillName, 0.8f);
        }

        /// <summary>
        /// 检查是否能使用
        /// </summary>
        /// <returns></returns>
        public bool CheckUseRandomAble()
        {
            // A Gailv of 0 never passes, and a Gailv up to 100 rolls an integer 0–99 that must
            // fall below it; for example, 30 passes on 0–29, about 30%. A Gailv above 100 skips
            // the roll. A UseCount of 0 blocks use, while -1 passes.
            if (LeftColdTime > 0)//CD大于0则不能使用
                return false;
            if (Gailv == 0)
                return false;
            else if (Gailv <= 100 && UnityEngine.Random.Range(0, 100) >= Gailv)
                return false;
            if (UseCount == 0)
                return false;
            return true;
        }

    }

    /// <summary>
    /// 技能效果
    /// </summary>
    public class FightEffectList
    {
        /// <summary>
        /// 效果ID
        /// </summary>
        public int EftId { get; set; }
        /// <summary>
        /// 效果值
        /// </summary>
        public float EftVal { get; set; }
    }
}
