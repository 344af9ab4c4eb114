/*
 * Buff of type AttackForce that holds an AddNum bonus and a use count; it applies nothing itself
 * and removes itself from target when closed.
 */
namespace FenriNex
{

    
    // 增加攻击力
    public class BuffAttackForce : Buff
    {
        public int AddNum { get; set; }

        public BuffAttackForce(float keepTime, int useCount, int addNum) :base(keepTime)
        {
            this.BuffType = FightEffectType.AttackForce;
            this.LeftUseCount = useCount;
            this.AddNum=addNum;
        }

        public override void OnClose()
        {
            base.OnClose();
            target.RemoveBuff(this);
        }
    }
}
