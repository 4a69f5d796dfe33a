/*
 * Fills a collapsible header with the name, description, address, firmware and status icons of the
 * connected drive or communication device. Callers pass in drive details, a Bluetooth connection
 * or NFC records through SetupDriveHeader and SetupNfcItems. The private setters then update
 * labels and icons, mostly by posting the work to the main thread. The name and description labels
 * bind to this control's own HTML string properties, which are refreshed through its
 * PropertyChanged event. A double tap, active only between InitialiseActionListeners and
 * DeinitialiseActionListeners, toggles a minimised state kept in Settings.HideDriveHeader, and
 * those same calls attach and detach the status events of an OptistickSmart connection.
 */
using System;
using System.ComponentModel;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Ndef;
using Settings = WelriVik.Helpers.Settings;


namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveHeader : Grid, INotifyPropertyChanged
    {
        private readonly GridLength _hardwareDetailsRowDefinitionHeight;
        private readonly GridLength _nameRowDefinitionHeight;
        /// <summary>
        /// Backing store for BtDevice; the lock and embedded-mode methods read this field directly
        /// and return early unless it holds an OptistickSmart.
        /// </summary>
        private Connection _btDevice;
        private DriveDetails _driveDetails;
        private string _driveDetailsDescription;
        private string _driveName;
        /// <summary>
        /// Added to MainGrid in the constructor, but its Tapped handler is attached only by
        /// InitialiseActionListeners, so double taps do nothing before that call.
        /// </summary>
        private readonly TapGestureRecognizer _gesture = new TapGestureRecognizer();
        private string _nfcShortName;
        /// <summary>
        /// File name last assigned to PlcImage.Source; it is compared before assigning so the image
        /// is reloaded only when the PLC state changes, and it is reset to empty when the icon is
        /// hidden so the next show assigns again.
        /// </summary>
        private string _currentPLCIconSource = "";

        public DriveHeader()
        {
            InitializeComponent();

            // Row heights must be captured before Minimise runs below; if Minimise zeroed the rows
            // first, the saved heights would be 0 and expanding could never bring the rows back.
            _hardwareDetailsRowDefinitionHeight = HardwareDetailsRowDefinition.Height;
            _nameRowDefinitionHeight = NameRowDefinition.Height;

            // Applies the stored collapsed state at construction; Minimise writes the same value
            // back to Settings.
            Minimise(Settings.HideDriveHeader);
            BackgroundColor = App.CompanyColour.DriveHeaderColors.Border;

            DriveNameLabel.IsEnabled = true;
            DriveNameLabel.IsVisible = true;
            // The labels bind to this control itself, so their text follows the *Property strings
            // whenever PropertyChanged is raised with those property names.
            DriveNameLabel.BindingContext = this;
            DriveNameLabel.SetBinding(Label.TextProperty, "DriveNameProperty");

            DriveDetailsLabel.IsEnabled = true;
            DriveDetailsLabel.IsVisible = true;
            DriveDetailsLabel.BindingContext = this;
            DriveDetailsLabel.SetBinding(Label.TextProperty, "DriveDetailsDescriptionProperty");

            SignalStrengthControl.IsVisible = false;

            MainGrid.BackgroundColor = App.CompanyColour.DriveHeaderColors.BackGround;
            SetTextColour(App.CompanyColour.DriveHeaderColors.TextColor);
            DriveDetailsLabel.TextColor = App.CompanyColour.DriveHeaderColors.TextColor;
            DriveAddressLabel.TextColor = App.CompanyColour.DriveHeaderColors.TextColor;

            // Two taps are required so a single tap on the header does not collapse or expand it.
            _gesture.NumberOfTapsRequired = 2;
            MainGrid.GestureRecognizers.Add(_gesture);
        }

        /// <summary>
        /// Bound HTML text for DriveNameLabel; it is written only by the DriveName setter, which
        /// raises the change notification this auto-property does not raise itself.
        /// </summary>
        public string DriveNameProperty { get; set; }

        public string DriveName
        {
            set
            {
                _driveName = value;
                // Null or empty shows an italic placeholder; the &lt; and &gt; entities make the
                // HTML label draw literal angle brackets.
                if (!string.IsNullOrEmpty(value))
                {
                    DriveNameLabel.FontAttributes = FontAttributes.Bold;
                    // For example, a name of Pump 3 becomes <b>Pump 3</b>.
                    DriveNameProperty = "<b>" + _driveName + "</b>";
                }
                else
                {
                    DriveNameLabel.FontAttributes = FontAttributes.Bold;
                    DriveNameProperty = "<b><i>" + "&lt;Drive description" +
                                        "&gt;" + "</i></b>";
                }

                // Raised after the text is stored so the binding reads the new value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DriveNameProperty"));
            }
            get => _driveName;
        }

        /// <summary>
        /// Bound HTML text for DriveDetailsLabel, written and announced only by the
        /// DriveDetailsDescription setter.
        /// </summary>
        public string DriveDetailsDescriptionProperty { get; set; }

        public string DriveDetailsDescription
        {
            set
            {
                _driveDetailsDescription = value;
                if (!string.IsNullOrEmpty(value))
                {
                    DriveDetailsLabel.FontAttributes = FontAttributes.Bold;
                    DriveDetailsDescriptionProperty = "<b>" + _driveDetailsDescription + "</b>";
                }
                else
                {
                    DriveDetailsLabel.FontAttributes = FontAttributes.Bold;
                    DriveDetailsDescriptionProperty =
                        "<html> <body><b><i> " + "&lt;Drive description" +
                        "&gt;" + "</i></b></body></html>";
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DriveDetailsDescriptionProperty"));
            }
            get => _driveDetailsDescription;
        }

        /// <summary>
        /// A non-null value refreshes the whole header through SetDriveDetails; null only clears
        /// the field and leaves the current labels as they are.
        /// </summary>
        private DriveDetails DriveDetails
        {
            set
            {
                _driveDetails = value;
                if (value != null)
                    SetDriveDetails();
            }
            get => _driveDetails;
        }

        /// <summary>
        /// A non-null value shows the Bluetooth info area and fills the header from the device;
        /// null just clears the field, leaving the info area's visibility unchanged.
        /// </summary>
        private Connection BtDevice
        {
            set
            {
                _btDevice = value;
                if (value != null)
                {
                    BLEInfo.IsVisible = true;
                    SetBluetoothDevice();
                }
            }
            get => _btDevice;
        }

        private Ndef_ConfigDetails NfcStickConfig { get; set; }

        private Ndef_PairingDetails NfcPairing { get; set; }

        /// <summary>
        /// Raises PropertyChanged under its own name; SetupNfcDevice also copies the value into
        /// DriveAddressLabel directly.
        /// </summary>
        private string NfcShortName
        {
            set
            {
                _nfcShortName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NfcShortName"));
            }
            get => _nfcShortName;
        }

        /// <summary>
        /// Declared with new and listed with INotifyPropertyChanged, so the interface maps to this
        /// event and the label bindings subscribe to it rather than to the inherited one.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        // double tap to minimise and maximise the drive title
        private void Gesture_Tapped(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Header height change");
            // Toggles the stored state, so each double tap flips between collapsed and expanded.
            Minimise(!Settings.HideDriveHeader);
        }

        // minimise or maximise the drive title depending on the isMinimising parameter
        private void Minimise(bool isMinimising)
        {
            // Collapsing zeroes both rows; with no drive or NFC pairing, the short address label
            // is shown so something still identifies the connection.
            if (isMinimising)
            {
                HardwareDetailsRowDefinition.Height = 0;
                NameRowDefinition.Height = 0;

                // set Add.lbl visible
                if (DriveDetails == null && NfcPairing == null) DriveAddressLabel.IsVisible = true;
            }
            else
            {
                // Restores the heights captured in the constructor.
                HardwareDetailsRowDefinition.Height = _hardwareDetailsRowDefinitionHeight;
                NameRowDefinition.Height = _nameRowDefinitionHeight;

                // set Add.lbl collapsed
                if (DriveDetails == null && NfcPairing == null)
                {
                    DriveAddressLabel.IsVisible = false;
                }
                else if (DriveDetails != null && !DriveDetails.SupportsBulkTransfer)
                {
                    // just show the Add.lbl without the drive title
                    NameRowDefinition.Height = 0;
                }
            }

            // Stored last, so the constructor and InitialiseActionListeners reapply this choice
            // the next time they run.
            Settings.HideDriveHeader = isMinimising;
        }

        private void SetTextColour(Color Col)
        {
            DriveDetailsLabel.TextColor = Col;
            DriveNameLabel.TextColor = Col;
            DriveAddressLabel.TextColor = Col;
        }

        // initialise the drive header actions listeners
        public void InitialiseActionListeners()
        {
            try
            {
                // Status events exist only on an OptistickSmart connection; other connection types
                // get the gesture only.
                if (App.CommsConnection is OptistickSmart)
                {
                    ((OptistickSmart)App.CommsConnection).UpdateLocked += OptiStickStatusData_Update_Locked;
                    ((OptistickSmart)App.CommsConnection).UpdateBootloaderMode +=
                        OptiStickStatusData_Update_BootloaderMode;
                    ((OptistickSmart)App.CommsConnection).UpdateNetworkMode += OptiStickStatusData_Update_NetworkMode;
                    ((OptistickSmart)App.CommsConnection).UpdateEmbeddedMode += OptiStickStatusData_Update_EmbeddedMode;
                }

                // Calling this twice without DeinitialiseActionListeners attaches each handler
                // twice, so one double tap would toggle twice and leave the header unchanged.
                _gesture.Tapped += Gesture_Tapped;
                // Reapplies the stored state, since it may have changed on another header
                // instance.
                Minimise(Settings.HideDriveHeader);
            }
            catch
            {
            }
        }

        // de-initialise the drive header actions listeners
        public void DeinitialiseActionListeners()
        {
            try
            {
                // Unsubscribes from whatever App.CommsConnection holds now; this matches the
                // earlier subscription only if it is still the same object.
                if (App.CommsConnection is OptistickSmart)
                {
                    ((OptistickSmart)App.CommsConnection).UpdateLocked -= OptiStickStatusData_Update_Locked;
                    ((OptistickSmart)App.CommsConnection).UpdateBootloaderMode -=
                        OptiStickStatusData_Update_BootloaderMode;
                    ((OptistickSmart)App.CommsConnection).UpdateNetworkMode -= OptiStickStatusData_Update_NetworkMode;
                    ((OptistickSmart)App.CommsConnection).UpdateEmbeddedMode -= OptiStickStatusData_Update_EmbeddedMode;
                }

                _gesture.Tapped -= Gesture_Tapped;
            }
            catch
            {
            }
        }

        private void OptiStickStatusData_Update_NetworkMode(object sender, EventArgs e)
        {
        }

        private void OptiStickStatusData_Update_BootloaderMode(object sender, EventArgs e)
        {
        }

        private void OptiStickStatusData_Update_Locked(object sender, EventArgs e)
        {
            // The event passes the lock status as the sender argument, so it must be a boxed bool
            // or the cast throws.
            SetLockStatus_BTdeviceOnly((bool)sender);
        }

        private void OptiStickStatusData_Update_EmbeddedMode(object sender, EventArgs e)
        {
            SetEmbeddedMode_BTdeviceOnly((bool)sender);
        }

        internal void SetupDriveHeader(Connection btDevice)
        {
            // Only BtDevice changes here, and DriveDetails keeps its value; while a drive is set,
            // SetBluetoothDevice skips its name and address updates.
            BtDevice = btDevice;
        }

        // setup the drive header
        internal void SetupDriveHeader(DriveDetails DriveDetails, Connection btDevice)
        {
            // Assigned first, so SetDriveDetails is queued before any device work.
            this.DriveDetails = DriveDetails;
            // Cleared first so an offline drive leaves no earlier device attached; the null
            // assignment does not run SetBluetoothDevice.
            BtDevice = null;
            if (DriveDetails != null && DriveDetails.IsOnline)
            {
                BtDevice = btDevice;
            }
        }

        private void SetDriveDetails()
        {
            // The work is posted, so _driveDetails and _btDevice are read when the lambda runs,
            // not when SetDriveDetails is called.
            Device.BeginInvokeOnMainThread(() =>
            {
                DriveDetailsDescription = _driveDetails.DisplayName + " " + _driveDetails.Detail;
                // For example, address 5 and firmware 1.2 give AddressShortHand followed by 05
                // V1.20, because D2 pads to two digits and F defaults to two decimals.
                DriveAddressLabel.Text = string.Format("<html><body> {0} {1:D2} V{2:F}</body></html>",
                    Resource.AddressShortHand, _driveDetails.Address, _driveDetails.DriveFirmwareVersion);
                DriveAddressLabel.IsVisible = true;

                DriveName = _driveDetails.DriveName;
                // Without bulk transfer, the name row is collapsed even when the header is
                // expanded, and Minimise repeats this on every expand.
                if (!_driveDetails.SupportsBulkTransfer)
                {
                    // just show the Add.lbl without the drive title
                    NameRowDefinition.Height = 0;
                }

                // The icon shows only when the drive both supports PLC and has a program; an
                // unlocked program shows the present icon, and a locked one shows the locked icon.
                if (_driveDetails.SupportsPLC && _driveDetails.HasPLCProgram)
                {
                    if (_driveDetails.IsPLCProgramUnLocked && _currentPLCIconSource != "icon_plc_present.png")
                    {
                        PlcImage.Source = "icon_plc_present.png";
                        _currentPLCIconSource = "icon_plc_present.png";
                    }

                    if (!_driveDetails.IsPLCProgramUnLocked && _currentPLCIconSource != "icon_plc_locked.png")
                    {
                        PlcImage.Source = "icon_plc_locked.png";
                        _currentPLCIconSource = "icon_plc_locked.png";
                    }

                    PlcImage.IsVisible = true;
                }
                else
                {
                    PlcImage.IsVisible = false;
                    _currentPLCIconSource = "";
                }

                // Visibility is set on every refresh, but the source only when scope data exists.
                ScopeImage.IsVisible = _driveDetails.HasScopeData;
                if (_driveDetails.HasScopeData)
                    ScopeImage.Source = "icon_scope.png";

                OptiStickLockStatus.IsVisible = true;
                // A second post queues this after the current main-thread work, so the lock and
                // embedded icons reflect the connection's state at that later moment.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (App.CommsConnection is OptistickSmart optistick)
                    {
                        SetLockStatus_BTdeviceOnly(optistick.IsLocked);
                        SetEmbeddedMode_BTdeviceOnly(optistick.EmbeddedMode);
                    }
                });
            });
        }

        private void SetBluetoothDevice()
        {
            // The lambda is async so the Optistick version request below can be awaited without
            // blocking the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // start listening for RSSI updates
                if (BtDevice is BLEDevice BleDevice)
                {
                    // BtDevice's setter runs this for every non-null assignment, so assigning the
                    // same BLEDevice again adds another RSSI subscription.
                    BleDevice.UpdateRSSI += BLE_UpdateRSSI;
                    SignalStrengthControl.IsVisible = true;

                    OptiStickLockStatus.IsVisible = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (App.CommsConnection is OptistickSmart optistick)
                        {
                            SetLockStatus_BTdeviceOnly(optistick.IsLocked);
                            SetEmbeddedMode_BTdeviceOnly(optistick.EmbeddedMode);
                        }
                    });
                }

                // The first matching case wins, so a device that matches an earlier pattern never
                // reaches later cases.
                switch (BtDevice)
                {
                    // check for optistick BT device
                    case OptistickSmart optistick:
                        // In bootloader mode, the lock and embedded icons are left as they are.
                        if (!optistick.IsBootloaderMode)
                        {
                            OptiStickLockStatus.IsVisible = true;
                            SetLockStatus_BTdeviceOnly(optistick.IsLocked);
                            SetEmbeddedMode_BTdeviceOnly(optistick.EmbeddedMode);
                        }

                        if (DriveDetails == null)
                        {
                            // The short address label is shown only while the header is collapsed,
                            // as in Minimise.
                            DriveAddressLabel.IsVisible = Settings.HideDriveHeader;
                            // For example, a 20-character name is shown as its first 16 characters
                            // followed by three dots.
                            DriveAddressLabel.Text = optistick.Name.Trim().Length > 16
                                ? optistick.Name.Substring(0, 16) + "..."
                                : optistick.Name;
                            DriveName = optistick.Name;

                            PlcImage.IsVisible = false;
                            ScopeImage.IsVisible = false;

                            // get optostick version
                            if (optistick.StickVersionString == "") await optistick.GetRequiredOptions();
                            // Assigned after the awaited fetch so the description shows the
                            // fetched version string.
                            DriveDetailsDescription = optistick.StickVersionString;
                        }

                        break;
                    // check for generic BLE devices
                    case BLEDevice bleDevice:
                        if (DriveDetails == null)
                        {
                            DriveAddressLabel.IsVisible = Settings.HideDriveHeader;
                            DriveAddressLabel.Text = bleDevice.Name.Trim().Length > 16
                                ? bleDevice.Name.Substring(0, 16) + "..."
                                : bleDevice.Name;
                            DriveName = bleDevice.Name;
                            PlcImage.IsVisible = false;
                            ScopeImage.IsVisible = false;
                        }

                        OptiStickLockStatus.IsVisible = false;
                        OptiStickEmbedded.IsVisible = false;
                        break;
                    // check for attached OPTISTICK
                    case Optistick2 optistick:
                        if (DriveDetails == null)
                        {
                            DriveAddressLabel.IsVisible = Settings.HideDriveHeader;
                            // For this device type, the description shows the Bluetooth name and
                            // the title shows its address.
                            DriveDetailsDescription = optistick.BtCommunicationDevice.Name;
                            DriveName = optistick.BtCommunicationDevice.Address;
                            PlcImage.IsVisible = false;
                            ScopeImage.IsVisible = false;
                        }

                        break;
                }
            });
        }

        private void BLE_UpdateRSSI(object sender, EventArgs e)
        {
            // The event passes the RSSI value as the sender, so it must be a boxed int.
            var rssiValue = (int)sender;


            Device.BeginInvokeOnMainThread(() => { SignalStrengthControl.SignalStrength = rssiValue; });
        }

        public void SetLockStatus_BTdeviceOnly(bool lockStatus)
        {
            // Both checks run before posting, so non-OptistickSmart connections never change the
            // lock icon.
            if (_btDevice == null) return;
            if (!(_btDevice is OptistickSmart)) return;

            // True selects the locked icon, and false selects the unlocked one.
            var lockImage = lockStatus ? "icon_control_locked.png" : "icon_control_unlocked.png";

            Device.BeginInvokeOnMainThread(() => { OptiStickLockStatus.Source = ImageSource.FromFile(lockImage); });
        }

        public void SetEmbeddedMode_BTdeviceOnly(bool EmbeddedModeStatus)
        {
            if (_btDevice == null) return;
            if (!(_btDevice is OptistickSmart bleDevice)) return;

            // The device flag is updated right away, while the icon change is posted; the early
            // return skips the work only when both the flag and the icon already match.
            if (EmbeddedModeStatus)
            {
                // if embedded mode is already active return
                if (bleDevice.EmbeddedMode && OptiStickEmbedded.IsVisible) return;

                // display embedded mode icon
                Device.BeginInvokeOnMainThread(() => { OptiStickEmbedded.IsVisible = true; });
                bleDevice.EmbeddedMode = true;
            }
            else
            {
                // if embedded mode is already not active return 
                if (!bleDevice.EmbeddedMode && !OptiStickEmbedded.IsVisible) return;
                // hide embedded mode icon
                Device.BeginInvokeOnMainThread(() => { OptiStickEmbedded.IsVisible = false; });
                bleDevice.EmbeddedMode = false;
            }
        }

        public void SetupNfcItems(Ndef_ConfigDetails config, Ndef_PairingDetails pairing)
        {
            // Both fields are set before SetupNfcDevice reads them, and pairing may be null.
            NfcStickConfig = config;
            NfcPairing = pairing;
            SetupNfcDevice();
        }

        // setup the drive header for NFC comms
        private void SetupNfcDevice()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Bluetooth-only indicators are hidden for NFC regardless of drive details.
                BLEInfo.IsVisible = false;

                SignalStrengthControl.IsVisible = false;

                OptiStickLockStatus.IsVisible = false;
                OptiStickEmbedded.IsVisible = false;

                // When a drive is already shown, its labels are kept and only the Bluetooth
                // indicators above are hidden.
                if (DriveDetails != null) return;
                
                // Uses the same 16-character cut as the Bluetooth names.
                NfcShortName = NfcStickConfig.CopyStickName.Trim().Length > 16
                    ? NfcStickConfig.CopyStickName.Substring(0, 16) + "..."
                    : NfcStickConfig.CopyStickName;

                // With a pairing record, the pin replaces the short name and stays visible even
                // when the header is expanded.
                if (NfcPairing != null)
                {
                    DriveAddressLabel.Text = "Pairing Pin: " + NfcPairing.PairingPin;
                    DriveAddressLabel.IsVisible = true;
                }
                else
                {
                    DriveAddressLabel.IsVisible = Settings.HideDriveHeader;
                    DriveAddressLabel.Text = NfcShortName;
                }

                DriveName = NfcStickConfig.CopyStickName;
                PlcImage.IsVisible = false;
                ScopeImage.IsVisible = false;

                // get optostick version
                if (NfcStickConfig.Fw_VersionMajor == 0xffff || NfcStickConfig.Fw_VersionMajor == 65535 || NfcStickConfig.Fw_VersionMajor == 65535)
                    DriveDetailsDescription = BrandingStrings.OptistickSmartName_short ?? "";
                else
                    DriveDetailsDescription = string.Format("{0} V{1:0.00} R{2:D3} S{3:D3}",
                    BrandingStrings.OptistickSmartName_short,
                    NfcStickConfig.Fw_VersionMajor / 100.0f,
                    NfcStickConfig.Fw_VersionMinor,
                    NfcStickConfig.Fw_VersionSVN);
            });
        }
    }
}
