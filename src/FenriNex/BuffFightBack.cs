/*
 * Damage-return buff spent one use at a time, shown by a pulsing shield sprite on the target when
 * no effect animation type is bound.
 */
using DG.Tweening;
using UnityEngine;

namespace FenriNex
{

    
    // 反伤护盾-扣官
    public class BuffFightBack : Buff
    {
        public BuffFightBack(float keepTime, int useCount) : base(keepTime)
        {
            this.BuffType = FightEffectType.DamageBackBuff;
            this.LeftUseCount = useCount;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The sprite is a fallback for when base.OnStart showed no pooled animation. It sits
            // 0.7 units above the BuffGroup origin and swings between scale 1 and 1.1 every 0.8
            // seconds, looping without end.
            if (string.IsNullOrEmpty(Bind_AttackEffectAnim_EftType))
            {
                buffGO = ResourceUtility.CreateSprite("buffShield", AssetUtility.GetUISpriteAsset("buff/shield"), 1, -1);
                buffGO.transform.SetParent(target.BuffGroup.transform);
                buffGO.transform.localPosition = new Vector3(0, 0.7f);
                buffGO.transform.localScale = Vector3.one;
                buffGO.transform.DOScale(new Vector3(1.1f, 1.1f), 0.8f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        private GameObject buffGO;
        public override void OnClose()
        {
            base.OnClose();
            target.RemoveBuff(this);
            if (buffGO != null)
            {
                GameObject.Destroy(buffGO);
            }
        }
    }
}
