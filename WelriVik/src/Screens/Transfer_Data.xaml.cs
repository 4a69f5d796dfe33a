/*
 * Runs the drive data-transfer screen, which copies parameter sets and PLC programs between the
 * connected drive and files on the phone, in either direction. The constructor builds the shared
 * MenuItems rows and records where each kind of data sits in the list. OnAppearing probes the
 * drive for PLC state. The two option frames start PerformTransfer, which goes through
 * ReadDataFromDrive or SendDataToDrive and keeps the row objects' status, progress, file name and
 * compressed bytes up to date. Tapping a row, its save button or its context actions can save the
 * held bytes, pick a file, open the parameter editor, reset to defaults or erase the PLC program.
 * The _lockInputs and EnableGui flags keep these handlers from overlapping.
 */
using Acr.UserDialogs;
using NLog;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.optibus;
using PCLExt.FileStorage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Transfer_Data : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Static list of the rows shown in DataFiles. Each constructor call replaces it, so the
        /// page built most recently owns it. The stored row indices are only valid for the list
        /// built by that same constructor.
        /// </summary>
        public static Master_listview_Item_Collection MenuItems;

        /// <summary>
        /// Public static slot holding an edited parameter file as name and compressed bytes. The
        /// constructor clears it. OnAppearing checks it once, 1.5 s after the page reappears, and
        /// applies it to the row remembered in _fileSelected.
        /// </summary>
        public static Tuple<string, byte[]> SaveEditedFile;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly TransferData_getFromDrive _dataFromDrive;

        private readonly TransferData_setToDrive _dataToDrive;

        /// <summary>
        /// Position of the parameter row in MenuItems. A value of -1 means the row is absent, and
        /// GetSelectedTransferDetails then hands back a throwaway object, so writes meant for that
        /// row go nowhere.
        /// </summary>
        private readonly int _indexOfParameter = -1;

        /// <summary>
        /// Position of the PLC row. It stays -1 when App.Features.Supports_PLC is false, because
        /// the constructor then leaves the row out of MenuItems.
        /// </summary>
        private readonly int _indexOfPLC = -1;
        /// <summary>
        /// Position of the scope row. The constructor never adds _scopeItem to MenuItems, so this
        /// keeps its -1 and every scope status write lands on a discarded object.
        /// </summary>
        private readonly int _indexOfScope = -1;
        private readonly fileHelper _fileHelper;

        /// <summary>
        /// Turns the device's screen lock prevention on for the length of a transfer.
        /// PerformTransfer and OnDisappearing switch it back off.
        /// </summary>
        private readonly LockPreventHelper _preventLock = new LockPreventHelper();

        private readonly OptibusMessageHelpers.PLC_helper _myPLCHelper = new OptibusMessageHelpers.PLC_helper();

        private readonly OptibusMessageHelpers.Parameter_Helper _paramHelp = new OptibusMessageHelpers.Parameter_Helper();

        /// <summary>
        /// Row remembered when a saved parameter file is opened in the editor.
        /// SaveEditedParameterFile writes the returned name and bytes into it, then clears it so
        /// the same edit is not applied twice.
        /// </summary>
        private TransFerDetails _fileSelected;

        private TransFerDetails _parameterItem;

        /// <summary>
        /// PLC details from the most recent successful read. DataFiles_ItemSelected shows their
        /// firmware and lock flag in a popup.
        /// </summary>
        private PLCDetails _myPLCDetails = new PLCDetails();

        private TransFerDetails _plcItem;

        private TransFerDetails _scopeItem;

        /// <summary>
        /// Re-entrancy guard for the async row and button handlers. Each handler sets it before its
        /// first await and clears it at the end, so a second tap arriving mid-dialog is ignored.
        /// </summary>
        private bool _lockInputs;

        private int _parameterProgressBarEnd;
        private int _parameterProgressBarValue;

        private string _parameterProgressStatus;

        private int _plcProgressBarEnd;
        private int _plcProgressBarValue;

        internal CancellationTokenSource CancelTokenSource;
        private DriveDetails _drive;

        /// <summary>
        /// Builds the rows and fixes their indices, then creates the XAML controls and the transfer
        /// helpers. The statuses are written before InitializeComponent, so the rows already carry
        /// them when the list first binds.
        /// </summary>
        internal Transfer_Data(DriveDetails drive)
        {
            _drive = drive;
            SaveEditedFile = null;
            MenuItems = new Master_listview_Item_Collection();
            _fileSelected = null;
            // The row objects must exist before they can be added to MenuItems below.
            CreateDriveItems(drive);
            MenuItems.Add(_parameterItem);
            // The PLC row is listed only when the app-wide feature is on. In that case the index
            // scan below yields Parameter = 0 and PLC = 1. Without the feature it yields Parameter
            // = 0 and PLC = -1.
            if (App.Features.Supports_PLC)
            {
                MenuItems.Add(_plcItem);
            }

            // Records each row's position by its kind, so later code can reach a row through
            // MenuItems[index] without searching.
            var count = 0;
            foreach (var item in MenuItems)
            {
                switch (((TransFerDetails)item).ExtraInformation)
                {
                    case TransferDataItem.Parameter:
                        _indexOfParameter = count;
                        break;

                    case TransferDataItem.Scope:
                        _indexOfScope = count;
                        break;

                    case TransferDataItem.PLC:
                        _indexOfPLC = count;
                        break;
                }

                count++;
            }

            // Any index still at -1 here resolves to a fresh object, so setting its status has no
            // effect on the list.
            GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.InActive;
            InitializeComponent();
            CreateTransferOptions(drive);

            // The header reads the drive details passed in. CheckForScopeAndPLC and the transfer
            // methods refresh it later after the drive's flags change.
            driveHeaderControl.SetupDriveHeader(drive, App.CommsConnection);
            this._dataFromDrive = new TransferData_getFromDrive(drive);
            this._dataToDrive = new TransferData_setToDrive(drive);
            this._fileHelper = new fileHelper();

            Title = Resource.ScreenTitle_TransferData.ToUpper();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            RelativeLayout_ParameterSet.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            Bar_DataFiles.BackgroundColor = App.CompanyColour.DarkOnLight.Text;
            EnableGui = true;
        }

        /// <summary>
        /// Binds the two option frames: one reads from the drive to the phone, one sends from the
        /// phone to the drive. The SendToDrive flag on each binding context is the only thing
        /// OptionsListView_ItemSelected uses to pick the direction.
        /// </summary>
        private void CreateTransferOptions(DriveDetails drive)
        {
            TransferToPhone.BindingContext = new TransFerDetailsOptions
            {
                Primary_Text = string.Format(Resource.drive_transferFilesToPhone, BrandingStrings.DriveName_HTML),
                HasNavigation = false,
                TextColor = App.CompanyColour.LightOnDark.Text,
                HasProgressBar = false,
                IconSource_1 = "Composite_BT.png",
                IconSource_2 = "Composite_Transfer_Left.png",
                IconSource_3 = drive.DrivesSpecificIcon,
                SendToDrive = false
            };
            TransferToDrive.BindingContext = new TransFerDetailsOptions
            {
                Primary_Text = string.Format(Resource.drive_transferFilesToDrive, BrandingStrings.DriveName_HTML),
                HasNavigation = false,
                TextColor = App.CompanyColour.LightOnDark.Text,
                HasProgressBar = false,
                IconSource_1 = "Composite_BT.png",
                IconSource_2 = "Composite_Transfer_Right.png",
                IconSource_3 = drive.DrivesSpecificIcon,
                SendToDrive = true
            };
            // One recognizer is shared by both frames. The handler tells them apart through the
            // sender's binding context, not through separate handlers.
            var tap = new TapGestureRecognizer();
            tap.Tapped += OptionsListView_ItemSelected;
            TransferToPhone.GestureRecognizers.Add(tap);
            TransferToDrive.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Creates the parameter, scope and PLC row models. The scope row has no select text, and
        /// its support comes from drive.SupportsScope. The PLC row's title is filled in later by
        /// CheckForScopeAndPLC.
        /// </summary>
        private void CreateDriveItems(DriveDetails drive)
        {
            _parameterItem = new TransFerDetails
            {
                HasProgressBar = false,
                TitleText = Resource.TransferScreen_Parameters,
                HasNavigation = false,
                TextColor = App.CompanyColour.DarkOnLight.Text,
                ExtraInformation = TransferDataItem.Parameter,
                IsSaved = false,
                SaveButtonImage = "",
                FileName = Resource.OptiStick_FileTransfer_NoFileSelected,
                MenuItemSelect = Resource.Transfer_Select,
                MenuItemClearOrDefault = Resource.Transfer_Default,
                IsSupported = true,
                IconSource_1 = "Composite_Setting.png",
                IconSource_3 = drive.DrivesSpecificIcon
            };
            _scopeItem = new TransFerDetails
            {
                HasProgressBar = false,
                TitleText = "",
                HasNavigation = false,
                TextColor = App.CompanyColour.DarkOnLight.Text,
                ExtraInformation = TransferDataItem.Scope,
                IsSaved = false,
                SaveButtonImage = "",
                FileName = Resource.OptiStick_FileTransfer_NoFileSelected,
                MenuItemClearOrDefault = Resource.Transfer_Clear,
                IsSupported = drive.SupportsScope,
                IconSource_1 = "Composite_Scope.png",
                IconSource_3 = drive.DrivesSpecificIcon
            };
            _plcItem = new TransFerDetails
            {
                HasProgressBar = false,
                TitleText = "",
                HasNavigation = false,
                TextColor = App.CompanyColour.DarkOnLight.Text,
                ExtraInformation = TransferDataItem.PLC,
                IsSaved = false,
                SaveButtonImage = "",
                FileName = Resource.OptiStick_FileTransfer_NoFileSelected,
                MenuItemSelect = Resource.Transfer_Select,
                MenuItemClearOrDefault = Resource.Transfer_Clear,
                IsSupported = drive.SupportsPLC,
                IconSource_1 = "Composite_PLC.png",
                IconSource_3 = drive.DrivesSpecificIcon
            };
        }

        /// <summary>
        /// False while a transfer runs. The option and row handlers check it so that no second
        /// transfer or file action starts.
        /// </summary>
        private bool EnableGui { get; set; }

        /// <summary>
        /// Upper limit of the parameter progress bar. The setter copies the value straight onto the
        /// parameter row's EndRange.
        /// </summary>
        internal int ParameterProgressBarEnd
        {
            get => _parameterProgressBarEnd;
            set
            {
                _parameterProgressBarEnd = value;
                GetSelectedTransferDetails(_indexOfParameter).EndRange = value;
            }
        }

        /// <summary>
        /// Current parameter progress. The setter writes it to the row and also raises
        /// PropertyChanged for any binding on the page itself.
        /// </summary>
        internal int ParameterProgressBarValue
        {
            get => _parameterProgressBarValue;

            set
            {
                _parameterProgressBarValue = value;
                GetSelectedTransferDetails(_indexOfParameter).Progress = value;
                OnPropertyChanged(nameof(ParameterProgressBarValue));
            }
        }

        /// <summary>
        /// Status text for the parameter transfer. It is shown by writing it into the row's
        /// FileName, which rebuilds the row's primary text.
        /// </summary>
        internal string ParameterProgressStatus
        {
            get => _parameterProgressStatus;

            set
            {
                _parameterProgressStatus = value;
                GetSelectedTransferDetails(_indexOfParameter).FileName = value;
            }
        }

        /// <summary>
        /// Upper limit of the PLC progress bar, copied onto the PLC row. When the PLC row is absent
        /// the value only reaches a discarded object.
        /// </summary>
        private int PLCProgressBarEnd
        {
            get => _plcProgressBarEnd;
            set
            {
                _plcProgressBarEnd = value;
                GetSelectedTransferDetails(_indexOfPLC).EndRange = value;
            }
        }

        /// <summary>
        /// Current PLC progress, fed by CommsConnection_OptibusMessageProgress during PLC reads and
        /// uploads.
        /// </summary>
        public int PLCProgressBarValue
        {
            get => _plcProgressBarValue;

            set
            {
                _plcProgressBarValue = value;
                GetSelectedTransferDetails(_indexOfPLC).Progress = value;
                OnPropertyChanged(nameof(PLCProgressBarValue));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resolves a stored index to its row. For -1 it returns a new, unlisted TransFerDetails,
        /// so callers can assign to it without null checks and the assignment is simply lost. Any
        /// other index is cast from MenuItems.
        /// </summary>
        private TransFerDetails GetSelectedTransferDetails(int index) => index == -1
                    ? new TransFerDetails()
                    : MenuItems[index] as TransFerDetails;

        /// <summary>
        /// Each appearance gets a fresh cancellation source, because OnDisappearing cancels the
        /// previous one and a cancelled source cannot be reused. Event subscriptions made here are
        /// undone in OnDisappearing.
        /// </summary>
        protected override async void OnAppearing()
        {
            CancelTokenSource = new CancellationTokenSource();
            App.OnConnectionToDriveLost += App_OnConnectionToDriveLost;
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            driveHeaderControl.InitialiseActionListeners();
            // The PLC probe finishes before the edited-file check is scheduled, and before input
            // is unlocked.
            await CheckForScopeAndPLC();

            // One-shot timer: returning false stops it after the first tick. After 1500 ms, any
            // edited parameter file left in SaveEditedFile is applied to the remembered row.
            Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
            {
                if (SaveEditedFile != null)
                {
                    SaveEditedParameterFile(SaveEditedFile.Item1, SaveEditedFile.Item2);
                }
                return false;
            });
            // Input is unlocked only here, once the page has reappeared. This covers a handler
            // that navigated away while still holding the lock.
            _lockInputs = false;
        }

        /// <summary>
        /// Applies an edited file to the row opened for editing. It does nothing when no row was
        /// remembered, which also makes repeat calls with the same static value harmless once
        /// _fileSelected has been cleared.
        /// </summary>
        private void SaveEditedParameterFile(string fileName, byte[] fileContents)
        {
            if (_fileSelected == null)
            {
                return;
            }
            _fileSelected.CompressedFileBytes = fileContents;
            _fileSelected.FileName = fileName;
            if (_fileSelected.ExtraInformation == TransferDataItem.Parameter)
            {
                // For a parameter row the field and its list slot are pointed at the edited
                // object, so later lookups by _indexOfParameter return it.
                _parameterItem = _fileSelected;
                MenuItems[_indexOfParameter] = _parameterItem;
            }
            _fileSelected = null;
        }

        private void App_OnConnectionToDriveLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => await App.HandleDriveConnectionLost(this));
        }

        /// <summary>
        /// Reverses OnAppearing: it cancels any PLC operation using the token, removes the
        /// connection-lost and header listeners, and releases the screen lock prevention.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CancelTokenSource.Cancel();
            App.OnConnectionToDriveLost -= App_OnConnectionToDriveLost;
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
            driveHeaderControl.DeinitialiseActionListeners();
            _preventLock.PreventLock(false);
        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => await App.HandleConnectionLost(this));
        }

        /// <summary>
        /// Runs one transfer in the given direction. It dims the tapped option and blocks the GUI,
        /// resets every row's status and save icon, runs the read or send, and then restores
        /// everything. doPLC is also masked by the app feature flag, so PLC work never runs when
        /// the feature is off.
        /// </summary>
        private async void PerformTransfer(bool isSendingDataToDrive, bool doParameters = true, bool doPLC = true, bool doScope = false)
        {
            doPLC = doPLC && App.Features.Supports_PLC;
            var isOk = true;
            if (isSendingDataToDrive)
            {
                TransferToDrive.Opacity = 0.25;
                // A smart stick must be remotely unlocked before data can be written to the drive.
                // If unlocking fails, isOk blocks the transfer, but the clean-up below still runs,
                // so the option and GUI are re-enabled.
                if (App.CommsConnection is OptistickSmart smart)
                {
                    var lockstate = await smart.RemoteUnlock(this, OptistickSmartRemoteUnLock.UnLock);
                    if (lockstate != OptistickSmartRemoteUnLock.IsUnlocked)
                    {
                        await DisplayAlert(Resource.Transfer_Failure.ToUpper(),
                                           string.Format(Resource.Generic_OptiStickMustBeUnlocked,
                                                         BrandingStrings.OptistickSmartName_short),
                                           Resource.Generic_OkString);
                        isOk = false;
                    }
                }
            }
            else
            {
                TransferToPhone.Opacity = 0.25;
            }

            // Stops the device from locking its screen while data moves. It is switched back off
            // after the transfer, whether or not the transfer ran.
            _preventLock.PreventLock(true);

            GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfParameter).SaveButtonImage = "";
            GetSelectedTransferDetails(_indexOfPLC).SaveButtonImage = "";
            GetSelectedTransferDetails(_indexOfScope).SaveButtonImage = "";
            EnableGui = false;
            if (isOk)
            {
                if (isSendingDataToDrive)
                {
                    await SendDataToDrive(doParameters, doPLC);
                }
                else
                {
                    await ReadDataFromDrive(doParameters, doPLC, doScope);
                }
            }
            EnableGui = true;
            _preventLock.PreventLock(false);
            if (isSendingDataToDrive)
            {
                TransferToDrive.Opacity = 1;
            }
            else
            {
                TransferToPhone.Opacity = 1;
            }
        }

        /// <summary>
        /// Reads parameters and then the PLC program from the drive, leaving each result in its row
        /// as compressed bytes that have not been saved yet. Setting IsSaved to false with bytes
        /// present makes a later row tap call SaveItemToFile instead of a file picker.
        /// </summary>
        private async Task ReadDataFromDrive(bool doParameters, bool doPLC, bool doScope)
        {
            var parameterTransferred = false;
            var plcTransferred = false;
            var scopeSaved = false;

            if (doParameters)
            {
                GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Active;
                GetSelectedTransferDetails(_indexOfParameter).FileName = Resource.ReadingParameters;
                RedrawList();
                (var driveDetails, var nowParameterTransferred) = await _dataFromDrive.SaveParameter(this);
                if (driveDetails != null)
                {
                    _drive = driveDetails;
                }

                parameterTransferred = nowParameterTransferred;
                // The bar is forced to full after the read, whether it succeeded or failed.
                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
            }

            if (parameterTransferred)
            {
                GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Success;
                GetSelectedTransferDetails(_indexOfParameter).FileName = Resource.Transfer_DataNotSaved;
                // The bytes are built from _drive, not taken from the transfer result, so they
                // reflect the details kept in the step above.
                GetSelectedTransferDetails(_indexOfParameter).CompressedFileBytes =
                    ParameterSetFileMethods.CompressParameterListToByteArray(_drive, false);
                GetSelectedTransferDetails(_indexOfParameter).SaveButtonImage = "floppy.png";
                GetSelectedTransferDetails(_indexOfParameter).IsSaved = false;
            }
            else if (doParameters)
            {
                GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Failure;
            }
            RedrawList();

            // The PLC read is attempted only when CheckForScopeAndPLC, or an earlier upload, found
            // a program on the drive. Otherwise the PLC row's status is left unchanged.
            if (doPLC && _drive.HasPLCProgram)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Active;
                GetSelectedTransferDetails(_indexOfPLC).FileName = Resource.ReadingPLC;
                RedrawList();
                // The progress handler is attached only around the PLC read, so that unrelated
                // Optibus traffic does not move the PLC bar.
                App.CommsConnection.OptibusMessageProgress += CommsConnection_OptibusMessageProgress;
                var plcDetails = await _dataFromDrive.SavePLC(CancelTokenSource.Token);
                App.CommsConnection.OptibusMessageProgress -= CommsConnection_OptibusMessageProgress;

                // A null result means the read failed. The previous _myPLCDetails is kept in that
                // case.
                plcTransferred = plcDetails != null;
                if (plcTransferred)
                {
                    _myPLCDetails = plcDetails;
                }
                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
            }

            if (plcTransferred)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Success;
                GetSelectedTransferDetails(_indexOfPLC).FileName = Resource.Transfer_DataNotSaved;
                // The program bytes are compressed together with the drive details into the row's
                // file bytes, ready for SaveItemToFile.
                GetSelectedTransferDetails(_indexOfPLC).CompressedFileBytes = _myPLCHelper.CompressPLCToBytes(_drive, _myPLCDetails.PLCProgramBytes.ToList());
                GetSelectedTransferDetails(_indexOfPLC).SaveButtonImage = "floppy.png";
                GetSelectedTransferDetails(_indexOfPLC).IsSaved = false;
            }
            else if (doPLC && _drive.HasPLCProgram)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Failure;
            }

            RedrawList();
            // Scope handling runs only when scope is enabled app-wide, requested, and reported by
            // the drive. The only caller passes doScope as false.
            if (App.EnableScope & doScope && _drive.HasScopeData)
            {
                GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.Active;
                GetSelectedTransferDetails(_indexOfScope).FileName = "";
            }

            if (scopeSaved)
            {
                GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.Success;
            }
            else if (App.EnableScope & doScope && _drive.HasScopeData)
            {
                GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.Failure;
            }
        }

        /// <summary>
        /// Uploads the PLC program first and then the parameters. Each is uploaded from the file
        /// named in its row, and a row without a chosen file is sent through a file picker first.
        /// saveAsUserDefault is always false here.
        /// </summary>
        private async Task SendDataToDrive(bool doParameters, bool doPLC)
        {
            var transferParameters = false;
            var saveAsUserDefault = false;
            // Because && binds tighter than ||, this reads as (doParameters and the name is blank
            // or not-saved) or the name is the no-file text. So the picker also opens for a row
            // still showing the no-file text. Example: straight after a read, the row reads
            // Transfer_DataNotSaved, so a send first asks for a file.
            if (doParameters &&
                (GetSelectedTransferDetails(_indexOfParameter).FileName == "" ||
                 GetSelectedTransferDetails(_indexOfParameter).FileName == Resource.Transfer_DataNotSaved) ||
                GetSelectedTransferDetails(_indexOfParameter).FileName ==
                Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                transferParameters = await SelectFile_Parameter(GetSelectedTransferDetails(_indexOfParameter));
            }
            else
            {
                // A row already naming a chosen or saved file is uploaded as it stands, without
                // asking again.
                transferParameters = true;
            }

            var transferPLC = false;
            // Same grouping as the parameter check. The supports-PLC test applies only to the
            // blank and not-saved names, not to the no-file name.
            if (doPLC && _drive.SupportsPLC && (GetSelectedTransferDetails(_indexOfPLC).FileName == "" ||
                     GetSelectedTransferDetails(_indexOfPLC).FileName ==
                     Resource.Transfer_DataNotSaved) ||
                    GetSelectedTransferDetails(_indexOfPLC).FileName ==
                    Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                transferPLC = await SelectFile_PLC(GetSelectedTransferDetails(_indexOfPLC));
            }
            else
            {
                transferPLC = true;
            }

            // An upload happens only when the row holds bytes and a file is available. The upload
            // itself is given the row's file name, not those bytes.
            if (GetSelectedTransferDetails(_indexOfPLC).CompressedFileBytes != null & transferPLC)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Active;
                App.CommsConnection.OptibusMessageProgress += CommsConnection_OptibusMessageProgress;
                var plcTransferred = await _dataToDrive.UploadPLC(GetSelectedTransferDetails(_indexOfPLC).FileName, CancelTokenSource.Token);
                App.CommsConnection.OptibusMessageProgress -= CommsConnection_OptibusMessageProgress;

                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
                if (doPLC & plcTransferred)
                {
                    GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Success;
                    // After a successful upload the drive is marked as holding a program, so the
                    // header and later reads treat it as present.
                    _drive.HasPLCProgram = true;
                    driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
                    GetSelectedTransferDetails(_indexOfPLC).Progress_Percentage = 1;
                }
                else if (doPLC)
                {
                    GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Failure;
                }
            }

            // The parameter upload passes this page so that the helper can report through the
            // ParameterProgress properties. The header is redrawn afterwards, whatever the
            // outcome.
            if (GetSelectedTransferDetails(_indexOfParameter).CompressedFileBytes != null & transferParameters)
            {
                GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Active;
                var parameterTransferred = await _dataToDrive.UploadParameter(GetSelectedTransferDetails(_indexOfParameter).FileName, this, saveAsUserDefault);
                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
                if (doParameters & parameterTransferred)
                {
                    GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Success;
                }
                else if (doParameters)
                {
                    GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Failure;
                }

                driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
            }
        }

        /// <summary>
        /// Offers only the parameter files that decompress and match the current drive's code, then
        /// loads the chosen one into the row. It returns false on no matches, cancel, an empty
        /// choice or an unreadable file; the row is changed only on true.
        /// </summary>
        private async Task<bool> SelectFile_Parameter(TransFerDetails item)
        {
            string parParameterFileName = "";
            var files = _fileHelper.GetFiles();
            
            // The loading dialog stays up while every candidate file is read and decompressed,
            // which can take a while when there are many files.
            var progressOrb = UserDialogs.Instance.Progress(new Acr.UserDialogs.ProgressDialogConfig { CancelText = Resource.Generic_CancelString }.SetTitle(Resource.generic_loadingString));
            var fileNames = new List<string>();

            // The scan runs off the UI thread. fileNames is replaced inside the task and read only
            // after the await, so the dialog's list sees the final result.
            await Task.Run(() =>
            {
            fileNames = new List<string>();
            var matchingFiles = files.Where((sv) => sv.EndsWith(Cmn_Resource.fileEx_Parameter));
            foreach (var file in matchingFiles)
            {
                var data = _fileHelper.readBytes(file);
                if (data != null)
                {
                    var parameterList = ParameterSetFileMethods.DeCompressByteArray(data);
                    // Files that fail to decompress, or were made for a different drive code, are
                    // skipped silently.
                    if (parameterList != null && ParameterSetFileMethods.CheckDriveCode(parameterList, _drive))
                    {
                        fileNames.Add(file);
                    }
                }
            }
            });
            progressOrb.Dispose();
            if (fileNames.Count < 1)
            {
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(),
                                   Resource.Generic_NoParameterFileFound,
                                   Resource.Generic_OkString);
            }
            else
            {
                parParameterFileName = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString,
                                                                Resource.Generic_CancelString,
                                                                null,
                                                                fileNames.ToArray());
            }
            // The action sheet returns the cancel text when the user cancels, so that text is
            // compared as if it were a file name.
            if (parParameterFileName == Resource.Generic_CancelString || fileNames.Count <= 0)
            {
                return false;
            }

            if (String.IsNullOrEmpty(parParameterFileName))
            {
                return false;
            }

            var readBytes = _fileHelper.readBytes(parParameterFileName);
            if (readBytes == null)
            {
                return false;
            }

            // IsSaved true marks the row as backed by a file on the phone, so later taps open the
            // editor or the picker instead of saving.
            item.FileName = parParameterFileName;
            item.CompressedFileBytes = readBytes;
            item.IsSaved = true;
            return true;
        }

        /// <summary>
        /// Lists the PLC files by extension alone. Unlike the parameter picker it does not open the
        /// files first. It loads the chosen file into the row and follows the same false-return
        /// rules.
        /// </summary>
        private async Task<bool> SelectFile_PLC(TransFerDetails item)
        {
            var files = _fileHelper.GetFiles();
            var fileNames = files.Where(s => s.EndsWith(Cmn_Resource.fileEx_PLC)).ToList();
            if (fileNames.Count < 1)
            {
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(),
                                   Resource.Generic_noPLCFilesFound,
                                   Resource.Generic_OkString);
            }
            else
            {
                var parPLCFilename = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString,
                                                              Resource.Generic_CancelString,
                                                              null,
                                                              fileNames.ToArray());
                if (parPLCFilename == Resource.Generic_CancelString || fileNames.Count <= 0)
                {
                    return false;
                }

                if (String.IsNullOrEmpty(parPLCFilename))
                {
                    return false;
                }

                var readBytes = _fileHelper.readBytes(parPLCFilename);
                if (readBytes == null)
                {
                    return false;
                }

                item.FileName = parPLCFilename;
                item.CompressedFileBytes = readBytes;
                item.IsSaved = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Receives message progress from the comms connection during PLC reads and uploads, and
        /// forwards it to the PLC row's bar.
        /// </summary>
        private void CommsConnection_OptibusMessageProgress(int currentValue, int total)
        {
            PLCProgressBarValue = currentValue;
            PLCProgressBarEnd = total;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Asks the drive about its PLC program and sets the PLC row's text by priority: not
        /// supported (which also disables the row), then locked, then no code. When none of these
        /// applies, the text stays as it was.
        /// </summary>
        private async Task CheckForScopeAndPLC()
        {
            var plcStateResponse = await _myPLCHelper.IsPLCProgramPresent(_drive.Address, _drive.DriveType);
            if (!plcStateResponse.PLCSupport)
            {
                _plcItem.FileName = Resource.TransferScreen_PLC_NotSupported;
                // Only the first PLC row in the list is disabled; the loop stops after it.
                foreach (var masterListViewItem in MenuItems)
                {
                    if (((TransFerDetails)masterListViewItem).ExtraInformation == TransferDataItem.PLC)
                    {
                        ((TransFerDetails)masterListViewItem).IsEnabled = false;
                        break;
                    }
                }
            }
            else if (!plcStateResponse.IsUnlocked)
            {
                _plcItem.FileName = Resource.TransferScreen_PLC_Locked;
            }
            else if (!plcStateResponse.HasPLCCode)
            {
                _plcItem.FileName = Resource.TransferScreen_PLC_None;
            }
            // Setting the title rebuilds the row text with whatever file name is already set, so
            // setting it after the file name still shows both.
            _plcItem.TitleText = Resource.TransferScreen_PLC;
            // These drive flags decide later whether ReadDataFromDrive attempts a PLC read and how
            // the header shows PLC state.
            _drive.HasPLCProgram = plcStateResponse.HasPLCCode;
            _drive.IsPLCProgramUnLocked = plcStateResponse.IsUnlocked;

            driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
        }

        /// <summary>
        /// Tap handler shared by both option frames. It ignores taps while a transfer runs and
        /// starts a transfer of parameters and PLC, without scope, in the frame's direction.
        /// PerformTransfer is not awaited.
        /// </summary>
        private void OptionsListView_ItemSelected(object sender, EventArgs e)
        {
            if (EnableGui == false)
            {
                return;
            }
            if (sender is Master_ListView_Item_Frame frame && frame.BindingContext is TransFerDetailsOptions options)
            {
                PerformTransfer(options.SendToDrive, true, true, false);
            }
        }

        /// <summary>
        /// Handles a tap on a data row. A saved parameter row opens the editor on its bytes. A
        /// saved PLC row shows the last read PLC details. A row holding unsaved bytes is saved to a
        /// file. Any other row opens the matching file picker.
        /// </summary>
        private async void DataFiles_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;
            if (EnableGui)
            {
                var item = e.SelectedItem;

                if (item is TransFerDetails menuItem && menuItem.IsSupported)
                {
                    if (menuItem.IsSaved && menuItem.ExtraInformation == TransferDataItem.Parameter)
                    {
                        // Remembered so that the edited file coming back through SaveEditedFile
                        // can be written into this row.
                        _fileSelected = menuItem;
                        // A null drive means the bytes could not be matched to a known drive
                        // definition, so the user is offered the download page instead.
                        var drive = _paramHelp.GetDriveFromBytes(menuItem.CompressedFileBytes);
                        if (drive != null)
                        {
                            await Navigation.PushAsync(new DriveParameterListMenu(drive, menuItem.FileName));
                        }
                        else
                        {
                            var result = await DisplayAlert(Resource.Generic_UpdateDefinition, Resource.Generic_UpdateDefinitionPrompt,
                                                            Resource.Generic_Yes_string, Resource.Generic_No_string);
                            if (result)
                            {
                                await Navigation.PushAsync(new DownloadPage(), false);
                            }
                        }
                    }
                    else if (menuItem.IsSaved && menuItem.ExtraInformation == TransferDataItem.PLC)
                    {
                        // Firmware is stored in hundredths. Example: 123 / 100.00 gives 1.23,
                        // printed as "1.23".
                        var firmware = string.Format("{0:0.00}", (_myPLCDetails.FirmWare / 100.00));
                        // A lock flag of exactly 1 is reported as locked; any other value as
                        // unlocked.
                        var lockState = _myPLCDetails.LockFlag == 1 ? Resource.Generic_Locked : Resource.Generic_Unlocked;
                        var message = string.Format(Resource.ManageParameter_PLC_popup_1 + "\r\n" + Resource.ManageParameter_PLC_popup_2, firmware, lockState);
                        await DisplayAlert(Resource.ManageParameter_PLC_Details, message, Resource.Generic_OkString);
                    }
                    else if (!menuItem.IsSaved || menuItem.ExtraInformation != TransferDataItem.Scope)
                    {
                        if (!menuItem.IsSaved && menuItem.CompressedFileBytes != null)
                        {
                            await SaveItemToFile(menuItem);
                        }
                        else
                        {
                            if (menuItem.ExtraInformation == TransferDataItem.Parameter)
                            {
                                await SelectFile_Parameter(menuItem);
                            }
                            else if (menuItem.ExtraInformation == TransferDataItem.PLC & _drive.SupportsPLC)
                            {
                                await SelectFile_PLC(menuItem);
                            }

                            menuItem.SaveButtonImage = "";
                            RedrawList();
                        }
                    }
                }
            }
            ((ListView)sender).SelectedItem = null;
            _lockInputs = false;
        }

        /// <summary>
        /// Save icon handler. The button's CommandParameter carries the row kind, and the first row
        /// of that kind with bytes present is saved.
        /// </summary>
        private async void Save_Button_Clicked(object sender, EventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;
            if (sender is ImageButton btn && btn.CommandParameter != null)
            {
                foreach (var menuItem in MenuItems)
                {
                    var item = (TransFerDetails)menuItem;
                    if (item.CompressedFileBytes != null &&
                        item.ExtraInformation == (TransferDataItem)btn.CommandParameter)
                    {
                        await SaveItemToFile(item);
                        break;
                    }
                }
            }
            _lockInputs = false;
        }

        /// <summary>
        /// Saves a row's bytes under a name built from the drive's file name, with a suffix by
        /// kind. Example: a drive FileName of "X" gives "X_PLC" for a PLC row, and "X" unchanged
        /// for parameters. The row is updated only when the helper returns a non-empty name.
        /// </summary>
        private async Task SaveItemToFile(TransFerDetails item)
        {
            var fileHelper = new fileHelper();

            var fileType = FileTypeEnum.Parameter;

            var filename = _drive.FileName;
            switch (item.ExtraInformation)
            {
                case TransferDataItem.Scope:
                    fileType = FileTypeEnum.Scope;
                    filename = filename + "_Scope";
                    break;
                case TransferDataItem.PLC:
                    fileType = FileTypeEnum.PLC;
                    filename = filename + "_PLC";
                    break;
            }

            var savedFileName = await fileHelper.SaveFile(filename,
                                        item.CompressedFileBytes, this, fileType, false);
            if (!string.IsNullOrEmpty(savedFileName))
            {
                // The row then shows the saved name and the confirm icon. IsSaved true means the
                // next tap opens the file instead of saving again.
                item.FileName = savedFileName;
                item.SaveButtonImage = "confirm.png";
                item.IsSaved = true;
                RedrawList();
            }
        }

        /// <summary>
        /// Resetting ItemsSource to null and back forces the ListView to rebuild its cells. Icon
        /// and flag changes on the rows are plain auto-properties, so they would not show
        /// otherwise.
        /// </summary>
        private void RedrawList()
        {
            DataFiles.ItemsSource = null;
            DataFiles.ItemsSource = MenuItems;
        }

        /// <summary>
        /// Context-menu action for a row. For the parameter row it resets the drive to factory or
        /// user defaults. For the PLC row it erases the program once the stick reports as unlocked.
        /// The scope row only has its icon cleared.
        /// </summary>
        private async void OnClear_or_Default(object sender, EventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;
            if ((sender as MenuItem)?.CommandParameter != null)
            {
                var menuItem = (MenuItem)sender;
                TransFerDetails clickedItem = null;
                foreach (var item in MenuItems)
                {
                    var transFerItem = (TransFerDetails)item;
                    // The kind check here requires both the tapped kind and the row kind to be
                    // Parameter, so other taps fall through to the checks below.
                    if (transFerItem.ExtraInformation == (TransferDataItem)menuItem.CommandParameter &&
                        transFerItem.ExtraInformation == TransferDataItem.Parameter)
                    {
                        // The choice between factory and user defaults is offered only when the
                        // drive has user defaults. A cancelled sheet leaves _drive unchanged.
                        if (_drive.HasUserDefaultValues)
                        {
                            var action = await DisplayActionSheet(Resource.ParameterListMenu_Setting,
                                                                  Resource.Generic_CancelString,
                                                                  null,
                                                                  Resource.ParameterListMenu_FactoryDefaultDrive,
                                                                  Resource.ParameterListMenu_UserDefaultDrive);
                            if (action == Resource.ParameterListMenu_FactoryDefaultDrive)
                            {
                                _drive = await _paramHelp.SetDriveToDefault(_drive, this, false);
                            }
                            else if (action == Resource.ParameterListMenu_UserDefaultDrive)
                            {
                                _drive = await _paramHelp.SetDriveToUserDefault(_drive, this, false);
                            }
                        }
                        else
                        {
                            _drive = await _paramHelp.SetDriveToDefault(_drive, this, false);
                        }

                        clickedItem = transFerItem;
                        break;
                    }

                    // This check does not compare against the tapped kind. It relies on the
                    // parameter row coming first in MenuItems, so that a Parameter tap has already
                    // broken out of the loop above.
                    if (transFerItem.ExtraInformation == TransferDataItem.PLC)
                    {
                        if (!_drive.SupportsPLC)
                        {
                            break;
                        }

                        var msg = new OptiBusMessageBuilder().VersionInformationMessage_Optistick();
                        // Asks the stick for its version within 1000 ms. Any reply that is not a
                        // version reply, including no reply, leaves locked at true and blocks the
                        // erase.
                        var reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
                        var locked = true;
                        if (reply is OptiStick_Version_reply versionResponse)
                        {
                            locked = versionResponse.IsLocked;
                        }
                        if (locked)
                        {
                            await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), string.Format(Resource.Generic_OptiStickMustBeUnlocked, BrandingStrings.OptistickSmartName_short),
                                            Resource.Generic_OkString);
                        }
                        else
                        {
                            if (await _myPLCHelper.ErasePLCProgram(_drive.Address))
                            {
                                await DisplayAlert(Resource.Generic_Success_string.ToUpper(), Resource.drive_PLCProgramCleared, Resource.Generic_OkString);
                                // After a successful erase the drive is marked as having no
                                // program, and the row returns to the no-file state.
                                _drive.HasPLCProgram = false;
                                driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
                                transFerItem.FileName = Resource.OptiStick_FileTransfer_NoFileSelected;
                                transFerItem.Status = ProgessBarInlineTransferStatus.InActive;
                            }
                            else
                            {
                                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.drive_PLCProgramNotCleared, Resource.Generic_OkString);
                                transFerItem.Status = ProgessBarInlineTransferStatus.Failure;
                            }
                        }
                        clickedItem = transFerItem;
                        break;
                    }

                    if (transFerItem.ExtraInformation == TransferDataItem.Scope)
                    {
                        clickedItem = transFerItem;
                        break;
                    }
                }

                if (clickedItem != null)
                {
                    clickedItem.SaveButtonImage = "";
                }
                RedrawList();
            }
            _lockInputs = false;
        }

        /// <summary>
        /// Context-menu Select action. It opens the picker for the row matching the
        /// CommandParameter; PLC rows are handled only when the drive supports PLC. The matched
        /// row's save icon is then cleared.
        /// </summary>
        private async void OnSelectNew(object sender, EventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;
            if ((sender as MenuItem)?.CommandParameter != null)
            {
                var menuItem = (MenuItem)sender;
                TransFerDetails clickedItem = null;
                foreach (var item in MenuItems)
                {
                    var transFerItem = (TransFerDetails)item;
                    if (transFerItem.ExtraInformation == (TransferDataItem)menuItem.CommandParameter)
                    {
                        if (transFerItem.ExtraInformation == TransferDataItem.Parameter)
                        {
                            await SelectFile_Parameter(transFerItem);
                            clickedItem = transFerItem;
                        }
                        else if (transFerItem.ExtraInformation == TransferDataItem.PLC)
                        {
                            if (_drive.SupportsPLC)
                            {
                                await SelectFile_PLC(transFerItem);
                                clickedItem = transFerItem;
                            }
                        }
                        else
                        {
                            clickedItem = transFerItem;
                        }

                        break;
                    }
                }

                if (clickedItem != null)
                {
                    clickedItem.SaveButtonImage = "";
                }
                RedrawList();
            }
            _lockInputs = false;
        }

        /// <summary>
        /// Binding model for the two direction options. SendToDrive chooses the direction in
        /// OptionsListView_ItemSelected.
        /// </summary>
        private class TransFerDetailsOptions : Master_ListView_Item
        {
            public TransFerDetailsOptions() : base(true)
            {
                HasNavigation = false;
            }

            public bool SendToDrive { get; set; }
        }

        /// <summary>
        /// Binding model for one data row, holding its kind, file state and compressed bytes.
        /// Primary_Text is rebuilt from the title and file name whenever either changes.
        /// </summary>
        private class TransFerDetails : Master_ListView_Item
        {
            private string _fileName;
            private string _titleText;

            public TransFerDetails() : base(false)
            {
                HasNavigation = false;
            }

            public string TitleText
            {
                get => _titleText;
                set
                {
                    _titleText = value;
                    // Builds markup text with the title, a line break and the file name in
                    // italics. Example: title "Parameters" and file "a.par" give "Parameters
                    // <br/><i>a.par</i>".
                    Primary_Text = _titleText + " <br/><i>" + _fileName + "</i>";
                }
            }

            public string FileName
            {
                get => _fileName;
                set
                {
                    _fileName = value;
                    Primary_Text = _titleText + " <br/><i>" + _fileName + "</i>";
                }
            }

            public TransferDataItem ExtraInformation { get; set; }

            public bool IsSaved { get; set; }

            /// <summary>
            /// Assigned from strings elsewhere in this class, which Xamarin.Forms converts
            /// implicitly to a file image source.
            /// </summary>
            public ImageSource SaveButtonImage { get; set; }

            /// <summary>
            /// Compressed file contents for the row. A null value means there is nothing to save or
            /// upload.
            /// </summary>
            public byte[] CompressedFileBytes { get; set; }

            public string MenuItemClearOrDefault { get; set; }

            public string MenuItemSelect { get; set; }

            public bool IsSupported { get; set; }
        }

        /// <summary>
        /// The three kinds of transferable data. They are also passed as CommandParameter by the
        /// row buttons and menu items, and cast back in the handlers.
        /// </summary>
        private enum TransferDataItem
        {
            Parameter,
            Scope,
            PLC
        }
    }
}
