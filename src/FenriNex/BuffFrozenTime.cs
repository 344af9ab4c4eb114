/*
 * Slow buff that caps target.timeScale while it lives and sets it back to 1 when closed.
 */
namespace FenriNex
{

    
    // 冻结时间区域
    public class BuffFrozenTime : Buff
    {
        public BuffFrozenTime(float keepTime,float FrozenTime) : base(keepTime)
        {
            this.BuffType = FightEffectType.Slow;
            // FrozenTime is the percentage taken off: 30 gives a ScaleTime of 0.7, and 100 gives
            // 0.
            this.ScaleTime = (100 - FrozenTime) * 0.01f;
        }

        public float ScaleTime { get; set; }

        public override void OnStart()
        {
            base.OnStart();
         
        }

        public override void OnClose()
        {
            base.OnClose();
            target.timeScale = 1;
            target.RemoveBuff(this);
        }

        public override bool Update()
        {
            if (base.Update())
            {
                return true;
            }
            // The scale is only ever lowered, so the strongest slow wins. No use count is set, so
            // only KeepTime ends this buff.
            if (ScaleTime<target.timeScale)
            {
                target.timeScale = ScaleTime;
            }
            return false;
        }
    }
}
