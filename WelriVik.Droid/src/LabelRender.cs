/*
 * Android renderer for Xamarin.Forms labels that turns raw touch events into the commands of
 * pressed and released recognizers attached to the label. When the renderer first gets its
 * element, it subscribes to the native view's Touch event only if such a recognizer is present. On
 * a finger-down, the first pointer's position is stored on each pressed recognizer before its
 * command runs. On a finger-up, each released recognizer's command runs.
 */
using System;
using System.Linq;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelriVik
{
    public class LabelRender : LabelRenderer
    {
        public LabelRender(Android.Content.Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Only on the first attach, so the Touch handler is added once per renderer.
            if (e.OldElement == null)
            {
                //Have Gesture recognizers
                if (!e.NewElement.GestureRecognizers.Any())
                {
                    return;
                }

                //Check if a recognizer is pressed or released if so enable touching.
                if (e.NewElement.GestureRecognizers.Any(x => x.GetType() == typeof(PressedGestureRecognizer) || x.GetType() == typeof(ReleasedGestureRecognizer)))
                {
                    Control.Touch += Control_Touch;
                }
            }
        }

        void Control_Touch(object sender, TouchEventArgs e)
        {
            // Handled is true only when every recognizer is a pressed or released one; a label
            // that also has another recognizer, such as a tap, leaves the event unhandled so it
            // continues to the view's default touch handling.
            e.Handled = Element.GestureRecognizers.All(x => x.GetType() == typeof(PressedGestureRecognizer) || x.GetType() == typeof(ReleasedGestureRecognizer));
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    var p = new Android.Views.MotionEvent.PointerCoords();
                    e.Event.GetPointerCoords(0, p);

                    foreach (var item in Element.GestureRecognizers.Where(x => x.GetType() == typeof(PressedGestureRecognizer)))
                    {
                        PressedGestureRecognizer pL = item as PressedGestureRecognizer;
                        pL.touchPoint = new Point(p.X, p.Y);

                        if (pL != null && pL.Command != null)
                        {
                            pL.Command.Execute(pL.CommandParameter);
                        }
                    }
                    break;
                case MotionEventActions.Up:
                    foreach (var item in Element.GestureRecognizers.Where(x => x.GetType() == typeof(ReleasedGestureRecognizer)))
                    {
                        ReleasedGestureRecognizer r = item as ReleasedGestureRecognizer;

                        if (r != null && r.Command != null)
                        {
                            r.Command.Execute(r.CommandParameter);
                        }
                    }
                    break;
            }
        }
    }

}
