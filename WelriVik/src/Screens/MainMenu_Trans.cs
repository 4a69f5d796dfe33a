using Xamarin.Forms;

namespace WelriVik.Screens
{
    /// <summary>
    /// The step between the main menu and the page chosen there: it shows the title while the page
    /// is pushed, then takes itself off the stack, so Back from that page returns to the menu.
    /// </summary>
    public class MainMenu_Trans : ContentPage
    {
        private Page _next;

        public MainMenu_Trans(string title, Page next)
        {
            _next = next;
            Title = title.ToUpper();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label { Text = title, TextColor = App.CompanyColour.LightOnDark.Text, FontSize = 20, HorizontalTextAlignment = TextAlignment.Center },
                    new ActivityIndicator { IsRunning = true, Color = App.CompanyColour.LightOnDark.Text }
                }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Only the first showing goes on; the page is gone from the stack after that.
            if (_next == null)
            {
                return;
            }
            var next = _next;
            _next = null;
            await Navigation.PushAsync(next, false);
            Navigation.RemovePage(this);
        }
    }
}
