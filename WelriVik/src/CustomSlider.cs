/*
 * Extends the Xamarin.Forms Slider with bindable properties for colours, thumb and
 * secondary-progress flags, a bar height and a secondary progress value. Each is a
 * BindableProperty field with a CLR wrapper that only calls GetValue or SetValue. The class holds
 * these values and has no drawing or validation logic of its own.
 */
using System;
using Xamarin.Forms;


namespace WelriVik
{
    public class CustomSlider : Slider
    {
        /// <summary>
        /// Returns or Sets Progress Colour
        /// </summary>
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(
            "ProgressColor", typeof(Color), typeof(CustomSlider), Color.Blue);

        /// <summary>
        /// Keep the wrapper a bare GetValue/SetValue pair. Bindings, styles and XAML write through
        /// ProgressColorProperty directly, so any extra logic added here would be skipped for them.
        /// </summary>
        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }

        /// <summary>
        /// Returns or sets a bool to state whether shows thumb
        /// </summary>
        public static readonly BindableProperty hasThumbProperty = BindableProperty.Create(
            "hasThumb", typeof(bool), typeof(CustomSlider), false);

        /// <summary>
        /// Defaults to false. The name registered in Create is the same lower-case "hasThumb", and
        /// property-changed notifications carry that string, so the field, the name and the wrapper
        /// must be renamed together.
        /// </summary>
        public bool hasThumb
        {
            get { return (bool)GetValue(hasThumbProperty); }
            set { SetValue(hasThumbProperty, value); }
        }

        /// <summary>
        /// returns or Sets a bool to state whether show a secondary progress
        /// </summary>
        public static readonly BindableProperty hasSecondaryProperty = BindableProperty.Create(
            "hasSecondary", typeof(bool), typeof(CustomSlider), false);

        public bool hasSecondary
        {
            get { return (bool)GetValue(hasSecondaryProperty); }
            set { SetValue(hasSecondaryProperty, value); }
        }

        /// <summary>
        /// Returns or Sets the secondary progress colour
        /// </summary>
        public static readonly BindableProperty SecondaryColorProperty = BindableProperty.Create(
            "SecondaryColor", typeof(Color), typeof(CustomSlider), Color.Blue);

        /// <summary>
        /// ProgressColor, SecondaryColor and thumbColor all default to Color.Blue, so until one of
        /// them is set they hold the same value.
        /// </summary>
        public Color SecondaryColor
        {
            get { return (Color)GetValue(SecondaryColorProperty); }
            set { SetValue(SecondaryColorProperty, value); }
        }

        /// <summary>
        /// Returns or sets the Thumb Colour
        /// </summary>
        public static readonly BindableProperty thumbColorProperty = BindableProperty.Create(
            "thumbColor", typeof(Color), typeof(CustomSlider), Color.Blue);

        public Color thumbColor
        {
            get { return (Color)GetValue(thumbColorProperty); }
            set { SetValue(thumbColorProperty, value); }
        }

        /// <summary>
        /// Returns or sets the Height of the progressbar
        /// </summary>
        public static readonly BindableProperty SetHeightProperty = BindableProperty.Create(
            "SetHeight", typeof(float), typeof(CustomSlider), 5f);

        /// <summary>
        /// Defaults to a fixed 5 on every platform, unlike CustomProgressBar's height, whose
        /// default depends on the platform.
        /// </summary>
        public float SetHeight
        {
            get { return (float)GetValue(SetHeightProperty); }
            set { SetValue(SetHeightProperty, value); }
        }

        public static readonly BindableProperty secondaryProgressValueProperty = BindableProperty.Create(
           "secondaryProgressValue", typeof(int), typeof(CustomSlider), 0);

        /// <summary>
        /// An int that defaults to 0, while Slider's own Value is a double. Nothing ties it to
        /// Minimum or Maximum, so any int is stored as given.
        /// </summary>
        public int secondaryProgressValue
        {
            get { return (int)GetValue(secondaryProgressValueProperty); }
            set { SetValue(secondaryProgressValueProperty, value); }
        }

        public static readonly BindableProperty backgroundProgressBarColorProperty = BindableProperty.Create(
            "backgroundProgressBarColor", typeof(Color), typeof(CustomSlider), Color.Transparent);

        /// <summary>
        /// The only colour here whose default is Color.Transparent rather than Color.Blue.
        /// </summary>
        public Color backgroundProgressBarColor
        {
            get { return (Color)GetValue(backgroundProgressBarColorProperty); }
            set { SetValue(backgroundProgressBarColorProperty, value); }
        }
    }
}
