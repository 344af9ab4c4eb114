/*
 * Shield buff whose shieldVal becomes LeftUseCount, so each Use call spends one point and the
 * shield closes when the points run out.
 */
using DG.Tweening;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace FenriNex
{
    // 护盾buff
    public class BuffShield : Buff
    {
        GameObject buffGO;
        public BuffShield(float keepTime,int shieldVal): base(keepTime)
        {
            this.BuffType = FightEffectType.Shield;
            this.LeftUseCount = shieldVal;
        }

        public override void OnStart()
        {
            base.OnStart();
            // When no effect type is bound, a pulsing shield sprite is parented to
            // target.BuffGroup 0.7 units up and swings between scale 1 and 1.1 over 0.8 seconds.
            if (string.IsNullOrEmpty(Bind_AttackEffectAnim_EftType))
            {
                buffGO = ResourceUtility.CreateSprite("buffShield", AssetUtility.GetUISpriteAsset("buff/shield"), 1, -1);
                buffGO.transform.SetParent(target.BuffGroup.transform);
                buffGO.transform.localPosition = new Vector3(0,0.7f);
                buffGO.transform.localScale = Vector3.one;
                buffGO.transform.DOScale(new Vector3(1.1f, 1.1f), 0.8f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public override void OnClose()
        {
            base.OnClose();
            target.RemoveBuff(this);
            // The sprite exists only when OnStart took the fallback path.
            if (buffGO!=null)
            {
                GameObject.Destroy(buffGO);
            }
        }
    }
}
