/*
 * Turns touches on a view into swipe events. OnSwipeTouchListener hands each MotionEvent to a
 * GestureDetector driven by a GestureListener. The listener classifies a fling as right, left, top
 * or bottom and raises swipeEvent with that SwipeDirection. RecyclerviewOffSet is a process-wide
 * singleton holding two RecyclerViews plus a position and horizontal offset for callers to share
 * scroll state.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace ALNERA
{
    public class OnSwipeTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public GestureDetector gestureDetector;

        public OnSwipeTouchListener (Context ctx, GestureListener listener)
        {
            gestureDetector = new GestureDetector(ctx, listener);
        }

        /// <summary>
        /// Returns the detector's result, so the view treats the touch as consumed only when the
        /// detector handled it.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return gestureDetector.OnTouchEvent(e);
        }
    }

    public class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        public event EventHandler<SwipeDirection> swipeEvent;

        /// <summary>
        /// Both limits must be passed, in pixels moved and in pixels per second, before a fling
        /// counts as a swipe.
        /// </summary>
        private static int SWIPE_THRESHOLD = 100;
        private static int SWIPE_VELOCITY_THRESHOLD = 100;
        private Context ctx;

        public GestureListener (Context ctx)
        {
            this.ctx = ctx;
        }

        /// <summary>
        /// Returning true on the first touch lets the detector keep receiving the gesture;
        /// otherwise OnFling is not reached.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// Example: a drag from (50,300) to (250,320) at velocityX 800 gives diffX 200 and diffY
        /// 20. The horizontal branch wins, 200 &gt; 100 and 800 &gt; 100, and diffX &gt; 0, so
        /// Right fires and true is returned.
        /// </summary>
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            bool handled = false;

            try {
                float diffY = e2.GetY() - e1.GetY();
                float diffX = e2.GetX() - e1.GetX();

                // Whichever axis moved more decides the direction; on a tie, such as 120 by 120,
                // the vertical branch is tried.
                if (System.Math.Abs(diffX) > System.Math.Abs(diffY))
                {
                    if (System.Math.Abs(diffX) > SWIPE_THRESHOLD && System.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffX > 0)
                            onSwipeRight();
                        else
                            onSwipeLeft();

                        handled = true;
                    }
                }
                else if (System.Math.Abs(diffY) > SWIPE_THRESHOLD && System.Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                {
                    // Screen Y grows downward, so a positive diffY is a downward swipe, reported
                    // as Bottom.
                    if (diffY > 0)
                        onSwipeBottom();
                    else
                        onSwipeTop();
                    handled = true;
                }
            }
            catch (System.Exception)
            {
            }


            return handled;
        }

        public void onSwipeRight()
        {
            // Nothing is raised when no handler is subscribed.
            if (swipeEvent != null)
                swipeEvent.Invoke(this, SwipeDirection.Right);
        }

        public void onSwipeLeft()
        {
            if (swipeEvent != null)
                swipeEvent.Invoke(this, SwipeDirection.Left);
        }

        public void onSwipeTop()
        {
            if (swipeEvent != null)
                swipeEvent.Invoke(this, SwipeDirection.Top);
        }

        public void onSwipeBottom()
        {
            if (swipeEvent != null)
                swipeEvent.Invoke(this, SwipeDirection.Bottom);
        }
    }

    // Singleton class
    public sealed class RecyclerviewOffSet
    {
        /// <summary>
        /// Public mutable fields shared through the single instance, so every reader and writer
        /// sees the same values.
        /// </summary>
        public RecyclerView recyclerView;
        public RecyclerView headerRecyclerView;
        public int postion;
        public int horizontalOffset;

        /// <summary>
        /// Created eagerly when the type is first used; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly RecyclerviewOffSet instance = new RecyclerviewOffSet();

        private RecyclerviewOffSet() { }

        public static RecyclerviewOffSet Instance
        {
            get { return instance; }
        }
    }
}
