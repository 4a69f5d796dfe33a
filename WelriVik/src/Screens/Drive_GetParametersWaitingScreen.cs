/*
 * Runs one cancellable read of a connected drive's parameter values while a spinner and a status
 * label show its progress text. The first OnAppearing starts the read with a token that
 * OnDisappearing cancels. When the read returns, a cancelled token ends quietly, success replaces
 * this page with the parameter group menu for the drive that was read, and failure shows an alert
 * and goes back.
 */
using System;
using System.Threading;
using NLog;
using WelriVik.Globalisation;
using WelriVik.OptibusMessageHelpers;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    /// <summary>
    /// Reads the values of the connected drive's parameters, showing how far it has got, then
    /// opens the drive's parameter groups in its place. Leaving the page stops the read.
    /// </summary>
    public class Drive_GetParametersWaitingScreen : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly DriveDetails _drive;
        private readonly Label _status;
        private CancellationTokenSource _cancel;

        public Drive_GetParametersWaitingScreen(DriveDetails drive)
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            _drive = drive;
            Title = Resource.ScreenTitle_GetParametersWaitingScreen.ToUpper();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            _status = new Label { TextColor = App.CompanyColour.LightOnDark.Text, FontSize = 18, HorizontalTextAlignment = TextAlignment.Center };
            Content = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { new ActivityIndicator { IsRunning = true, Color = App.CompanyColour.LightOnDark.Text }, _status }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The read runs once, on the first showing.
            if (_cancel != null)
            {
                return;
            }
            _cancel = new CancellationTokenSource();
            // Label writes from the progress callback are always posted to the main thread.
            var progress = new Progress<string>(text => Device.BeginInvokeOnMainThread(() => _status.Text = text));

            Logger.Info("Read the drive's parameters");
            var result = await new Parameter_Helper().CollectParametersFromDrive(_drive, _cancel.Token, progress);
            // The token is only cancelled by OnDisappearing, so this means the user left during
            // the read; nothing is pushed or shown then.
            if (_cancel.IsCancellationRequested)
            {
                Logger.Info("Parameter read left");
                return;
            }
            if (result.Item2)
            {
                // Pushing before removing keeps the stack from emptying; Back from the menu then
                // skips this page.
                await Navigation.PushAsync(new DriveParameterListMenu(result.Item1, result.Item1.FileName));
                Navigation.RemovePage(this);
            }
            else
            {
                Logger.Warn("Parameter read failed");
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.driveConnectionLost, Resource.Generic_OkString);
                await Navigation.PopAsync();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // _cancel is never reset, so a page shown again after this does not start a second
            // read.
            _cancel?.Cancel();
        }
    }
}
