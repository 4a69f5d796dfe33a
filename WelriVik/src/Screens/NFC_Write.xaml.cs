/*
 * Runs the screen for writing to an NFC tag. The constructor binds the prompt label to
 * UserPrompt_Text, subscribes to the shared NFC helper's state-change event and puts the helper
 * into write mode. It then starts RunNFC once after a short delay. RunNFC places and animates a
 * stick image against a phone image, then polls the helper's operating state about every 100 ms to
 * drive a progress dialog, alerts and the final button. Each state change re-raises
 * UserPrompt_Text, so the label text is always worked out from the current state rather than
 * stored.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Xamarin.Essentials;
using WelriVik.Globalisation;
using Acr.UserDialogs;
using WelriVik.Helpers;

namespace WelriVik.Screens
{
    public sealed partial class NFC_Write : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        private bool TriggerCollector = false;
        /// <summary>
        /// Static, so every instance of this page shares one loop flag; RunNFC sets it true before
        /// looping, and only the invalid-tag and default states clear it.
        /// </summary>
        private static bool RunWriter = true;
        private static string _UserPrompt_Text;
        /// <summary>
        /// Set once a progress dialog has been opened for the current write, so the polling loop
        /// opens one dialog per write attempt rather than one per 100 ms pass.
        /// </summary>
        private bool WritingBusy;

        public string UserPrompt_Text
        {
            // Built from the helper's operating state on every read. The prompt states return HTML
            // wrapping a platform-specific string. The tag-lost state returns an empty string,
            // because that case is shown as an alert instead. Any state not listed, such as a
            // finished write, shows the completion text.
            get 
            {
                switch (App.NfcHelper.GetNFC_OperatingState())
                {
                    case nfcOperatingState.mode_write:
                    case nfcOperatingState.mode_write_Retry:
                        if (Device.RuntimePlatform == "Android") return "<html><body>" + String.Format(Resource.NFC_UserPrompt_Android, BrandingStrings.OptistickSmartName_HTML) + "</body></html>";
                        else return "<html><body>" + String.Format(Resource.NFC_UserPrompt_iOS, BrandingStrings.OptistickSmartName_HTML) + "</body></html>";

                    case nfcOperatingState.mode_writing:
                        return String.Format(Resource.NFC_Writing, BrandingStrings.OptistickSmartName_short);

                    case nfcOperatingState.mode_InvalidTag:
                        return Resource.NFC_InvalidTag;

                    case nfcOperatingState.mode_TagLost:
                        return "";

                    default:
                        return Resource.NFC_WriteComplete;
                }
            }
            set
            {
                // Raising the change makes the label read the getter again; the value stored here
                // does not affect what the getter returns.
                _UserPrompt_Text = value;
                OnPropertyChanged("UserPrompt_Text");
            }
        }

        public NFC_Write()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "Android") 
            {
                Image_Phone_Blanking.Source = "NFC_Phone_Blanking.png";
            }

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Title = String.Format(Resource.ScreenTitle_NFC_Write, BrandingStrings.OptistickSmartName_short).ToUpper();

            Label_UserPrompt.IsEnabled = true;
            Label_UserPrompt.IsVisible = true;
            // The page itself is the binding source, so the binding is driven by this class's own
            // PropertyChanged event through OnPropertyChanged.
            Label_UserPrompt.BindingContext = this;
            Label_UserPrompt.TextColor = App.CompanyColour.LightOnDark.Text;
            Label_UserPrompt.SetBinding(Label.TextProperty, "UserPrompt_Text");
            // Raised once here so the label shows its first text straight away.
            OnPropertyChanged("UserPrompt_Text");

            ButtonGotIt.IsVisible = false;
            ButtonGotIt.IsEnabled = false;
            ButtonGotIt.TextColor = App.CompanyColour.LightOnDark.BackGround;
            ButtonGotIt.BackgroundColor = App.CompanyColour.LightOnDark.TextSubtle;

            // The handler only re-raises UserPrompt_Text, so the label follows state changes made
            // outside this page.
            App.NfcHelper.NFC_StateChanged += NFC_Write_NFC_StateChanged;

            // Let's write!
            App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_write);

            Image_Stick.IsVisible = false;
            Image_Phone_Blanking.IsVisible = false;

            // Returning false makes this a one-shot timer, so RunNFC starts once, 250 ms after
            // construction. Its task is not awaited, so the constructor returns before any
            // animation begins.
            Device.StartTimer(new System.TimeSpan(0, 0, 0, 0, 250), () =>
            {
                RunNFC();
                return false;
            });
        }

        /// <summary>
        /// Positions the stick image, then loops until the helper reports an invalid tag or a state
        /// this method does not handle. When the loop ends it disposes any open progress dialog.
        /// </summary>
        public async Task RunNFC()
        {
            double ActualLocationY = 0;
            double ActualLocationX = 0;
            byte DirectionPhase = 0;

            deviceHelper Helper = new deviceHelper();

            WritingBusy = false;

            ProgressDialogConfig Config = new ProgressDialogConfig()
            {
                CancelText = Resource.Generic_CancelString
            };
            Config.SetTitle(String.Format(Resource.NFC_Writing, BrandingStrings.OptistickSmartName_short));
            IProgressDialog busyIndicator = null;

            DeviceHelper_NFC DeviceNFC_Data = Helper.GetNFC_GraphicsData();
            bool Animated = DeviceNFC_Data.GenericAnimation;
            // With the generic animation, the stick starts one phone-width to the left of the
            // phone, level with its top, and the blanking image starts fully opaque.
            if (Animated)
            {
                Image_Phone_Blanking.IsVisible = true;
                ActualLocationY = Image_Phone.Y ;
                ActualLocationX = Image_Phone.X - Image_Phone.Width;
                await Image_Stick.TranslateTo(ActualLocationX, ActualLocationY, 1);
                await Task.Delay(100);
                Image_Stick.IsVisible = true;
                Image_Phone_Blanking.Opacity = 1;
            }
            else
            {
                // Scale and rotation take a duration of 1 ms, so the device-specific placement
                // appears at once rather than animating.
                await Image_Stick.ScaleTo(DeviceNFC_Data.Relative_Scale, 1);
                await Image_Stick.RotateTo(DeviceNFC_Data.Relative_Rotation, 1);

                // Only rotations of 0, 90, 180 and 240 set a position; any other value leaves both
                // coordinates at zero. The 0 and 180 cases move the stick up by half its height,
                // and the 240 case moves it left by half its width.
                if (DeviceNFC_Data.Relative_Rotation == 0)
                {
                    ActualLocationY = Image_Phone.Y + (Image_Phone.Height * DeviceNFC_Data.Relative_PosY) - (Image_Stick.Height / 2);
                    ActualLocationX = Image_Phone.X + (Image_Phone.Width * DeviceNFC_Data.Relative_PosX);
                }
                if (DeviceNFC_Data.Relative_Rotation == 90)
                {
                    ActualLocationY = Image_Phone.Y + (Image_Phone.Height * DeviceNFC_Data.Relative_PosY);
                    ActualLocationX = Image_Phone.X + (Image_Phone.Width * DeviceNFC_Data.Relative_PosX);
                }
                if (DeviceNFC_Data.Relative_Rotation == 180)
                {
                    ActualLocationY = Image_Phone.Y + (Image_Phone.Height * DeviceNFC_Data.Relative_PosY) - (Image_Stick.Height / 2);
                    ActualLocationX = Image_Phone.X + (Image_Phone.Width * DeviceNFC_Data.Relative_PosX);
                }
                if (DeviceNFC_Data.Relative_Rotation == 240)
                {
                    ActualLocationY = Image_Phone.Y + (Image_Phone.Height * DeviceNFC_Data.Relative_PosY);
                    ActualLocationX = Image_Phone.X + (Image_Phone.Width * DeviceNFC_Data.Relative_PosX) - (Image_Stick.Width / 2);
                }

                await Image_Stick.TranslateTo(ActualLocationX, ActualLocationY, 1);

                // When the device data puts the stick on top, it is raised above the phone.
                // Otherwise a faint blanking overlay at 0.2 opacity is shown instead.
                if (DeviceNFC_Data.IsOnTop)
                { 
                    NFC_RelativeLayout.RaiseChild(Image_Stick); 
                }
                else
                { 
                    Image_Phone_Blanking.Opacity = 0.2; 
                    Image_Phone_Blanking.IsVisible = true;
                }

                await Task.Delay(100);
                Image_Stick.IsVisible = true;
            }
             
            RunWriter = true;
            while (RunWriter)
            {
                switch (App.NfcHelper.GetNFC_OperatingState())
                {
                    case nfcOperatingState.mode_write:
                    case nfcOperatingState.mode_write_Retry:

                        // A small state machine with one step per pass. Phase 0 chooses a
                        // direction. Phases 1 and 2 slide the stick sideways toward the phone's X
                        // position. Phase 3 fades the blanking image. Phases 4 and 5 then move the
                        // stick down and up in a loop for as long as the state stays in a write
                        // mode.
                        if (Animated)
                        {
                            switch (DirectionPhase)
                            {
                                case 0:
                                    if (ActualLocationX < Image_Phone.X) DirectionPhase = 1;
                                    else
                                    {
                                        if (ActualLocationX > Image_Phone.X) DirectionPhase = 2;
                                        else DirectionPhase = 3;
                                    }
                                    break;
                                case 1:
                                    // Steps one twenty-fifth of the phone width each 100 ms. For a
                                    // 250-unit-wide phone that is 10 units, so starting one width
                                    // to the left takes about 25 steps to pass the phone's X.
                                    await Image_Stick.TranslateTo(ActualLocationX += Image_Phone.Width / 25, Image_Phone.Y, 100);
                                    if (ActualLocationX > Image_Phone.X) DirectionPhase = 3;
                                    break;
                                case 2:
                                    await Image_Stick.TranslateTo(ActualLocationX -= Image_Phone.Width / 25, Image_Phone.Y, 100);
                                    if (ActualLocationX < Image_Phone.X) DirectionPhase = 3;
                                    break;
                                case 3:
                                    // Lowers opacity by 0.1 every 100 ms. From 1.0 that takes
                                    // roughly eight passes before it reaches 0.2, after which the
                                    // overlay is hidden and the phase moves to 4.
                                    if (Image_Phone_Blanking.Opacity > 0.2) { await Task.Delay(100); Image_Phone_Blanking.Opacity -= 0.1; }
                                    else
                                    {
                                        Image_Phone_Blanking.IsVisible = false;
                                        DirectionPhase++;
                                    }
                                    break;
                                case 4:
                                    await Image_Stick.TranslateTo(ActualLocationX, ActualLocationY += Image_Phone.Height / 50, 100);
                                    // Moves down by one fiftieth of the phone height each pass
                                    // until the stick reaches the phone height minus the stick
                                    // height. Phase 5 then moves it back up until it reaches the
                                    // phone image's TranslationX, and returns to phase 4.
                                    if (ActualLocationY >= Image_Phone.Height - Image_Stick.Height) DirectionPhase++;
                                    break;
                                case 5:
                                    await Image_Stick.TranslateTo(ActualLocationX, ActualLocationY -= Image_Phone.Height / 50, 100);
                                    if (ActualLocationY <= Image_Phone.TranslationX) DirectionPhase--;
                                    break;
                            }
                        }
                        else
                        { 
                            // Without animation, the loop just waits 100 ms between state checks.
                            await Task.Delay(100); 
                        }
                        break;

                    case nfcOperatingState.mode_writing:
                        if (!WritingBusy)
                        {
                            // The dialog is opened only on the first writing pass. It stays open
                            // until the tag is lost or the loop ends.
                            busyIndicator = UserDialogs.Instance.Progress(Config);
                        }
                        WritingBusy = true;
                        await Task.Delay(100);
                        break;

                    // Stops the loop and hides the images, leaving only the OK button. The prompt
                    // label already shows the invalid-tag text through its binding.
                    case nfcOperatingState.mode_InvalidTag:
                        RunWriter = false;
                        Image_Stick.IsVisible = false;
                        Image_Phone.IsVisible = false;
                        Image_Phone_Blanking.IsVisible = false;
                        ButtonGotIt.IsVisible = true;
                        ButtonGotIt.IsEnabled = true;
                        ButtonGotIt.Text = Resource.Generic_OkString;
                        break;

                    case nfcOperatingState.mode_TagLost:
                        // The alert is awaited before the state is set back to a retry. Disposing
                        // the dialog and clearing WritingBusy then lets the next writing state
                        // open a fresh dialog.
                        await DisplayAlert(Resource.Generic_Warning.ToUpper(), String.Format(Resource.NFC_TagLost, BrandingStrings.OptistickSmartName_short), Resource.Generic_OkString);
                        App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_write_Retry);
                        busyIndicator?.Dispose();
                        WritingBusy = false;
                        break;

                    default:
                        // Any state without its own case, such as a completed write, ends the loop
                        // in the same way as an invalid tag.
                        RunWriter = false;
                        Image_Stick.IsVisible = false;
                        Image_Phone.IsVisible = false;
                        Image_Phone_Blanking.IsVisible = false;
                        ButtonGotIt.IsVisible = true;
                        ButtonGotIt.IsEnabled = true;
                        ButtonGotIt.Text = Resource.Generic_OkString;
                        break;
                }
            }
            busyIndicator?.Dispose();
        }

        private void NFC_Write_NFC_StateChanged(object sender, EventArgs e)
        {
            // Makes the bound label re-read the getter, which works out its text from the new
            // state.
            OnPropertyChanged("UserPrompt_Text");
        }

        private async void OnPressed_GotIt(object sender, EventArgs e)
        {
            var page = await Navigation.PopAsync();
            // The page returned by PopAsync is then removed from the navigation stack as well.
            Navigation.RemovePage(page);      //removes current page (cleaning memory)

            // TriggerCollector starts false and is never set in this class, so this branch runs
            // only if something else sets it.
            if (TriggerCollector)
            {
                this.BindingContext = null;
                this.Content = null;
            }
        }

        // property changed method
        public new event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises this class's own event, which hides the inherited one. Because the class names
        /// INotifyPropertyChanged again in its base list, callers that subscribe through that
        /// interface get this event.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
