// Stand-in for DOTween (Sequence), headless: appended tweens play one after another on the engine stand-in's frames.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float offset)> items = new List<(Tween, float)>();
        int curLoop;
        float pos; // position inside the current loop, 0..duration

        internal Sequence() { }

        internal void Add(Tween t)
        {
            if (t == null || t.parent != null || t.killed || t == this) return;
            t.parent = this;
            if (t.loops < 0) t.loops = 1; // nested tweens can't loop forever
            items.Add((t, duration));
            duration += t.Full;
        }

        internal override void Render(float t)
        {
            if (duration <= 0) return;
            int loop = (int)(t / duration);
            float lt = t - loop * duration;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; lt = duration; }
            if (loop < curLoop) curLoop = loop;
            for (; curLoop < loop; curLoop++)
            {
                Move(Back(curLoop) ? 0 : duration);  // finish this loop
                if (loopType != LoopType.Yoyo) Move(0); // Restart: rewind everything for the replay
            }
            Move(Back(loop) ? duration - lt : lt);
        }

        // Moves the children from pos to p: forward in order, backward in reverse order.
        void Move(float p)
        {
            if (p >= pos)
            {
                foreach (var (tw, off) in items.ToArray())
                    if (!tw.killed && off <= p && off + tw.Full >= pos) tw.Goto(Math.Min(p - off, tw.Full));
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var (tw, off) = items[i];
                    if (!tw.killed && tw.started && off <= pos && off + tw.Full >= p) tw.Goto(Math.Max(p - off, 0));
                }
            }
            pos = p;
        }

        internal override bool TargetDestroyed()
        {
            if (base.TargetDestroyed()) return true;
            foreach (var (tw, _) in items) if (tw.TargetDestroyed()) return true;
            return false;
        }
    }
}
