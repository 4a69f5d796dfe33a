using WelriVik.Globalisation;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class OptiStick_Main : ContentPage
    {
        bool lockInputs = false;
        public static string ClearText = Resource.Transfer_Clear;
        public static string SelectText = Resource.Transfer_Select;
        LockPreventHelper PreventLock = new LockPreventHelper();
        public static BLE_FileDetails_Collection OptiStickFileList;
        private IDevice blueToothDevice;

        // Helpers
        public OptiBusMessageBuilder builder = new OptiBusMessageBuilder();
        Parameter_Helper ParameterHelper = new Parameter_Helper();
        fileHelper FileHelper = new fileHelper();

        private bool TriggerCollector = false;


        //Prompt Dialogs
        Acr.UserDialogs.PromptConfig UserPromptConfig;

        public OptiStick_Main(BTDevice btDevice)
        {
            // Used to save the edited file
            SaveEditedFile = new Tuple<string, byte[]>("", null);

            //push some text to port on back button
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, WelriVik.Globalisation.Resource.generic_back);
            
            this.btDevice = btDevice;
            blueToothDevice = btDevice.Device;

            // Set to null straight after the empty tuple above; null is what stops the OnAppearing
            // timer from saving.
            SaveEditedFile = null;

            // Static so the XAML can bind to it via x:Static; each new page replaces the list for
            // all bindings.
            OptiStickFileList = new BLE_FileDetails_Collection
            {
                new BLE_FileDetails()
                {
                    Title = Resource.OptiStick_FileType_E_Param,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStick_E_DriveDataSet),
                    IconSource_1 = "Composite_Setting.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                },
                new BLE_FileDetails()
                {
                    Title = Resource.OptiStick_FileType_P_Param,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStick_P_DriveDataSet),
                    IconSource_1 = "Composite_Setting.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                }
            };

            // The V-drive set and PLC entries appear only when the app resource flags say they are
            // supported; Parse throws if a flag is not "true" or "false".
            if(bool.Parse(APP_Resource.Supports_Eco) == true)
            {
                OptiStickFileList.Add(new BLE_FileDetails()
                {
                    Title = Resource.OptiStick_FileType_V_Param,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStick_V_DriveDataSet),
                    IconSource_1 = "Composite_Setting.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                });
            }



            if (bool.Parse(APP_Resource.Supports_PLC) == true)
            {
                OptiStickFileList.Add(new BLE_FileDetails()
                {
                    Title = Resource.OptiStick_FileType_PLC_PV,
                    Detail = Resource.OptiStick_FileTransfer_NoFileSelected,
                    TargetType = typeof(CopyStick_PV_DrivePLC),
                    IconSource_1 = "Composite_PLC.png",
                    IconSource_3 = "Composite_GenDrive.png",
                    HasNavigation = false
                });

            }

            // The list is built before InitializeComponent because the XAML binds FileListView to
            // it while loading.
            InitializeComponent();



            TapGestureRecognizer tapGest;

            // Needs FileListView, so it can only run after InitializeComponent.
            foreach (var item in OptiStickFileList)
            {
                item.MyListView = FileListView;
            }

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

            TransferToDrive.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = "<html><body>" + Resource.Optistick_transferToStick + "</body></html>",
                TargetType = typeof(OptiBus_Set_ParameterMessageReply),
                HasNavigation = false,
                IconSource_1 = "Composite_BT.png",
                IconSource_2 = "Composite_Transfer_Right.png",
                IconSource_3 = "Composite_Stick.png"
            };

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
            // Mode 0 with an empty name reads the stick's current name; mode 1 below writes a new
            // one.
            OptiBusMessage FirmwareVersionMessage = builder.BluetoothName_Optistick(0, "");
            FirmwareVersionMessage = await App.BTComms.SendAndReceiveMessage(FirmwareVersionMessage);
            int MessageLength = 20;
            string FirmwareVersionString = string.Empty;

            if (FirmwareVersionMessage is OptiStick_BluetoothNameMessageReply BluetoothResponse)
            {
                FirmwareVersionString = BluetoothResponse.getName().TrimEnd();
                // The prompt's maximum input length comes from the stick's reported name length
                // and stays 20 if the stick gives no name reply.
                MessageLength = BluetoothResponse.getNameLen;

            }

            // An empty name is treated as a failed read and only shows an error.
            if (FirmwareVersionString != string.Empty)
            {
                UserPromptConfig = new Acr.UserDialogs.PromptConfig();

                UserPromptConfig.SetCancelText(Resource.Generic_CancelString);
                UserPromptConfig.SetOkText(Resource.Generic_Commit_string);
                UserPromptConfig.SetMessage(Resource.OptiStick_EnterNewOptiStickName);
                UserPromptConfig.SetTitle(Resource.OptiStick_ChangeOptiStickName);
                UserPromptConfig.SetInputMode(Acr.UserDialogs.InputType.Default);
                UserPromptConfig.SetText(FirmwareVersionString);
                UserPromptConfig.SetMaxLength(MessageLength);

                var result = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(UserPromptConfig);

                if (result.Ok)
                {
                    FirmwareVersionString = result.Text;

                    FirmwareVersionMessage = builder.BluetoothName_Optistick(1, FirmwareVersionString);
                    FirmwareVersionMessage = await App.BTComms.SendAndReceiveMessage(FirmwareVersionMessage);

                    if (FirmwareVersionMessage is OptiStick_BluetoothNameMessageReply ResultResults)
                    {
                        FirmwareVersionString = ResultResults.getName();
                    }

                    if (await DisplayAlert(Resource.OptiStick_ChangeOptiStickName.ToUpper(), Resource.OptiStick_EnterNewOptiStickName_Restart, Resource.Generic_Yes_string, Resource.Generic_No_string))
                    {
                        Acr.UserDialogs.ProgressDialogConfig pdc = new Acr.UserDialogs.ProgressDialogConfig();
                        pdc.SetTitle(Resource.Generic_Restarting);
                        var progress = Acr.UserDialogs.UserDialogs.Instance.Progress(pdc);

                        // The lost-connection handler is removed before the deliberate disconnect,
                        // so the restart is not handled as a dropped link.
                        App.OnConnectionToStickLost -= App_ConnectionToStickLost;

                        await App.BTAdapter.DisconnectDeviceAsync(btDevice.Device);

                        // Fixed 5 s wait while the stick restarts, before returning to the session
                        // root.
                        await Task.Delay(5000);

                        progress.Dispose();
                        await App.PopToSessionRoot(this);
                    }
                }
            }
            else
            {
                await DisplayAlert(Resource.Generic_ErrorString, Resource.Generic_operationFailed, Resource.Generic_OkString);
            }
        }
        private async void ToolBarButton_Update_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OptiStick_Update(btDevice));
        }
        protected override void OnAppearing()
        {
            // Subscribed on each appearance and removed in OnDisappearing and before a rename
            // restart, so it is attached only while the page is visible.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            base.OnAppearing();

            driveHeaderControl.InitialiseActionListeners();
            ScreenSelectionsIsEnabled(true);

            if (Device.RuntimePlatform == "iOS")
            {
                // If navigating to this page from the menu merge menu stacks (so back button only takes us to bluetooth screen)
                if (Navigation.NavigationStack[Navigation.NavigationStack.Count - 2] is Bluetooth_Connect)
                {
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                }
            }
            // For saving a new file after parameter editing
            Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
            {
                if (SaveEditedFile != null)
                {
                    SaveEditedParameterFile(SaveEditedFile.Item1, SaveEditedFile.Item2);
                }
                return false; // false stops the timer
            });

            lockInputs = false;
        }

        /// <summary>
        /// Receives a file that has been edited and overwrites the previous version with the edited version.
        /// </summary>
        private async Task SaveEditedParameterFile(string FileName, byte[] FileContents)
        {

            var saveSucceded = await FileHelper.SaveFile(FileName, FileContents, this, FileTypeEnum.parameter);

            if (saveSucceded.Item1)
            {
                foreach (var file in OptiStickFileList)
                {
                    // ItemSelected is the item last opened for editing in FileList_ItemSelected;
                    // the saved bytes and name go back to that list entry only.
                    if (ItemSelected.TargetType == file.TargetType)
                    {
                        file.CompressedFileBytes = FileContents;
                        file.Detail = saveSucceded.Item2;
                        return;
                    }
                }
            }

        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
                return;
            });
        }

        BLE_FileDetails ItemSelected;

        private async void OnOptionSelected(object sender, EventArgs e)
        {
            // lockInputs blocks reentry while an async transfer is running, because the event
            // handler is async void and further taps would start another one.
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
                        file.Progress = 0;
                        file.Status = ProgessBar_inline_TransferStatus.InActive;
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

                selectedItem.Opacity = 1;
            }
            FileListView.IsEnabled = true;

            // Passes true again, as at the start; the page only releases the lock in
            // OnDisappearing.
            PreventLock.PreventLock(true);
            lockInputs = false;
        }
        private BTDevice btDevice;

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
                    if (await App.BTComms.SendAndReceiveMessage(FirmwareVersionMessage) is OptiStick_Version_reply ResultResults)
                    {
                        StickLocked = ResultResults.getLockedStatus();
                    }
                }
                catch { }

                if (StickLocked)
                {
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_OptiStickMustBeUnlocked, Resource.Generic_OkString);

                    ScreenSelectionsIsEnabled(true);
                    return;
                }



                foreach (var item in OptiStickFileList)
                {
                    // Parameter sets (E, P, V) and PLC programs take separate paths; each item
                    // matches at most one of the two type checks.
                    if (item.TargetType == typeof(CopyStick_E_DriveDataSet) || item.TargetType == typeof(CopyStick_P_DriveDataSet) || item.TargetType == typeof(CopyStick_V_DriveDataSet))
                    {

                        var currentTransfer = item;

                        // Check if a file has been loaded
                        if (currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoFileSelected
                            || currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoData
                            || currentTransfer.Detail == Resource.Generic_DriveNotSupported)
                        {
                            TransferResult = TransferStatus.NoData;
                            selectedFileName = null;
                            currentTransfer.Status = ProgessBar_inline_TransferStatus.InActive;
                            currentTransfer.Progress = 0;
                            continue;
                        }

                        if (TargetLocked)
                        {
                            TransferResult = TransferStatus.TargetLocked;
                            //Increase indicator to visualise failure
                            if (currentTransfer.Progress == 0 || currentTransfer.Detail == Resource.Transfer_Failure)
                                currentTransfer.EndRange = currentTransfer.Progress = 1;

                            currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;

                            continue;
                        }


                        TransferResult = TransferStatus.Success;

                        // For a loaded file, Detail holds the file name that Create reads from.
                        selectedFileName = currentTransfer.Detail;

                        CopystickTransferArrayFromParamFile InlineMsg = new CopystickTransferArrayFromParamFile();

                        Tuple<DriveDetails, ushort[], ushort[], int, int> FileDataContents = null;

                        // E Param
                        if (item.TargetType == typeof(CopyStick_E_DriveDataSet))
                        {
                            //Decompress the file data here
                            FileDataContents = InlineMsg.Create(selectedFileName, DriveTypeEnum.Edrive, item.CompressedFileBytes);
                        }
                        // P Param
                        if (item.TargetType == typeof(CopyStick_P_DriveDataSet))
                        {
                            //Decompress the file data here
                            FileDataContents = InlineMsg.Create(selectedFileName, DriveTypeEnum.Pdrive, item.CompressedFileBytes);
                        }
                        // V Param
                        if (item.TargetType == typeof(CopyStick_V_DriveDataSet))
                        {
                            //Decompress the file data here
                            FileDataContents = InlineMsg.Create(selectedFileName, DriveTypeEnum.Vdrive, item.CompressedFileBytes);
                        }

                        // Item1 is the drive, Item2 the parameter values, Item3 the definitions
                        // (null when absent), Item4 the array length and Item5 the parameter
                        // count.
                        var DriveD = FileDataContents.Item1;
                        var ParamData_ushort = FileDataContents.Item2;
                        var ParamDef_ushort = FileDataContents.Item3;
                        var arrayLength = FileDataContents.Item4;
                        var TotalParams = FileDataContents.Item5;

                        int byteCount = 0;
                        int MsgIndex = 0;
                        // Reset Errors
                        int ErrorCount;

                        // Define
                        if (ParamDef_ushort != null)
                        {
                            // Two passes are expected, definitions then values, so the bar's range
                            // is twice the parameter count: 50 parameters give EndRange 100.
                            // Progress advances once per message, not once per parameter.
                            currentTransfer.EndRange = TotalParams * 2;
                            currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
                            currentTransfer.Progress = 0;
                            currentTransfer.IsProgressEnabled = true;

                            // Each ushort becomes one byte array; the arrays are joined, then cut
                            // into message-sized payloads, one per write.
                            byte[][] Bytes_Defin = new byte[arrayLength][];

                            byteCount = 0;
                            foreach (var i in ParamDef_ushort)
                            {
                                Bytes_Defin[byteCount] = ParameterHelper.IntToDataArray(i);
                                byteCount += 1;
                            }

                            List<byte[]> DefaultDataBytesToSend = ParameterHelper.SplitByteArrayIntoMessageData(ParameterHelper.CombineByteArray(Bytes_Defin));

                            ErrorCount = 0;
                            MsgIndex = 0;

                            // Download all messages
                            while (MsgIndex < DefaultDataBytesToSend.Count && ErrorCount < 5)
                            {
                                OptiBusMessage ResultMessage = null;

                                if (DriveD.DriveType == DriveTypeEnum.Edrive)
                                {
                                    // Definition blocks go out at indices from 100 upward and
                                    // value blocks from 0, so the stick can tell the two streams
                                    // apart: the third definition message is index 102.
                                    ResultMessage = builder.ParameterSetWrite_E_Optistick(MsgIndex + 100, DefaultDataBytesToSend[MsgIndex]);
                                }

                                if (DriveD.DriveType == DriveTypeEnum.Pdrive)
                                {
                                    ResultMessage = builder.ParameterSetWrite_P_Optistick(MsgIndex + 100, DefaultDataBytesToSend[MsgIndex]);
                                }

                                if (DriveD.DriveType == DriveTypeEnum.Vdrive)
                                {
                                    ResultMessage = builder.ParameterSetWrite_V_Optistick(MsgIndex + 100, DefaultDataBytesToSend[MsgIndex]);
                                }


                                ResultMessage = await App.BTComms.SendAndReceiveMessage(ResultMessage);

                                if (ResultMessage is OptiBusErrorMessageReply failed)
                                {
                                    int ErrorCode = failed.GetErrorCode();

                                    // Indicate error and prepare to retransmit
                                    if (ErrorCode == 11)
                                    {
                                        currentTransfer.Progress += 1;
                                        MsgIndex += 1;
                                        ErrorCount = 0;
                                    }
                                    else if (ErrorCode == 5)
                                    {
                                        TransferResult = TransferStatus.TargetLocked;
                                        TargetLocked = true;
                                        break;
                                    }
                                    else if (ErrorCode == 249)
                                    {
                                        await Task.Delay(50);
                                    }
                                }
                                else if (ResultMessage is OptiBusParameterBulkWriteMessageReply CheckResult)
                                {
                                    // The reply only counts if its index echoes the one sent
                                    // (MsgIndex + 100 for definitions); a reply for a different
                                    // index is treated as a failed attempt and the same message is
                                    // resent.
                                    if (CheckResult.getIndex() == (MsgIndex + 100))
                                    {
                                        currentTransfer.Progress += 1;
                                        MsgIndex += 1;
                                        ErrorCount = 0;
                                    }
                                }

                                // Runs after every reply, including the ones that advanced; those
                                // had just reset the count to zero, so it ends at 1 and the next
                                // message starts with one attempt used.
                                ErrorCount += 1;

                            }

                            if (ErrorCount >= 5)
                            {
                                TransferResult = TransferStatus.FailureComms;
                            }
                        }
                        else
                        {
                            // With no definition block only the value pass runs, so the range is
                            // the parameter count alone.
                            currentTransfer.EndRange = TotalParams;
                            currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
                            currentTransfer.Progress = 0;
                            currentTransfer.IsProgressEnabled = true;
                        }

                        // Values are only sent if the definition pass neither hit a lock nor ran
                        // out of retries.
                        if (TransferResult != TransferStatus.TargetLocked && TransferResult != TransferStatus.FailureComms)
                        {

                            //Convert the current parameter value data into bytes
                            byte[][] Bytes = new byte[arrayLength][];


                            byteCount = 0;
                            foreach (var i in ParamData_ushort)
                            {
                                Bytes[byteCount] = ParameterHelper.IntToDataArray(i);
                                byteCount += 1;
                            }


                            List<byte[]> DefaultDataBytesToSend = ParameterHelper.SplitByteArrayIntoMessageData(ParameterHelper.CombineByteArray(Bytes));

                            ErrorCount = 0;
                            MsgIndex = 0;

                            // Download all messages
                            while (MsgIndex < DefaultDataBytesToSend.Count && ErrorCount < 5)
                            {
                                OptiBusMessage ResultMessage = null;

                                if (DriveD.DriveType == DriveTypeEnum.Edrive)
                                {
                                    ResultMessage = builder.ParameterSetWrite_E_Optistick(MsgIndex, DefaultDataBytesToSend[MsgIndex]);
                                }

                                if (DriveD.DriveType == DriveTypeEnum.Pdrive)
                                {
                                    ResultMessage = builder.ParameterSetWrite_P_Optistick(MsgIndex, DefaultDataBytesToSend[MsgIndex]);
                                }

                                if (DriveD.DriveType == DriveTypeEnum.Vdrive)
                                {
                                    ResultMessage = builder.ParameterSetWrite_V_Optistick(MsgIndex, DefaultDataBytesToSend[MsgIndex]);
                                }


                                ResultMessage = await App.BTComms.SendAndReceiveMessage(ResultMessage);


                                // Check if valid
                                if (ResultMessage is OptiBusErrorMessageReply failed)
                                {

                                    int ErrorCode = failed.GetErrorCode();

                                    // Indicate error and prepare to retransmit
                                    if (ErrorCode == 11)
                                    {
                                        currentTransfer.Progress += 1;
                                        MsgIndex += 1;
                                        ErrorCount = 0;
                                    }
                                    else if (ErrorCode == 5)
                                    {
                                        TransferResult = TransferStatus.TargetLocked;
                                        TargetLocked = true;
                                        break;
                                    }
                                    else if (ErrorCode == 249)
                                    {
                                        await Task.Delay(50);
                                    }
                                }
                                else if (ResultMessage is OptiBusParameterBulkWriteMessageReply CheckResult)
                                {
                                    if (CheckResult.getIndex() == MsgIndex)
                                    {
                                        currentTransfer.Progress += 1;
                                        MsgIndex += 1;
                                        ErrorCount = 0;
                                    }
                                }

                                ErrorCount += 1;

                            }

                            if (ErrorCount >= 5)
                            {
                                TransferResult = TransferStatus.FailureComms;
                            }

                        }

                        // The bar is reset after the transfer; setting Progress and EndRange to 1
                        // fills it completely, so the colour set by the status below shows as a
                        // full line whatever the outcome.
                        currentTransfer.EndRange = 100;
                        currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
                        currentTransfer.Progress = 0;
                        currentTransfer.IsProgressEnabled = true;

                        MsgIndex = 0;

                        // Always true here because Progress was set to 0 just above.
                        if (currentTransfer.Progress == 0)
                            currentTransfer.EndRange = currentTransfer.Progress = 1;

                        switch (TransferResult)
                        {
                            case TransferStatus.FailureComms:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                                break;
                            case TransferStatus.Success:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.Success;
                                break;
                            case TransferStatus.NoData:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.InActive;
                                break;
                            case TransferStatus.TargetLocked:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                                break;
                        }

                    }
                    // =========================================================================================================================================================================================================================================================================

                    if (item.TargetType == typeof(CopyStick_PV_DrivePLC))
                    {
                        int MsgIndex = 0;


                        var currentTransfer = item;

                        TransferResult = TransferStatus.Success;

                        // Check if a file has been loaded
                        if (currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoFileSelected || currentTransfer.Detail == Resource.OptiStick_FileTransfer_NoData)
                        {
                            TransferResult = TransferStatus.NoData;
                            selectedFileName = null;
                            currentTransfer.Status = ProgessBar_inline_TransferStatus.InActive;
                            currentTransfer.Progress = 0;
                        }
                        else if (TargetLocked)
                        {
                            TransferResult = TransferStatus.TargetLocked;
                            //Increase indicator to visualise failure
                            if (currentTransfer.Progress == 0 || currentTransfer.Detail == Resource.Transfer_Failure)
                                currentTransfer.EndRange = currentTransfer.Progress = 1;

                            currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                        }
                        else
                        {
                            selectedFileName = currentTransfer.Detail;

                            // Read a .oplc file into a byte array
                            byte[] DataBytes = PLC_help.ReadPlcFromFile(selectedFileName, currentTransfer.CompressedFileBytes);

                            // The PLC file is already split into per-message payloads, so the
                            // bar's range is the message count.
                            PLCDetails MsgCombination = PLC_help.getDataBytesForMessages(DataBytes);

                            List<byte[]> DataBytesToSend = MsgCombination.OptibusMessageBytes;

                            // Outputs results to screen
                            currentTransfer.EndRange = DataBytesToSend.Count;
                            currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
                            currentTransfer.Progress = 0;
                            currentTransfer.IsProgressEnabled = true;

                            MsgIndex = 0;

                            int ErrorCount = 0;
                            MsgIndex = 0;

                            // Download all messages
                            while (MsgIndex < DataBytesToSend.Count && ErrorCount < 5)
                            {
                                OptiBusMessage ResultMessage = null;

                                ResultMessage = builder.PLCWrite_P_Optistick(MsgIndex, DataBytesToSend[MsgIndex]);

                                ResultMessage = await App.BTComms.SendAndReceiveMessage(ResultMessage);


                                if (ResultMessage is OptiBusErrorMessageReply failed)
                                {
                                    int ErrorCode = failed.GetErrorCode();

                                    // Indicate error and prepare to retransmit
                                    if (ErrorCode == 11)
                                    {
                                        currentTransfer.Progress += 1;
                                        MsgIndex += 1;
                                        ErrorCount = 0;
                                    }
                                    else if (ErrorCode == 5)
                                    {
                                        TransferResult = TransferStatus.TargetLocked;
                                        TargetLocked = true;
                                        break;
                                    }
                                    else if (ErrorCode == 249)
                                    {
                                        await Task.Delay(50);
                                    }
                                }
                                else if (ResultMessage is OptiBusParameterBulkWriteMessageReply CheckResult)
                                {
                                    if (CheckResult.getIndex() == MsgIndex)
                                    {
                                        currentTransfer.Progress += 1;
                                        MsgIndex += 1;
                                        ErrorCount = 0;
                                    }
                                }

                                ErrorCount += 1;
                            }


                            if (ErrorCount >= 5)
                            {
                                TransferResult = TransferStatus.FailureComms;

                            }

                        }


                        currentTransfer.EndRange = 100;
                        currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
                        currentTransfer.Progress = 0;
                        currentTransfer.IsProgressEnabled = true;

                        if (currentTransfer.Progress == 0)
                            currentTransfer.EndRange = currentTransfer.Progress = 1;

                        switch (TransferResult)
                        {
                            case TransferStatus.FailureComms:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                                break;
                            case TransferStatus.NoData:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.InActive;
                                break;
                            case TransferStatus.Success:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.Success;
                                break;
                            case TransferStatus.TargetLocked:
                                currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                                break;
                        }

                    }



                }


                // Global Fail
                if (TargetLocked)
                {
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_OptiStickMustBeUnlocked, Resource.Generic_OkString);
                }

            }
            catch
            {

                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Transfer_Failure, Resource.Generic_OkString);
            }

            ScreenSelectionsIsEnabled(true);
        }
        private async Task CollectDataSetFromStick(string fileName, BLE_FileDetails currentTransfer, string extension)
        {
            CopyStick_AccessDriveDataSet Collector = null;

            currentTransfer.DefaultFileName = fileName;

            if (currentTransfer.TargetType == typeof(CopyStick_E_DriveDataSet))
            {
                Collector = new CopyStick_E_DriveDataSet();
            }

            if (currentTransfer.TargetType == typeof(CopyStick_P_DriveDataSet))
            {
                Collector = new CopyStick_P_DriveDataSet();
            }

            if (currentTransfer.TargetType == typeof(CopyStick_V_DriveDataSet))
            {
                Collector = new CopyStick_V_DriveDataSet();
            }

            currentTransfer.CompressedFileBytes = await Collector.GetCompressedBytesFromStick(fileName, currentTransfer, extension);
        }
        private async Task CollectPLCFromStick(string fileName, BLE_FileDetails currentTransfer, string extension)
        {

            currentTransfer.DefaultFileName = fileName;

            if (currentTransfer.TargetType == typeof(CopyStick_PV_DrivePLC))
            {

                var Collector = new CopyStick_PV_DrivePLC();

                currentTransfer.CompressedFileBytes = await Collector.SavePLCFromStick(fileName, currentTransfer, extension);
            }
        }
        private async Task CollectDataFromStick(string fileName)
        {
            // Save icons are cleared first so none shows for data from an earlier read while the
            // new read is running.
            foreach (var file in OptiStickFileList)
            {
                file.SaveButtonImage = "";
            }

            RedrawList();

            // Iterate through the file list grabing the data required and saving it in the return container
            foreach (var file in OptiStickFileList)
            {
                // A failed read of one file type is ignored so the other types are still
                // collected.
                try // Incase of failed read
                {

                    FileListView.ScrollTo(file, ScrollToPosition.MakeVisible, true);

                    file.SaveButtonImage = "";
                    if (file.TargetType == typeof(CopyStick_E_DriveDataSet))
                    {

                        await CollectDataSetFromStick(fileName + "_" + Resource.Generic_E_Drive, file, Cmn_Resource.fileEx_Parameter);
                    }

                    if (file.TargetType == typeof(CopyStick_P_DriveDataSet))
                    {

                        await CollectDataSetFromStick(fileName + "_" + Resource.Generic_P_Drive, file, Cmn_Resource.fileEx_Parameter);
                    }

                    if (file.TargetType == typeof(CopyStick_V_DriveDataSet))
                    {

                        await CollectDataSetFromStick(fileName + "_" + Resource.Generic_V_Drive, file, Cmn_Resource.fileEx_Parameter);
                    }

                    if (file.TargetType == typeof(CopyStick_PV_DrivePLC))
                    {
                        await CollectPLCFromStick(fileName, file, Cmn_Resource.fileEx_PLC);
                    }



                    // Only a successful read leaves bytes, and the save icon appears only then.
                    if (file.CompressedFileBytes != null)
                    {
                        file.SaveButtonImage = "floppy.png";
                    }

                    RedrawList();

                }
                catch { }
            }



            RedrawList();

            ScreenSelectionsIsEnabled(true);
        }
        private async void FileList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs)
                return;
            lockInputs = true;

            FileListView.IsEnabled = false;

            ((ListView)sender).SelectedItem = null;

            if (e.SelectedItem is BLE_FileDetails item)
            {
                FileSelected = item;

                // Only saved parameter sets open in the editor, because the editor's result is
                // saved back under that file name. PLC items are not opened.
                if (item.CompressedFileBytes != null && item.IsSaved == true)
                {

                    if (item.TargetType != typeof(CopyStick_PV_DrivePLC))
                    {
                        Parameter_Helper DriveDetailsObtained = new Parameter_Helper();

                        var DriveSelected = DriveDetailsObtained.GetDriveFromBytes(item.CompressedFileBytes);

                            // Remembered so SaveEditedParameterFile knows which entry the edited
                            // file belongs to.
                            ItemSelected = item;
                            
                       
                         await Navigation.PushAsync(new DriveParameterListMenu(DriveSelected, btDevice, item.DefaultFileName));
                    }
                }
                else if (item.CompressedFileBytes != null && item.IsSaved == false)
                {
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Transfer_SaveBeforeEditWarning, Resource.Generic_OkString);
                }
                else
                {
                    await ShowSelectionList(item);
                }
            }

            FileListView.IsEnabled = true;
            lockInputs = false;
        }

        public static Tuple<string, byte[]> SaveEditedFile;
        BLE_FileDetails FileSelected;

        private async Task ShowSelectionList(BLE_FileDetails item)
        {
            foreach (var file in OptiStickFileList)
            {
                file.Progress = 0;
                file.Status = ProgessBar_inline_TransferStatus.InActive;
            }

            item.Status = ProgessBar_inline_TransferStatus.InActive;

            if (item.TargetType == typeof(CopyStick_E_DriveDataSet) || item.TargetType == typeof(CopyStick_P_DriveDataSet) || item.TargetType == typeof(CopyStick_V_DriveDataSet))
            {
                // Read location for saved files
                var result = FileHelper.GetFiles();


                List<string> FileNames = new List<string>();

                int count = 0;
                // Generate List
                FileNames.Add(Resource.OptiStick_FileTransfer_NoFileSelected);
                foreach (var file in result)
                {
                    // Matching is by a substring of the whole name, and each match is then opened
                    // and decompressed to find its drive type.
                    if (file.Contains(Cmn_Resource.fileEx_Parameter))
                    {
                        //check if e drive or p drive
                        Optitools_fileType type = CheckFileType(file);

                        if (type == Optitools_fileType.Edrive_Parameters && item.TargetType == typeof(CopyStick_E_DriveDataSet))
                        {
                            FileNames.Add(file);
                        }
                        else if (type == Optitools_fileType.P_Parameters && item.TargetType == typeof(CopyStick_P_DriveDataSet))
                        {
                            FileNames.Add(file);
                        }
                        else if (type == Optitools_fileType.V_Parameters && item.TargetType == typeof(CopyStick_V_DriveDataSet))
                        {
                            FileNames.Add(file);
                        }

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

                // A cancelled or dismissed sheet returns the cancel text or null and leaves the
                // item unchanged.
                if (action != Resource.Generic_CancelString && action != null)
                {
                    // User picked a file
                    item.Detail = action;
                    // Clearing the bytes means the upload reads the chosen file by name rather
                    // than any data read earlier from the stick.
                    item.CompressedFileBytes = null;
                    item.SaveButtonImage = "";
                    RedrawList();
                }


            }

            if (item.TargetType == typeof(CopyStick_PV_DrivePLC))
            {
                // Read location for saved files
                var result = FileHelper.GetFiles();

                List<string> FileNames = new List<string>();

                int count = 0;

                // Generate List
                FileNames.Add(Resource.OptiStick_FileTransfer_NoFileSelected);

                foreach (var file in result)
                {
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
                    item.CompressedFileBytes = null;
                    item.SaveButtonImage = "";
                    RedrawList();
                }

                item.Title = Resource.OptiStick_FileType_PLC_PV;
            }

        }
        /// <summary>
        /// Resetting ItemsSource forces the ListView to rebuild its cells, since the item changes
        /// made here are not picked up otherwise.
        /// </summary>
        private void RedrawList()
        {
            FileListView.ItemsSource = null;
            FileListView.ItemsSource = OptiStickFileList;
        }

        private Optitools_fileType CheckFileType(string fileName)
        {
            fileHelper FilesHelper = new fileHelper();

            var result = FilesHelper.readBytes(fileName);

            var UncompressedResult = ParameterSetFileMethods.DeCompressByteArray(result);

            return ParameterSetFileMethods.GetFileType(UncompressedResult);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // TriggerCollector is never set in this file, so this block does not run.
            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
                GC.Collect();
            }

            PreventLock.PreventLock(false);
            driveHeaderControl.DeinitialiseActionListeners();

            App.OnConnectionToStickLost -= App_ConnectionToStickLost;


        }

        private void ScreenSelectionsIsEnabled(bool IsEnabled)
        {
            foreach (var item in OptiStickFileList)
            {
                item.IsVisable = IsEnabled;
                item.IsEnabled = IsEnabled;

            }
        }


        private async void Save_Button_Clicked(object sender, EventArgs e)
        {
            if ((sender as Button).CommandParameter != null)
            {
                Button senderButton = (sender as Button);

                foreach (var item in OptiStickFileList)
                {
                    // Matches the row by its TargetType, which the button passes as its
                    // CommandParameter; each type appears once in the list.
                    if (item.CompressedFileBytes != null && item.TargetType == senderButton.CommandParameter as Type)
                    {
                        fileHelper FileHelper = new fileHelper();

                        FileTypeEnum fileType = (FileTypeEnum.parameter);
                        string fileEx = Cmn_Resource.fileEx_Parameter;
                        string defaultName = item.DefaultFileName;

                        // PLC programs save with the PLC file type; everything else saves as a
                        // parameter file.
                        if (item.TargetType == typeof(CopyStick_PV_DrivePLC))
                        {
                            fileType = (FileTypeEnum.PLC);
                            fileEx = Cmn_Resource.fileEx_PLC;
                        }

                        var success = await FileHelper.SaveFile(defaultName, item.CompressedFileBytes, this, fileType);

                        if (success.Item1 == true)
                        {
                            item.DefaultFileName = success.Item2;
                            item.SaveButtonImage = "confirm.png";
                            item.Detail = success.Item2;
                            // IsSaved lets the row be opened for editing.
                            item.IsSaved = true;

                            RedrawList();
                        }

                        break;
                    }
                }
            }
        }
        //=====================================================================//
        private void MenuItem_Clicked_Clear(object sender, EventArgs e)
        {
            if ((sender as MenuItem).CommandParameter != null)
            {
                MenuItem senderButton = (sender as MenuItem);
                foreach (var item in OptiStickFileList)
                {
                    // Clear only acts on rows that hold data read from the stick; a row whose file
                    // was only chosen by name keeps it.
                    if (item.CompressedFileBytes != null && item.TargetType == senderButton.CommandParameter as Type)
                    {
                        item.Detail = Resource.OptiStick_FileTransfer_NoFileSelected;
                        item.CompressedFileBytes = null;
                        item.SaveButtonImage = "";

                        RedrawList();
                        break;
                    }
                }
            }
        }

        private async void MenuItem_Clicked_Select(object sender, EventArgs e)
        {
            if ((sender as MenuItem).CommandParameter != null)
            {
                MenuItem senderButton = (sender as MenuItem);
                foreach (var item in OptiStickFileList)
                {
                    if (item.TargetType == senderButton.CommandParameter as Type)
                    {
                        await ShowSelectionList(item);

                        break;
                    }
                }
            }
        }
    }
}
