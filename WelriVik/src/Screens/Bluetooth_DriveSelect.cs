/*
 * Shows the drives reachable through the current connection and lets the user pick one to open its
 * mode selection screen. Each time the page appears, DetectDrives asks an Optistick whether it
 * sits on a drive network. If it does, LookForDrives polls addresses 0 to 63; otherwise FindDrive
 * queries address 85. Drives found are added on the main thread to the static
 * BluetoothDriveSelectList, which is bound to DriveListView. Selecting a row, or auto-connect when
 * one drive is found, goes through ConnectToDrive. The _lockInputs flag and a shared cancellation
 * token keep taps, refreshes and the running scan from overlapping.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Threading;

using Xamarin.Forms;

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Acr.UserDialogs;

using NLog;

using WelriVik.optibus;
using WelriVik.Communications;
using WelriVik.OptibusMessageHelpers;

namespace WelriVik.Screens
{
    public partial class Bluetooth_DriveSelect : ContentPage
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set while a selection or the update prompt is being handled, so further taps return
        /// early instead of starting a second connection or dialog.
        /// </summary>
        private bool _lockInputs;
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();
        /// <summary>
        /// Static, so it outlives this page instance; the constructor replaces it and each
        /// detection pass clears it before filling it again.
        /// </summary>
        internal static DriveDetailsCollection BluetoothDriveSelectList;
        /// <summary>
        /// Replaced on every DetectDrives call; cancelling it stops the scan that was started with
        /// its token, while a later pass uses a fresh source.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        private readonly Helpers.LockPreventHelper _preventLock = new Helpers.LockPreventHelper();
        /// <summary>
        /// True while LookForDrives is stepping through addresses, so a new scan waits for an older
        /// one that has not yet seen its cancellation.
        /// </summary>
        private bool _lookingForDrives;
        /// <summary>
        /// Decides between the 64-address network scan and the single-drive lookup; it starts true
        /// and only DetectDrives changes it.
        /// </summary>
        private bool _onNetwork = true;
        private readonly SearchForDriveHelper _driveSearcher;

        public Bluetooth_DriveSelect()
        {
            NavigationPage.SetBackButtonTitle(this, Globalisation.Resource.generic_back);
            BluetoothDriveSelectList = new DriveDetailsCollection();
            _driveSearcher = new SearchForDriveHelper();
                        _lookingForDrives = false;

            InitializeComponent();
            SetupGui();
            AddUpdateNotification();
            // Registers this instance with App so other code can reach the live drive list screen.
            App.DriveSelectScreen = this;
        }

        /// <summary>
        /// Adds a toolbar button only when the connection is an Optistick Smart reporting an
        /// available upgrade; other connections get no button.
        /// </summary>
        private void AddUpdateNotification()
        {
            OptistickSmart optistickSmart = App.CommsConnection as OptistickSmart;
            if (optistickSmart == null) return;
            if (optistickSmart.StickUpgradeInformation.IsUpgradeAvailable)
            {
                Logger.Info("Optistick update is available");
                this.ToolbarItems.Add(new ToolbarItem("", "info_color.png", async () =>
                {
                    if (_lockInputs) return;
                    _lockInputs = true;
                    // Stops any running drive scan before offering the update, since accepting
                    // pushes the update page.
                    _cancelTokenSource?.Cancel();
                    string s = string.Format(Globalisation.Resource.OptistickUpdateAvailable
                        , Globalisation.BrandingStrings.OptistickSmartName_short
                        , (App.CommsConnection as OptistickSmart)?.StickVersionString
                        , (App.CommsConnection as OptistickSmart).StickUpgradeInformation.NewStickFirmwareVersionString);
                    if (await DisplayAlert(Globalisation.Resource.OptistickUpdateAvailableTitle, s, Globalisation.Resource.Generic_Yes_string, Globalisation.Resource.Generic_No_string))
                    {
                        await Navigation.PushAsync(new OptiStick_Update());
                    }
                    _lockInputs = false;
                    return;
                }));
            }
        }

        private void SetupGui()
        {
            dividerLine.BackgroundColor = App.CompanyColour.LightOnDark.TextSubtle;
            DriveListView.SeparatorColor = App.CompanyColour.LightOnDark.TextSubtle;
            BTDeviceHeaderControl.SetupDriveHeader(App.CommsConnection);

            Title = string.Format(Globalisation.Resource.ScreenTitle_Drive_Select, Globalisation.BrandingStrings.DriveName).ToUpper();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            Label_Searching.Text = "<html><body><b>" + Globalisation.Resource.Detect_Searching + "</b></body></html>";
            Label_Searching.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_Searching.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_Searching.HorizontalTextAlignment = TextAlignment.Start;

            Label_Refresh.Text = "<html><body><i>" + Globalisation.Resource.Detect_SwipeToRefresh + "</i></body></html>";
            Label_Refresh.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_Refresh.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Label_Refresh.HorizontalTextAlignment = TextAlignment.Center;
            // Shrinks the hint relative to its default size, e.g. a size of 15 becomes 10.
            Label_Refresh.FontSize = Label_Refresh.FontSize / 1.5;
            // Taps pass through this label to the layout underneath, whose tap recognizer triggers
            // a refresh.
            Label_Refresh.InputTransparent = true;

            Label_SelectDrive.Text = string.Format(Globalisation.Resource.DetectSelectDrive, Globalisation.BrandingStrings.DriveName_HTML);
            Label_SelectDrive.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_SelectDrive.HorizontalOptions = LayoutOptions.Start;
            Label_SelectDrive.HorizontalTextAlignment = TextAlignment.Center;

            Label_NoDrivesDetected.Text = "<html><body><b>" + string.Format(Globalisation.Resource.DriveSelect_NoDrivesDetected, Globalisation.BrandingStrings.DriveName_HTML) + "</b></body></html>";
            dividerLine.BackgroundColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_NoDrivesDetected.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
            Label_NoDrivesDetected.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Label_NoDrivesDetected.HorizontalTextAlignment = TextAlignment.Center;
            // The list is empty right after construction, so the no-drives message is normally
            // visible at first.
            Label_NoDrivesDetected.IsVisible = (BluetoothDriveSelectList.Count == 0);

            RelativeLayout_TapGesture.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((c) =>
                {
                    OnRefreshClicked();
                    return;
                })
            });
        }

        private void OnRefreshClicked()
        {
            string s = "Refresh drive list";
            Logger.Info(s);
            Analytics.TrackEvent(s);
            OnRefreshStarted();
        }

        /// <summary>
        /// Ignores taps while another selection is in progress. A failed connection starts a fresh
        /// scan, and the selection is always cleared so the same row can be tapped again; a null
        /// selection skips the connect step.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;

            DriveDetails c = e.SelectedItem as DriveDetails;
            if (c != null)
            {
                // user has selected a drive, so attempt to connect
                if (!await ConnectToDrive(c))
                {
                    DriveListView.SelectedItem = null;
                    OnRefreshStarted();
                }

            }
            DriveListView.SelectedItem = null;
            _lockInputs = false;
        }

        /// <summary>
        /// Returns false only when the drive at address 0 cannot be readdressed or the Optistick
        /// cannot be unlocked. In those cases the caller clears the selection and rescans. A drive
        /// without a definition file still returns true after the optional download prompt, so no
        /// rescan follows.
        /// </summary>
        private async Task<bool> ConnectToDrive(DriveDetails drive)
        {
            bool isOk = true;

            if (drive.DriveDefinition != null)
            {
                Logger.Debug($"Drive selected ({drive.DisplayName} v{drive.DriveFirmwareVersion:F2} 0x{drive.DriveRatingCode:X4}, ddf v{drive.DriveDefinition.fileVersion})");
                // Stops the background scan before leaving the page so it does not keep querying
                // addresses.
                _cancelTokenSource.Cancel();
                Analytics.TrackEvent("ScanOnNetwork", new Dictionary<string, string>() { { "NetworkSize", $"{BluetoothDriveSelectList.Count}" } });

                // Address 0 must be changed before the drive can be used; with an Optistick Smart,
                // the stick must first report IsUnlocked, otherwise an error is shown and false is
                // returned.
                if (drive.Address == 0)
                {
                    Logger.Warn("Drive address is 0, this must be changed");

                    OptistickSmart optistickSmart = App.CommsConnection as OptistickSmart;
                    if (optistickSmart != null)
                    {
                        if (await optistickSmart.RemoteUnlock(this, OptistickSmartRemoteUnLock.UnLock) != OptistickSmartRemoteUnLock.IsUnlocked)
                        {
                            await DisplayAlert
                            (
                                Globalisation.Resource.Generic_ErrorString.ToUpper(),
                                string.Format(Globalisation.Resource.Generic_OptiStickMustBeUnlocked, Globalisation.BrandingStrings.OptistickSmartName_short),
                                Globalisation.Resource.Generic_OkString
                            );
                            return false;
                        }
                    }

                    isOk = await drive.ChangeAddressFrom0(this);
                }

                if (isOk)
                {
                    Logger.Info("Go to Mode selection screen");
                    // Unbinds the list before navigating; OnAppearing binds it again when the page
                    // returns.
                    DriveListView.ItemsSource = null;
                    await Navigation.PushAsync(new Drive_ModeSelect(drive));
                }
            }
            else
            {
                // drive definition is not available for this drive type,  
                Logger.Warn($"no DDF available for this drive type ({drive.DisplayName} v{drive.DriveFirmwareVersion:F2})");
                // Offers the definition download only when the app supports internet-facing
                // features; otherwise nothing further happens.
                if (App.Features.Supports_InternetFacingSupport)
                {
                    if (await DisplayAlert(Globalisation.Resource.Generic_UpdateDefinition, Globalisation.Resource.Generic_UpdateDefinitionPrompt, Globalisation.Resource.Generic_Yes_string, Globalisation.Resource.Generic_No_string))
                    {
                        DriveListView.ItemsSource = null;
                        await Navigation.PushAsync(new Screens.DownloadPage(), false);
                    }
                }
            }
            _lockInputs = false;
            return isOk;
        }

        /// <summary>
        /// Undoes what OnAppearing and the Appeared handler set up: stops the scan, lets the screen
        /// lock again and unhooks listeners, so a later return does not stack handlers.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _cancelTokenSource?.Cancel();
            _preventLock.PreventLock(false);
            BTDeviceHeaderControl.DeinitialiseActionListeners();
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;            
            Appeared -= Bluetooth_DriveSelect_Appeared;
        }

        EventHandler Appeared;        
        protected override void OnAppearing()
        {
            // If the page just below this one is the connect screen, it is dropped from the stack
            // so Back skips it. This indexing expects at least two pages on the stack.
            if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 2] is Bluetooth_Connect)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }
            base.OnAppearing();
            // Subscribed here and removed in OnDisappearing, so each appearance runs the detection
            // handler exactly once.
            Appeared += Bluetooth_DriveSelect_Appeared;
            BTDeviceHeaderControl.InitialiseActionListeners();
            Appeared?.Invoke(this, new EventArgs());
            DriveListView.ItemsSource = BluetoothDriveSelectList;
            _lockInputs = false;
        }

        async void Bluetooth_DriveSelect_Appeared(object sender, EventArgs e)
        {
            DriveListView.RefreshCommand = new Command(OnRefreshStarted);
            // Clears drives left from an earlier visit so stale entries are not shown while the
            // new scan runs.
            BluetoothDriveSelectList.Clear(); // clear list of drives in-case this is returning after a cancelled mode set

            await Task.Delay(50);

            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            // With no connection there is nothing to scan; the lost-connection handler stays
            // subscribed.
            if (App.CommsConnection == null) return;
            // Keeps the device from locking only while DetectDrives runs, then allows it again.
            _preventLock.PreventLock(true);

            await DetectDrives();

            _preventLock.PreventLock(false);
        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // The event may be raised off the UI thread, so handling is marshalled to the main
            // thread before it touches the page.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
                return;
            });
        }

        private async Task DetectDrives()
        {
            BluetoothDriveSelectList.Clear();
            _cancelTokenSource = new CancellationTokenSource();

            // User has been biffed off to the drive menu, so must be a connection
            if (App.CommsConnection is OptistickSmart)
            {
                Logger.Debug("Check if Optistick is on a drive network");
                OptiBusMessage message = _builder.VersionInformationMessage_Optistick();
                // Waits up to 1000 ms for the version reply; with no reply or the wrong type,
                // _onNetwork keeps its previous value.
                OptiStick_Version_reply response = await App.CommsConnection.SendAndReceiveMessage(message, 1000) as OptiStick_Version_reply;
                if (response != null)
                {
                    _onNetwork = response.IsOnNetwork;
                }
                string resp = "Optistick is " + (_onNetwork ? "" : "not ") + "a drive network";
                Logger.Info(resp);
            }
            else if (App.CommsConnection is BLEDevice)
            {
                // A BLE device connects to one drive only, so the single-address lookup is used.
                _onNetwork = false;
            }

            Progress_Searching.IsVisible = _onNetwork;
            Label_Searching.IsVisible = _onNetwork;

            await Task.Delay(500);
            var progress = new ProgressDialogConfig()
            {
                CancelText = Globalisation.Resource.Generic_CancelString
            };
            progress.SetTitle(Globalisation.Resource.generic_loadingString);

            IProgressDialog progressDialog = UserDialogs.Instance.Progress(progress);
            // Shows a loading dialog until App finishes opening the drive definition files,
            // polling once a second, because drive entries need those definitions.
            while (App.OpeningDdFs)
            {
                await Task.Delay(1000);
            }
            progressDialog.Dispose();

            if (_onNetwork)
            {
                Logger.Info("Search for drives");
                // The token is captured here, so a later refresh that cancels this source stops
                // this scan even after a new source is created.
                await LookForDrives(_cancelTokenSource.Token);
            }
            else
            {
                Logger.Info("Search for one drive");
                await FindDrive();
            }
        }

        /// <summary>
        /// Queries address 85 only. If no drive answers, the no-drives label stays visible and
        /// nothing else changes. When a drive answers and auto-connect is enabled, it connects
        /// straight away and rescans if that fails.
        /// </summary>
        private async Task FindDrive()
        {
            Logger.Info("Looking for single drive");
            Label_NoDrivesDetected.IsVisible = (BluetoothDriveSelectList.Count == 0);
            if (BluetoothDriveSelectList.Count == 0)
            {
                Label_NoDrivesDetected.Text = "<html><body><b>" + string.Format(Globalisation.Resource.DriveSelect_NoDrivesDetected, Globalisation.BrandingStrings.DriveName_HTML) + "</b></body></html>";
            }

            DriveDetails d = await _driveSearcher.GetDriveDetails(85);          

            if (d != null)
            {
                AddDriveToList(d);
                Logger.Info($"Drive found! on address: {d.Address}");
                Label_NoDrivesDetected.IsVisible = false;
                Progress_Searching.Progress = 1;
                if (App.Features.Supports_AutoConnectIfOneDrive)
                {
                    Logger.Info("Auto connection enabled, attempting to connect to drive");
                    if (!await ConnectToDrive(d))
                    {
                        Logger.Warn("Could not connect to one drive");
                        DriveListView.SelectedItem = null;
                        OnRefreshStarted();
                    }
                }
                return;
            }
        }

        private async Task LookForDrives(CancellationToken ct)
        {
            Logger.Info("Looking for multiple drives");
            bool progressIsVisable = false;
            // was unable to stop drive checks from previous iteration, so wait until its done
            while (_lookingForDrives)
            {
                if (ct.IsCancellationRequested) return;
                await Task.Delay(50);
            }

            _lookingForDrives = true;

            // when the screen is recalled the drives must be determined again
            for (int address = 0; address < 64; address++)
            {
                DriveDetails d = await _driveSearcher.GetDriveDetails(address);

                try
                {
                    // Cancellation is checked after each query, so a drive answering at the
                    // address where cancellation arrived is not added.
                    ct.ThrowIfCancellationRequested();

                    // drive has been detected on this address
                    if (d != null)
                    {
                        AddDriveToList(d);
                    }
                }
                catch (Exception exc)
                {
                    // On cancellation the loop stops and the progress UI stays as set for the
                    // network state. Any other failure is logged and reported, and scanning moves
                    // on to the next address.
                    if (exc is OperationCanceledException) //<- user has cancelled drive search
                    {
                        progressIsVisable = _onNetwork;
                        break;
                    }
                    Logger.Error(exc);
                    Crashes.TrackError(exc);
                }

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    // show progress
                    Progress_Searching.Progress = (double)(address) / (double)63;
                    return;
                });
            }
            // After a full scan this is false and the searching indicators hide; after
            // cancellation they follow _onNetwork, since a refresh has usually already set them
            // for its own scan.
            Progress_Searching.IsVisible = progressIsVisable;
            Label_Searching.IsVisible = progressIsVisable;

            // no drives detected, so show the final label
            if (BluetoothDriveSelectList.Count == 0)
            {
                Label_NoDrivesDetected.IsVisible = true;
                Label_NoDrivesDetected.Text = "<html><body><b>" + string.Format(Globalisation.Resource.DriveSelect_NoDrivesDetected_SearchComplete, Globalisation.BrandingStrings.DriveName_HTML) + "</b></body></html>";
            }
            // Released on every path that gets past the wait loop, so a waiting scan can proceed.
            _lookingForDrives = false;
        }

        /// <summary>
        /// The collection is the list view's source, so additions are queued to the main thread. An
        /// exception while adding is logged and the drive is dropped.
        /// </summary>
        private void AddDriveToList(DriveDetails dDetails)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Label_NoDrivesDetected.IsVisible = false;
                    BluetoothDriveSelectList.Add(dDetails);
                }
                catch
                {
                    Logger.Error("Could not add drive to List after finding");
                }
                return;
            });
        }

        /// <summary>
        /// Cancels the current scan and rebinds the list so the view redraws. It ends the
        /// pull-to-refresh spinner at once and then runs a full detection pass, which clears the
        /// list and waits for the cancelled scan to release _lookingForDrives.
        /// </summary>
        async void OnRefreshStarted()
        {
            _cancelTokenSource?.Cancel();
            DriveListView.ItemsSource = null;
            Progress_Searching.IsVisible = _onNetwork;
            Label_Searching.IsVisible = _onNetwork;

            DriveListView.ItemsSource = BluetoothDriveSelectList;
            DriveListView.IsRefreshing = false;
            await DetectDrives();
        }
    }
}
