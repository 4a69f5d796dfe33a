/*
 * Shows one parameter as three labels from the XAML. Each bindable property's change callback
 * pushes its new value straight into its label or background, so the XAML never binds to these
 * properties. ParamStyle picks the row background from the app's list colours, and FontColour
 * recolours all three labels at once. The constructor applies the style once because a change
 * callback does not run for a default value that is never set.
 */
using WelriVik.Screens;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    /// <summary>
    /// One parameter row of a group list: number and short description on the left, the current
    /// value on the right (hidden while ParamValueVisable is off). ParamStyle picks the light or
    /// dark stripe of the list colours.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParamOverviewControl : Grid
    {
        /// <summary>
        /// The callback writes the label directly, so a null name leaves the label empty.
        /// </summary>
        public static readonly BindableProperty ParamNameProperty = BindableProperty.Create(
            "ParamName", typeof(string), typeof(ParamOverviewControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ParamOverviewControl)bindable).NameLabel.Text = (string)newValue);

        public static readonly BindableProperty ParamDescriptionProperty = BindableProperty.Create(
            "ParamDescription", typeof(string), typeof(ParamOverviewControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ParamOverviewControl)bindable).DescriptionLabel.Text = (string)newValue);

        public static readonly BindableProperty ParamValueProperty = BindableProperty.Create(
            "ParamValue", typeof(string), typeof(ParamOverviewControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ParamOverviewControl)bindable).ValueLabel.Text = (string)newValue);

        /// <summary>
        /// It defaults to true, so the value shows unless a page hides it. The label's visibility
        /// changes only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty ParamValueVisableProperty = BindableProperty.Create(
            "ParamValueVisable", typeof(bool), typeof(ParamOverviewControl), true,
            propertyChanged: (bindable, oldValue, newValue) => ((ParamOverviewControl)bindable).ValueLabel.IsVisible = (bool)newValue);

        /// <summary>
        /// ShowStyle reads ParamStyle rather than newValue, so the constructor can call the same
        /// method for the default.
        /// </summary>
        public static readonly BindableProperty ParamStyleProperty = BindableProperty.Create(
            "ParamStyle", typeof(ParamStyleEnum), typeof(ParamOverviewControl), ParamStyleEnum.Light,
            propertyChanged: (bindable, oldValue, newValue) => ((ParamOverviewControl)bindable).ShowStyle());

        /// <summary>
        /// With Color.Default as the default, the labels keep their XAML colour until FontColour is
        /// first set.
        /// </summary>
        public static readonly BindableProperty FontColourProperty = BindableProperty.Create(
            "FontColour", typeof(Color), typeof(ParamOverviewControl), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((ParamOverviewControl)bindable).ShowFontColour((Color)newValue));

        public string ParamName
        {
            get { return (string)GetValue(ParamNameProperty); }
            set { SetValue(ParamNameProperty, value); }
        }

        public string ParamDescription
        {
            get { return (string)GetValue(ParamDescriptionProperty); }
            set { SetValue(ParamDescriptionProperty, value); }
        }

        public string ParamValue
        {
            get { return (string)GetValue(ParamValueProperty); }
            set { SetValue(ParamValueProperty, value); }
        }

        public bool ParamValueVisable
        {
            get { return (bool)GetValue(ParamValueVisableProperty); }
            set { SetValue(ParamValueVisableProperty, value); }
        }

        public ParamStyleEnum ParamStyle
        {
            get { return (ParamStyleEnum)GetValue(ParamStyleProperty); }
            set { SetValue(ParamStyleProperty, value); }
        }

        public Color FontColour
        {
            get { return (Color)GetValue(FontColourProperty); }
            set { SetValue(FontColourProperty, value); }
        }

        public ParamOverviewControl()
        {
            InitializeComponent();
            // Without this call, a row left at the default Light style would get no list
            // background, because the callback fires only on a change away from Light.
            ShowStyle();
        }

        private void ShowStyle()
        {
            // Any value other than Light gets the dark stripe.
            BackgroundColor = ParamStyle == ParamStyleEnum.Light ? App.ListViewColour.Light.BackgroundColor : App.ListViewColour.Dark.BackgroundColor;
        }

        private void ShowFontColour(Color colour)
        {
            // The chained assignment gives all three labels the same colour in one step.
            NameLabel.TextColor = DescriptionLabel.TextColor = ValueLabel.TextColor = colour;
        }
    }
}
