/*
 * Gesture listener that turns a fling into one of four directions, using the angle between its
 * start and end points, and passes it to onSwipe, which subclasses override. The last fling's
 * vertical velocity is kept in a static field shared by all instances.
 */
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace ruff.droid.Classes
{
    public class OnSwipeListener : GestureDetector.SimpleOnGestureListener
    {
        public static float _velocityY;

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            try
            {
                float x1 = e1.GetX();
                float y1 = e1.GetY();

                float x2 = e2.GetX();
                float y2 = e2.GetY();

                Direction direction = getDirection(x1, y1, x2, y2);

                _velocityY = velocityY;

                return onSwipe(direction);

            }
            catch (System.Exception)
            {
                // A missing start event, or any other exception, leaves the fling unhandled.
                return false;
            }
        }

        public virtual bool onSwipe(Direction direction)
        {
            return false;
        }


        public Direction getDirection(float x1, float y1, float x2, float y2)
        {
            double angle = getAngle(x1, y1, x2, y2);

            return fromAngle(angle);
        }


        public double getAngle(float x1, float y1, float x2, float y2)
        {

            // Screen y grows downward, so y1 - y2 is positive for an upward move, and the result
            // is the counter-clockwise angle in [0, 360). For example, a move straight up gives
            // 90° + 180° = 270°, then (270 + 180) % 360 = 90.
            double rad = System.Math.Atan2(y1 - y2, x2 - x1) + System.Math.PI;

            return (rad * 180 / System.Math.PI + 180) % 360;
        }



        public enum Direction
        {
            up,
            down,
            left,
            right
        }

        public static Direction fromAngle(double angle)
        {

            // The ranges are half-open, so 45 counts as up and 135 falls to left; left covers 135
            // up to 225.
            if (inRange(angle, 45, 135))
            {
                return Direction.up;
            }
            else if (inRange(angle, 0, 45) || inRange(angle, 315, 360))
            {
                return Direction.right;
            }
            else if (inRange(angle, 225, 315))
            {
                return Direction.down;
            }
            else
            {
                return Direction.left;
            }

        }

        private static bool inRange(double angle, float init, float end)
        {
            return (angle >= init) && (angle < end);
        }
    }
}
