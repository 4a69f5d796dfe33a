using System;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// A page that can take over the hardware back button: when CustomBackButtonAction is set,
    /// MainActivity.OnBackPressed runs it instead of popping the page. Pages set the action only
    /// when EnableBackButtonOverride is on (set in their XAML).
    /// </summary>
    public class BackButtonInterceptedContentPage : ContentPage
    {
        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create(
            "EnableBackButtonOverride", typeof(bool), typeof(BackButtonInterceptedContentPage), false);

        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }

        public Action CustomBackButtonAction { get; set; }
    }
}
