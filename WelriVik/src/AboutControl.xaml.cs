/*
 * Lays out a grid row with an icon, a wrapping text label and an optional next-arrow image, taking
 * sizes, colours, text and sources from bindings on the BindingContext; the constructor loads the
 * XAML, wires the children, then the grid's own background.
 */
using GenericBaseTypes;
using System.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik {
	/// <summary>
	/// 
	/// Bound PValues:
	///		IconSource_1
	///		Primary_Text
	///
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutControl:Grid {

		public AboutControl() {
			// Must run first: it creates the named elements used below, which are null until then.
			InitializeComponent();

			///UI Control Layout
			this.IconColumn.SetBinding(ColumnDefinition.WidthProperty, new Binding("IconWidthRequest"));
			this.PrimaryText.SetBinding(RelativeLayout.XConstraintProperty, new Binding("iconWidth"));
			this.CompositeImage1.SetBinding(Image.SourceProperty, new Binding("IconSource_1"));
			this.CompositeImage1.Margin = new Thickness(0,0);
			this.CompositeImage1.Aspect = Aspect.AspectFit;
			this.CompositeImage1.SetBinding(HeightRequestProperty, new Binding("IconHeightRequest"));

			///UI Bindings
			this.PrimaryText.SetBinding(Label.TextProperty, new Binding("Primary_Text"));
			this.PrimaryText.SetBinding(BackgroundColorProperty, new Binding("BackGroundColor"));
			this.PrimaryText.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
			this.PrimaryText.SetBinding(Label.FontSizeProperty, new Binding("FontSize"));
			this.PrimaryText.LineBreakMode = LineBreakMode.CharacterWrap;

			// Visibility and enabled state both follow hasNavigation, so a hidden arrow cannot
			// also be interacted with.
			this.NextImage.SetBinding(IsVisibleProperty, "hasNavigation");
			this.NextImage.SetBinding(IsEnabledProperty, "hasNavigation");
			this.NextImage.SetBinding(Image.SourceProperty, new Binding("NextImageSource"));


			///Ancestors must be bound before this
			this.SetBinding(BackgroundColorProperty, new Binding("GridBackGroundColor"));
		}
	}
}
