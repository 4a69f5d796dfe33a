/*
 * Shows one parameter-group row as a frame whose background follows a light or dark style, with a
 * label bound to the row's data item. Setting ParamStyleProperty from XAML or a binding runs its
 * change callback, which passes the value to the ParamStyle setter.
 */
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterGroup_Item_Frame
    {
        private ParamStyleEnum _paramStyle;
        public ParamStyleEnum ParamStyle
        {
            get { return _paramStyle; }
            set
            {
                _paramStyle = value;
                // Any value other than Light gets the dark colour.
                BackgroundColor = value == ParamStyleEnum.Light ? App.ListViewColour.Light.BackgroundColor : App.ListViewColour.Dark.BackgroundColor;
            }
        }

        /// <summary>
        /// The change callback runs only when the value actually changes, so the Light default
        /// alone never calls the setter.
        /// </summary>
        public static readonly BindableProperty ParamStyleProperty = BindableProperty.Create("ParamStyle", typeof(ParamStyleEnum), typeof(ParameterGroup_Item_Frame), ParamStyleEnum.Light, BindingMode.TwoWay, null, null, (bindable, oldValue, newValue) => {
            ParameterGroup_Item_Frame parameterGroup = (ParameterGroup_Item_Frame)bindable;
            parameterGroup.ParamStyle = (ParamStyleEnum)newValue;
        }, null, null);

		public ParameterGroup_Item_Frame()
        {
            // Must come first, because PrimaryText exists only after the XAML is loaded.
            InitializeComponent();			
			
			// These paths resolve against the inherited BindingContext, so the label's text,
			// background and text colour come from the row's data item, not from this frame.
			PrimaryText.SetBinding(Label.TextProperty,"Primary_Text");
            PrimaryText.SetBinding(Label.BackgroundColorProperty, "BackgroundColor");
            PrimaryText.SetBinding(Label.TextColorProperty, "Fontcolour");
            PrimaryText.FontSize = 18;
            // Long text keeps its start and end and drops the middle.
            PrimaryText.LineBreakMode = LineBreakMode.MiddleTruncation;
        }
	}

}
