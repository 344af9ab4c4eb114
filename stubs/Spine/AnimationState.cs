// Stand-in for the Spine runtime (Spine: AnimationState, TrackEntry, Skeleton), headless: animations are named timers without drawing.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public Animation(string name) { Name = name; }
    }

    public class AnimationStateData
    {
        /// <summary>
        /// DefaultMix is never read here, so there is no crossfading. A queued entry with delay
        /// &lt;= 0 starts when the previous one ends, not at that end minus the mix duration as in
        /// Spine.
        /// </summary>
        public float DefaultMix { get; set; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public int TrackIndex { get; internal set; }
        public float TimeScale { get; set; } = 1;
        internal float trackTime, delay, startAt; // startAt (queued): the previous entry's track time at which this one starts
        internal int loopsDone;
        internal TrackEntry next;
        public event AnimationState.TrackEntryDelegate Complete;
        internal void RaiseComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public const float AnimationDuration = 0.5f; // every animation lasts this long
        const float Eps = 1e-4f;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1;
        public event TrackEntryDelegate Complete;

        public AnimationState(AnimationStateData data = null) { Data = data ?? new AnimationStateData(); }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = NewEntry(trackIndex, animationName, loop);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = e; // replaces the current entry and drops the queue
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var e = NewEntry(trackIndex, animationName, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                while (tracks.Count <= trackIndex) tracks.Add(null);
                tracks[trackIndex] = e;
                e.delay = delay > 0 ? delay : 0;
                return e;
            }
            while (last.next != null) last = last.next;
            last.next = e;
            // delay <= 0: when the previous one ends its first loop (plus delay); > 0: that long after it starts
            e.startAt = delay > 0 ? delay : AnimationDuration + delay;
            if (last == GetCurrent(trackIndex) && last.trackTime > e.startAt) e.startAt = last.trackTime; // already past: start next update
            return e;
        }

        /// <summary>
        /// Any name gives a new Animation here. Spine's SetAnimation and AddAnimation throw
        /// ArgumentException for a name that the skeleton data lacks.
        /// </summary>
        static TrackEntry NewEntry(int track, string name, bool loop) =>
            new TrackEntry { Animation = new Animation(name), Loop = loop, TrackIndex = track };

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++) UpdateTrack(i, delta);
        }

        void UpdateTrack(int i, float delta)
        {
            var e = tracks[i];
            if (e == null) return;
            float d = delta * e.TimeScale;
            if (e.delay > 0)
            {
                e.delay -= d;
                if (e.delay > 0) return;
                d = -e.delay;
                e.delay = 0;
            }
            while (true)
            {
                const float dur = AnimationDuration;
                float complete = e.Loop || e.loopsDone == 0 ? (e.loopsDone + 1) * dur : float.PositiveInfinity;
                float switchAt = e.next != null ? e.next.startAt : float.PositiveInfinity;
                float target = e.trackTime + d, ev = System.Math.Min(complete, switchAt);
                if (target < ev - Eps) { e.trackTime = target; return; }
                d = System.Math.Max(0, target - ev);
                e.trackTime = System.Math.Max(e.trackTime, ev);
                if (complete <= ev)
                {
                    e.loopsDone++;
                    e.RaiseComplete();
                    Complete?.Invoke(e);
                    if (GetCurrent(i) != e) return; // a handler replaced it
                }
                if (e.next != null && e.trackTime >= e.next.startAt - Eps)
                {
                    var n = e.next;
                    d = e.TimeScale != 0 ? d / e.TimeScale * n.TimeScale : 0; // leftover time, in the new entry's scale
                    e.next = null;
                    tracks[i] = n;
                    e = n;
                }
                else if (d <= 0 && complete > ev) return;
            }
        }
    }

    public class Skeleton
    {
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float A { get; set; } = 1;
        public string Skin { get; private set; }
        /// <summary>
        /// Any name is stored as text. Spine's SetSkin(string) throws when the skeleton data has no
        /// such skin.
        /// </summary>
        public void SetSkin(string skinName) => Skin = skinName;
    }
}
