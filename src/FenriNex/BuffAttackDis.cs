/*
 * Buff that widens the player's attack reach by writing Player.Instance.disAttak_Extend while it
 * lives, either for a number of uses or, through the one-argument constructor, with an unbounded
 * distance.
 */
namespace FenriNex
{

    
    // 增加攻击距离
    public class BuffAttackDis : Buff
    {
        public BuffAttackDis(float keepTime,int useCount,int AddDistance=0):base(keepTime)
        {
            this.BuffType = FightEffectType.AttackDistance;
            this.LeftUseCount = useCount;
            this.AddDistance = AddDistance;
        }

        /// <summary>
        /// 无距离限制(AttackNoDistance)：保持时间内攻击距离不限，使用次数不限
        /// </summary>
        public BuffAttackDis(float keepTime) : base(keepTime)
        {
            this.BuffType = FightEffectType.AttackDistance;
            // LeftUseCount keeps its -1 default here, so Use never closes this variant and only
            // KeepTime ends it.
            this.AddDistance = float.MaxValue;
        }

        public float AddDistance { get; set; }

        public override void OnClose()
        {
            base.OnClose();
            // The shared value is reset only while it still equals this buff's distance, so
            // closing a smaller buff leaves a larger active one in place.
            if (Player.Instance.disAttak_Extend == this.AddDistance)
            {
                Player.Instance.disAttak_Extend = 0;
            }
            target.RemoveBuff(this);
        }

        public override bool Update()
        {
            if (base.Update())
            {
                return true;
            }
            // Raising the value instead of assigning it lets the largest AddDistance among live
            // buffs win each frame.
            if (Player.Instance.disAttak_Extend < AddDistance)
            {
                Player.Instance.disAttak_Extend = AddDistance;
            }
            return false;
        }
    }
}
