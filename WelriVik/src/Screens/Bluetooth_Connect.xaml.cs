/*
 * Shows a connecting screen while it opens a Bluetooth Low Energy link to a given device, then
 * decides where navigation goes next. OnAppearing starts ConnectToBleDevice, which tries the
 * connection at most twice, checks the chip firmware with CheckBleVersion and, for an
 * OptistickSmart, runs ConnectToOptistickSmart to handle a PIN change, bootloader mode and a
 * mandatory upgrade. Each step reduces to a BleConnectionStatus, and a final switch on that status
 * pushes the next page, shows alerts or pops this page. The cancel button and an iOS timeout share
 * one CancellationTokenSource. PageRemoveRequired and _isTryingToConnect tell later OnAppearing
 * calls whether to pop the page or do nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using NLog;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using Plugin.BLE.Abstractions.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Bluetooth_Connect : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private BLEDevice btDevice;
        /// <summary>
        /// Set to true once a link is made, so that coming back to this page pops it instead of
        /// connecting again.
        /// </summary>
        public bool PageRemoveRequired;
        /// <summary>
        /// Chooses the page pushed after a successful connection; null is treated like
        /// Bluetooth_DriveSelect.
        /// </summary>
        private Type TargetPageType;
        /// <summary>
        /// Lets the TaskCanceledException handler tell a user cancel apart from the iOS timeout,
        /// since both cancel the same token.
        /// </summary>
        private bool CancelBtnClicked;
        /// <summary>
        /// Guards OnAppearing so that the page reappearing during a connection attempt does not
        /// start a second one.
        /// </summary>
        private bool _isTryingToConnect;
        public static bool AutoSelectFirmwareFile = true;
        /// <summary>
        /// Cleared in OnDisappearing, so the RemovePage handler acts only after the page has been
        /// hidden at least once.
        /// </summary>
        private bool firstShowing = true;
        private bool buttonEnabled = true;
        /// <summary>
        /// Replaced at the start of each ConnectToBleDevice call; the cancel button cancels
        /// whichever instance is current.
        /// </summary>
        private CancellationTokenSource source = new CancellationTokenSource();

        public Bluetooth_Connect(BLEDevice device, Type targetPageType)
        {
            // The back button title is set on this page so it shows on the page pushed above it.
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            btDevice = device;
            InitializeComponent();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            PageRemoveRequired = false;
            // The title is built from App.BLEConnectionDevice rather than the passed device, then
            // uppercased.
            Title = string.Format(Resource.ScreenTitle_OptiStick_BT_Connecting, App.BLEConnectionDevice).ToUpper();

            TargetPageType = targetPageType;
            RemovePage += Bluetooth_Connect_RemovePage;
            CancelButton.Clicked += CancelButton_Clicked;
            CancelButton.Text = Resource.Generic_CancelString;
            CancelButton.BackgroundColor = App.CompanyColour.LightOnDark.ButtonColor;
            CancelButton.TextColor = App.CompanyColour.LightOnDark.ButtonTextColor;
            activityIndicator.Color = App.CompanyColour.LightOnDark.Text;
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // After the first click, buttonEnabled is false and later clicks do nothing, so the
            // token is cancelled and the flag set once.
            if (buttonEnabled)
            {
                source.Cancel();
                buttonEnabled = false;
                CancelBtnClicked = true;
            }
        }


        private async void Bluetooth_Connect_RemovePage(object sender, EventArgs e)
        {
            // Acts only after a successful connection and after the page has been hidden once.
            // When sender is second from the top but not the top, the page above it is removed
            // first, so the PopAsync that follows pops sender itself.
            if (PageRemoveRequired && !firstShowing)       //This causes the page to remove itself from the stack after returning to it.
            {
                if (sender != Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] && sender == Navigation.NavigationStack[Navigation.NavigationStack.Count - 2])
                {
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                }
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// In the retry loop, only UnKnown and Failed fall to the default branch and allow another
        /// attempt; every other value ends the loop.
        /// </summary>
        private enum BleConnectionStatus
        {
            UnKnown,
            Success,
            Cancelled,
            Failed,
            IsChangingPin,
            BleChipPreRelease,
            UnknownBleDevice,
            OptistickUpdate,
            FailedGoBack,
            UserUnPairNeeded
        }

        private event EventHandler RemovePage;

        protected override async void OnAppearing()
        {

            base.OnAppearing();
            // The app keeps a reference to this page as its current connecting screen.
            App.ConnectingScreen = this;

            if (_isTryingToConnect) return;

            // A page that already connected is popped on return instead of connecting again.
            if (PageRemoveRequired)
            {
                await Navigation.PopAsync();
            }
            else
            {
                try
                {
                    await ConnectToBleDevice();
                }
                catch (Exception ex)
                {
                    // Any exception from the connection flow is sent to App Center and the log,
                    // then the page is popped so the user is not left on a spinner.
                    Crashes.TrackError(ex);
                    Logger.Error(ex);
                    await Navigation.PopAsync();
                }
            }
        }

        private async Task ConnectToBleDevice()
        {
            var connectionStatus = BleConnectionStatus.UnKnown;
            // With 2 retries and a status that stays Failed, the loop runs twice: after the first
            // pass retries is 1, after the second it is 0 and the loop ends.
            var retries = 2;
            var allowRetries = true;
            _isTryingToConnect = true;
            activityIndicator.IsRunning = true;

            source = new CancellationTokenSource();
            // Only on iOS is the token cancelled after 30000 ms (30 seconds). The same token is
            // used for both attempts, so the limit covers the whole loop. Elsewhere only the
            // cancel button cancels it.
            if (Device.RuntimePlatform == "iOS")
                source.CancelAfter(30000);

            Logger.Info("Attempting to connect to " + btDevice.Name);

            do
            {
                try
                {
                    await btDevice.Connect(source.Token);
                    if (btDevice.IsConnected)
                        connectionStatus = BleConnectionStatus.Success;
                    else
                    {
                        Logger.Warn("Connection failed. Check in range");
                        connectionStatus = BleConnectionStatus.Failed;
                    }
                }
                catch (TaskCanceledException)
                {
                    if (CancelBtnClicked)
                    {
                        Logger.Info("User cancelled connection");
                        connectionStatus = BleConnectionStatus.Cancelled;
                    }
                    else
                    {
                        Logger.Warn("Connection took too long to establish");
                        connectionStatus = BleConnectionStatus.Failed;
                    }
                }
                catch (DeviceConnectionException)
                {
                    // On this exception the stored pairing is cleared if possible. A successful
                    // unpair stops retries with Failed; if unpairing fails, the user must do it
                    // and the status is UserUnPairNeeded.
                    Logger.Warn("Incorrect PIN stored for BLE device in phone");
                    var bluetoothHelper = new BluetoothHelper();
                    if (bluetoothHelper.UnPair(btDevice.BLECommunicationDevice.Id))
                    {
                        connectionStatus = BleConnectionStatus.Failed;
                        allowRetries = false;
                        Logger.Info("Pairing info for this device was cleared");
                    }
                    else
                    {
                        connectionStatus = BleConnectionStatus.UserUnPairNeeded;
                        Logger.Info("Pairing info for this device was not cleared, must be done from settings");
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Failed to connect to BLE device");
                    connectionStatus = BleConnectionStatus.Failed;
                }

                if (connectionStatus == BleConnectionStatus.Success)
                {
                    Logger.Info("Connection was successful");
                    // The device becomes the app-wide connection and its connection-lost events
                    // are wired to App handlers before any further checks.
                    App.CommsConnection = btDevice;
                    App.CommsConnection.ConnectionLost += App.CommsConnection_ConnectionLost;
                    App.CommsConnection.DriveConnectionLost += App.BTComms_LostConnectionToDrive;
                    await Task.Delay(250);
                    // Set before the version and device-type checks, so the page pops itself on
                    // return even when those checks end the flow.
                    PageRemoveRequired = true;
                    // The firmware check can turn a successful link into BleChipPreRelease, which
                    // ends the loop without retry.
                    connectionStatus = CheckBleVersion();
                    if (connectionStatus == BleConnectionStatus.Success)
                    {
                        // A device that is none of the three types keeps the Success status from
                        // the firmware check.
                        if (App.CommsConnection is OptistickSmart optistick)
                        {
                            Logger.Debug("Device is Optistick Smart");
                            connectionStatus = await ConnectToOptistickSmart(optistick);
                        }
                        else if (btDevice is DriveBLE)
                        {
                            Logger.Debug("Device is BLE enabled Drive");
                            connectionStatus = BleConnectionStatus.Success; ;
                        }
                        else if (btDevice is UnknownBle)
                        {
                            Logger.Debug("BLE device is not supported");
                            connectionStatus = BleConnectionStatus.UnknownBleDevice;
                        }
                    }
                }
                else
                {
                    Logger.Warn("Connection was unsuccessful");
                    // A failed or cancelled attempt is disconnected before the next try or before
                    // the final switch.
                    await btDevice.Disconnect();
                }

                switch (connectionStatus)
                {
                    case BleConnectionStatus.Success:
                    case BleConnectionStatus.Cancelled:
                    case BleConnectionStatus.IsChangingPin:
                    case BleConnectionStatus.BleChipPreRelease:
                    case BleConnectionStatus.UnknownBleDevice:
                    case BleConnectionStatus.OptistickUpdate:
                    case BleConnectionStatus.FailedGoBack:
                    case BleConnectionStatus.UserUnPairNeeded:
                        Logger.Info("No more retries, status is: " + connectionStatus);
                        allowRetries = false;
                        break;
                    default:
                        Logger.Info("Retrying connection, status is: " + connectionStatus);
                        break;
                }
                // Example: a DeviceConnectionException with a successful unpair on the first pass
                // leaves retries at 1, so the extra unpair alert in the Failed case is not shown.
                retries--;
            } while (retries > 0 & allowRetries);

            switch (connectionStatus)
            {
                case BleConnectionStatus.Success:
                    // Any TargetPageType other than null, Bluetooth_DriveSelect or CopyStickMain
                    // pushes nothing here.
                    if (TargetPageType == null || TargetPageType == typeof(Bluetooth_DriveSelect))
                    {
                        Logger.Info("Going to drive selection screen");
                        {
                            // The guard is cleared before the push, so OnAppearing runs normally
                            // if this page shows again before the method returns.
                            _isTryingToConnect = false;
                            await Navigation.PushAsync(new Bluetooth_DriveSelect());
                        }
                    }

                    if (TargetPageType == typeof(CopyStickMain))
                    {
                        Logger.Info("Going to optistickSmart file management screen");
                        _isTryingToConnect = false;
                        await Navigation.PushAsync(new CopyStickMain());
                    }

                    break;

                case BleConnectionStatus.Failed:
                    Logger.Warn("Did not connect");
                    await btDevice.Disconnect();
                    await Device.InvokeOnMainThreadAsync(async () =>
                        await DisplayAlert(Resource.Optistick_Connection_error.ToUpper(),
                        string.Format(Resource.OptiStick_Connection_error_Message, App.BLEConnectionDevice), Resource.Generic_OkString));

                    // Shown only after both attempts ran, hinting that a wrong pairing key may be
                    // stored.
                    if (retries <= 0)
                    {
                        Logger.Info("Failed to connect, might be wrong pairing key stored?");
                        await Device.InvokeOnMainThreadAsync(async () =>
                            await DisplayAlert(Resource.Generic_ErrorString, Resource.OptistickUnpairError, Resource.Generic_OkString));
                    }

                    // Pops only when this page is on top, so a page pushed during the attempt is
                    // not popped in its place.
                    if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] == this)
                    {
                        await Navigation.PopAsync();
                    }
                    break;

                case BleConnectionStatus.BleChipPreRelease:
                    await DisplayAlert(Resource.Generic_ErrorString,
                        string.Format(Resource.Error_OptistickBTFirmware, BrandingStrings.OptistickSmartName),
                        Resource.Generic_OkString);
                    await btDevice.Disconnect();

                    // A failure while popping is logged rather than passed to OnAppearing, where
                    // it would trigger another pop.
                    try
                    {
                        if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] == this)
                        {
                            await Navigation.PopAsync();
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception);
                    }

                    break;

                case BleConnectionStatus.UnKnown:
                case BleConnectionStatus.Cancelled:
                case BleConnectionStatus.UnknownBleDevice:
                case BleConnectionStatus.FailedGoBack:
                    if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 1] == this)
                    {
                        await Navigation.PopAsync();
                    }

                    break;

                // The page stays open and the phone's Bluetooth settings are opened so the user
                // can remove the pairing.
                case BleConnectionStatus.UserUnPairNeeded:
                    await DisplayAlert(Resource.Generic_ErrorString,
                        string.Format(Resource.Ble_CouldNotConnect, BrandingStrings.OptistickSmartName),
                        Resource.Generic_OkString);

                    var settingsService = new SettingsService();

                    settingsService.OpenBluetoothSettings();

                    break;

                // Navigation for these statuses was done in ConnectToOptistickSmart: a restart
                // that pops this page, or a pushed update page.
                case BleConnectionStatus.IsChangingPin:
                case BleConnectionStatus.OptistickUpdate:
                    break;
                // Reached only for a value outside the enum, since each member has a case above.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _isTryingToConnect = false;
        }

        /// <summary>
        /// Runs the smart-stick checks in order: reading options, a required PIN change, bootloader
        /// mode, then a mandatory upgrade. The first that applies decides the result; Success means
        /// none applied.
        /// </summary>
        private async Task<BleConnectionStatus> ConnectToOptistickSmart(OptistickSmart optistickSmart)
        {
            Logger.Info("Connecting as optistickSmart smart");

            var isGood = await optistickSmart.GetRequiredOptions();

            if (!isGood)
            {
                // Failed lets the outer loop retry the whole connection while attempts remain.
                return BleConnectionStatus.Failed;
            }

            if (optistickSmart.IsPinCodeChangeRequired)
            {
                Logger.Warn("Pin code must be changed");
                var comfirmChange = await optistickSmart.ChangePairingCode_Async(this, 255, false, false);

                if (comfirmChange)
                {
                    Logger.Debug("Restart optistickSmart to apply pin code change");

                    // Restarting pops this page before unpairing, so the stick comes back with the
                    // new PIN and the old pairing cleared.
                    await RestartOptistick();
                    var helper = new BluetoothHelper();

                    if (!helper.UnPair(optistickSmart.BLECommunicationDevice.Id))
                    {
                        Logger.Warn("Failed to automatically un pair");
                        // When automatic unpairing fails, the user is told to unpair by hand; the
                        // result is still IsChangingPin.
                        await DisplayAlert("", Resource.OptistickUnpairMsg, Resource.Generic_OkString);
                    }

                    return BleConnectionStatus.IsChangingPin;
                }

                Logger.Info("User cancelled pin code change");
                await DisplayAlert(Resource.Generic_ErrorString,
                    string.Format(Resource.OptibusError_0xF8, BrandingStrings.OptistickSmartName_short),
                    Resource.Generic_OkString);
                // Cancelled makes the final switch pop this page.
                return BleConnectionStatus.Cancelled;
            }

            if (optistickSmart.IsBootloaderMode)
            {
                Logger.Info("optistickSmart has been found in bootloader mode");

                if (App.Features.IsOptistickSmartUpdatesAllowed)
                {
                    if (AutoSelectFirmwareFile)
                    {
                        await Navigation.PushAsync(new OptiStick_Update());
                    }
                    else
                    {
                        await Navigation.PushAsync(new OptiStick_Update());
                    }

                    // The update page is already pushed, so OptistickUpdate tells the final switch
                    // to leave navigation alone.
                    return BleConnectionStatus.OptistickUpdate;
                }
                else
                {
                    // Without the update feature, a stick in bootloader mode cannot be used, and
                    // FailedGoBack pops this page.
                    return BleConnectionStatus.FailedGoBack;
                }
            }

            // A zero Svn skips the upgrade check.
            if (optistickSmart.Svn != 0 && optistickSmart.StickUpgradeInformation.IsUpgradeMandatory)
            {
                Logger.Info("optistickSmart version is below minimum version allowed");

                if (App.Features.IsOptistickSmartUpdatesAllowed)
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    await DisplayAlert(
                        string.Format(Resource.OptiStick_Min_SVN_AlertTitle, BrandingStrings.OptistickSmartName_short)
                            .ToUpper(),
                        string.Format(Resource.OptiStick_Min_SVN_AlertWarningText,
                            BrandingStrings.OptistickSmartName_short, BrandingStrings.AppName), Resource.Generic_OkString));

                    if (optistickSmart.StickUpgradeInformation.NeedToUpdateFilesFromNetwork)
                    {
                        // When files must be downloaded but the internet feature is off, no page
                        // is pushed, yet OptistickUpdate is still returned, so this page stays as
                        // it is.
                        if (App.Features.Supports_InternetFacingSupport)
                        {
                            _isTryingToConnect = false;
                            await Navigation.PushAsync(new DownloadPage());
                        }
                    }
                    else
                    {
                        _isTryingToConnect = false;
                        await Navigation.PushAsync(new OptiStick_Update());
                    }

                    return BleConnectionStatus.OptistickUpdate;
                }

                // Without the update feature the same warning is shown, and FailedGoBack returns
                // the user to the previous page.
                await Device.InvokeOnMainThreadAsync(async () =>
                await DisplayAlert(
                    string.Format(Resource.OptiStick_Min_SVN_AlertTitle, BrandingStrings.OptistickSmartName_short)
                        .ToUpper(),
                    string.Format(Resource.OptiStick_Min_SVN_AlertWarningText,
                        BrandingStrings.OptistickSmartName_short, BrandingStrings.AppName), Resource.Generic_OkString));

                return BleConnectionStatus.FailedGoBack;
            }

            return BleConnectionStatus.Success;
        }

        /// <summary>
        /// Compares the connected chip's firmware version with a minimum read from a resource
        /// string. Example: a version of 1.2 against a minimum of 1.5 gives BleChipPreRelease. A
        /// null or -1 version, or a minimum that does not parse, skips the check and gives Success.
        /// </summary>
        private BleConnectionStatus CheckBleVersion()
        {
            //Prerelease hardware we must not go any further with.
            var bleFirmwareVersion = (App.CommsConnection as BLEDevice)?.BlueToothChipFirmwareVersion;

            // Parsed with the invariant culture, so a dot is the decimal separator whatever the
            // phone's locale.
            var hasMinBtFirmwareVersion = double.TryParse(Cmn_Resource.Optistick_Min_BTFirmware, NumberStyles.Any,
                CultureInfo.InvariantCulture, out var minBtFirmwareVersion);
            Logger.Debug($"BlE firmware is {bleFirmwareVersion}");

            if (bleFirmwareVersion != null & bleFirmwareVersion != -1 && hasMinBtFirmwareVersion)
            {
                if (bleFirmwareVersion < minBtFirmwareVersion)
                {
                    Logger.Warn($"Prerelease stick detected, cannot go any further. Firmware version is v{bleFirmwareVersion}");
                    return BleConnectionStatus.BleChipPreRelease;
                }
            }

            return BleConnectionStatus.Success;
        }


        private async Task RestartOptistick()
        {
            var restarting = new Acr.UserDialogs.ProgressDialogConfig();
            restarting.SetTitle(Resource.Generic_Restarting);
            // The progress dialog stays visible for the whole restart and is closed before this
            // page is popped.
            var progress = Acr.UserDialogs.UserDialogs.Instance.Progress(restarting);
            if (App.CommsConnection is OptistickSmart)
                await ((OptistickSmart)App.CommsConnection).Restart();

            progress.Dispose();

            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            firstShowing = false;
        }
    }
}
