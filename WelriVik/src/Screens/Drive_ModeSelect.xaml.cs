/*
 * Shows a menu page for one connected drive that offers parameter editing, monitoring and control,
 * and data transfer, each of which opens a new page built from the drive details. Each time the
 * page appears it redraws the header and subscribes to connection-lost events. It also starts a
 * background task that loads parameter groups into the drive details, and a selection waits for
 * that task before building the next page. A shared _lockInputs flag makes list taps and the PIN
 * toolbar button ignore input while an earlier action is still running.
 */
using System;

using Xamarin.Forms;

using Microsoft.AppCenter.Analytics;
using WelriVik.Communications;

using System.Threading.Tasks;
using System.Collections.Generic;
using WelriVik.optibus;
using WelriVik.Globalisation;

namespace WelriVik.Screens
{
    using NLog;

    public partial class Drive_ModeSelect : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by both input handlers while they work, and cleared again in OnAppearing so that a
        /// page shown again always accepts input.
        /// </summary>
        bool _lockInputs = false;

        const bool _triggerCollector = false;

        /// <summary>
        /// Public and static, and rebuilt by every constructor call, so it holds the items and
        /// drive icon of the most recently created page.
        /// </summary>
        public static Master_listview_Item_Collection BluetoothDriveModeList;
        private DriveDetails _drive;
        /// <summary>
        /// Null until the first OnAppearing, and replaced with a new task on each later appearance.
        /// </summary>
        private Task LoadDdfTask;

        internal Drive_ModeSelect(DriveDetails drive)
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            _drive = drive;

            // Each item's TargetType is only a key that OnItemSelected matches on. The transfer
            // item uses OptiBusRequestMessage as its key, but the page opened for it is
            // Transfer_Data.
            BluetoothDriveModeList = new Master_listview_Item_Collection
            {
                new Master_ListView_Item(true){ Primary_Text=Resource.drive_mode_editParams_label,
                                                IconSource_1 = "Composite_Setting.png",
                                                IconSource_3 = drive.DrivesSpecificIcon,
                                                TargetType = typeof(DriveParameterListMenu)
                },
                new Master_ListView_Item(true){ Primary_Text=Resource.drive_mode_monitorAndControl_Label,
                                                IconSource_1 = "Composite_monitor.png",
                                                IconSource_3 = drive.DrivesSpecificIcon,
                                                TargetType = typeof(Drive_ControlMonitor)
                },
                new Master_ListView_Item(true){ Primary_Text=Resource.drive_Mode_TransferData,
                                                IconSource_1 = "Composite_BT.png",
                                                IconSource_2 = "Composite_Transfer.png",
                                                IconSource_3 = drive.DrivesSpecificIcon,
                                                TargetType = typeof(OptiBusRequestMessage)
                }
            };

            // Initialize the InitializeComponent() to instance the xaml file and setup default stuff - before we overwrite our changes
            InitializeComponent();
            
            // Called here with the constructor's drive, and called again in OnAppearing after any
            // change to _drive.
            DriveHeaderControl.SetupDriveHeader(drive, App.CommsConnection);
            
            this.Title = Resource.ScreenTitle_Drive_ModeSelect.ToUpper();
            this.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            
            DriveModeList.SeparatorColor = App.CompanyColour.LightOnDark.TextSubtle;
            
            // The cast runs only after the type test succeeds, because && short-circuits. The PIN
            // button is added only when all three checks pass.
            if (App.CommsConnection is DriveBLE && 
                ((DriveBLE) App.CommsConnection).IsChangingPinCodesAllowed() &&
                App.Features.Supports_ChangingPinCode)
            {
                ToolbarItems.Add (new ToolbarItem("" , "icon_ChangePinCode.png", 
                    ToolBarButton_ChangePinCode_OnClicked));
            }
        }

        private async void ToolBarButton_ChangePinCode_OnClicked()
        {
            if (_lockInputs)
                return;
            
            _lockInputs = true;

            // If the connection is not a BLEDevice, nothing is attempted and the lock is simply
            // released.
            var driveBLE = App.CommsConnection as BLEDevice;

            if (driveBLE != null)
            {
                Logger.Info("Request Change BLE drive PIN code");

                // Change the pin
                if (await driveBLE.ChangePairingCode_Async(this, _drive.Address, true, false))
                {
                    Logger.Info("PIN code was changed");
                }
                else
                {
                    Logger.Warn("PIN code was not changed");
                }
            }

            _lockInputs = false;
        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // The event may be raised off the UI thread, so the handling is moved onto the main
            // thread before it touches pages.
            Device.BeginInvokeOnMainThread(async () => await App.HandleConnectionLost(this));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // re-draw / update the header to be sure we have latest data
            DriveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);

            // Paired with the removal in OnDisappearing, so each appearance adds exactly one
            // handler and a hidden page does not react.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            // Runs on a pool thread, so _drive is reassigned off the UI thread. An item chosen
            // before this finishes waits for it to complete. Failures are only logged, and
            // _drive keeps its previous value.
            LoadDdfTask = new Task(() =>
            {
                try
                {
                    var ddf_functions = new Parameter.DDF_functions();
                    _drive = ddf_functions.GetParameterGroupsFromDDF(_drive);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            });
            LoadDdfTask.Start();
            
            DriveHeaderControl.InitialiseActionListeners();

            if (App.CommsConnection is OptistickSmart smart)
            {
                // The callback returns false, so it runs once, 250 ms after the page appears, and
                // does not repeat.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    smart.GetRequiredOptions();
                    return false;
                });
            }

            // Clears any lock still held from before the page was left.
            _lockInputs = false;

            if (App.Features.Supports_AutoConnectIfOneDrive)
            {
                var pages = this.Navigation.NavigationStack;

                // Indexes Count - 2, so this relies on a page being below this one. With a stack
                // of Home, Bluetooth_DriveSelect and this page, index 1 is removed, and Back then
                // returns straight to Home.
                if (pages[pages.Count - 2] is Bluetooth_DriveSelect)
                    base.Navigation.RemovePage(base.Navigation.NavigationStack[base.Navigation.NavigationStack.Count - 2]);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DriveHeaderControl.DeinitialiseActionListeners();
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (_lockInputs)
                return;

            _lockInputs = true;

            // Setting SelectedItem to null raises this handler again with a null item. The lock is
            // already set, so that second call returns at once, and the same row can be tapped
            // again later.
            var item = e.SelectedItem as Master_ListView_Item;

            ((ListView) sender).SelectedItem = null;

            if (item != null)
            {
                // Waits for the parameter-group load so the next page receives the updated _drive.
                // If the load failed, the previous value is used.
                if (LoadDdfTask != null)
                    await LoadDdfTask;

                Page pageToPushOnStack = null;
                string descripForLogging = "";

                // A TargetType with no matching branch leaves pageToPushOnStack null, so nothing
                // is logged or pushed.
                if (item.TargetType == typeof (Drive_ControlMonitor))
                {
                    pageToPushOnStack = new Drive_ControlMonitor(_drive);      
                    descripForLogging = "Control and monitor";
                }
                else if (item.TargetType == typeof (DriveParameterListMenu))
                {
                    pageToPushOnStack = new Drive_GetParametersWaitingScreen(_drive);
                    descripForLogging = "Parameter read waiting screen";
                }
                else if (item.TargetType == typeof (OptiBusRequestMessage))
                {
                    pageToPushOnStack = new Transfer_Data(_drive);
                    descripForLogging = "Transfer data to / from drive";
                }
                else if (item.TargetType == typeof (BluetoothCommsTestPage))
                {
                    pageToPushOnStack = new BluetoothCommsTestPage(_drive);
                    descripForLogging = "Bluetooth comms test";
                }

                if (pageToPushOnStack != null)
                {
                    Analytics.TrackEvent("Drive mode selection", new Dictionary<string, string>
                    {
                        { "Selected", descripForLogging },
                    });

                    Logger.Info("Selected " + descripForLogging);

                    // The lock stays held until the push completes, which blocks a second tap from
                    // pushing a duplicate page.
                    await Navigation.PushAsync(pageToPushOnStack);
                }
            }

            ((ListView) sender).SelectedItem = null;

            _lockInputs = false;
        }
    }
}
