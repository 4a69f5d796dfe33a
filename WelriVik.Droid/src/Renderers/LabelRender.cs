/*
 * Replaces the Android renderer for every Label so that Pressed and Released gesture recognizers
 * receive raw touch-down and touch-up events. The touch handler is attached once, when the
 * renderer gets its first element, and only if that element already carries one of those
 * recognizers. On each touch it runs the matching recognizers' commands. It marks the event
 * handled only when no other kind of recognizer is present, so taps and similar gestures still see
 * the touch.
 */
using Android.Content;
using Android.Views;
using Java.Lang;
using WelriVik;
using WelriVik.Droid.Renderers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(LabelRender))]
namespace WelriVik.Droid.Renderers
{
    public class LabelRender : LabelRenderer
    {
        public LabelRender(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Labels with no recognizers return early and keep the stock renderer behaviour;
            // recognizers added after this check are not examined here.
            if (e.OldElement is null)
            {
                if (e.NewElement.GestureRecognizers.Any() is false)
                {
                    return;
                }
                else
                {
                    if (e.NewElement.GestureRecognizers.Any(x => x.GetType() == typeof(PressedGestureRecognizer) || x.GetType() == typeof(ReleasedGestureRecognizer)))
                    {
                        // The touch handler passes touches on when other recognizers exist. It is attached only
                        // when a Pressed or Released recognizer exists when the element first arrives.
                        Control.Touch += Control_Touch;
                    }
                }
            }
        }

        private void Control_Touch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            if (e.Event == null)
            {
                return;
            }

            // For example, a label with a Pressed and a Tap recognizer gets Handled false, so the
            // tap still fires; with only Pressed and Released it is true. Types are matched
            // exactly, so subclasses of these recognizers count as other recognizers.
            e.Handled = Element.GestureRecognizers.All(x => x.GetType() == typeof(PressedGestureRecognizer) || x.GetType() == typeof(ReleasedGestureRecognizer));

            // Only Down and Up run commands; other actions such as Move only get the Handled value
            // set above.
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    {
                        var coords = new MotionEvent.PointerCoords();
                        e.Event.GetPointerCoords(0, coords);

                        // Each Pressed recognizer's command runs with its own parameter, and a
                        // null command is skipped by the null-conditional call.
                        foreach (var gestureRecognizer in Element.GestureRecognizers.Where(x => x.GetType()== typeof(PressedGestureRecognizer)))
                        {
                            (gestureRecognizer as PressedGestureRecognizer)?.Command?.Execute((gestureRecognizer as PressedGestureRecognizer).CommandParameter);
                        }
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        foreach (var gestureRecognizer in Element.GestureRecognizers.Where(x => x.GetType() == typeof(ReleasedGestureRecognizer)))
                        {
                            (gestureRecognizer as ReleasedGestureRecognizer)?.Command?.Execute((gestureRecognizer as ReleasedGestureRecognizer).CommandParameter);
                        }
                        break;
                    }
            }
        }
    }
}
