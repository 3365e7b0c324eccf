/*
 * Adapts C# delegates to Android's animation listener interface: end and repeat events call the
 * delegates passed to the constructor, and start events are ignored.
 */
using Android.Runtime;
using Android.Views.Animations;
using Java.Lang;
using System;

namespace Takuzu.Android
{
    class AnimationListenerEndCallback : Java.Lang.Object, Animation.IAnimationListener
    {
        public delegate void Callback(Animation animation);

        Callback endCallback;
        Callback repeatCallback;

        public AnimationListenerEndCallback(Callback endCallback, Callback repeatCallback)
        {
            this.endCallback = endCallback;
            this.repeatCallback = repeatCallback;
        }

        public void OnAnimationEnd(Animation animation)
        {
            // Both delegates are called without a null check, so the constructor needs two
            // non-null callbacks.
            endCallback(animation);
        }

        public void OnAnimationRepeat(Animation animation)
        {
            repeatCallback(animation);
        }

        public void OnAnimationStart(Animation animation)
        {
        }
    }
}
