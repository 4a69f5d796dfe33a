/*
 * Extends the Xamarin.Forms ProgressBar with two bindable properties, a bar colour and a bar
 * height. Both are stored through GetValue and SetValue, so they can be set from XAML, styles or
 * bindings as well as from code.
 */
using Xamarin.Forms;

namespace WelriVik
{
    public class CustomProgressBar : ProgressBar
    {
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(
            "ProgressColor", typeof(Color), typeof(CustomProgressBar), Color.Blue);

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        /// <summary>
        /// The default height is picked once, when the static field initialises: 2 when
        /// Device.RuntimePlatform is Android and 5 on any other platform.
        /// </summary>
        public static readonly BindableProperty ProgressHeightProperty = BindableProperty.Create(
            "ProgressHeight", typeof(float), typeof(CustomProgressBar), Device.RuntimePlatform == Device.Android ? 2F : 5F);

        public float ProgressHeight
        {
            get { return (float)GetValue(ProgressHeightProperty); }
            set { SetValue(ProgressHeightProperty, value); }
        }

    }
}
