/*
 * Sets up a row layout whose icon, label, arrow image and background are bound by property name to
 * whatever object becomes its BindingContext. This lets the same control render any item that
 * exposes those names, while the image margin, image aspect and text wrap mode are fixed in code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutControl : Grid
    {
        public AboutControl()
        {
            // The named elements exist only after this call, so every binding below must follow
            // it.
            InitializeComponent();

            IconColumn.SetBinding(ColumnDefinition.WidthProperty, "IconWidthRequest");
            PrimaryText.SetBinding(RelativeLayout.XConstraintProperty, "iconWidth");
            CompositeImage1.SetBinding(Image.SourceProperty, "IconSource_1");

            CompositeImage1.Margin = new Thickness(0, 0, 0, 0);
            CompositeImage1.Aspect = Aspect.AspectFit;
            CompositeImage1.SetBinding(HeightRequestProperty, "IconHeightRequest");
            PrimaryText.SetBinding(Label.TextProperty, "Primary_Text");
            PrimaryText.SetBinding(BackgroundColorProperty, "BackGroundColor");
            PrimaryText.SetBinding(Label.TextColorProperty, "TextColor");
            PrimaryText.SetBinding(Label.FontSizeProperty, "FontSize");
            PrimaryText.LineBreakMode = LineBreakMode.CharacterWrap;
            // One flag drives both visibility and enabled state, so the arrow is hidden and
            // non-interactive together.
            NextImage.SetBinding(IsVisibleProperty, "HasNavigation");
            NextImage.SetBinding(IsEnabledProperty, "HasNavigation");
            NextImage.SetBinding(Image.SourceProperty, "NextImageSource");
            this.SetBinding(BackgroundColorProperty, "GridBackGroundColor");
        }
    }
}
