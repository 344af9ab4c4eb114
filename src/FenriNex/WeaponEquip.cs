/*
 * Holds an equipped weapon's config and remaining uses, and extends the player's ranged reach
 * while it is equipped. AddToTarget installs this weapon on the player, and Update raises
 * Player.Instance.disAttak_Extend each frame. Use spends a charge, and OnClose unequips the weapon
 * and drops the reach it set.
 */
using UnityEngine;

namespace FenriNex
{
    /// <summary>
    /// 武器装备
    /// </summary>
    public class WeaponEquip
    {
        //只是用来传值
        /// <summary>
        /// 武器配置
        /// </summary>
        public DRWeapon WeaponCfg { get; set; }
        /// <summary>
        /// 武器剩余使用次数
        /// </summary>
        public int LeftUseCount { get; set; }

        float distanceAtkAdd;


        public WeaponEquip(DRWeapon WeaponCfg, int LeftUseCount = 0)
        {
            this.WeaponCfg = WeaponCfg;
            // A count of zero or below takes the config's UseCount.
            this.LeftUseCount = LeftUseCount > 0 ? LeftUseCount : WeaponCfg.UseCount;
            // WeaponType 2 reaches 49% of the world width; other types use AddDistanceAtk.
            if (WeaponCfg.WeaponType == 2)//飞行器武器可以让玩家一直能往对面延伸
                distanceAtkAdd = Globe.WorldWidth * 0.49f;
            else
                distanceAtkAdd = WeaponCfg.AddDistanceAtk;
        }

        /// <summary>
        /// 装备武器
        /// </summary>
        /// <param name="player">玩家类</param>
        public void AddToTarget(Player player)
        {
            // The previous weapon's OnClose runs first, so its reach does not outlast it.
            if (player.weaponEquip != null)
                player.weaponEquip.OnClose();
            player.weaponEquip = this;
            // Each PickWeapon skill with the AddWeaponUseCount effect adds its UseCount to this weapon's remaining
            // uses.
            if (WeaponCfg.WeaponType == 2 && WeaponCfg.FlyitemId2 > 0)//飞行器武器可以累加飞行器技能的剩余量
            {
                if (player.SkillList_Equip.ContainsKey("PickWeapon"))
                {
                    foreach (var skill in player.SkillList_Equip["PickWeapon"])
                    {
                        foreach (var eft in skill.EftList)
                            if (eft.EftId == (int)FightEffectType.AddWeaponUseCount)
                            {
                                LeftUseCount += skill.UseCount;
                                // Plays one effect, facing right at the player, for each matching
                                // effect entry.
                                Player.Instance.PlayEffectAnim(skill.SkillCfg.AssetName, true, Player.Instance.transform.position);
                                skill.ShowName();
                            }
                    }
                }
            }
        }

        /// <summary>
        /// 延伸远程距离
        /// </summary>
        public void Update()
        {
            // Only ever raises the reach and never lowers what other sources set.
            if (distanceAtkAdd > 0)
            {
                if (Player.Instance.disAttak_Extend < distanceAtkAdd)
                    Player.Instance.disAttak_Extend = distanceAtkAdd;
            }
        }

        /// <summary>
        /// 使用一次
        /// </summary>
        public void Use()
        {
            //-1是无限次，0超模了
            if (LeftUseCount > 0)
            {
                LeftUseCount--;
                // Example: a count of 1 becomes 0 and closes the weapon; non-positive counts are
                // never decremented.
                if (LeftUseCount <= 0)
                    OnClose();
            }
        }

        public void OnClose()
        {
            // The reach is reset only if it still equals this weapon's value, so a different reach
            // set by another source is kept.
            if (Player.Instance.disAttak_Extend == distanceAtkAdd)
                Player.Instance.disAttak_Extend = 0;
            Player.Instance.weaponEquip = null;
        }
    }
}
