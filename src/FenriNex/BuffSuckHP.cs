/*
 * Buff of type SuckHpBuff, limited by a use count and an optional KeepTime, that removes itself
 * from target when closed.
 */
namespace FenriNex
{

    
    // 吸血
    public class BuffSuckHP : Buff
    {
        public BuffSuckHP(float keepTime, int useCount) : base(keepTime)
        {
            this.BuffType = FightEffectType.SuckHpBuff;
            this.LeftUseCount = useCount;
        }

        public override void OnClose()
        {
            base.OnClose();
            target.RemoveBuff(this);
        }
    }
}
