// Stand-in for the DOTween library (namespace DG.Tweening), which these machines lack. It holds only the
// members that the library calls: linear ulong tweens that advance on the Unity stand-in's fixed steps,
// through a MonoBehaviour of their own as DOTween's component does, calling OnUpdate on each step and
// OnComplete at the end, after which they are killed.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
    }

    public static class DOTween
    {
        public static Tween To(DOGetter<ulong> getter, DOSetter<ulong> setter, ulong endValue, float duration)
        {
            DOTweenComponent.Ensure();
            Tween tween = new Tween(getter(), endValue, duration, setter);
            DOTweenComponent.Tweens.Add(tween);
            return tween;
        }
    }

    public class Tween
    {
        private readonly ulong startValue;
        private readonly ulong endValue;
        private readonly float duration;
        private readonly DOSetter<ulong> setter;
        private TweenCallback onUpdate;
        private TweenCallback onComplete;
        private float elapsed;
        private bool playing = true;
        private bool killed;

        internal Tween(ulong startValue, ulong endValue, float duration, DOSetter<ulong> setter)
        {
            this.startValue = startValue;
            this.endValue = endValue;
            this.duration = duration;
            this.setter = setter;
        }

        /// <summary>
        /// The ease is ignored, so every tween here moves linearly; DOTween applies the ease given,
        /// and Ease.OutQuad when none is set.
        /// </summary>
        public Tween SetEase(Ease ease)
        {
            return this;
        }

        public Tween OnUpdate(TweenCallback action)
        {
            onUpdate = action;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public bool IsPlaying()
        {
            return playing && !killed;
        }

        public void Play()
        {
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Kill(bool complete = false)
        {
            if (complete && !killed)
            {
                Goto(duration);
            }
            killed = true;
            DOTweenComponent.Tweens.Remove(this);
        }

        internal void Step(float deltaTime)
        {
            if (IsPlaying())
            {
                Goto(elapsed + deltaTime);
            }
        }

        private void Goto(float time)
        {
            elapsed = time < duration ? time : duration;
            double progress = duration > 0 ? elapsed / duration : 1;
            setter((ulong)(startValue + (endValue - (double)startValue) * progress));
            onUpdate?.Invoke();
            if (elapsed >= duration)
            {
                Kill();
                onComplete?.Invoke();
            }
        }
    }

    /// <summary>
    /// Advances the live tweens on each fixed step.
    /// </summary>
    public class DOTweenComponent : MonoBehaviour
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenComponent instance;

        internal static void Ensure()
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
        }

        /// <summary>
        /// DOTween by default advances tweens once per rendered frame with that frame's delta time;
        /// here each live tween moves by Time.fixedDeltaTime on each fixed step.
        /// </summary>
        private void FixedUpdate()
        {
            foreach (Tween tween in Tweens.ToArray())
            {
                tween.Step(Time.fixedDeltaTime);
            }
        }
    }
}
