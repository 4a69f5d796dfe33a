/*
 * The constructor ties each named part from the XAML to a property of the row item by a string
 * path, so whichever item becomes the BindingContext fills the row, and later PropertyChanged
 * events redraw it. These paths must match the item's property names exactly.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    /// <summary>
    /// The view of one Master_ListView_Item (its BindingContext). The parts let touches through,
    /// so a gesture recognizer added to the frame gets the tap with the frame as sender.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Master_ListView_Item_Frame : Grid
    {
        public Master_ListView_Item_Frame()
        {
            // This must run first: it creates Icon1 to Icon3, PrimaryText, NextImage and
            // RowProgressBar, which the bindings below use.
            InitializeComponent();

            // All three icons share one size binding, so a row's icons are the same size: 40 by 40
            // unless the item changes it.
            foreach (var icon in new[] { Icon1, Icon2, Icon3 })
            {
                icon.SetBinding(HeightRequestProperty, "IconHeightRequest");
                icon.SetBinding(WidthRequestProperty, "IconWidthRequest");
            }
            Icon1.SetBinding(Image.SourceProperty, "IconSource_1");
            Icon2.SetBinding(Image.SourceProperty, "IconSource_2");
            Icon3.SetBinding(Image.SourceProperty, "IconSource_3");

            PrimaryText.SetBinding(Label.TextProperty, "Primary_Text");
            PrimaryText.SetBinding(Label.TextColorProperty, "TextColor");
            PrimaryText.SetBinding(Label.FontSizeProperty, "FontSize");
            PrimaryText.SetBinding(BackgroundColorProperty, "BackGroundColor");

            NextImage.SetBinding(IsVisibleProperty, "HasNavigation");
            NextImage.SetBinding(Image.SourceProperty, "NextImageSource");

            RowProgressBar.SetBinding(IsVisibleProperty, "HasProgressBar");
            // Progress_Percentage is already kept between 0 and 1, the range ProgressBar.Progress
            // takes.
            RowProgressBar.SetBinding(ProgressBar.ProgressProperty, "Progress_Percentage");
            // ProgressBarColour follows the item's Status: transparent while inactive, green or
            // red when a transfer ends.
            RowProgressBar.SetBinding(CustomProgressBar.ProgressColorProperty, "ProgressBarColour");

            // Binding the whole frame's IsEnabled to the item lets a page disable a single row.
            this.SetBinding(BackgroundColorProperty, "GridBackGroundColor");
            this.SetBinding(IsEnabledProperty, "IsEnabled");
        }
    }
}
