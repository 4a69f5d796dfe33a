/*
 * Moves parameter sets and PLC programs between a connected drive and files stored on the phone.
 * The constructor builds one list row per transfer kind and records each row's index. Every later
 * status, file name and progress change goes through GetSelectedTransferDetails with those
 * indexes, and RedrawList makes the list show the changes. Tapping one of the two option frames
 * runs PerformTransfer, which either reads from the drive into unsaved compressed bytes or uploads
 * chosen files, PLC first and then parameters. Row taps and menu handlers are guarded by
 * _lockInputs, and a running transfer clears EnableGui; OnAppearing and OnDisappearing pair up the
 * connection-loss subscriptions, the cancellation source and lock prevention.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.optibus;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Transfer_Data : ContentPage, INotifyPropertyChanged
    {
        #region variables

        /// <summary>
        /// Static row collection that each constructor replaces, so it always belongs to the most
        /// recently built page. RedrawList hands it to the DataFiles list.
        /// </summary>
        public static Master_listview_Item_Collection MenuItems;
        /// <summary>
        /// Name and bytes of an edited parameter set. The one-shot timer in OnAppearing applies it
        /// to the row remembered in _fileSelected. The constructor resets it to null.
        /// </summary>
        public static Tuple<string, byte[]> SaveEditedFile = null;

        /// <summary>
        /// Positions of each row kind in MenuItems, fixed in the constructor. A value of -1 means
        /// the row is not listed; GetSelectedTransferDetails then returns a throwaway item, so
        /// writes to that row have no visible effect.
        /// </summary>
        private readonly int _indexOfParameter = -1;
        private readonly int _indexOfPLC = -1;
        private readonly int _indexOfScope = -1;
        private readonly TransferData_getFromDrive _dataFromDrive;
        private readonly TransferData_setToDrive _dataToDrive;
        private readonly fileHelper _fileHelper;
        private readonly LockPreventHelper _preventLock = new LockPreventHelper();
        private readonly PLC_helper _myPLCHelper = new PLC_helper();
        private readonly Parameter_Helper _paramHelp = new Parameter_Helper();
        /// <summary>
        /// Parameter row that DataFiles_ItemSelected opened for editing. SaveEditedParameterFile
        /// writes the edited result into it and then sets it back to null.
        /// </summary>
        private TransFerDetails _fileSelected = null;
        private TransFerDetails _parameterItem;
        private TransFerDetails _plcItem;
        private TransFerDetails _scopeItem;
        /// <summary>
        /// Last PLC program read from the drive. DataFiles_ItemSelected reads its firmware and lock
        /// flag for the details popup. It becomes null when SavePLC returns null.
        /// </summary>
        private PLCDetails _myPLCDetails = new PLCDetails();
        /// <summary>
        /// Set by row taps, the save button and the menu handlers while they await dialogs, so a
        /// second tap arriving in the meantime returns at once.
        /// </summary>
        private bool _lockInputs = false;
        private int _parameterProgressBarEnd;
        private int _parameterProgressBarValue;
        private string _parameterProgressStatus;
        private int _plcProgressBarEnd;
        private int _plcProgressBarValue;
        /// <summary>
        /// Created anew in OnAppearing and cancelled in OnDisappearing. PLC reads and uploads take
        /// its token, so leaving the page cancels them.
        /// </summary>
        internal CancellationTokenSource CancelTokenSource;
        /// <summary>
        /// Replaced by the drive returned from a parameter read or a default reset, so later checks
        /// and compression use the updated details.
        /// </summary>
        private DriveDetails _drive;

        #endregion

        #region enums

        /// <summary>
        /// Kind of transfer a row stands for. Rows are found by this value, not by their list
        /// position, and menu commands carry it as their CommandParameter.
        /// </summary>
        private enum TransferDataItem
        {
            Parameter = 0,
            Scope = 1,
            PLC = 2,
        }


        #endregion

        #region Methods

        /// <summary>
        /// Order matters: rows must be in MenuItems before the index loop runs. TransferToPhone,
        /// TransferToDrive, driveHeaderControl and the layout controls come from the XAML, so they
        /// are only touched after InitializeComponent.
        /// </summary>
        internal Transfer_Data(DriveDetails drive)
        {

            this._drive = drive;
            SaveEditedFile = null;
            MenuItems = new Master_listview_Item_Collection();

            _fileSelected = null;
            // Builds all three rows, but only the parameter row and, when the app supports PLC,
            // the PLC row go into MenuItems. The scope row is never listed, so its index stays -1.
            CreateDriveItems(this._drive);

            MenuItems.Add(_parameterItem);

            if (App.Features.Supports_PLC)
            {
                MenuItems.Add(_plcItem);
            }

            //use to work out which menu index is the backup
            var index = 0;
            // Records each row's index by its kind. With PLC supported this gives Parameter 0 and
            // PLC 1, and Scope stays -1. Without PLC support, Parameter is 0 and both others stay
            // -1.
            foreach (var item in MenuItems)
            {
                switch (((TransFerDetails)item).ExtraInformation)
                {
                    case TransferDataItem.Parameter:
                        _indexOfParameter = index;
                        break;

                    case TransferDataItem.Scope:
                        _indexOfScope = index;
                        break;

                    case TransferDataItem.PLC:
                        _indexOfPLC = index;
                        break;
                }
                index++;
            }

            // An index of -1 yields a throwaway item here, so these three lines are harmless for
            // rows that are not listed.
            GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.InActive;
            GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.InActive;


            InitializeComponent();

            CreateTransferOptions(this._drive);

            driveHeaderControl.SetupDriveHeader(this._drive, App.CommsConnection);
            _dataFromDrive = new TransferData_getFromDrive(this._drive);
            _dataToDrive = new TransferData_setToDrive(this._drive);
            _fileHelper = new fileHelper();


            Title = Resource.ScreenTitle_TransferData.ToUpper();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            this.RelativeLayout_ParameterSet.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            this.Bar_DataFiles.BackgroundColor = App.CompanyColour.DarkOnLight.Text;

            // Lets the option frames and row taps act. PerformTransfer clears it while a transfer
            // is running.
            EnableGui = true;
        }

        /// <summary>
        /// Builds the two direction choices. Each frame's binding context carries SendToDrive,
        /// which is all the tap handler needs to pick a direction.
        /// </summary>
        private void CreateTransferOptions(DriveDetails drive)
        {
            TransferToPhone.BindingContext = new TransFerDetailsOptions()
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
            TransferToDrive.BindingContext = new TransFerDetailsOptions()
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

            // One recognizer serves both frames. OptionsListView_ItemSelected tells them apart
            // through the sender's binding context.
            var evt = new TapGestureRecognizer();
            evt.Tapped += OptionsListView_ItemSelected;
            TransferToPhone.GestureRecognizers.Add(evt);
            TransferToDrive.GestureRecognizers.Add(evt);
        }
        

        /// <summary>
        /// Builds the row models. The parameter row offers select and default, the PLC row offers
        /// select and clear, and the scope row offers only clear. IsSupported follows the drive's
        /// scope or PLC support, and DataFiles_ItemSelected ignores unsupported rows. The PLC title
        /// starts empty until CheckForScopeAndPLC sets it.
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
                IconSource_3 = drive.DrivesSpecificIcon,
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
                IconSource_3 = drive.DrivesSpecificIcon,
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
                IconSource_3 = drive.DrivesSpecificIcon,
            };
        }


        /// <summary>
        /// These properties forward each value into the matching row so that row's bar moves. Only
        /// the two value setters raise PropertyChanged, with their own property name taken from
        /// CallerMemberName.
        /// </summary>
        internal int ParameterProgressBarEnd
        {
            get => _parameterProgressBarEnd;
            set
            {
                _parameterProgressBarEnd = value;
                var item = GetSelectedTransferDetails(_indexOfParameter);
                item.EndRange = value;
            }
        }

        internal int ParameterProgressBarValue
        {
            get => _parameterProgressBarValue;
            set
            {
                _parameterProgressBarValue = value;
                var item = GetSelectedTransferDetails(_indexOfParameter);
                item.Progress = value;
                OnPropertyChanged();
            }
        }

        internal string ParameterProgressStatus
        {
            get => _parameterProgressStatus;
            set
            {
                _parameterProgressStatus = value;
                var item = GetSelectedTransferDetails(_indexOfParameter);
                item.FileName = value;
            }
        }

        /// <summary>
        /// End of the PLC bar. It is written from CommsConnection_OptibusMessageProgress with the
        /// total reported for the message.
        /// </summary>
        int PLCProgressBarEnd
        {
            get => _plcProgressBarEnd;
            set
            {
                _plcProgressBarEnd = value;
                var item = GetSelectedTransferDetails(_indexOfPLC);
                item.EndRange = value;
            }
        }

        public int PLCProgressBarValue
        {
            get => _plcProgressBarValue;
            set
            {
                _plcProgressBarValue = value;
                var item = GetSelectedTransferDetails(_indexOfPLC);
                item.Progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// False while PerformTransfer runs. The option handler then returns at once, and
        /// DataFiles_ItemSelected treats the tapped row as null.
        /// </summary>
        bool EnableGui { get; set; }

        /// <summary>
        /// Returns the row at a recorded index. For -1 it returns a new detached TransFerDetails,
        /// so callers can set properties on an absent row without checking first.
        /// </summary>
        private TransFerDetails GetSelectedTransferDetails(int index)
        {
            if (index == -1)
            {
                return new TransFerDetails();
            }
            return MenuItems[index] as TransFerDetails;
        }

        #endregion

        #region Interaction Methods

        /// <summary>
        /// (This is needed because the main screen doesn't implement DriveConnection
        /// Am trying to prevent the launch of this class if not connected
        /// But clearly there is a race condition somewhere
        /// ...so make this screen find out about a disconnect itself.
        /// </summary>
        protected override async void OnAppearing()
        {
            // A fresh source is needed on each appearance because OnDisappearing cancels the
            // previous one.
            CancelTokenSource = new CancellationTokenSource();
            
            
            //if the phone or optistick pair is broken, then handle the closure of the screen before it sends the request.
            App.OnConnectionToDriveLost += App_OnConnectionToDriveLost;
            // Both subscriptions are removed in OnDisappearing. Their handlers post the
            // page-closing logic to the main thread.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            driveHeaderControl.InitialiseActionListeners();

            // Refreshes the PLC row text and the drive's PLC flags from the drive before inputs
            // are reopened at the end of this method.
            await CheckForScopeAndPLC();
            // Returning false stops the timer after its first tick. After 1500 ms, an edited
            // parameter set left in SaveEditedFile is copied into the row that was opened for
            // editing.
            Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
            {
                if (SaveEditedFile != null)
                {
                    SaveEditedParameterFile(SaveEditedFile.Item1, SaveEditedFile.Item2);
                }

                return false;
            });

            _lockInputs = false;
        }

        /// <summary>
        /// Needs _fileSelected to have been set by DataFiles_ItemSelected before the editor opened.
        /// Writes the new bytes and name, puts a parameter row back at the parameter index, and
        /// then forgets the remembered row.
        /// </summary>
        private void SaveEditedParameterFile(string fileName, byte[] fileContents)
        {
            _fileSelected.CompressedFileBytes = fileContents;
            _fileSelected.FileName = fileName;

            if (_fileSelected.ExtraInformation == TransferDataItem.Parameter)
            {
                _parameterItem = _fileSelected;
                MenuItems[_indexOfParameter] = _parameterItem;
            }

            _fileSelected = null;
        }


        /// <summary>
        /// Posts the handling to the main thread so App.HandleDriveConnectionLost can work with
        /// this page and its navigation.
        /// </summary>
        private void App_OnConnectionToDriveLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleDriveConnectionLost(this);
            });
        }

        /// <summary>
        /// Mirrors OnAppearing. It cancels any running PLC transfer, removes the event
        /// subscriptions and header listeners, and turns lock prevention off in case a transfer was
        /// cut short.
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
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
            });
        }


        /// <summary>
        /// Runs one transfer in either direction. The tap handler passes only the direction, so
        /// parameters and PLC are attempted and scope is not. The tapped option is dimmed to 0.25
        /// opacity and EnableGui is cleared until the work ends. If sending through an Optistick
        /// Smart that does not end up unlocked, isOk stays false and only the row reset happens. As
        /// an async void method, its callers do not wait for it.
        /// </summary>
        private async void PerformTransfer(bool isSendingDataToDrive, bool doParameters = true, bool doPLC = true,
            bool doScope = false)
        {
            // PLC work also needs the app-level feature. The drive's own PLC support is checked
            // later.
            doPLC = doPLC && App.Features.Supports_PLC;

            var isOk = true;
            if (isSendingDataToDrive)
            {
                TransferToDrive.Opacity = 0.25;

                // Ensure Optistick is unlocked before we proceed
                if (App.CommsConnection is OptistickSmart osSmart)
                {
                    var isUnlocked = await osSmart.RemoteUnlock(this, OptistickSmartRemoteUnLock.UnLock);
                    if (isUnlocked != OptistickSmartRemoteUnLock.IsUnlocked)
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

            // Kept on until the end of this method, including the path where the unlock failed.
            _preventLock.PreventLock(true);

            // Clears the previous run's status and save icon on every row before starting.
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
        /// Reads parameters and then PLC from the drive. Each successful read leaves compressed
        /// bytes on its row with IsSaved false and a floppy save icon, so the data exists only in
        /// memory until Save_Button_Clicked stores it. A failed read marks its row Failure, and a
        /// skipped step leaves the row InActive.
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

                // The read returns updated drive details along with a success flag. Only a
                // non-null drive replaces _drive, which the compression below and the PLC check
                // then use.
                var (drive, result) = await _dataFromDrive.SaveParameter(this);
                parameterTransferred = result;
                if (drive != null)
                {
                    _drive = drive;
                }


                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
            }

            //save the parameters if the reading was ok.
            if (parameterTransferred)
            {
                GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Success;
                GetSelectedTransferDetails(_indexOfParameter).FileName = Resource.Transfer_DataNotSaved;

                // Builds the row's bytes from the parameter list held in _drive after the read.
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

            // The PLC read is skipped when the drive reports no program, which leaves the PLC row
            // InActive.
            if (doPLC && _drive.HasPLCProgram)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Active;
                GetSelectedTransferDetails(_indexOfPLC).FileName = Resource.ReadingPLC;
                RedrawList();


                // First get notified of progress
                App.CommsConnection.OptibusMessageProgress += CommsConnection_OptibusMessageProgress;

                // Get PLC program
                _myPLCDetails = await _dataFromDrive.SavePLC(CancelTokenSource.Token);

                //Unregister and clear control.
                App.CommsConnection.OptibusMessageProgress -= CommsConnection_OptibusMessageProgress;

                // A null result from SavePLC counts as a failed read.
                plcTransferred = _myPLCDetails != null;
                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
            }

            //save the plc only if read was ok
            if (plcTransferred)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Success;
                GetSelectedTransferDetails(_indexOfPLC).FileName = Resource.Transfer_DataNotSaved;



                // Compression needs the drive details as well as the raw program bytes.
                GetSelectedTransferDetails(_indexOfPLC).CompressedFileBytes =
                    _myPLCHelper.CompressPLCToBytes(_drive, _myPLCDetails.PLCProgramBytes.ToList());

                GetSelectedTransferDetails(_indexOfPLC).SaveButtonImage = "floppy.png";
                GetSelectedTransferDetails(_indexOfPLC).IsSaved = false;
            }
            else if (doPLC && _drive.HasPLCProgram)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Failure;
            }

            RedrawList();

            // Look at whether we should read scope data from the drive
            if (App.EnableScope && doScope && _drive.HasScopeData)
            {
                GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.Active;
                GetSelectedTransferDetails(_indexOfScope).FileName = "";
            }


            //save the scope only if read was ok
            if (scopeSaved)
            {
                GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.Success;
            }
            else if (App.EnableScope && doScope && _drive.HasScopeData)
            {
                GetSelectedTransferDetails(_indexOfScope).Status = ProgessBarInlineTransferStatus.Failure;
            }
        }

        /// <summary>
        /// Uploads to the drive, PLC before parameters. A row with no chosen file (empty name, the
        /// not-saved marker, or the no-file placeholder) opens a picker first, and cancelling the
        /// picker skips that row's upload. saveAsUserDefault is always false here.
        /// </summary>
        private async Task SendDataToDrive(bool doParameters, bool doPLC)
        {
            var saveAsUserDefault = false;
            bool transferParameters;
            // Because && binds tighter than ||, the placeholder test on the right stands alone. A
            // parameter row still showing the no-file placeholder opens the picker even when
            // doParameters is false.
            if (doParameters && (GetSelectedTransferDetails(_indexOfParameter).FileName == "" ||
                                 GetSelectedTransferDetails(_indexOfParameter).FileName ==
                                 Resource.Transfer_DataNotSaved) ||
                GetSelectedTransferDetails(_indexOfParameter).FileName == Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                transferParameters = await SelectFile_Parameter(GetSelectedTransferDetails(_indexOfParameter));
            }
            else
            {
                transferParameters = true;
            }


            bool transferPlc;
            // Same grouping as above: the placeholder test runs regardless of doPLC and the
            // drive's PLC support.
            if (doPLC && _drive.SupportsPLC &&
                (GetSelectedTransferDetails(_indexOfPLC).FileName == "" ||
                 GetSelectedTransferDetails(_indexOfPLC).FileName == Resource.Transfer_DataNotSaved) ||
                GetSelectedTransferDetails(_indexOfPLC).FileName == Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                transferPlc = await SelectFile_PLC(GetSelectedTransferDetails(_indexOfPLC));
            }
            else
            {
                transferPlc = true;
            }

            // The non-short-circuit & evaluates both sides but gives the same result as && here.
            // The upload runs only when the row has bytes and its picker was not cancelled. For an
            // unlisted PLC row, the throwaway item has no bytes, so nothing is sent.
            if (GetSelectedTransferDetails(_indexOfPLC).CompressedFileBytes != null & transferPlc)
            {
                GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Active;

                // First get notified of progress
                App.CommsConnection.OptibusMessageProgress += CommsConnection_OptibusMessageProgress;

                // The upload is given the row's file name, not its bytes. Progress events move the
                // PLC bar while it runs.
                var plcTransferred = await _dataToDrive.UploadPLC(GetSelectedTransferDetails(_indexOfPLC).FileName,
                    CancelTokenSource.Token);

                //Unregister and clear control.
                App.CommsConnection.OptibusMessageProgress -= CommsConnection_OptibusMessageProgress;

                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
                if (doPLC && plcTransferred)
                {
                    GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Success;

                    // A successful upload means a program is now on the drive, and the header is
                    // refreshed to show it.
                    _drive.HasPLCProgram = true;
                    // Update the drive header
                    driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
                    GetSelectedTransferDetails(_indexOfPLC).Progress_Percentage = 1;
                }
                else if (doPLC)
                {
                    GetSelectedTransferDetails(_indexOfPLC).Status = ProgessBarInlineTransferStatus.Failure;
                }
            }


            // Same gate for parameters. A set read earlier but not saved still carries the
            // not-saved marker, so the picker above has already replaced it or cancelled the
            // upload.
            if (GetSelectedTransferDetails(_indexOfParameter).CompressedFileBytes != null & transferParameters)
            {
                GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Active;
                
                var paramTransferred = await _dataToDrive.UploadParameter(
                    GetSelectedTransferDetails(_indexOfParameter).FileName, this, saveAsUserDefault);
                GetSelectedTransferDetails(_indexOfParameter).Progress_Percentage = 1;
                if (doParameters && paramTransferred)
                {
                    GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Success;
                }
                else if (doParameters)
                {
                    GetSelectedTransferDetails(_indexOfParameter).Status = ProgessBarInlineTransferStatus.Failure;
                }

                // Update the drive header
                driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
            }
        }


        /// <summary>
        /// Scans every stored file, reading and decompressing each one. It offers only names with
        /// the parameter extension whose contents pass the drive-code check for this drive, and
        /// shows a progress dialog during the scan. It returns true only after a pick, storing the
        /// name and freshly read bytes on the row and marking it saved.
        /// </summary>
        private async Task<bool> SelectFile_Parameter(TransFerDetails item)
        {
            var parameterFileName = "";

            var files = _fileHelper.GetFiles();

            var configuration = new ProgressDialogConfig
            {
                CancelText = Resource.Generic_CancelString
            };
            configuration.SetTitle(Resource.generic_loadingString);
            var progress = UserDialogs.Instance.Progress(configuration);

            var fileNames = files.Select(s => (@file: s, bytes: _fileHelper.readBytes(s)))
                .Select(a => (@file: a, paramProg: ParameterSetFileMethods.DeCompressByteArray(a.bytes)))
                .Where(a => a.file.file.EndsWith(Cmn_Resource.fileEx_Parameter) &&
                            ParameterSetFileMethods.CheckDriveCode(a.paramProg, this._drive))
                .Select(a => a.file.file).ToList();

            progress.Dispose();

            if (fileNames.Count < 1)
            {
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_NoParameterFileFound,
                    Resource.Generic_OkString);
            }
            else
            {
                parameterFileName = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString,
                    Resource.Generic_CancelString, null, fileNames.ToArray());
            }

            // Covers both a cancelled pick and the empty-list case, where parameterFileName is
            // still the initial empty string.
            if (parameterFileName == Resource.Generic_CancelString || fileNames.Count <= 0)
            {
                return false;
            }

            item.FileName = parameterFileName;
            item.CompressedFileBytes = _fileHelper.readBytes(parameterFileName);
            item.IsSaved = true;
            return true;
        }

        /// <summary>
        /// Filters PLC files by extension only, with no check of their contents against the drive.
        /// Returns true only when a file is picked; an empty list or a cancel returns false and
        /// leaves the row unchanged.
        /// </summary>
        private async Task<bool> SelectFile_PLC(TransFerDetails item)
        {
            var files = _fileHelper.GetFiles();
            var filteredList =
                (from a in files where a.EndsWith(Cmn_Resource.fileEx_PLC) select a).ToList();

            if (filteredList.Count < 1)
            {
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_noPLCFilesFound,
                    Resource.Generic_OkString);
            }
            else
            {
                var selectedFileName = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString,
                    Resource.Generic_CancelString, null, filteredList.ToArray());

                if (selectedFileName == Resource.Generic_CancelString)
                {
                    return false;
                }

                item.FileName = selectedFileName;
                item.CompressedFileBytes = _fileHelper.readBytes(selectedFileName);
                item.IsSaved = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// update the progress bar for PLC transfers
        /// </summary>
        private void CommsConnection_OptibusMessageProgress(int currentValue, int total)
        {
            // Subscribed only around PLC reads and uploads. For example, currentValue 40 and total
            // 200 leave the PLC row's bar at 40 of 200.
            PLCProgressBarValue = currentValue;
            PLCProgressBarEnd = total;

        }

        //this call makes binding and bindingcontext work
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises the event with the caller's name, such as PLCProgressBarValue when called
            // from that setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region GUI events

        /// <summary>
        /// Performs a check to the drive to determine the state of any scope or plc programs.
        /// These menu items will either be hidden if the drive doesn't support it or will show the current program on the drive.
        /// </summary>
        /// <returns></returns>
        private async Task CheckForScopeAndPLC()
        {
            // Asks the drive, by its address and type, about PLC support, lock state and program
            // presence.
            var result = await _myPLCHelper.IsPLCProgramPresent(_drive.Address, _drive.DriveType);

            // An unsupported drive disables the PLC row if it is listed. A locked drive or one
            // without code only changes the row text, and an unlocked drive with code keeps the
            // current text.
            if (!result.PLCSupport)
            {
                _plcItem.FileName = Resource.TransferScreen_PLC_NotSupported;
                foreach (TransFerDetails a in MenuItems)
                {
                    if (a.ExtraInformation == TransferDataItem.PLC)
                    {
                        a.IsEnabled = false;
                        break;
                    }
                }
            }
            else if (!result.IsUnlocked)
            {
                _plcItem.FileName = Resource.TransferScreen_PLC_Locked;
            }
            else if (!result.HasPLCCode)
            {
                _plcItem.FileName = Resource.TransferScreen_PLC_None;
            }

            _plcItem.TitleText = Resource.TransferScreen_PLC;
            // These cached flags steer later work: ReadDataFromDrive skips the PLC read when
            // HasPLCProgram is false.
            _drive.HasPLCProgram = result.HasPLCCode;
            _drive.IsPLCProgramUnLocked = result.IsUnlocked;

            driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
        }

        /// <summary>
        /// Process whenever a list option is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionsListView_ItemSelected(object sender, EventArgs e)
        {
            // Ignored while a transfer runs. The sender must be one of the two option frames for
            // anything to happen.
            if (!EnableGui) return;
            if (!(sender is Master_ListView_Item_Frame item)) return;
            if (item.BindingContext is TransFerDetailsOptions options)
            {
                // Not awaited, so this handler returns while the transfer is still running.
                PerformTransfer(options.SendToDrive);
            }
        }


        /// <summary>
        /// Master menu selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DataFiles_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            //order of operations can get muddled here, with this check, we reduce the chance of double clicks doing the wrong thing.
            if (_lockInputs)
            {
                return;
            }

            // Held through every await below and released at the end whichever branch ran. If
            // clearing the selection raises this handler again, the held lock makes that call
            // return.
            _lockInputs = true;

            // While a transfer runs, the tap is treated as empty and only the selection is
            // cleared.
            var item = EnableGui ? e.SelectedItem as TransFerDetails : null;
            if (item != null && item.IsSupported)
            {
                //parameter was located, was saved and is unsent, send will now have changed, so need to show the ok icon.
                if (item.IsSaved && item.ExtraInformation == TransferDataItem.Parameter)
                {
                    // Remembered so SaveEditedParameterFile can write the edited set back into
                    // this row when the page reappears.
                    _fileSelected = item;

                    // Rebuilds drive details from the row's compressed bytes for the parameter
                    // editor.
                    var myDrive = _paramHelp.GetDriveFromBytes(item.CompressedFileBytes);

                    await Navigation.PushAsync(new DriveParameterListMenu(myDrive, item.FileName));
                }
                else if (item.IsSaved && item.ExtraInformation == TransferDataItem.PLC)
                {

                    if (_myPLCDetails != null)
                    {
                        // Firmware is shown with two decimals after dividing by 100, so 123
                        // becomes 1.23. A LockFlag of 1 reads as locked and any other value as
                        // unlocked.
                        var message = string.Format(Resource.ManageParameter_PLC_popup_1 + "\r\n" +
                                                    Resource.ManageParameter_PLC_popup_2,
                            string.Format("{0:0.00}", _myPLCDetails.FirmWare / 100.0),
                            _myPLCDetails.LockFlag == 1 ? Resource.Generic_Locked : Resource.Generic_Unlocked
                        );
                        await DisplayAlert(Resource.ManageParameter_PLC_Details, message, Resource.Generic_OkString);
                    }
                }
                else if (item.IsSaved && item.ExtraInformation == TransferDataItem.Scope)
                {
                }
                else if (!item.IsSaved && item.CompressedFileBytes != null)
                {
                    // Data read from the drive but not yet saved must be saved first, and the row
                    // is left unchanged.
                    await DisplayAlert(Resource.Generic_ErrorString, Resource.Transfer_SaveBeforeEditWarning,
                        Resource.Generic_OkString);
                }
                else
                {
                    // Rows without data pick a file. The save icon is then cleared whether or not
                    // a file was chosen.
                    if (item.ExtraInformation == TransferDataItem.Parameter)
                    {
                        await SelectFile_Parameter(item);
                    }
                    else if (item.ExtraInformation == TransferDataItem.PLC && _drive.SupportsPLC)
                    {
                        await SelectFile_PLC(item);
                    }

                    item.SaveButtonImage = "";
                    RedrawList();
                }
            }

            ((ListView) sender).SelectedItem = null;

            //allow another cell to be selected, even if nothing has been done last time.
            _lockInputs = false;
        }


        // Save the contents of the current file - used for edited parameters files
        private async void Save_Button_Clicked(object sender, EventArgs e)
        {
            // Shares _lockInputs with row taps and menu actions, so a save waiting on its dialog
            // blocks them.
            if (_lockInputs) return;
            _lockInputs = true;
            if ((sender as ImageButton)?.CommandParameter != null)
            {
                var btn = (ImageButton) sender;
                foreach (Master_ListView_Item menuItem in MenuItems)
                {
                    var item = (TransFerDetails) menuItem;
                    // CommandParameter is cast to TransferDataItem, so it must hold that enum
                    // value. Only rows of that kind that have bytes are saved.
                    if (item.CompressedFileBytes != null && item.ExtraInformation == (TransferDataItem) btn.CommandParameter)
                    {
                        //do same logic as in the driveparameterlist, the content type will be needed to save drive specific items.
                        var fileHelp = new fileHelper();

                        FileTypeEnum fileType = FileTypeEnum.Parameter;

                        // The name starts from the drive's file name. For example, "Drive1"
                        // becomes "Drive1_PLC" for a PLC row, and a parameter row keeps "Drive1".
                        var fileName = _drive.FileName;
                        switch (item.ExtraInformation)
                        {
                            case TransferDataItem.Scope:
                                fileType = FileTypeEnum.Scope;
                                fileName += "_Scope";
                                break;

                            case TransferDataItem.PLC:
                                fileType = FileTypeEnum.PLC;
                                fileName += "_PLC";
                                break;
                        }

                        // An empty result means nothing was stored, and the row is left as it was.
                        var proceed = await fileHelp.SaveFile(fileName,
                            item.CompressedFileBytes, this, fileType, false);
                        if (string.IsNullOrEmpty(proceed))
                        {
                            continue;
                        }

                        // update the screen.
                        item.FileName = proceed;
                        // The confirm icon and IsSaved true mean a later row tap opens the saved
                        // data instead of warning.
                        item.SaveButtonImage = "confirm.png";
                        item.IsSaved = true;
                        RedrawList();
                    }
                }
            }

            _lockInputs = false;
        }

        /// <summary>
        /// Nulling first makes the list rebuild its cells from current row values. Assigning the
        /// same collection again would not be a change to the bindable property.
        /// </summary>
        private void RedrawList()
        {
            DataFiles.ItemsSource = null;
            DataFiles.ItemsSource = MenuItems;
        }

        /// <summary>
        /// Reset the parameters to default or clear the PLC program
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnClear_or_Default(object sender, EventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;
            // Declared outside the loop. If no row matches, it ends up holding the last row
            // visited, and that row's save icon is cleared too.
            TransFerDetails item = null;
            if ((sender as MenuItem)?.CommandParameter != null)
            {
                var menuCommand = (MenuItem) sender;
                foreach (Master_ListView_Item itemValue in MenuItems)
                {
                    item = (TransFerDetails) itemValue;
                    if (item.ExtraInformation == (TransferDataItem) menuCommand.CommandParameter)
                    {
                        if (item.ExtraInformation == TransferDataItem.Parameter)
                        {
                            // When the drive has user defaults, the user chooses which set to
                            // apply, and cancelling changes nothing. Otherwise factory defaults
                            // are applied directly.
                            if (_drive.HasUserDefaultValues)
                            {
                                var setting = await DisplayActionSheet(Resource.ParameterListMenu_Setting,
                                    Resource.Generic_CancelString, null,
                                    Resource.ParameterListMenu_FactoryDefaultDrive,
                                    Resource.ParameterListMenu_UserDefaultDrive
                                );

                                if (setting == Resource.ParameterListMenu_FactoryDefaultDrive)
                                {
                                    // The helper returns the drive to keep, which replaces _drive.
                                    _drive = await _paramHelp.SetDriveToDefault(_drive, this);
                                }
                                else if (setting == Resource.ParameterListMenu_UserDefaultDrive)
                                {
                                    _drive = await _paramHelp.SetDriveToUserDefault(_drive, this);
                                }
                            }
                            else
                            {
                                _drive = await _paramHelp.SetDriveToDefault(_drive, this);
                            }
                        }

                        else if (item.ExtraInformation == TransferDataItem.PLC)
                        {
                            if (_drive.SupportsPLC)
                            {
                                // Erase PLC program, but ensure that a PLC System is fitted.

                                OptiBusMessage gage =
                                    new OptiBusMessageBuilder().VersionInformationMessage_Optistick();
                                // The Optistick is asked for its version to learn its lock state.
                                // Any reply other than OptiStick_Version_reply leaves isLocked
                                // true, so the erase is refused.
                                OptiBusMessage reply = await App.CommsConnection.SendAndReceiveMessage(gage);
                                bool isLocked = true;

                                if (reply is OptiStick_Version_reply get) isLocked = get.IsLocked;

                                if (isLocked)
                                {
                                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(),
                                        string.Format(Resource.Generic_OptiStickMustBeUnlocked,
                                            BrandingStrings.OptistickSmartName_short),
                                        Resource.Generic_OkString);
                                }
                                else
                                {
                                    var isSuccessful = await _myPLCHelper.ErasePLCProgram(_drive.Address);
                                    if (isSuccessful)
                                    {
                                        await DisplayAlert(Resource.Generic_Success_string.ToUpper(),
                                            Resource.drive_PLCProgramCleared, Resource.Generic_OkString);
                                        // The drive flag, the header and the row are all reset to
                                        // the no-program state.
                                        _drive.HasPLCProgram = false;
                                        driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
                                        item.FileName = Resource.OptiStick_FileTransfer_NoFileSelected;
                                        item.Status = ProgessBarInlineTransferStatus.InActive;
                                    }
                                    else
                                    {
                                        await DisplayAlert(Resource.Generic_ErrorString.ToUpper(),
                                            Resource.drive_PLCProgramNotCleared, Resource.Generic_OkString);
                                        item.Status = ProgessBarInlineTransferStatus.Failure;
                                    }
                                }
                            }
                        }

                        // Only the first matching row is handled.
                        break;
                    }
                }

                if (item != null)
                {
                    item.SaveButtonImage = "";
                }

                RedrawList();
            }

            _lockInputs = false;
        }


        /// <summary>
        /// New file selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnSelectNew(object sender, EventArgs e)
        {
            if (_lockInputs) return;
            // Same guard as the other handlers, released at the end.
            _lockInputs = true;
            if ((sender as MenuItem)?.CommandParameter != null)
            {
                MenuItem menuCommand = (MenuItem) sender;
                TransFerDetails selectedItem = null;
                foreach (Master_ListView_Item menuItem in MenuItems)
                {
                    var item = (TransFerDetails) menuItem;
                    if (item.ExtraInformation == (TransferDataItem) menuCommand.CommandParameter)
                    {
                        // Picks a file for the matching row, and for PLC only when the drive
                        // supports it. A cancelled pick still clears the save icon below.
                        if (item.ExtraInformation == TransferDataItem.Parameter)
                        {
                            await SelectFile_Parameter(item);
                        }
                        else if (item.ExtraInformation == TransferDataItem.PLC && _drive.SupportsPLC)
                        {
                            await SelectFile_PLC(item);
                        }

                        selectedItem = item;
                        break;
                    }
                }


                if (selectedItem != null)
                {
                    selectedItem.SaveButtonImage = "";
                }
                

                RedrawList();
            }

            _lockInputs = false;
        }


        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Classes

        /// <summary>
        /// Row model for the two direction choices. OptionsListView_ItemSelected reads SendToDrive
        /// to pick the direction.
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
        /// Row model for one transfer kind. It holds the chosen or read data as compressed bytes,
        /// plus whether that data is stored in a file.
        /// </summary>
        private class TransFerDetails : Master_ListView_Item
        {
            private string _fileName;
            private string _titleText;

            public TransFerDetails() : base(false)
            {
                HasNavigation = false;
            }

            /// <summary>
            /// Both setters rebuild Primary_Text from the title and the file name. For example,
            /// "PLC" and "x" give "PLC &lt;br/&gt;&lt;i&gt;x&lt;/i&gt;", and a null part is joined
            /// as empty.
            /// </summary>
            public string TitleText
            {
                get => _titleText;
                set
                {
                    _titleText = value;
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
            /// <summary>
            /// True once the bytes came from or were written to a stored file, and false for data
            /// read from the drive but not yet saved. DataFiles_ItemSelected branches on it.
            /// </summary>
            public bool IsSaved { get; set; }

            public ImageSource SaveButtonImage { get; set; }
            public byte[] CompressedFileBytes { get; set; }
            public string MenuItemClearOrDefault { get; set; }
            public string MenuItemSelect { get; set; }
            public bool IsSupported { get; set; }
        }


        #endregion
    }
}
