// Stand-in for the Spine Unity runtime (Spine.Unity: SkeletonAnimation, SkeletonGraphic), headless: no drawing, the state advances each frame.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>
        /// Ready at once with empty data; in spine-unity the state stays null until the component
        /// initialises.
        /// </summary>
        [NonSerialized] public Spine.AnimationState state = new Spine.AnimationState(new AnimationStateData());
        [NonSerialized] public Skeleton skeleton = new Skeleton();
        public float timeScale = 1;

        public Spine.AnimationState AnimationState => state;

        void Update() => state.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        [NonSerialized] public Spine.AnimationState state = new Spine.AnimationState(new AnimationStateData());
        public float timeScale = 1;

        public Spine.AnimationState AnimationState => state;

        void Update() => state.Update(Time.deltaTime * timeScale);
    }
}
