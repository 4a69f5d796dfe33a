/*
 * Builds a page that explains why NFC cannot be used: either it is switched off, with a button
 * that opens the phone's NFC settings, or it is absent, with a message chosen for Android or
 * iPhone.
 */
using WelriVik.Globalisation;
using WelriVik.Helpers;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    /// <summary>
    /// Shown instead of the NFC page when the phone has no NFC, or has it switched off; in the
    /// second case it offers the phone's NFC settings.
    /// </summary>
    public class NFC_Error : ContentPage
    {
        public NFC_Error()
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            bool isAndroid = Device.RuntimePlatform == Device.Android;
            // Both checks must pass for NFC to count as present; the second is only called when
            // the device helper reports an NFC helper.
            bool supported = new deviceHelper().GetNFC_GraphicsData().IsNfcHelperAvailable && App.NfcHelper.NFCSupported();

            Title = (supported ? Resource.ScreenTitle_NFC_NotEnabled : Resource.ScreenTitle_NFC_NotSupported).ToUpper();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            var message = new Label
            {
                Text = supported ? Resource.NFC_Disabled : isAndroid ? Resource.NFC_NotSupported_HW_Android : Resource.NFC_NotSupported_HW_iPhone,
                TextColor = App.CompanyColour.LightOnDark.Text,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The button is hidden when NFC is absent, since there is no setting to turn on;
            // nothing here checks NFC again after the settings open.
            var settings = new Button
            {
                Text = Resource.OpenNfcSettingsBtnText,
                IsVisible = supported,
                TextColor = App.CompanyColour.LightOnDark.BackGround,
                BackgroundColor = App.CompanyColour.LightOnDark.TextSubtle
            };
            settings.Clicked += (sender, e) => new SettingsService().OpenNfcSettings();

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { message, settings }
            };
        }
    }
}
