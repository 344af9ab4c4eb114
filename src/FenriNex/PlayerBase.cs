/*
 * Shared MonoBehaviour for player and enemy characters: it holds HP, size and state, plays Spine
 * animations chosen from the DRPlayerAnim data table, and runs a list of Buff objects. Awake
 * caches the SkeletonAnimation that PlayAnim and PlayAnim_SetOrAdd then drive on track 0.
 * InitDataBase must run before ClearBuffObj, because it creates the BuffGroup child that
 * ClearBuffObj empties. Update ticks every buff each frame, and AddAndStartBuff merges some buff
 * types into an existing buff instead of stacking them.
 */
using DG.Tweening;
using GameFramework.DataTable;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenriNex
{
    /// <summary>
    /// 玩家和敌人的一些公共参数和方法
    /// </summary>
    public class PlayerBase : MonoBehaviour
    {
        /// <summary>
        /// 动画实体
        /// </summary>
        public SkeletonAnimation anim { get; set; }
        /// <summary>
        /// 动画模型名
        /// </summary>
        public string AssetName { get; set; }
        /// <summary>
        /// 是主角不
        /// </summary>
        public bool IsPlayer { get; set; }
        /// <summary>
        /// 当前HP
        /// </summary>
        public int HP { get; set; }
        /// <summary>
        /// HP满了
        /// </summary>
        public int HPMax { get; set; }
        /// <summary>
        /// 搞到后面都不用状态判断了，效率太低
        /// </summary>
        public int stateNow { get; set; }
        /// <summary>
        /// 显示宽度
        /// </summary>
        public float sizeX { get; set; }
        /// <summary>
        /// 显示高度
        /// </summary>
        public float sizeY { get; set; }
        /// <summary>
        /// 是不是可以认为他在空中
        /// </summary>
        public bool IsOnAire
        {
            get
            {
                // Counts as airborne only inside a band: more than 0.1 above the floor and below
                // 80% of the world height, so a character above that band is not treated as in the
                // air.
                return transform.position.y > Globe.posY_Floor + 0.1 && transform.position.y < Globe.WorldHeight * 0.8f;
            }
        }
        public GameObject BuffGroup
        {
            get; set;
        }
        /// <summary>
        /// Buff系统的时间流速，暂定为敌人和玩家个返回一个时间参数
        /// </summary>
        public float timeScale { get; set; } = 1f;
        /// <summary>
        /// 当前还存在的Buff
        /// </summary>
        public List<Buff> BuffList { get; set; } = new List<Buff>();
        /// <summary>
        /// 最近一次攻击动作ID
        /// </summary>
        protected int lastestAttackId { get; set; }

        public virtual void Awake()
        {
            anim = GetComponent<SkeletonAnimation>();
            // Crossfades any two animations without an explicit mix over 0.08 seconds.
            anim.AnimationState.Data.DefaultMix = .08f;
            // Only the x scale is compared, but all three axes are reset to the uniform
            // PlayerScale.
            if (transform.localScale.x != Globe.PlayerScale)
                transform.localScale = new Vector3(Globe.PlayerScale, Globe.PlayerScale, Globe.PlayerScale);
        }

        /// <summary>
        /// 初始化Buff相关数据
        /// </summary>
        public void InitDataBase()
        {
            // The BuffGroup child is created once, at the local origin with unit scale; on later
            // calls only its child GameObjects are destroyed and BuffList is left as is.
            timeScale = 1f;
            if (BuffGroup == null)
            {
                BuffGroup = new GameObject("BuffGroup");
                BuffGroup.transform.SetParent(transform);
                BuffGroup.transform.localPosition = Vector3.zero;
                BuffGroup.transform.localScale = Vector3.one;
            }
            else
            {
                ClearBuffObj();
            }
        }

        public virtual void Update()
        {
            // Iterates backwards, so a buff removed from BuffList during its own Update does not
            // cause the next buff to be skipped.
            for (int i = BuffList.Count - 1; i >= 0; i--)
                BuffList[i].Update();
        }

        /// <summary>
        /// An assignAnimName bypasses the table lookup. ani_go1, ani_go2 and every Flyitem_ type
        /// except Flyitem_throw are played looping and return early, so completeAction and sound
        /// are ignored for them. All other types are resolved from DRPlayerAnim rows.
        /// </summary>
        public void PlayAnim(string animType, bool isByAdd = false, Action completeAction = null, string assignAnimName = null, bool isForbitWeapon = false)
        {
            TrackEntry entry = null;
            int playSoundId = 0;
            if (!string.IsNullOrEmpty(assignAnimName))
            {
                entry = PlayAnim_SetOrAdd(assignAnimName, isByAdd, false);
            }
            else if (animType == "ani_go1" || animType == "ani_go2")
            {
                PlayAnim_SetOrAdd(animType, isByAdd, true);
                return;
            }
            else if (animType.IndexOf("Flyitem_") == 0)
            {
                if (animType == "Flyitem_throw")
                    entry = PlayAnim_SetOrAdd(animType, isByAdd, false);
                else
                {
                    PlayAnim_SetOrAdd(animType, isByAdd, true);
                    return;
                }
            }
            if (entry == null)
            {
                var useAssetName = AssetName;
                // Every enemy uses the "enemy1" rows, whatever its own AssetName is.
                if (!IsPlayer) useAssetName = "enemy1";
                var dtAni = GameEntry.DataTable.GetDataTable<DRPlayerAnim>();
                List<DRPlayerAnim> aniList = new List<DRPlayerAnim>();
                // Weapon-specific rows are used only for idle, atk and inj, and only for the
                // player with a weapon equipped and isForbitWeapon false; otherwise the lookup
                // uses rows whose Weapon is 0.
                if (!isForbitWeapon && IsPlayer && Player.Instance.weaponEquip != null && (animType == "idle" || animType == "atk" || animType == "inj"))//如果是玩家，并且还有武器的话，取武器动作
                    dtAni.GetDataRows(a => a.AssetName == useAssetName && a.AnimType == animType && a.Weapon == Player.Instance.weaponEquip.WeaponCfg.Id, aniList);
                else
                    dtAni.GetDataRows(a => a.AssetName == useAssetName && a.AnimType == animType && a.Weapon == 0, aniList);//无武器的配置
                var animCfg = Utils.RandPlayerAnim(aniList);
                // When no row is usable, the character falls back to looping ani_idle3, and both
                // completeAction and the sound are skipped.
                if (animCfg == null)
                {
                    UnityGameFramework.Runtime.Log.Warning("找不到配置的动作" + animType);
                    PlayAnim_SetOrAdd("ani_idle3", isByAdd, true);
                    return;
                }
                if (animType == "atk")
                {
                    if (IsPlayer)//如果是玩家，要保证最新2个动作不能重复出现
                    {
                        // Re-rolls until the pick differs from the previous attack. This happens
                        // only when there is more than one row and an attack is already recorded;
                        // for example, with rows AnimNO 1 and 2 and a last attack of 1, it loops
                        // until it draws 2.
                        if (aniList.Count > 1 && lastestAttackId > 0)
                        {
                            while (lastestAttackId == animCfg.AnimNO)
                                animCfg = Utils.RandPlayerAnim(aniList);
                        }
                    }
                    // Enemies also record their last attack, although the re-roll above never
                    // applies to them.
                    lastestAttackId = animCfg.AnimNO;
                }
                bool isloop = animType == "idle" || animType == "ani_go1";
                // Example: animType "atk" with AnimNO 2 gives "ani_atk2", while AnimNO 0 gives
                // plain "ani_atk".
                var animName = "ani_" + animType + (animCfg.AnimNO == 0 ? "" : animCfg.AnimNO.ToString());
                entry = PlayAnim_SetOrAdd(animName, isByAdd, isloop);
                playSoundId = animCfg.PlaySound;
            }
            if (completeAction != null)
            {
                // Spine raises Complete at the end of every loop, so on a looping entry the action
                // runs repeatedly.
                entry.Complete += delegate (TrackEntry trackEntry)
                {
                    completeAction();
                };
            }
            // Only table-resolved animations set a sound id; the assignAnimName and Flyitem_throw
            // paths leave it at 0.
            if (playSoundId > 0)
                GameEntry.Sound.PlaySound(playSoundId);
        }

        /// <summary>
        /// SetAnimation replaces the current track-0 animation immediately, while AddAnimation
        /// queues it after the current one with zero delay.
        /// </summary>
        TrackEntry PlayAnim_SetOrAdd(string animName, bool isByAdd, bool isloop)
        {
            if (!isByAdd)
                return anim.state.SetAnimation(0, animName, isloop);
            else
                return anim.state.AddAnimation(0, animName, isloop, 0f);
        }

        /// <summary>
        /// Parents the node under Player.Instance, not under this character, at head height, and
        /// calls action_Complete after keepTime through a tweener on that node.
        /// </summary>
        public void ShowHeadItem(Transform nodeTransform, float keepTime, Action action_Complete)
        {
            nodeTransform.SetParent(Player.Instance.transform);
            nodeTransform.localPosition = new Vector3(0, Globe.PlayerHeadSizeH);
            Utils.DelayAction_ByTweener(nodeTransform, keepTime, delegate ()
            {
                action_Complete();
            });
        }

        /// <summary>
        /// 添加并启动Buff
        /// </summary>
        /// <param name="buff"></param>
        public void AddAndStartBuff(Buff buff)
        {
            // For these types an existing buff of the same type absorbs the new one, keeping the
            // longer remaining time, the larger use count and, for AttackForce, the larger AddNum;
            // the new buff is then dropped without OnStart. Example: an existing KeepTime of 10
            // with AliveTime 7 leaves 3, so a new KeepTime of 5 sets it to 12.
            if (buff.BuffType == FightEffectType.Shield || buff.BuffType == FightEffectType.DamageBackBuff || buff.BuffType == FightEffectType.SuckHpBuff || buff.BuffType == FightEffectType.AttackForce)//这些就先把原来同一种buff顶号
            {
                var sameBuff = BuffList.FirstOrDefault(a => a.BuffType == buff.BuffType);
                if (sameBuff != null)
                {
                    if (sameBuff.KeepTime - sameBuff.AliveTime < buff.KeepTime)
                        sameBuff.KeepTime = sameBuff.AliveTime + buff.KeepTime;
                    if (sameBuff.LeftUseCount < buff.LeftUseCount)
                        sameBuff.LeftUseCount = buff.LeftUseCount;
                    if (buff.BuffType == FightEffectType.AttackForce)
                    {
                        var sameBuff2 = sameBuff as BuffAttackForce;
                        var buff2 = buff as BuffAttackForce;
                        if (sameBuff2.AddNum < buff2.AddNum)
                            sameBuff2.AddNum = buff2.AddNum;
                    }
                    return;
                }
            }
            buff.target = this;
            BuffList.Add(buff);
            buff.OnStart();
        }
        /// <summary>
        /// 清除当前的Buff
        /// </summary>
        public void ClearBuffObj()
        {
            // Requires BuffGroup to exist, which InitDataBase guarantees.
            Utils.DestroyAllChildren(BuffGroup.transform, false);
        }

        /// <summary>
        /// 移除Buff
        /// </summary>
        /// <param name="buff"></param>
        public void RemoveBuff(Buff buff)
        {
            // Only drops the buff from the list; it does not stop or destroy anything.
            BuffList.Remove(buff);
        }
    }
}
