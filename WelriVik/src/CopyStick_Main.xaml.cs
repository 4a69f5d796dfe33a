/*
 * Moves parameter data sets and a PLC program between a connected stick and files on the phone,
 * one list row per data set. The constructor builds the rows (E and P always, V and PLC only when
 * the app's features allow) and routes each progress event from StickContents to the row whose
 * TargetType matches. The two transfer tiles share one tap handler: download reads every set in
 * one call and marks each row, and upload writes each row's set from the stick read or from a
 * chosen file. Read data must be saved before it can be opened for editing. An edited result comes
 * back through the static SaveEditedFile, which a one-shot timer in OnAppearing picks up. The
 * lockInputs flag drops taps that arrive while an earlier one is still awaiting.
 */
using WelriVik.Globalisation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelriVik.Communications;
using WelriVik.CopyStick;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Screens;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CopyStickMain : ContentPage
    {
        /// <summary>
        /// Set while a tile tap or a list selection is being handled, so that a second tap arriving
        /// during that handler's awaits returns at once; it is cleared at the end of those handlers
        /// and again in OnAppearing.
        /// </summary>
        bool lockInputs = false;
        public static string ClearText = Resource.Transfer_Clear;
        public static string SelectText = Resource.Transfer_Select;
        /// <summary>
        /// Turned on with true around transfers and off with false in OnDisappearing.
        /// </summary>
        LockPreventHelper PreventLock = new LockPreventHelper();
        /// <summary>
        /// Static and rebuilt by every constructor, so a new page replaces the rows of an earlier
        /// one. Rows are found everywhere by TargetType, so each type appears at most once.
        /// </summary>
        public static BleFileDetailsCollection OptiStickFileList;
        /// <summary>
        /// Set from App.CommsConnection in the constructor, like btDevice. Its Name is the base of
        /// the default file names given to collected data.
        /// </summary>
        private Connection blueToothDevice;

        // The stick's stored data sets, read and written through its IConnectionStorage.
        private readonly CopyStick_MainCS StickContents = new CopyStick_MainCS();

        // Helpers
        public OptiBusMessageBuilder builder = new OptiBusMessageBuilder();
        Parameter_Helper ParameterHelper = new Parameter_Helper();
        fileHelper FileHelper = new fileHelper();

        /// <summary>
        /// When true, OnDisappearing detaches the page's content and forces a garbage collection.
        /// </summary>
        private bool TriggerCollector = false;


        //Prompt Dialogs
        Acr.UserDialogs.PromptConfig UserPromptConfig;

        /// <summary>
        /// Builds the rows before InitializeComponent and wires them to the list view after it. The
        /// list's order is the display order and the order in which reads and uploads visit the
        /// rows.
        /// </summary>
        public CopyStickMain()
        {
            // Used to save the edited file
            SaveEditedFile = new Tuple<string, byte[]>("", null);

            //push some text to port on back button
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, WelriVik.Globalisation.Resource.generic_back);
            
            // Both fields hold the same connection. btDevice is the one tested for lock state and
            // disconnected on restart.
            btDevice = blueToothDevice = App.CommsConnection;

            // SaveEditedFile is static, so clearing it here drops any edit left over from an
            // earlier page instance; the first OnAppearing timer then finds nothing to save.
            SaveEditedFile = null;

            OptiStickFileList = new BleFileDetailsCollection
            {
                new BleFileDetails()
                {
                    // Detail starts as the no-file text. UploadDataToStick compares Detail with
                    // this text to tell that a row has nothing to send.
                    Title = Resource.OptiStick_FileType_E_Param,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStickEDriveDataSet),
                    IconSource_1 = "Composite_Setting.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                },
                new BleFileDetails()
                {
                    Title = Resource.OptiStick_FileType_P_Param,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStickPDriveDataSet),
                    IconSource_1 = "Composite_Setting.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                }
            };

            // The V-drive set and PLC entries appear only when the app's features say they are
            // supported.
            if(App.Features.Supports_Eco == true)
            {
                // The V-drive row is only added when Supports_Eco is true. Without it, progress
                // events for that set find no row and change nothing.
                OptiStickFileList.Add(new BleFileDetails()
                {
                    Title = Resource.OptiStick_FileType_V_Param,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStickVDriveDataSet),
                    IconSource_1 = "Composite_Setting.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                });
            }



            if (App.Features.Supports_PLC == true)
            {
                // The PLC row is only added when Supports_PLC is true. Without it, PLC progress
                // events find no row and change nothing.
                OptiStickFileList.Add(new BleFileDetails()
                {
                    Title = Resource.OptiStick_FileType_PLC_PV,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStickPvDrivePLC),
                    IconSource_1 = "Composite_PLC.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                });

            }

            // Creates FileListView and the other named controls, so every use of them must come
            // after this call.
            InitializeComponent();



            TapGestureRecognizer tapGest;

            foreach (var item in OptiStickFileList)
            {
                // Each row keeps a reference to the list view that shows it.
                item.MyListView = FileListView;
            }

            // Each event carries (done, total) and is routed by data set type. For example, an
            // E-drive event (30, 120) sets the E row's bar to 30 of 120.
            StickContents.EDriveProgress += (done, total) => ShowProgress(typeof(CopyStickEDriveDataSet), done, total);
            StickContents.PDriveProgress += (done, total) => ShowProgress(typeof(CopyStickPDriveDataSet), done, total);
            StickContents.VDriveProgress += (done, total) => ShowProgress(typeof(CopyStickVDriveDataSet), done, total);
            StickContents.PLCProgress += (done, total) => ShowProgress(typeof(CopyStickPvDrivePLC), done, total);

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Title = Resource.ScreenTitle_OptiStick_Main.ToUpper();


            RelativeLayout_ParameterSet.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;

            // File Data
            Label_DataFiles.Text = Resource.NFC_DataFiles;
            Label_DataFiles.TextColor = App.CompanyColour.DarkOnLight.Text;
            Label_DataFiles.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_DataFiles.HorizontalTextAlignment = TextAlignment.Start;

            Bar_DataFiles.Color = Bar_DataFiles.BackgroundColor = App.CompanyColour.DarkOnLight.Text;


            
            // Transfer options

            TransferToPhone.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text ="<html><body>"+Resource.Optistick_transferFromStick+"</body></html>",
                TargetType = typeof(OptiBusMessageReply),
                HasNavigation = false,
                IconSource_1 = "Composite_BT.png",
                IconSource_2 = "Composite_Transfer_Left.png",
                IconSource_3 = "Composite_Stick.png"
            };

            // TargetType on the two tiles is only a tag: OnOptionSelected compares it to choose
            // between download (OptiBusMessageReply) and upload
            // (OptiBus_Set_ParameterMessageReply).
            TransferToDrive.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = "<html><body>" + Resource.Optistick_transferToStick + "</body></html>",
                TargetType = typeof(OptiBus_Set_ParameterMessageReply),
                HasNavigation = false,
                IconSource_1 = "Composite_BT.png",
                IconSource_2 = "Composite_Transfer_Right.png",
                IconSource_3 = "Composite_Stick.png"
            };

            // One recogniser serves both tiles; the handler tells them apart by the tile's
            // BindingContext.
            tapGest = new TapGestureRecognizer();
            tapGest.Tapped += OnOptionSelected;
            TransferToPhone.GestureRecognizers.Add(tapGest);
            TransferToDrive.GestureRecognizers.Add(tapGest);


            // Toolbar options
            toolBarButton_ChangeName.Icon = (FileImageSource)"pencil.png";
            toolBarButton_Update.Icon = (FileImageSource)"icon_settings.png";

            // Setup header
            driveHeaderControl.SetupDriveHeader(null,this.btDevice);

        }
        private async void ToolBarButton_ChangeName_Clicked(object sender, EventArgs e)
        {
            // Mode 0 with empty text asks the stick for its current name; mode 1 below writes a
            // new one.
            OptiBusMessage nameMessage = builder.BluetoothName_Optistick(0, "");
            nameMessage = await App.CommsConnection.SendAndReceiveMessage(nameMessage);
            int maxNameLength = 20;
            string stickName = string.Empty;

            if (nameMessage is OptiStick_BluetoothNameMessageReply nameReply)
            {
                // Trailing whitespace is dropped before the name is shown. A name that trims to
                // nothing takes the error branch below, as does a reply of any other type.
                stickName = nameReply.getName().TrimEnd();
                maxNameLength = nameReply.getNameLen;

            }

            if (stickName != string.Empty)
            {
                UserPromptConfig = new Acr.UserDialogs.PromptConfig();

                UserPromptConfig.SetCancelText(Resource.Generic_CancelString);
                UserPromptConfig.SetOkText(Resource.Generic_Commit_string);
                UserPromptConfig.SetMessage(Resource.OptiStick_EnterNewOptiStickName);
                UserPromptConfig.SetTitle(Resource.OptiStick_ChangeOptiStickName);
                UserPromptConfig.SetInputMode(Acr.UserDialogs.InputType.Default);
                UserPromptConfig.SetText(stickName);
                // Input is capped at the length the stick reported in its reply.
                UserPromptConfig.SetMaxLength(maxNameLength);

                var result = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(UserPromptConfig);

                if (result.Ok)
                {
                    stickName = result.Text;

                    nameMessage = builder.BluetoothName_Optistick(1, stickName);
                    nameMessage = await App.CommsConnection.SendAndReceiveMessage(nameMessage);

                    if (nameMessage is OptiStick_BluetoothNameMessageReply renameReply)
                    {
                        stickName = renameReply.getName();
                    }

                    // After a rename the user is asked whether to restart. On No, the page stays
                    // connected and unchanged.
                    if (await DisplayAlert(Resource.OptiStick_ChangeOptiStickName.ToUpper(), Resource.OptiStick_EnterNewOptiStickName_Restart, Resource.Generic_Yes_string, Resource.Generic_No_string))
                    {
                        Acr.UserDialogs.ProgressDialogConfig pdc = new Acr.UserDialogs.ProgressDialogConfig();
                        pdc.SetTitle(Resource.Generic_Restarting);
                        var progress = Acr.UserDialogs.UserDialogs.Instance.Progress(pdc);

                        // Unsubscribing before the disconnect keeps that deliberate disconnect
                        // from being handled as a lost connection.
                        App.OnConnectionToStickLost -= App_ConnectionToStickLost;

                        // Only a BLEDevice connection is disconnected here; for other connection
                        // types the wait and pop still run.
                        if (btDevice is BLEDevice stick) await stick.Disconnect();

                        // A fixed 5 s wait while the progress dialog shows, before it is closed
                        // and the page pops.
                        await Task.Delay(5000);

                        progress.Dispose();
                        await App.PopToSessionRoot(this);
                    }
                }
            }
            else
            {
                // Reached when the name read failed or came back empty after trimming.
                await DisplayAlert(Resource.Generic_ErrorString, Resource.Generic_operationFailed, Resource.Generic_OkString);
            }
        }
        private async void ToolBarButton_Update_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OptiStick_Update());
        }
        protected override void OnAppearing()
        {
            // Paired with the unsubscribe and ForwardProgress(false) in OnDisappearing, so each
            // appearance adds exactly one handler.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            StickContents.ForwardProgress(true);

            base.OnAppearing();

            driveHeaderControl.InitialiseActionListeners();
            // Re-enables every row, including after returning from the editor or the update page.
            ScreenSelectionsIsEnabled(true);

            // The check needs at least two pages on the stack; the page below this one sits at
            // Count - 2, which is index 1 when the stack holds three pages.
            if (Device.RuntimePlatform == "iOS")
            {
                // If navigating to this page from the menu merge menu stacks (so back button only takes us to bluetooth screen)
                if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 2] is Bluetooth_Connect)
                {
                    // Removing the Bluetooth_Connect page beneath this one makes back skip it.
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                }
            }
            // For saving a new file after parameter editing
            Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
            {
                if (SaveEditedFile != null)
                {
                    // Cleared right after the save starts, so a later appearance does not save the
                    // same edit again.
                    SaveEditedParameterFile(SaveEditedFile.Item1, SaveEditedFile.Item2);
                    SaveEditedFile = null;
                }
                return false; // false stops the timer
            });

            // Releases any lock left from a handler that navigated away before finishing.
            lockInputs = false;
        }

        /// <summary>
        /// Receives a file that has been edited and overwrites the previous version with the edited version.
        /// </summary>
        private async Task SaveEditedParameterFile(string FileName, byte[] FileContents)
        {

            // SaveFile returns the stored name, or null or empty when nothing was saved; in that
            // case no row changes.
            var savedName = await FileHelper.SaveFile(FileName, FileContents, this, FileTypeEnum.Parameter);

            if (!string.IsNullOrEmpty(savedName))
            {
                foreach (var file in OptiStickFileList)
                {
                    // ItemSelected is the row whose editor was last opened, so the edited set goes
                    // back to that row.
                    if (ItemSelected.TargetType == file.TargetType)
                    {
                        // Keeping the parsed set in Drive makes a later upload send it directly
                        // instead of reading the file again.
                        file.Drive = ParameterHelper.GetDriveFromBytes(FileContents);
                        file.Detail = savedName;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// The event may be raised off the UI thread, so handling is marshalled to the main thread
        /// before App.HandleConnectionLost touches navigation.
        /// </summary>
        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
                return;
            });
        }

        /// <summary>
        /// Set in FileList_ItemSelected just before the parameter editor opens;
        /// SaveEditedParameterFile uses it to find the row that receives the saved edit.
        /// </summary>
        BleFileDetails ItemSelected;

        /// <summary>
        /// Handles both transfer tiles. It locks input, disables the list, dims the tapped tile,
        /// clears every row's bar, runs the chosen transfer to completion, then restores opacity,
        /// the list and the lock.
        /// </summary>
        private async void OnOptionSelected(object sender, EventArgs e)
        {
            if (lockInputs)
                return;
            lockInputs = true;

            FileListView.IsEnabled = false;

            PreventLock.PreventLock(true);

            if (sender is Master_ListView_Item_Frame selectedItem)
            {
                selectedItem.Opacity = 0.25;
                if (selectedItem.BindingContext is Master_ListView_Item item)
                {
                    // Clear Progress
                    foreach (var file in OptiStickFileList)
                    {
                        // Every row's bar is reset first, so bars from an earlier transfer do not
                        // mix with the new one.
                        file.Progress = 0;
                        file.Status = ProgessBarInlineTransferStatus.InActive;
                    }

                    if (item.TargetType == typeof(OptiBusMessageReply))
                    {
                        // Collect the files from the tool
                        if (blueToothDevice != null)
                            await CollectDataFromStick(blueToothDevice.Name);
                    }
                    else if (item.TargetType == typeof(OptiBus_Set_ParameterMessageReply))
                    {
                        // Upload the selected files to the tool
                        await UploadDataToStick();
                    }
                }

                // Opacity is restored whether or not the binding context matched.
                selectedItem.Opacity = 1;
            }
            FileListView.IsEnabled = true;

            PreventLock.PreventLock(true);
            lockInputs = false;
        }
        private Connection btDevice;

        /// <summary>
        /// Writes every loaded parameter set and the PLC program to the stick in list order. It
        /// first asks whether the stick is locked and stops with an alert if so. Once any write
        /// reports a lock, the remaining rows are marked failed without being written. Any
        /// exception aborts the remaining rows and shows a transfer failure.
        /// </summary>
        private async Task UploadDataToStick()
        {

            string selectedFileName = null;
            TransferStatus TransferResult = TransferStatus.Success;
            bool TargetLocked = false;

            PLC_helper PLC_help = new PLC_helper();

            try
            {

                // Check target is not protected
                var FirmwareVersionMessage = builder.VersionInformationMessage_Optistick();

                bool StickLocked = false;

                try
                {
                    // A version reply carries the lock flag. Any other reply, or an exception
                    // swallowed below, leaves StickLocked false and the upload goes ahead.
                    if (await App.CommsConnection.SendAndReceiveMessage(FirmwareVersionMessage) is OptiStick_Version_reply ResultResults)
                    {
                        StickLocked = ResultResults.IsLocked;
                    }
                }
                catch { }

                if (StickLocked)
                {
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_OptiStickMustBeUnlocked, Resource.Generic_OkString);

                    // The early return skips the per-row loop, so no row's bar changes.
                    ScreenSelectionsIsEnabled(true);
                    return;
                }



                foreach (var item in OptiStickFileList)
                {
                    // Parameter rows. The PLC row is handled by the separate block below in the
                    // same pass.
                    if (item.TargetType == typeof(CopyStickEDriveDataSet) || item.TargetType == typeof(CopyStickPDriveDataSet) || item.TargetType == typeof(CopyStickVDriveDataSet))
                    {

                        var currentTransfer = item;

                        // Check if a file has been loaded
                        if (currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoFileSelected
                            || currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoData
                            || currentTransfer.Detail == Resource.Generic_DriveNotSupported)
                        {
                            // Rows showing no file, no data or an unsupported drive are skipped
                            // and left inactive. This covers a row where the user picked the
                            // no-file entry in the selection list.
                            TransferResult = TransferStatus.NoData;
                            selectedFileName = null;
                            currentTransfer.Status = ProgessBarInlineTransferStatus.InActive;
                            currentTransfer.Progress = 0;
                            continue;
                        }

                        // Set once an earlier row's write reported a lock; later rows are not
                        // attempted.
                        if (TargetLocked)
                        {
                            TransferResult = TransferStatus.TargetLocked;
                            //Increase indicator to visualise failure
                            if (currentTransfer.Progress == 0 || currentTransfer.Detail == Resource.Transfer_Failure)
                                currentTransfer.EndRange = currentTransfer.Progress = 1;

                            currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;

                            continue;
                        }


                        // After a download, Detail holds the not-saved text and Drive holds the
                        // read set, so that set is sent. After a file pick, Drive is null and the
                        // file named in Detail is read and parsed.
                        TransferResult = TransferStatus.Success;

                        // For a loaded file, Detail holds the file name that the set is read from.
                        selectedFileName = currentTransfer.Detail;

                        // The set read from the stick, or else the chosen file's, goes to this
                        // row's data set through the stick's storage.
                        var DriveD = currentTransfer.Drive ?? ParameterHelper.GetDriveFromBytes(FileHelper.readBytes(selectedFileName));
                        // Only the field for this row's set is filled, so each call carries one
                        // data set.
                        var dataToWrite = new OptistickFileBytes();
                        if (item.TargetType == typeof(CopyStickEDriveDataSet))
                            dataToWrite.EDrive = DriveD;
                        if (item.TargetType == typeof(CopyStickPDriveDataSet))
                            dataToWrite.PDrive = DriveD;
                        if (item.TargetType == typeof(CopyStickVDriveDataSet))
                            dataToWrite.VDrive = DriveD;

                        TransferResult = await WriteToStick(currentTransfer, dataToWrite);
                        // OR-ing keeps the lock sticky: once true, it stays true for every later
                        // row and triggers the alert after the loop.
                        TargetLocked |= TransferResult == TransferStatus.TargetLocked;

                        // Progress is set to 0 just before the check, so the bar always ends at 1
                        // of 1 and shows full in the colour the switch below picks.
                        currentTransfer.EndRange = 100;
                        currentTransfer.Status = ProgessBarInlineTransferStatus.Active;
                        currentTransfer.Progress = 0;
                        currentTransfer.IsProgressEnabled = true;

                        if (currentTransfer.Progress == 0)
                            currentTransfer.EndRange = currentTransfer.Progress = 1;

                        // Results not listed here leave the row Active.
                        switch (TransferResult)
                        {
                            case TransferStatus.FailureCommunications:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                                break;
                            case TransferStatus.Success:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.Success;
                                break;
                            case TransferStatus.NoData:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.InActive;
                                break;
                            case TransferStatus.TargetLocked:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                                break;
                        }

                    }
                    // =========================================================================================================================================================================================================================================================================

                    if (item.TargetType == typeof(CopyStickPvDrivePLC))
                    {
                        var currentTransfer = item;

                        TransferResult = TransferStatus.Success;

                        // Check if a file has been loaded
                        if (currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoFileSelected || currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoData)
                        {
                            TransferResult = TransferStatus.NoData;
                            selectedFileName = null;
                            currentTransfer.Status = ProgessBarInlineTransferStatus.InActive;
                            currentTransfer.Progress = 0;
                        }
                        else if (TargetLocked)
                        {
                            TransferResult = TransferStatus.TargetLocked;
                            //Increase indicator to visualise failure
                            if (currentTransfer.Progress == 0 || currentTransfer.Detail == Resource.Transfer_Failure)
                                currentTransfer.EndRange = currentTransfer.Progress = 1;

                            currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                        }
                        else
                        {
                            selectedFileName = currentTransfer.Detail;

                            // The program read from the stick, or else the chosen file's program
                            byte[] DataBytes = currentTransfer.PLCBytes ?? PLC_help.OpenPLCFile(selectedFileName).PLCProgramBytes;

                            TransferResult = await WriteToStick(currentTransfer, new OptistickFileBytes { PLCBytes = DataBytes });
                            TargetLocked |= TransferResult == TransferStatus.TargetLocked;
                        }


                        // As for parameter rows, the bar is always left at 1 of 1 in the result's
                        // colour.
                        currentTransfer.EndRange = 100;
                        currentTransfer.Status = ProgessBarInlineTransferStatus.Active;
                        currentTransfer.Progress = 0;
                        currentTransfer.IsProgressEnabled = true;

                        if (currentTransfer.Progress == 0)
                            currentTransfer.EndRange = currentTransfer.Progress = 1;

                        switch (TransferResult)
                        {
                            case TransferStatus.FailureCommunications:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                                break;
                            case TransferStatus.NoData:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.InActive;
                                break;
                            case TransferStatus.Success:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.Success;
                                break;
                            case TransferStatus.TargetLocked:
                                currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                                break;
                        }

                    }



                }


                // Global Fail
                if (TargetLocked)
                {
                    // A single alert after all rows, however many were refused for the lock.
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_OptiStickMustBeUnlocked, Resource.Generic_OkString);
                }

            }
            catch
            {

                // Reached when, for example, a chosen file cannot be read; rows not yet visited
                // keep their cleared bars.
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Transfer_Failure, Resource.Generic_OkString);
            }

            // Re-enables the rows on both the normal path and the failure path.
            ScreenSelectionsIsEnabled(true);
        }
        /// <summary>
        /// Writes one row's set through the stick's storage, showing its progress on the row. A
        /// write that fails while the stick's status byte says locked was refused for the lock.
        /// </summary>
        private async Task<TransferStatus> WriteToStick(BleFileDetails currentTransfer, OptistickFileBytes dataToWrite)
        {
            // The bar is set active at 0 before the write, so progress events during the write
            // have a visible bar to fill.
            currentTransfer.Status = ProgessBarInlineTransferStatus.Active;
            currentTransfer.Progress = 0;
            currentTransfer.IsProgressEnabled = true;

            // SetOptistickContents reports success as true.
            if (await StickContents.SetOptistickContents(dataToWrite))
                return TransferStatus.Success;

            // A failed write counts as a lock only when the connection is an OptistickSmart that
            // reports IsLocked; otherwise it is a communications failure.
            return (btDevice as OptistickSmart)?.IsLocked == true ? TransferStatus.TargetLocked : TransferStatus.FailureCommunications;
        }

        /// <summary>
        /// Shows a transfer's progress on the row of its data set, at once when on the main thread
        /// so that it never lands after the transfer's result.
        /// </summary>
        private void ShowProgress(Type dataSet, int currentValue, int total)
        {
            // Updates every row for the data set, setting the bar to currentValue of total.
            void Show()
            {
                foreach (var file in OptiStickFileList.Where(f => f.TargetType == dataSet))
                {
                    file.Status = ProgessBarInlineTransferStatus.Active;
                    file.IsProgressEnabled = true;
                    file.EndRange = total;
                    file.Progress = currentValue;
                }
            }

            // Progress raised on the main thread is shown immediately, keeping it ahead of the
            // result that is set afterwards. From other threads it is queued to the main thread.
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(Show);
            else
                Show();
        }

        /// <summary>
        /// The default name is first set from the connection name, then replaced on success by the
        /// drive's own file name plus the parameter extension.
        /// </summary>
        private void CollectDataSetFromStick(string fileName, BleFileDetails currentTransfer, string extension, DriveDetails drive, TransferStatus status)
        {
            currentTransfer.DefaultFileName = fileName;
            // Drive is stored whatever the status. A null drive leaves the row without data, so
            // HasData stays false and no save icon appears.
            currentTransfer.Drive = drive;
            ShowReadResult(currentTransfer, status);

            if (status == TransferStatus.Success)
                currentTransfer.DefaultFileName = drive.FileName + extension;
        }

        private void CollectPLCFromStick(string fileName, BleFileDetails currentTransfer, string extension, byte[] program, TransferStatus status)
        {
            currentTransfer.DefaultFileName = fileName;
            currentTransfer.PLCBytes = program;
            // Resets the title, which ShowSelectionList also does for this row.
            currentTransfer.Title = Resource.OptiStick_FileType_PLC_PV;
            ShowReadResult(currentTransfer, status);
        }

        /// <summary>
        /// Shows how a data set's read went; data read but not yet saved says so. A bar that never
        /// advanced is shown full (1 of 1) in the colour of the result.
        /// </summary>
        private void ShowReadResult(BleFileDetails currentTransfer, TransferStatus status)
        {
            // A bar that never advanced becomes 1 of 1; a bar that moved, say 40 of 120, is left
            // as it is.
            if (currentTransfer.Progress == 0)
                currentTransfer.Progress = currentTransfer.EndRange = 1;

            // On Success, Detail becomes the not-saved text rather than the no-file or no-data
            // text, so an upload right after a read sends the read data.
            switch (status)
            {
                case TransferStatus.FailureCommunications:
                    currentTransfer.Detail = Resource.Transfer_Failure;
                    currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                    break;
                case TransferStatus.FailureDecode:
                    currentTransfer.Detail = Resource.Transfer_Failure_Decode;
                    currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                    break;
                case TransferStatus.NoData:
                    currentTransfer.Detail = Resource.OptiStick_FileTransfer_NoData;
                    currentTransfer.Status = ProgessBarInlineTransferStatus.InActive;
                    break;
                case TransferStatus.Success:
                    currentTransfer.Status = ProgessBarInlineTransferStatus.Success;
                    currentTransfer.Detail = Resource.Transfer_DataNotSaved;
                    break;
                case TransferStatus.DriveNotSupported:
                    currentTransfer.Detail = Resource.Generic_DriveNotSupported;
                    currentTransfer.Status = ProgessBarInlineTransferStatus.Failure;
                    break;
            }
        }

        /// <summary>Holds a data set read from the stick, or loaded for editing.</summary>
        private static bool HasData(BleFileDetails item)
        {
            // A row has data only after a read stored a drive or program; picking a file or
            // clearing the row sets both back to null.
            return item.Drive != null || item.PLCBytes != null;
        }

        /// <summary>
        /// Reads all data sets from the stick and shows each row's result. Rows with data get a
        /// save icon, and the list is redrawn after each row so results appear one at a time.
        /// </summary>
        private async Task CollectDataFromStick(string fileName)
        {
            // Save icons and saved marks are cleared first so none shows for data from an earlier read
            // while the new read is running, and data read again is saved before it is edited.
            foreach (var file in OptiStickFileList)
            {
                file.SaveButtonImage = "";
                file.IsSaved = false;
            }

            // Redraws so the cleared icons show before the read starts.
            RedrawList();

            // Every data set is read in one pass through the stick's storage; each row then shows its own.
            var contents = await StickContents.GetOptistickContents();

            // Iterate through the file list grabing the data required and saving it in the return container
            foreach (var file in OptiStickFileList)
            {
                try // Incase of failed read
                {

                    // Scrolls each row into view as its result is shown.
                    FileListView.ScrollTo(file, ScrollToPosition.MakeVisible, true);

                    file.SaveButtonImage = "";
                    if (file.TargetType == typeof(CopyStickEDriveDataSet))
                    {

                        // The default name is the connection name joined by an underscore to the
                        // branded E-drive name; a successful read then replaces it with the
                        // drive's own name.
                        CollectDataSetFromStick(fileName + "_" + BrandingStrings.E_DriveName, file, Cmn_Resource.fileEx_Parameter, contents.EDrive, contents.EDriveStatus);
                    }

                    if (file.TargetType == typeof(CopyStickPDriveDataSet))
                    {

                        CollectDataSetFromStick(fileName + "_" + BrandingStrings.P_DriveName, file, Cmn_Resource.fileEx_Parameter, contents.PDrive, contents.PDriveStatus);
                    }

                    if (file.TargetType == typeof(CopyStickVDriveDataSet))
                    {

                        CollectDataSetFromStick(fileName + "_" + BrandingStrings.Eco_DriveName, file, Cmn_Resource.fileEx_Parameter, contents.VDrive, contents.VDriveStatus);
                    }

                    if (file.TargetType == typeof(CopyStickPvDrivePLC))
                    {
                        // The PLC default name is the bare connection name, with no drive suffix.
                        CollectPLCFromStick(fileName, file, Cmn_Resource.fileEx_PLC, contents.PLCBytes, contents.PlcStatus);
                    }



                    // Only a successful read leaves data, and the save icon appears only then.
                    if (HasData(file))
                    {
                        // The save icon appears only for rows holding data; Save_Button_Clicked
                        // looks for exactly those rows.
                        file.SaveButtonImage = "floppy.png";
                    }

                    RedrawList();

                }
                catch { }
            }



            RedrawList();

            // Re-enables the rows after the read.
            ScreenSelectionsIsEnabled(true);
        }
        /// <summary>
        /// Selecting a row opens saved parameter data in the editor, warns if the row's data is not
        /// yet saved, and otherwise offers saved files to choose from.
        /// </summary>
        private async void FileList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs)
                return;
            lockInputs = true;

            FileListView.IsEnabled = false;

            ((ListView)sender).SelectedItem = null;

            // If clearing SelectedItem above raises this handler again, that call returns at once
            // because lockInputs is already set. Clearing also lets the same row be selected
            // again.
            if (e.SelectedItem is BleFileDetails item)
            {
                FileSelected = item;

                // The editor is given the saved file named by DefaultFileName, which
                // Save_Button_Clicked sets to the saved name, rather than the in-memory Drive.
                if (HasData(item) && item.IsSaved == true)
                {

                    // Saved PLC data has no editor here; selecting it does nothing.
                    if (item.TargetType != typeof(CopyStickPvDrivePLC))
                    {
                        Parameter_Helper parameterHelper = new Parameter_Helper();

                        var DriveSelected = parameterHelper.GetDriveFromBytes(FileHelper.readBytes(item.DefaultFileName));

                            // Recorded so that a saved edit returns to this row.
                            ItemSelected = item;
                            
                       
                         await Navigation.PushAsync(new DriveParameterListMenu(DriveSelected, item.DefaultFileName));
                    }
                }
                else if (HasData(item) && item.IsSaved == false)
                {
                    // Read data must be saved first, because editing works from the saved file.
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Transfer_SaveBeforeEditWarning, Resource.Generic_OkString);
                }
                else
                {
                    // Rows without read data let the user choose a file.
                    await ShowSelectionList(item);
                }
            }

            FileListView.IsEnabled = true;
            lockInputs = false;
        }

        /// <summary>
        /// Public and static so an edited file name and bytes can be handed back to this page;
        /// cleared after the save started by OnAppearing's timer.
        /// </summary>
        public static Tuple<string, byte[]> SaveEditedFile;
        BleFileDetails FileSelected;

        /// <summary>
        /// Resets every bar, then offers the saved files that fit the row in an action sheet. A
        /// choice other than cancel becomes the row's Detail, and any read data is dropped.
        /// </summary>
        private async Task ShowSelectionList(BleFileDetails item)
        {
            foreach (var file in OptiStickFileList)
            {
                file.Progress = 0;
                file.Status = ProgessBarInlineTransferStatus.InActive;
            }

            item.Status = ProgessBarInlineTransferStatus.InActive;

            // Only parameter files whose decoded type matches the row's drive are offered.
            if (item.TargetType == typeof(CopyStickEDriveDataSet) || item.TargetType == typeof(CopyStickPDriveDataSet) || item.TargetType == typeof(CopyStickVDriveDataSet))
            {
                // Read location for saved files
                var result = FileHelper.GetFiles();


                List<string> FileNames = new List<string>();

                int count = 0;
                // Generate List
                FileNames.Add(Resource.OptiStick_FileTransfer_NoFileSelected);
                foreach (var file in result)
                {
                    // The extension is matched anywhere in the name, not only at its end.
                    if (file.Contains(Cmn_Resource.fileEx_Parameter))
                    {
                        //check if e drive or p drive
                        Optitools_fileType type = CheckFileType(file);

                        if (type == Optitools_fileType.E_Parameters && item.TargetType == typeof(CopyStickEDriveDataSet))
                        {
                            FileNames.Add(file);
                        }
                        else if (type == Optitools_fileType.P_Parameters && item.TargetType == typeof(CopyStickPDriveDataSet))
                        {
                            FileNames.Add(file);
                        }
                        else if (type == Optitools_fileType.V_Parameters && item.TargetType == typeof(CopyStickVDriveDataSet))
                        {
                            FileNames.Add(file);
                        }

                    }

                }


                //Add to List
                string[] FileNamesArray = new string[FileNames.Count];

                // Copies the names into the array in order, with the no-file entry first.
                foreach (var file in FileNames)
                {
                    FileNamesArray[count] = file;
                    count += 1;
                }

                // Returns the chosen text, the cancel text, or null when the sheet is dismissed.
                string action = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, FileNamesArray);

                if (action != Resource.Generic_CancelString && action != null)
                {
                    // User picked a file
                    item.Detail = action;
                    // Dropping Drive and PLCBytes makes a later upload read the chosen file, and
                    // removing the save icon shows nothing is waiting to be saved. Choosing the
                    // first entry sets Detail to the no-file text, so the row is skipped on
                    // upload.
                    item.Drive = null;
                    item.PLCBytes = null;
                    item.SaveButtonImage = "";
                    RedrawList();
                }


            }

            if (item.TargetType == typeof(CopyStickPvDrivePLC))
            {
                // Read location for saved files
                var result = FileHelper.GetFiles();

                List<string> FileNames = new List<string>();

                int count = 0;

                // Generate List
                FileNames.Add(Resource.OptiStick_FileTransfer_NoFileSelected);

                foreach (var file in result)
                {
                    // Every file whose name contains the PLC extension is offered, with no content
                    // check.
                    if (file.Contains(Cmn_Resource.fileEx_PLC))
                    {
                        FileNames.Add(file);
                    }
                }

                //Add to List
                string[] FileNamesArray = new string[FileNames.Count];

                foreach (var file in FileNames)
                {
                    FileNamesArray[count] = file;
                    count += 1;
                }

                string action = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, FileNamesArray);

                if (action != Resource.Generic_CancelString && action != null)
                {
                    // User picked a file
                    item.Detail = action;
                    item.Drive = null;
                    item.PLCBytes = null;
                    item.SaveButtonImage = "";
                    RedrawList();
                }

                // The title is reset whether or not a file was chosen.
                item.Title = Resource.OptiStick_FileType_PLC_PV;
            }

        }
        /// <summary>
        /// Setting ItemsSource to null and back makes the ListView rebuild its cells from the
        /// current row values.
        /// </summary>
        private void RedrawList()
        {
            FileListView.ItemsSource = null;
            FileListView.ItemsSource = OptiStickFileList;
        }

        /// <summary>
        /// Reads the named file, decompresses it, and returns the parameter type recorded in it.
        /// </summary>
        private Optitools_fileType CheckFileType(string fileName)
        {
            fileHelper FilesHelper = new fileHelper();

            var result = FilesHelper.readBytes(fileName);

            var UncompressedResult = ParameterSetFileMethods.DeCompressByteArray(result);

            return ParameterSetFileMethods.GetFileType(UncompressedResult);
        }
        /// <summary>
        /// Undoes what OnAppearing set up: the lock prevention, the header listeners, the
        /// connection-lost handler and the progress forwarding.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // TriggerCollector is false unless set elsewhere, so this teardown is skipped by
            // default.
            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
                GC.Collect();
            }

            PreventLock.PreventLock(false);
            driveHeaderControl.DeinitialiseActionListeners();

            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
            StickContents.ForwardProgress(false);
        }

        /// <summary>
        /// The same flag drives both visibility and enabled state on every row.
        /// </summary>
        private void ScreenSelectionsIsEnabled(bool IsEnabled)
        {
            foreach (var item in OptiStickFileList)
            {
                item.IsVisable = IsEnabled;
                item.IsEnabled = IsEnabled;

            }
        }


        /// <summary>
        /// The button's CommandParameter is the row's data set type. The first row of that type
        /// holding data is compressed and saved, then marked as saved.
        /// </summary>
        private async void Save_Button_Clicked(object sender, EventArgs e)
        {
            if ((sender as Button).CommandParameter != null)
            {
                Button senderButton = (sender as Button);

                foreach (var item in OptiStickFileList)
                {
                    if (HasData(item) && item.TargetType == senderButton.CommandParameter as Type)
                    {
                        fileHelper FileHelper = new fileHelper();

                        FileTypeEnum fileType = (FileTypeEnum.Parameter);
                        string fileEx = Cmn_Resource.fileEx_Parameter;
                        string defaultName = item.DefaultFileName;
                        byte[] fileBytes = null;

                        if (item.TargetType == typeof(CopyStickPvDrivePLC))
                        {
                            // A PLC program is compressed with no drive type and a 0 for firmware,
                            // since the stick's program carries neither.
                            fileType = (FileTypeEnum.PLC);
                            fileEx = Cmn_Resource.fileEx_PLC;
                            // The stick keeps no drive type or firmware with its program.
                            fileBytes = new PLC_helper().CompressPLCToBytes(null, item.PLCBytes.ToList(), 0);
                        }
                        else
                        {
                            // A parameter set is compressed from the Drive read from the stick.
                            fileBytes = ParameterSetFileMethods.CompressParameterListToByteArray(item.Drive);
                        }

                        // An empty or null result means the save did not happen, and the row keeps
                        // its unsaved state.
                        var savedName = await FileHelper.SaveFile(defaultName, fileBytes, this, fileType);

                        if (!string.IsNullOrEmpty(savedName))
                        {
                            // The saved name becomes the file the editor opens, and IsSaved allows
                            // editing; the confirm icon replaces the save icon.
                            item.DefaultFileName = savedName;
                            item.SaveButtonImage = "confirm.png";
                            item.Detail = savedName;
                            item.IsSaved = true;

                            RedrawList();
                        }

                        // Only one row is saved per click.
                        break;
                    }
                }
            }
        }
        //=====================================================================//
        private async void MenuItem_Clicked_Clear(object sender, EventArgs e)
        {
            // CommandParameter carries the row's data set type.
            if ((sender as MenuItem).CommandParameter != null)
            {
                MenuItem senderButton = (sender as MenuItem);
                foreach (var item in OptiStickFileList)
                {
                    // Clear erases the row's data set from the stick (a locked stick refuses),
                    // then empties the row.
                    if (item.TargetType == senderButton.CommandParameter as Type)
                    {
                        // A failed erase leaves the row as it was. The message names the lock when
                        // an OptistickSmart connection reports locked, and a general failure
                        // otherwise.
                        if (!await StickContents.EraseOptistickData(item.TargetType))
                        {
                            await DisplayAlert(Resource.Generic_ErrorString.ToUpper(),
                                (btDevice as OptistickSmart)?.IsLocked == true ? Resource.Generic_OptiStickMustBeUnlocked : Resource.Generic_operationFailed,
                                Resource.Generic_OkString);
                            break;
                        }

                        // Only after a successful erase is the row emptied to the no-file state,
                        // so an upload will skip it.
                        item.Detail = Resource.OptiStick_FileTransfer_NoFileSelected;
                        item.Drive = null;
                        item.PLCBytes = null;
                        item.SaveButtonImage = "";

                        RedrawList();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the same file selection as selecting a row that has no data, for the row whose
        /// type the menu item carries.
        /// </summary>
        private async void MenuItem_Clicked_Select(object sender, EventArgs e)
        {
            if ((sender as MenuItem).CommandParameter != null)
            {
                MenuItem senderButton = (sender as MenuItem);
                foreach (var item in OptiStickFileList)
                {
                    if (item.TargetType == senderButton.CommandParameter as Type)
                    {
                        // Only the first row with that type is offered the list.
                        await ShowSelectionList(item);

                        break;
                    }
                }
            }
        }
    }
}
