/*
 * Renders CustomSlider on Android by pushing its colour and thumb settings onto the native seek
 * bar. Setup runs when a new element is attached and again after every property change of the
 * slider. Each change therefore reapplies all colours and the secondary progress, not only the
 * property that changed. The thumb is tinted through SetThumbColor, or hidden when the slider has
 * no thumb.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Java.Lang;
using WelriVik;
using WelriVik.Droid.Renderers;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomSlider), typeof(CustomSliderRenderer))]
namespace WelriVik.Droid.Renderers
{
    public class CustomSliderRenderer : SliderRenderer
    {
        public CustomSliderRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The sender is the Forms element whose property changed; the base handler has already
            // run, so the custom colours are applied after it.
            if (sender is CustomSlider)
            {
                 Setup(sender as CustomSlider);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                Setup(e.NewElement as CustomSlider);
            }
        }

        /// <summary>The blend-mode filter exists from Android 10 (API 29); older phones get the same colour as a
        /// Porter-Duff filter.</summary>
        private void SetThumbColor(Android.Graphics.Color color)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q)
            {
                Control.Thumb.SetColorFilter(new BlendModeColorFilter(color, BlendMode.Color));
            }
            else
            {
                Control.Thumb.SetColorFilter(new PorterDuffColorFilter(color, PorterDuff.Mode.SrcIn));
            }
        }

        private void Setup(CustomSlider slider)
        {
            //Change Progress bar
            Control.ProgressDrawable.SetColorFilter(new PorterDuffColorFilter(slider.ProgressColor.ToAndroid(), PorterDuff.Mode.SrcIn));

            //Change Secondary Progress
            Control.SecondaryProgress = slider.secondaryProgressValue;
            // SrcIn keeps each drawable's shape and alpha but replaces its colour with the tint
            // colour.
            Control.SecondaryProgressTintList = ColorStateList.ValueOf(slider.SecondaryColor.ToAndroid());
            Control.SecondaryProgressTintMode = PorterDuff.Mode.SrcIn;

#pragma warning disable 618
            Control.ProgressTintList = ColorStateList.ValueOf(slider.ProgressColor.ToAndroid());
#pragma warning restore 618

            Control.ProgressTintMode = PorterDuff.Mode.SrcIn;

            // The track behind the progress gets the background colour, again blended with SrcIn.
            Control.ProgressBackgroundTintList = ColorStateList.ValueOf(slider.backgroundProgressBarColor.ToAndroid());
            Control.ProgressBackgroundTintMode = PorterDuff.Mode.SrcIn;

            // This is checked on each Setup call, so changing hasThumb at run time takes the
            // matching branch on the next property change.
            if (slider.hasThumb)
            {
                // Change Thumb Color
                SetThumbColor(slider.thumbColor.ToAndroid());
            }
            else
            {
                //Hide Thumb
                SetThumbColor(Xamarin.Forms.Color.Transparent.ToAndroid());
                Control.SetThumb(new ColorDrawable(Android.Graphics.Color.Transparent));
            }

        }
    }
}
