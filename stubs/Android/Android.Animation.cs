// Stand-in of Android.Animation and Android.Views.Animations (animations run to their end state at once) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    public interface ITypeEvaluator : IJavaObject
    {
        Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue);
    }

    [Register("android/animation/ArgbEvaluator", DoNotGenerateAcw = true)]
    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue)
        {
            int s = (int)startValue;
            int e = (int)endValue;
            int Mix(int shift) => (int)Math.Round(((s >> shift) & 0xff) + fraction * (((e >> shift) & 0xff) - ((s >> shift) & 0xff))) << shift;
            return Mix(24) | Mix(16) | Mix(8) | Mix(0);
        }
    }

    [Register("android/animation/Animator", DoNotGenerateAcw = true)]
    public abstract class Animator : Java.Lang.Object
    {
        public virtual void Start()
        {
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    [Register("android/animation/ValueAnimator", DoNotGenerateAcw = true)]
    public class ValueAnimator : Animator
    {
        readonly List<IAnimatorUpdateListener> updateListeners = new List<IAnimatorUpdateListener>();
        ITypeEvaluator evaluator;
        Java.Lang.Object[] values;

        public ValueAnimator()
        {
        }

        public Java.Lang.Object AnimatedValue { get; private set; }

        public long Duration { get; private set; } = 300;

        public static ValueAnimator OfObject(ITypeEvaluator evaluator, params Java.Lang.Object[] values)
        {
            return new ValueAnimator { evaluator = evaluator, values = values };
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener)
        {
            updateListeners.Add(listener);
        }

        public ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        // Shows the first and the last frame.
        public override void Start()
        {
            if (values == null || values.Length == 0)
            {
                return;
            }
            // Duration is ignored. Android steps the update listeners through many frames over
            // Duration, while this stub reports fraction 0 at once and fraction 1 on a later
            // posted turn.
            Frame(0f);
            Device.Post(() =>
            {
                Frame(1f);
            });
        }

        void Frame(float fraction)
        {
            var start = values[0];
            var end = values[values.Length - 1];
            AnimatedValue = evaluator == null ? (fraction < 1f ? start : end) : evaluator.Evaluate(fraction, start, end);
            foreach (var l in updateListeners.ToArray())
            {
                l.OnAnimationUpdate(this);
            }
        }

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    [Register("android/view/animation/DecelerateInterpolator", DoNotGenerateAcw = true)]
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }

    [Register("android/view/animation/Animation", DoNotGenerateAcw = true)]
    public abstract class Animation : Java.Lang.Object
    {
        // The resource it was loaded from.
        internal string Source { get; set; }
    }


    [Register("android/view/animation/AnimationSet", DoNotGenerateAcw = true)]
    public class AnimationSet : Animation
    {
        /// <summary>
        /// shareInterpolator is ignored, and this stub set cannot hold child animations, whereas
        /// Android's AnimationSet runs the animations added to it.
        /// </summary>
        public AnimationSet(bool shareInterpolator)
        {
        }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => Device.Resources.LoadAnimation(id);
    }
}
