/*
 * Base timed and counted effect attached to a PlayerBase: a caller sets target and any bindings,
 * calls OnStart once, then calls Update each frame and Use each time the effect fires. Update adds
 * frame time to AliveTime and closes the buff once it passes KeepTime. Use spends one of
 * LeftUseCount and closes the buff at zero. OnClose returns any pooled Spine animation that
 * OnStart attached to the player, and subclasses extend OnClose to detach themselves from target.
 */
using UnityEngine;

namespace FenriNex
{
    public class Buff
    {
        public PlayerBase target;
        /// <summary>
        /// A KeepTime of zero or less means Update never expires the buff on time; the constructor
        /// overwrites this default with its argument.
        /// </summary>
        public float KeepTime { get; set; } = -1f;
        public float AliveTime { get; set; }
        public FightEffectType BuffType { get; set; }

        /// <summary>
        /// -1 means unlimited, because Use only counts down while the value is above -1.
        /// </summary>
        public int LeftUseCount { get; set; } = -1;

        public string Bind_AttackEffectAnim_EftType { get; set; }

        private Spine.Unity.SkeletonAnimation buffAnim;
        
        private string animPoolKey;
        public DRSkill Bind_SkillCfg;

        public Buff(float keepTime)
        {
            KeepTime = keepTime;
            AliveTime = 0;
        }

        /// <summary>
        /// 创立
        /// </summary>
        public virtual void OnStart()
        {
            // The animation is spawned only when an effect type is bound and the target is the
            // player, and it is parented to Player.Instance rather than to target.
            if (!string.IsNullOrEmpty(Bind_AttackEffectAnim_EftType) && target.IsPlayer)
            {
                var pos = Player.Instance.transform.position;
                // The callback returns the pool key along with the animation, and both are stored
                // so OnClose can hand the object back to the same pool.
                Player.Instance.PlayEffectAnim(Bind_AttackEffectAnim_EftType, true, pos, (animPoolKey, anim) =>
                {
                    anim.transform.SetParent(Player.Instance.transform);
                    buffAnim = anim;
                    this.animPoolKey = animPoolKey;
                });
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public virtual void OnClose()
        {
            // buffAnim stays null when OnStart spawned nothing or the callback has not yet run,
            // and in that case nothing is unspawned.
            if (buffAnim != null)
            {
                GameEntry.MyObjectPool.Unspawn(animPoolKey, buffAnim.gameObject);
            }
        }

        /// <summary>
        /// 存活中，false销毁
        /// </summary>
        /// <returns></returns>
        public virtual bool Update()
        {
            if (KeepTime > 0)
            {
                AliveTime += Time.deltaTime;
                // The test is strictly greater, so with KeepTime 5 and 0.02s frames the buff
                // closes on the first frame whose sum exceeds 5, then returns true.
                if (AliveTime > KeepTime)
                {
                    OnClose();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 使用一次
        /// </summary>
        public virtual void Use()
        {
            // Example: a count of 3 becomes 2, 1 and then 0, and the third call closes the buff; a
            // starting count of 0 drops to -1 and closes on the first call.
            if (this.LeftUseCount>-1)
            {
                this.LeftUseCount--;
                if (this.Bind_SkillCfg!=null)
                {
                    GameForm.Instance.TipsShow(Bind_SkillCfg.SkillName, 0.8f);
                }
                if (LeftUseCount <= 0)
                {
                    OnClose();
                }
                else
                {
                    // 毒雾的区别对待
                    if (Bind_AttackEffectAnim_EftType == "skill8_buff")
                    {
                        if (buffAnim != null)
                        {
                            // For this effect type the looping animation on track 0 is swapped by
                            // name when two uses remain and again when one remains; other counts
                            // keep the current animation.
                            if (LeftUseCount == 2)
                            {
                                buffAnim.AnimationState.SetAnimation(0, "zuihouyidixue_22", true);
                            }
                            else if (LeftUseCount == 1)
                            {
                                buffAnim.AnimationState.SetAnimation(0, "zuihouyidixue_33", true);
                            }
                        }
                    }
                }
            }
        }
    }
}
