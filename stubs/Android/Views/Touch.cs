// Stand-in for Mono.Android's Android.Views touch input: MotionEvent, the touch handlers of views, and
// GestureDetector with its SimpleOnGestureListener.
using System;

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float _x, _y;
        MotionEvent(MotionEventActions action, float x, float y) { Action = action; _x = x; _y = y; }
        /// <summary>
        /// Obtain ignores downTime, eventTime and metaState, which Android's MotionEvent keeps;
        /// only the action and position are stored.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    public partial class View
    {
        public virtual bool OnTouchEvent(MotionEvent e) => false;
    }

    public partial class ViewGroup
    {
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
    }

    public class GestureDetector : Java.Lang.Object
    {
        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}
