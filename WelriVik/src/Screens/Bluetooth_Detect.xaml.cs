/*
 * Lists nearby Bluetooth devices and starts a connection to the one the user picks. The
 * constructor styles the labels, caches the target page type from the virtual GetTargetPage to
 * choose the title, and subscribes DiscoveredConnection to both the BLE and the classic discovery
 * objects. OnAppearing either asks for Bluetooth to be turned on or calls DiscoverDevices, which
 * resets the static device list, starts the scans and runs a 250 ms timer that drives the progress
 * bar. DiscoveredConnection merges each find into the shared list, while OnItemSelected stops
 * scanning and either hands a BLE device to Bluetooth_Connect or connects a classic device itself
 * and navigates by target type.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NLog;
using Plugin.BLE.Abstractions.Contracts;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelriVik.Communications;

namespace WelriVik.Screens
{
    //Step 1 of connection process
    // Compiled, so that the list's handlers (private here) are found for the subclasses too.
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Bluetooth_Detect : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set while OnItemSelected is busy, so a second tap during its awaits is ignored;
        /// OnAppearing also clears it.
        /// </summary>
        private bool lockInputs = false;
        /// <summary>
        /// When true, OnDisappearing drops BindingContext and Content.
        /// </summary>
        bool TriggerCollector = false;
        BLEDeviceDiscovery BLEDiscovery;
        BtClassicDeviceDiscovery BTDiscovery;
        /// <summary>
        /// Cached once in the constructor and used for the title and the Bluetooth-off message;
        /// OnItemSelected and DiscoveredConnection call GetTargetPage again instead.
        /// </summary>
        Type TargetPageType;
        /// <summary>
        /// Static, so every instance shares one list; each constructor and each refreshing
        /// DiscoverDevices replaces it, which is why ItemsSource is reassigned after those points.
        /// </summary>
        public static BluetoothDeviceCollection BluetoothDeviceList { get; set; }
        /// <summary>
        /// Milliseconds elapsed in the current scan, raised by 250 on each timer tick.
        /// </summary>
        private double ScanProgress_Val = 0;
        public double ScanProgress_Percent = 0;
        ToolbarItem ShowAllBLE;
        /// <summary>
        /// Generation counter: each DiscoverDevices call takes a new number, and its timer stops
        /// driving the progress bar once a later call has taken a higher one.
        /// </summary>
        int DiscoverDevicesRunning = 0;
        private OrientationHelper oh = new OrientationHelper();

        public Bluetooth_Detect()
        {
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            oh.ForcePortrait();
            InitializeComponent();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Label_Searching.Text = @"<html><body><b>" + Resource.Detect_Searching + @"</b></body></html>";
            Label_Searching.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_Searching.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_Searching.HorizontalTextAlignment = TextAlignment.Start;

            Label_Refresh.Text = @"<html><body><i>" + Resource.Detect_SwipeToRefresh + @"</i></body></html>";
            Label_Refresh.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_Refresh.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Label_Refresh.HorizontalTextAlignment = TextAlignment.Center;
            // Shrinks the hint, e.g. a 15-point font becomes 10.
            Label_Refresh.FontSize /= 1.5;
            // Lets taps fall through the hint label instead of being taken by it.
            Label_Refresh.InputTransparent = true;

            Label_SelectAnOptistick.Text = @"<html><body>" + string.Format(Resource.DetectSelectAnOptistick, App.BLEConnectionDeviceHtml) + @"</body></html>";
            Label_SelectAnOptistick.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_SelectAnOptistick.HorizontalOptions = LayoutOptions.Start;
            Label_SelectAnOptistick.HorizontalTextAlignment = TextAlignment.Center;

            Label_NoSticksDetected.Text = @"<html><body><b>" + string.Format(Resource.Detect_NoSticksDetected, App.BLEConnectionDeviceHtml) + @"</b></body></html>";

            OpenSettingsButton.BorderColor = App.CompanyColour.LightOnDark.Text;
            OpenSettingsButton.BackgroundColor = App.CompanyColour.LightOnDark.ButtonColor;
            OpenSettingsButton.TextColor = App.CompanyColour.LightOnDark.ButtonTextColor;
            Bar_SelectAnOptistick.BackgroundColor = App.CompanyColour.LightOnDark.TextSubtle;

            Label_NoSticksDetected.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_NoSticksDetected.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Label_NoSticksDetected.HorizontalTextAlignment = TextAlignment.Center;
            // Shown at first because the list starts empty; OnItemAppearingOrDisappearing updates
            // it later.
            Label_NoSticksDetected.IsVisible = true;

            ScanProgress_Val = 0;
            ScanProgress_Percent = 0;

            // A null or Bluetooth_DriveSelect target gets the drives title, CopyStickMain gets the
            // stick title, and any other type keeps the default title.
            TargetPageType = GetTargetPage();
            if (TargetPageType == null || TargetPageType == typeof(Bluetooth_DriveSelect))
            {
                Title = string.Format(Resource.ScreenTitle_BT_Detect_Drives, BrandingStrings.DriveName).ToUpper();
            }
            else if (TargetPageType == typeof(CopyStickMain))
            {
                Title = string.Format(Resource.ScreenTitle_BT_Detect_OptiStick, App.BLEConnectionDevice).ToUpper();
            }

            //Gesture recognizers
            RelativeLayout_TapGesture.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => RefreshCommand())
            });

            // Pull-to-refresh runs the same rescan as tapping the layout.
            deviceListView.RefreshCommand = new Command(() => RefreshCommand());

            BluetoothDeviceList = new BluetoothDeviceCollection();
            BLEDiscovery = new BLEDeviceDiscovery();
            // Both discovery sources feed one handler, so BLE and classic finds are merged into
            // the same list.
            BLEDiscovery.DiscoveredConnection += DiscoveredConnection;
            BTDiscovery = new BtClassicDeviceDiscovery();
            BTDiscovery.DiscoveredConnection += DiscoveredConnection;
        }

        bool IsLocationTurnedOn
        {
            get
            {
                // A new helper is created on each read, so the state is checked again every time.
                return new BluetoothHelper().IsLocationTurnedOn();
            }
        }

        public void RefreshCommand()
        {
            //Reset progress bar
            Progress_Searching.ProgressTo(0, 0, Easing.Linear);
            // DiscoverDevices returns without waiting for the scan, so the pull indicator is
            // cleared at once and the progress bar shows the scan instead.
            DiscoverDevices(true);
            deviceListView.IsRefreshing = false;
        }

        public virtual Type GetTargetPage()
        {
            // Base page has no target; null is handled as drive selection wherever the type is
            // compared.
            return null;
        }

        private void OnItemAppearingOrDisappearing(object sender, ItemVisibilityEventArgs e)
        {
            // Runs as list rows appear or disappear, so the empty-list message follows the current
            // count.
            Label_NoSticksDetected.IsVisible = BluetoothDeviceList.Count == 0;
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs) return;
            lockInputs = true;

            var selectedItem = e.SelectedItem;

            if (selectedItem is BLEDevice BLEDev)
            {
                Logger.Info("BLE device selected for connection");

                try
                {
                    Logger.Debug("Stop discovery");
                    // A failure to stop the scan is only logged, so the connection still goes
                    // ahead.
                    await BLEDiscovery.StopDiscovery();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

                Logger.Debug("Turn off RSSI updates for all devices found");
                // RSSI timers are stopped on every BLE entry before leaving the page.
                foreach (var device in BluetoothDeviceList)
                {
                    if (device is BLEDevice)
                    {
                        ((BLEDevice)device).RSSITimerControl(false);
                    }
                }

                Logger.Info("Connect to BLE device");
                // BLE connections are made by Bluetooth_Connect, which is given the target page
                // type.
                await Navigation.PushAsync(new Bluetooth_Connect(BLEDev, GetTargetPage()));
            }
            else if (e.SelectedItem is BTDevice BTDev)
            {
                Logger.Info("Connect to BlueTooth classic device");

                var progressConfig = new ProgressDialogConfig()
                {
                    CancelText = Resource.Generic_CancelString
                };
                progressConfig.SetTitle(Resource.generic_loadingString);
                // The dialog stays up through the connect, the info read and the navigation, and
                // is disposed after the alert or the push.
                var progress = UserDialogs.Instance.Progress(progressConfig);

                await BTDev.Connect();

                if (BTDev.IsConnected)
                {
                    // The connected device becomes the global connection the following screens
                    // use.
                    App.CommsConnection = BTDev;

                    if (App.CommsConnection is Optistick2 Optistick2)
                    {
                        Logger.Debug("BT device is Optistick 2");
                        await Optistick2.GetOptstickInfo();
                    }

                    // For any target other than null, Bluetooth_DriveSelect or CopyStickMain, the
                    // device stays connected and no page is pushed.
                    if (GetTargetPage() == null || GetTargetPage() == typeof(Bluetooth_DriveSelect))
                    {
                        Logger.Info("Going to drive selection screen");
                        await Navigation.PushAsync(new Bluetooth_DriveSelect());
                    }
                    else if (GetTargetPage() == typeof(CopyStickMain))
                    {
                        Logger.Info("Going to Optistick file management screen");
                        await Navigation.PushAsync(new CopyStickMain());
                    }
                }
                else
                {
                    Logger.Warn("Connection failed");
                    await DisplayAlert(Resource.Generic_ErrorString, Resource.Optistick_Connection_error, Resource.Generic_OkString);
                }

                progress.Dispose();
            }

            ((ListView)sender).SelectedItem = null;

            // Only reached when the awaits above complete; OnAppearing also clears the flag on
            // return to this page.
            lockInputs = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            lockInputs = false;

            //Set source of data for the list
            deviceListView.ItemsSource = BluetoothDeviceList;

            //Advertise presence in a page
            App.SessionRoot = this;

            ScanProgress_Val = 0;
            Progress_Searching.ProgressTo(0, 0, Easing.Linear);

            try
            {
                if (BLEDiscovery.BLEAdapterState == BluetoothState.Off)
                {
                    //Turn on bluetooth
                    await RequestBluetoothTurnedOn();
                }
                else
                {
                    // Counter restarts at zero, so this scan becomes generation 1.
                    DiscoverDevicesRunning = 0;
                    DiscoverDevices(true);
                }

                // Clears any highlighted row so the same device can be picked again.
                deviceListView.SelectedItem = null;

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Errors are both logged and sent to App Center.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        private async Task RequestBluetoothTurnedOn()
        {
            Logger.Info("BLE adapter is turned off");

            // Stays empty for target types other than the two handled below.
            string msg = "";
            if (TargetPageType == null || TargetPageType == typeof(Bluetooth_DriveSelect))
            {
                msg = Resource.Bluetooth_disabled_error_message_drive;
            }
            else if (TargetPageType == typeof(CopyStickMain))
            {
                msg = string.Format(Resource.Bluetooth_disabled_error_message_Stick, BrandingStrings.OptistickSmartName);
            }

            Logger.Debug("Request BT adapter is turned on");

            // OK turns the adapter on and scans; Cancel leaves this page.
            if (await DisplayAlert(Resource.BlueTooth_error.ToUpper(), msg, Resource.Generic_OkString, Resource.Generic_CancelString))
            {
                new BluetoothHelper().enableBT();
                // Waits one second after enabling before the scan starts.
                await Task.Delay(1000);
                DiscoverDevicesRunning = 0;
                DiscoverDevices(true);
                Logger.Debug("BT adapter turned on");
            }
            else
                await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
            }
        }

        private void DiscoverDevices(bool withRefresh = false)
        {
            Logger.Info("Discover bluetooth devices");

            // Example: the first scan takes 1 and a refresh takes 2; the first timer then fails
            // the equality check and stops.
            DiscoverDevicesRunning++;
            int myDiscoverDevicesRunning = DiscoverDevicesRunning;

            if (withRefresh)
            {
                try
                {
                    // RSSI timers are stopped before the old entries are dropped.
                    foreach (var device in BluetoothDeviceList)
                    {
                        if (device is BLEDevice)
                        {
                            // Turn off BLE signal strength updates
                            ((BLEDevice)device).RSSITimerControl(false);
                        }
                    }
                    BluetoothDeviceList.Clear();
                    BluetoothDeviceList = new BluetoothDeviceCollection();

                    // The static property now refers to a new collection, so the view must be
                    // pointed at it.
                    deviceListView.ItemsSource = BluetoothDeviceList;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            if (App.Features.Supports_Optistick2)
            {
                // Classic devices come back as a finished collection and are added at once, before
                // the BLE scan reports anything.
                var BTdevicesFound = BTDiscovery.DiscoverDevices();
                foreach (var item in BTdevicesFound)
                {
                    BluetoothDeviceList.Add(item, false);
                }
            }

            // BLE Device Discovery Code
            BLEDiscovery.DiscoverDevices();

            // When location is off the BLE scan has still been started, but no progress timer
            // runs; the label asks for location instead.
            if (IsLocationDisabled())
            {
                return;
            }

            ScanProgress_Val = 0;
            ScanProgress_Percent = 0;

            // The timer is started on the main thread because its callback changes UI elements.
            Device.InvokeOnMainThreadAsync(() =>
            {
                double Interval = 250; //millisecond
                Device.StartTimer(TimeSpan.FromMilliseconds(Interval), () =>
                {
                    // Progress is worked out from elapsed time, not from the scanner's own state.
                    ScanProgress_Val += Interval;
                    if (BluetoothDeviceList.Count == 0)
                    {
                        Label_NoSticksDetected.Text = @"<html><body><b>" + string.Format(Resource.Detect_NoSticksDetected, App.BLEConnectionDeviceHtml) + @"</b></body></html>";
                    }

                    // Only the newest DiscoverDevices call's timer keeps the bar going, and only
                    // while BLE scanning is active.
                    if (BLEDiscovery.IsScanning && (myDiscoverDevicesRunning == DiscoverDevicesRunning))
                    {
                        Progress_Searching.IsVisible = true;
                        Label_Searching.IsVisible = true;
                        // ScanTimeout is compared against milliseconds; e.g. after 8 ticks (2000
                        // ms) with a timeout of 10000 the bar moves to 0.2. Returning true keeps
                        // the timer running, false stops it.
                        if (ScanProgress_Val < BLEDiscovery.ScanTimeout)
                        {
                            Progress_Searching.ProgressTo(ScanProgress_Val / (double)BLEDiscovery.ScanTimeout, (uint)Interval, Easing.Linear);
                            return true;
                        }
                        else
                        {
                            Progress_Searching.ProgressTo(1, (uint)Interval, Easing.Linear);
                            return false;
                        }
                    }
                    else
                    {
                        // Scan ended or was replaced by a newer call: hide the progress, switch an
                        // empty list to the search-complete message and stop this timer.
                        Progress_Searching.IsVisible = false;
                        Label_Searching.IsVisible = false;
                        if (BluetoothDeviceList.Count == 0)
                        {
                            Label_NoSticksDetected.Text = @"<html><body><b>" + string.Format(Resource.Detect_NoSticksDetected_SearchComplete, App.BLEConnectionDeviceHtml) + @"</b></body></html>";
                        }
                        Progress_Searching.ProgressTo(1, (uint)Interval, Easing.Linear);
                        return false;
                    }
                });
            });
        }

        /// <summary>
        /// Returns true when location is off, after switching the label to a prompt; the
        /// Android-only settings button is shown then and hidden when location is on.
        /// </summary>
        private bool IsLocationDisabled()
        {
            if (IsLocationTurnedOn)
            {
                Progress_Searching.IsVisible = true;
                Label_Searching.Text = @"<html><body><b>" + Resource.Detect_Searching + @"</b></body></html>";
                OpenSettingsButton.IsVisible = false;
                Logger.Debug("Locations enabled");
                return false;
            }
            else
            {
                Logger.Debug("Locations disabled");
                Progress_Searching.IsVisible = false;
                Label_Searching.IsVisible = true;
                Label_Searching.Text = @"<html><body><b>" + Resource.Generic_TurnOnLoation + @"</b></body></html>";

                if (Device.RuntimePlatform == Device.Android)
                {
                    Logger.Info("Location settings available");
                    OpenSettingsButton.IsVisible = true;
                }
                return true;
            }
        }

        private void DiscoveredConnection(object sender, DiscoveredConnectionEventArgs e)
        {
            // Devices are matched by Primary_Text; any match stops the new find from being
            // appended.
            Connection DevFound = e.ConnectionFound;
            bool AddToDevList = true;

            for (int i = 0; i < BluetoothDeviceList.Count; i++)
            {
                // Every entry is checked, so all entries with the same text are considered.
                if (BluetoothDeviceList[i].Primary_Text == DevFound.Primary_Text)
                {
                    // Device found already
                    if (BluetoothDeviceList[i] is BLEDevice)
                    {
                        // An existing BLE entry whose signal strength is 0 is replaced by the new
                        // find.
                        if (((BLEDevice)BluetoothDeviceList[i]).SignalStrength == 0)
                        {
                            // Replace with BLE device found as signal strength is not set (i.e. detected via bluetooth classic)
                            BluetoothDeviceList[i] = null;
                            BluetoothDeviceList[i] = DevFound;
                        }
                    }
                    AddToDevList = false;
                }
            }

            // When the target is CopyStickMain, DriveBLE finds are never added; existing matches
            // above may still be replaced.
            if (GetTargetPage() == typeof(CopyStickMain))
            {
                // Only allow drives or OptiSticks to be listed, don't combine them
                if (DevFound is DriveBLE)
                {
                    AddToDevList = false;
                }
            }

            if (AddToDevList)
            {
                BluetoothDeviceList.Add(DevFound, false);
            }
        }

        private void OpenSettingsButton_OnClicked(object sender, EventArgs e)
        {
            // The same text is written to the log and sent as an App Center analytics event.
            var msg = "Location settings opened";
            Logger.Info(msg);
            Analytics.TrackEvent(msg);
            new SettingsService().OpenLocationSettings();
        }
    }
}
