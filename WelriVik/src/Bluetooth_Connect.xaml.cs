/*
 * Shows a waiting page that connects to the given BLE device and, once connected, routes the user
 * onward according to what the device reports. OnAppearing runs a loop of at most two connection
 * attempts. Each attempt gets a fresh cancellation source that the Cancel button can trip, and on
 * iOS that source also times out. After a connection, a stick is checked for options, pin change,
 * bootloader mode and mandatory upgrade before the target page is pushed; drive and unrecognised
 * devices take separate branches. PageRemoveRequired makes later reappearances pop the page,
 * _isTryingToConnect blocks re-entry during the loop, and failures end in alerts and a pop.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Extensions;
using WelriVik.Globalisation;
using Xamarin.Forms;
using WelriVik.Communications;

namespace WelriVik
{
    public partial class Bluetooth_Connect : ContentPage
    {
        /// <summary>
        /// Device to connect; it becomes App.CommsConnection once connected.
        /// </summary>
        private BLEDevice btDevice;
        /// <summary>
        /// Set true once a connection succeeds, so coming back to this page later pops it instead
        /// of reconnecting.
        /// </summary>
        public bool PageRemoveRequired;
        /// <summary>
        /// CancelBtnClicked tells the cancellation handler in the connect loop not to retry;
        /// TriggerCollector, when true, makes OnDisappearing drop content and force a garbage
        /// collection.
        /// </summary>
        private bool TriggerCollector, CancelBtnClicked;
        public static bool AutoSelectFirmwareFile = true;
        /// <summary>
        /// Page to push after a successful stick check; null means the drive selection page.
        /// </summary>
        private Type TargetPageType;
        /// <summary>
        /// Cleared on the first OnDisappearing; the RemovePage handler does nothing until then.
        /// </summary>
        private bool firstShowing = true;
        /// <summary>
        /// Lets the Cancel button act only once per page instance.
        /// </summary>
        private bool buttonEnabled = true;
        /// <summary>
        /// True while the connect loop runs, so a repeated OnAppearing returns early; some routes
        /// clear it just before pushing the next page.
        /// </summary>
        private bool _isTryingToConnect = false;

        OptiBusMessageBuilder builder = new OptiBusMessageBuilder();
        /// <summary>
        /// Replaced at the start of each connect attempt, so Cancel only cancels the attempt in
        /// progress.
        /// </summary>
        System.Threading.CancellationTokenSource source = new System.Threading.CancellationTokenSource();

        public Bluetooth_Connect(BLEDevice device, Type targetPageType)
        {
            // Title shown on the back button of pages pushed on top of this one.
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            this.btDevice = device;
            InitializeComponent();

            this.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            this.PageRemoveRequired = false;
            this.Title = string.Format(Resource.ScreenTitle_OptiStick_BT_Connecting, BrandingStrings.OptistickSmartName_short).ToUpper();
            this.TargetPageType = targetPageType;

            // RemovePage is private and is subscribed only here.
            RemovePage += Bluetooth_Connect_RemovePage;

            CancelButton.Clicked += CancelButton_Clicked;
            CancelButton.Text = Resource.Generic_CancelString;
            CancelButton.BackgroundColor = App.CompanyColour.LightOnDark.ButtonColor;
            CancelButton.TextColor = App.CompanyColour.LightOnDark.ButtonTextColor;
            activityIndicator.Color = App.CompanyColour.LightOnDark.Text;
        }

        /// <summary>
        /// The first tap cancels the current token and disables the button's effect; later taps do
        /// nothing.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (buttonEnabled)
            {
                source.Cancel();
                buttonEnabled = false;
                // Read in the TaskCanceledException handler to stop retrying after a user cancel.
                CancelBtnClicked = true;
            }
        }

        /// <summary>
        /// Pops pages only after a connection has succeeded and this page has been hidden at least
        /// once. The index arithmetic expects at least two pages on the stack.
        /// </summary>
        private async void Bluetooth_Connect_RemovePage(object sender, EventArgs e)
        {
            if (this.PageRemoveRequired && !firstShowing)
            {
                // When the sender sits directly under the top page, the top page is removed first,
                // so the PopAsync below pops the sender, which is then on top.
                if (sender != this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]
                    && sender == this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2])
                {
                    this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]);
                }

                await this.Navigation.PopAsync();
            }
        }

        private event EventHandler RemovePage;

        /// <summary>
        /// Each appearance either pops the page after an earlier success or runs the connect loop.
        /// The loop ends by break on any outcome that settles the route, or after two attempts.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Published globally so other code can reach the page showing connection progress.
            App.ConnectingScreen = this;

            // if we already trying to connect ignore this call
            // iOS13 changed the navigation to add additional APIs which means we can go back from targeted page
            // but android remains unchanged, this code fixes this issue by disabling additional OnAppearing calls
            if (_isTryingToConnect)
            {
                return;
            }
            // Returning after a successful connection: this page has done its job and leaves the
            // stack.
            if (PageRemoveRequired == true)
            {
                await this.Navigation.PopAsync();
            }
            else
            {
                // Failed triggers the error alerts and the pop after the loop; isChangingPin
                // triggers only the pop.
                bool Failed = false;
                bool isChangingPin = false;

                activityIndicator.IsRunning = true;

                // Counts down from 1 to 0, giving two attempts. A loop that runs out leaves it at
                // -1, while a break leaves it where it was, except that an iOS timeout sets it to
                // 0 first.
                int attempts = 1;

                while (attempts >= 0)
                {
                    _isTryingToConnect = true;
                    source = new System.Threading.CancellationTokenSource();
                    // Add timeout of 30 seconds for iOS
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Only iOS gets a timeout; elsewhere an attempt ends by connect failure or
                        // Cancel.
                        source.CancelAfter(30000);
                    }

                    // we do not catch InvalidOpterationException as not within scope for this try chjatch
                    try
                    {
                        await Task.Delay(1000);

                        // Throws TaskCanceledException when the token is cancelled by the button
                        // or the iOS timeout.
                        await btDevice.Connect(source.Token);

                        // If Connect returns without a connection, the loop moves on to the next
                        // attempt without setting Failed.
                        if (btDevice.IsConnected)
                        {
                            // Connection-lost handlers are attached to the global connection here,
                            // before any stick checks.
                            App.CommsConnection = btDevice;
                            App.CommsConnection.ConnectionLost += App.CommsConnection_ConnectionLost;
                            App.CommsConnection.DriveConnectionLost += App.BTComms_LostConnectionToDrive;

                            this.PageRemoveRequired = true; //set when we know it was successfull to come back on error                            

                            // wait for half a second to start interrogating the stick
                            await Task.Delay(500);

                            //check for out of date version         
                            double version = (App.CommsConnection as BLEDevice).BlueToothChipFirmwareVersion;
                            // A version of -1 skips the check. The minimum is parsed with the
                            // invariant culture, so a value like "1.2" reads the same on devices
                            // whose locale uses a comma decimal separator. An older chip only
                            // produces a warning and the connection continues.
                            if (version != -1 && version < double.Parse(Cmn_Resource.Optistick_Min_BTFirmware, NumberStyles.Any, CultureInfo.InvariantCulture))
                            {
                                await DisplayAlert(Resource.Generic_ErrorString, string.Format(Resource.Error_OptistickBTFirmware, BrandingStrings.OptistickSmartName), Resource.Generic_OkString);
                            }

                            //Check for required elements Serial Number, in app version.
                            //DriveBLE is a subclass of Optistick but we want the test based on Optistick only.
                            if (App.CommsConnection is OptistickSmart Optistick)
                            {
                                //get options
                                if (await Optistick.GetRequiredOptions())
                                {
                                    //Check to see if it needs Pin change
                                    if (Optistick.IsPinCodeChangeRequired)
                                    {
                                        // Returns whether the pin was changed; either way the loop
                                        // ends at the break below.
                                        isChangingPin = await Optistick.ChangePairingCode_Async(this);
                                        if (isChangingPin)
                                        {
                                            // RestartOptistick pops this page; the unpair then
                                            // removes the stale pairing so the next connection
                                            // pairs with the new pin.
                                            await RestartOptistick();

                                            // we need to remove old pairing details before we create a new one
                                            BluetoothHelper helper = new BluetoothHelper();
                                            bool result = helper.UnPair(Optistick.BLECommunicationDevice.Id);
                                            if (!result)
                                            {
                                                // A failed unpair is reported as an instruction to
                                                // the user, not as a connection failure.
                                                await DisplayAlert("", Resource.OptistickUnpairMsg, Resource.Generic_OkString);
                                            }
                                        }
                                        else
                                        {
                                            await DisplayAlert(Resource.Generic_ErrorString, string.Format(Resource.OptibusError_0xF8, BrandingStrings.OptistickSmartName_short), Resource.Generic_OkString);
                                            Failed = true;
                                        }

                                        break;
                                    }

                                    // A stick in bootloader mode is sent straight to the firmware
                                    // update page, skipping the upgrade and target checks.
                                    if (Optistick.IsBootloaderMode)
                                    {
                                        if (AutoSelectFirmwareFile)
                                        {
                                            // there is no navigation stack remove or else back
                                            // will send the user back to the previous app
                                            await this.Navigation.PushAsync(new OptiStick_Update());
                                        }
                                        else
                                        {
                                            await this.Navigation.PushAsync(new OptiStick_Update());
                                        }
                                        break;
                                    }

                                    // Check SVN and handle for upgrade
                                    if (Optistick.Svn != 0 && Optistick.StickUpgradeInformation.IsUpgradeMandatory)
                                    {
                                        // An Svn of 0 skips this check. The alert runs on the main
                                        // thread before the choice between downloading files and
                                        // updating from local files.
                                        await Device.InvokeOnMainThreadAsync(async () =>
                                        {
                                            await DisplayAlert(string.Format(Resource.OptiStick_Min_SVN_AlertTitle, BrandingStrings.OptistickSmartName_short).ToUpper(), string.Format(Resource.OptiStick_Min_SVN_AlertWarningText, BrandingStrings.OptistickSmartName_short, BrandingStrings.AppName), Resource.Generic_OkString);
                                        });

                                        // if we can update from internet then we need to go to the download screen
                                        if (Optistick.StickUpgradeInformation.NeedToUpdateFilesFromNetwork)
                                        {
                                            // Without internet support no page is pushed, and the
                                            // loop still ends.
                                            if (App.Features.Supports_InternetFacingSupport)
                                            {
                                                _isTryingToConnect = false;
                                                await this.Navigation.PushAsync(new DownloadPage());
                                            }
                                        }
                                        else
                                        {
                                            _isTryingToConnect = false;
                                            await this.Navigation.PushAsync(new OptiStick_Update());
                                        }

                                        break;
                                    }

                                    //navigate to next step
                                    if ((TargetPageType == null) || (TargetPageType == typeof(Bluetooth_DriveSelect)))
                                    {
                                        // null and Bluetooth_DriveSelect lead to drive selection
                                        // and CopyStickMain to its own page; any other target type
                                        // pushes nothing but still ends the loop.
                                        _isTryingToConnect = false;
                                        await this.Navigation.PushAsync(new Bluetooth_DriveSelect());
                                    }
                                    else if (TargetPageType == typeof(CopyStickMain))
                                    {
                                        _isTryingToConnect = false;
                                        await this.Navigation.PushAsync(new CopyStickMain());
                                    }
                                    break;
                                }
                                else
                                {
                                    // When GetRequiredOptions fails, the first attempt just
                                    // disconnects and retries; the second marks the connection as
                                    // failed.
                                    if (attempts == 0)
                                    {
                                        Failed = true;
                                    }

                                    await btDevice.Disconnect();
                                }
                            }
                            else if (btDevice is DriveBLE)
                            {
                                await this.Navigation.PushAsync(new Bluetooth_DriveSelect());
                                break;
                            }
                            else if (btDevice is UnknownBle unknownBle)
                            {
                                // Shows the device's checksum and brand code, then ends as a
                                // failure.
                                string unknownDeviceMsg = $"This device is not recognised, the information from this device is: \r\n Checksum: {unknownBle.Checksum}\r\n BrandCode: {unknownBle.BrandCode}";

                                await Device.InvokeOnMainThreadAsync(async () =>
                                {
                                    await DisplayAlert("DEBUG", unknownDeviceMsg, Resource.Generic_OkString);
                                });

                                Failed = true;
                                break;
                            }
                        }
                    }
                    catch (TaskCanceledException) //Includes OperationCanceledExceptions
                    {
                        // Cancellation from the button or the iOS timeout never retries. A button
                        // cancel keeps attempts as it was, so after a first-attempt cancel the
                        // later unpair hint is skipped; a timeout sets attempts to 0, so the hint
                        // is shown.
                        Failed = true;
                        await btDevice.Disconnect();

                        // if user cancelled don't retry
                        if (CancelBtnClicked)
                        {
                            break;
                        }

                        // BLE is flakey it close our connection but doesn't always tell us
                        attempts = 0;
                        break;
                    }
                    catch (ArgumentNullException)
                    {
                        // Fails at once, without disconnecting or retrying.
                        Failed = true;
                        break;
                    }
                    catch (DeviceConnectionException)
                    {
                        // Connection errors get one retry; only a failure on the second attempt
                        // counts.
                        if (attempts == 0)
                        {
                            Failed = true;
                        }

                        await btDevice.Disconnect();
                    }
                    catch (DeviceDiscoverException)
                    {
                        if (attempts == 0)
                        {
                            Failed = true;
                        }

                        await btDevice.Disconnect();

                        // Unlike the other errors, a discovery failure is announced on every
                        // attempt, including the first.
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await DisplayAlert(Resource.Generic_ErrorString, Resource.Error_CannotFindBLEDevice, Resource.Generic_OkString);
                        });
                    }
                    catch (Exception)
                    {
                        if (attempts == 0)
                        {
                            Failed = true;
                        }

                        await btDevice.Disconnect();
                    }

                    // Only reached when no break happened, meaning the attempt is to be retried.
                    attempts--;
                }

                // A successful pin change also ends here, so this page is removed.
                if (Failed || isChangingPin)
                {
                    if (Failed)
                    {
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await DisplayAlert(Resource.Optistick_Connection_error.ToUpper(), string.Format(Resource.OptiStick_Connection_error_Message, BrandingStrings.OptistickSmartName_short), Resource.Generic_OkString);
                        });
                        // True when the loop ran out of attempts (-1), when an iOS timeout set it
                        // to 0, or when a failing break happened on the second attempt; the user
                        // then gets an extra hint about unpairing.
                        if (attempts <= 0)
                        {
                            //on Android we get here after attempts don't say we we couldn't find device the first time as the device has this alert but will try again before giving up
                            await Device.InvokeOnMainThreadAsync(async () =>
                            {
                                await DisplayAlert(Resource.Generic_ErrorString, Resource.OptistickUnpairError, Resource.Generic_OkString);
                            });
                        }
                    }
                    try
                    {

                        // Pops only if this page is still on top, because a pushed page or
                        // RestartOptistick may already have changed the stack; navigation errors
                        // are swallowed.
                        if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] == this)
                        {
                            await this.Navigation.PopAsync();
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Shows a progress dialog while the connected stick restarts, then pops this page. Called
        /// only after a successful pin change.
        /// </summary>
        private async Task RestartOptistick()
        {
            Acr.UserDialogs.ProgressDialogConfig progressConfig = new Acr.UserDialogs.ProgressDialogConfig();

            progressConfig.SetTitle(Resource.Generic_Restarting);
            Acr.UserDialogs.IProgressDialog progress = Acr.UserDialogs.UserDialogs.Instance.Progress(progressConfig);

            // If the global connection is not a stick, only the dialog and the pop happen.
            if (App.CommsConnection is OptistickSmart)
            {
                await (App.CommsConnection as OptistickSmart).Restart();
            }

            progress.Dispose();

            // remove from navigation, as after sending the restart there is not much more we want to do
            await this.Navigation.PopAsync();
        }

        /// <summary>
        /// Marks the page as shown once, which enables the RemovePage handler.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Releases bound data and content and forces a collection, but only when
            // TriggerCollector has been set.
            if (TriggerCollector)
            {
                this.BindingContext = null;
                this.Content = null;
                GC.Collect();
            }

            firstShowing = false;
        }
    }
}
