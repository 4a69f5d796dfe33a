/*
 * Shows the records read from an NFC stick and lets the user save them to the phone, pick
 * replacement parameter or PLC files, edit a parameter file, rename the stick and start a write
 * back to it. On first appearance it pushes the read page. Each later appearance takes
 * App.NdefDetailsList, keeps references to the config, pairing and drive records, hides the ones
 * the user may not change and binds the rest to the list. Choosing a file fills a record's byte
 * buffers from the file's values and sets WriteRequired, and a write request puts the hidden
 * records back before handing the list to the write page. Edits made on the parameter pages come
 * back through the static SaveEditedFile, which is checked shortly after the page reappears, and
 * one lockInputs flag keeps taps from overlapping while dialogs or navigation are awaited.
 */
using Acr.UserDialogs;
using NLog;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Ndef;
using WelriVik.OptibusMessageHelpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using static Xamarin.Forms.Device;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NFC_Main : ContentPage
    {
        static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so the instance is reachable without a reference to this page; the constructor
        /// replaces it with a new, empty collection each time the page is built.
        /// </summary>
        public static Master_listview_Item_Collection MenuItems;
        /// <summary>
        /// Set in OnAppearing to the same collection as App.NdefDetailsList, so records removed
        /// from it disappear from the list that RedrawList binds.
        /// </summary>
        public static NdefDetailsCollection NdefDetailsList;
        /// <summary>
        /// Set from outside this file. A non-null value means a parameter page has handed back
        /// edited data, which ProcessParameterFileEdit reads from Item2 and then sets back to null;
        /// Item1 is not read here.
        /// </summary>
        public static Tuple<string, byte[]> SaveEditedFile = null;

        private readonly fileHelper _fileHelper = new fileHelper();
        /// <summary>
        /// The record whose parameter file was last opened from the list. ProcessParameterFileEdit
        /// writes the edited bytes into this object, so it must be set before SaveEditedFile is
        /// filled.
        /// </summary>
        private NdefDetails _fileSelected = null;

        /// <summary>
        /// Byte sizes of the parameter buffers for each drive type. Each ushort value takes two
        /// bytes, so 256 bytes hold up to 128 values and 640 bytes hold up to 320 values.
        /// </summary>
        private const int FixedNdefLen_E_Params = 256;
        private const int FixedNdefLen_P_Params = 640;
        private const int FixedNdefLen_V_Params = 640;

        /// <summary>
        /// Tells the first appearance, which must start a read, apart from the later ones, which
        /// show what the read produced.
        /// </summary>
        private bool FirstAppearance = true;
        private Ndef_ConfigDetails item_Ndef_ConfigDetails;
        private Ndef_PairingDetails item_Ndef_PairingDetails;

        private Ndef_Param_VdriveDetails Item_Ndef_VDrive;
        private Ndef_Param_PdriveDetails Item_Ndef_PDrive;
        private Ndef_Param_EdriveDetails Item_Ndef_EDrive;
        private readonly OrientationHelper Oh = new OrientationHelper();
        /// <summary>
        /// Set while a tap handler is awaiting dialogs or navigation, so a second tap is ignored;
        /// OnAppearing clears it on every return to the page.
        /// </summary>
        private bool lockInputs = false;
        private readonly bool TriggerCollector;
        /// <summary>
        /// One recognizer is shared by both transfer frames, and OnOptionSelected tells them apart
        /// by the item bound to the frame that was tapped.
        /// </summary>
        private readonly TapGestureRecognizer tapGesture = new TapGestureRecognizer();
        public NFC_Main()
        {
            // Clears the static edit hand-off and the app-wide record list, so records from an
            // earlier session are never shown or processed before a new read fills them.
            Oh.ForcePortrait();
            
            SaveEditedFile = null;
            App.NdefDetailsList.Clear();
            NFC_Main.MenuItems = new Master_listview_Item_Collection();

            // Must run before any named element from the XAML is used, since those fields are only
            // assigned inside it.
            InitializeComponent();

            toolBarButton_ChangeStickName.IconImageSource = "pencil.png";
            Label_DataFiles.Text = Globalisation.Resource.NFC_DataFiles;
            Label_DataFiles.TextColor = App.CompanyColour.DarkOnLight.Text;
            Label_DataFiles.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_DataFiles.HorizontalTextAlignment = TextAlignment.Start;

            //override standards
            this.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            this.Title = Resource.ScreenTitle_NFC.ToUpper();

            RelativeLayout_ParameterSet.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            Label_DataFiles.Text = Globalisation.Resource.NFC_DataFiles;
            Label_DataFiles.TextColor = App.CompanyColour.DarkOnLight.Text;
            Label_DataFiles.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_DataFiles.HorizontalTextAlignment = TextAlignment.Start;
            Bar_DataFiles.BackgroundColor = App.CompanyColour.DarkOnLight.Text;
            Bar_DataFiles.Color = App.CompanyColour.DarkOnLight.Text;

            _fileSelected = null; ;//set to nothing

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            item_Ndef_PairingDetails = null;

            lockInputs = false;
            // The work runs once, 200 ms later, because the callback returns false; the delay lets
            // the page finish appearing before it navigates or rebinds.
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                // The first time, the read page is pushed. When it pops, OnAppearing runs again
                // and takes the else branch with whatever the read stored in App.NdefDetailsList.
                if (FirstAppearance)
                {
                    FirstAppearance = false;
                    Logger.Info("First appearance, must read from Optistick first");
                    FirstRead();
                }
                else
                {


                    nDefListView.ItemsSource = null;
                    App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Idle);
                    // An empty list means the read produced nothing, so the page closes itself
                    // instead of showing an empty screen.
                    if (App.NdefDetailsList.Count == 0)
                    {
                        Logger.Info("No NFC data read, go back");
                        Navigation.PopAsync();
                    }
                    else
                    {
                        Logger.Debug("NFC data read, display to user");
                        bg_squares.IsVisible = true;
                        OptionsListView.IsVisible = true;
                        RelativeLayout_ParameterSet.IsVisible = true;

                        NdefDetailsList = App.NdefDetailsList;

                        //split up items
                        foreach (NdefDetails it in NdefDetailsList)
                        {
                            if (it is Ndef_ConfigDetails item_ConfigDetails)
                            {
                                item_Ndef_ConfigDetails = item_ConfigDetails;
                            }
                            else if (it is Ndef_Param_VdriveDetails item_VDrive)
                            {
                                Item_Ndef_VDrive = item_VDrive;
                            }
                            else if (it is Ndef_Param_PdriveDetails item_PDrive)
                            {
                                Item_Ndef_PDrive = item_PDrive;
                            }
                            else if (it is Ndef_Param_EdriveDetails item_EDrive)
                            {
                                Item_Ndef_EDrive = item_EDrive;
                            }
                            else if (it is Ndef_PairingDetails item_PairingDetails)
                            {
                                item_Ndef_PairingDetails = item_PairingDetails;
                            }
                        }

                        //remove e/p/v if stick does not support
                        if (!App.Features.Supports_E)
                        {
                            NdefDetailsList.Remove(Item_Ndef_EDrive);
                        }
                        if (!App.Features.Supports_P)
                        {
                            NdefDetailsList.Remove(Item_Ndef_PDrive);
                        }
                        if (!App.Features.Supports_Eco)
                        {
                            NdefDetailsList.Remove(Item_Ndef_VDrive);
                        }

                        //remove support to edit parameters
                        NdefDetailsList.Remove(item_Ndef_ConfigDetails);
                        NdefDetailsList.Remove(item_Ndef_PairingDetails);
                        driveHeaderControl.IsVisible = true;
                        driveHeaderControl.SetupNfcItems(item_Ndef_ConfigDetails, item_Ndef_PairingDetails);
                        driveHeaderControl.InitialiseActionListeners();

                        // Cleared before the shared recognizer is added again, so repeated
                        // appearances do not attach it to the same frame more than once.
                        TransferToStick.GestureRecognizers.Clear();
                        TransferToPhone.GestureRecognizers.Clear();

                        MenuItems.Clear();//clear menu items
                        TransferToPhone.BindingContext = new Master_ListView_Item(true)
                        { Primary_Text = "<html><body>" + string.Format(Resource.Optistick_transferFromStick, BrandingStrings.OptistickSmartName_short_HTML) + "</body></html>", TargetType = typeof(NFC_Read), IconSource_1 = "Composite_NFC.png", IconSource_2 = "Composite_Transfer_Left.png", IconSource_3 = "Composite_Stick.png" };

                        // Visibility uses the whole list and NFC support. Whether the tile
                        // actually leads to a write depends on the filtered count checked below;
                        // with nothing left to write, it is bound to a blank item with no target.
                        TransferToStick.IsVisible = (App.NdefDetailsList.Count > 0 && App.NfcHelper.GetNFC_SupportState() == nfcSupportState.Supported);
                        string allowed = TransferToStick.IsVisible ? "allowed" : "not allowed";
                        Logger.Debug("Transfer to optistick " + allowed);

                        //Consider 0 to NDEF records, NdefDetailsList.Count() -not- App.NdefDetailsList.Count
                        //NdefDetailsList may result in an unnecessary write up to the optistick
                        if (NdefDetailsList.Count > 0)
                        {
                            TransferToStick.BindingContext = new Master_ListView_Item(true) { Primary_Text = string.Format(Resource.Optistick_transferToStick, BrandingStrings.OptistickSmartName_short_HTML), TargetType = typeof(NFC_Write), IconSource_1 = "Composite_NFC.png", IconSource_2 = "Composite_Transfer_Right.png", IconSource_3 = "Composite_Stick.png" };
                            TransferToStick.GestureRecognizers.Add(tapGesture);
                        }
                        else
                        {
                            TransferToStick.BindingContext = new Master_ListView_Item(true)
                            { Primary_Text = "", TargetType = null, IconSource_1 = "", IconSource_2 = "", IconSource_3 = "" };
                        }
                        // Subscribed on every appearance and removed in OnDisappearing, so the
                        // handler stays attached once across navigations.
                        tapGesture.Tapped += OnOptionSelected;
                        TransferToPhone.GestureRecognizers.Add(tapGesture);
                        RedrawList();

                        //check file edit
                        Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
                        {
                            if (NFC_Main.SaveEditedFile != null)
                            {
                                ProcessParameterFileEdit();
                            }
                            return false;
                        });
                    }
                }
                return false;
            });

        }

        /// <summary>
        /// Turns an edited parameter file back into the fixed-size buffers that are written to the
        /// stick, and puts the record back in the list. It relies on _fileSelected being set and on
        /// SaveEditedFile being non-null.
        /// </summary>
        private void ProcessParameterFileEdit()
        {
            Logger.Debug("File has been edited - process");
            //data in SaveEditedFile.Item2 has been written to from the parameter list pages as widgets have been edited
            _fileSelected.CompressedFileBytes = NFC_Main.SaveEditedFile.Item2;//store back into file

            if (_fileSelected is Ndef_ParamSetDetails ParamSet)
            {
                int ParaLen = 0;

                // These checks pick the buffer size from the concrete drive type. For any other
                // parameter-set subtype ParaLen stays 0, so the buffers are empty.
                if (_fileSelected is Ndef_Param_EdriveDetails eDetails)
                {
                    ParamSet = eDetails;
                    ParaLen = FixedNdefLen_E_Params;
                }
                if (_fileSelected is Ndef_Param_PdriveDetails pDetails)
                {
                    ParamSet = pDetails;
                    ParaLen = FixedNdefLen_P_Params;

                }
                if (_fileSelected is Ndef_Param_VdriveDetails vDetails)
                {
                    ParamSet = vDetails;
                    ParaLen = FixedNdefLen_V_Params;
                }

                ParamSet.WriteRequired = true;

                // The values are looked up by ParamSet.Detail, which holds the file name chosen in
                // ShowSelectionList or given by SaveItem.
                TransferValuesToWrite sv = OptistickSmart.GetValuesToWrite(ParamSet.Detail);

                ushort[] writeParamDefaultValuesArray = sv.ParameterValues;
                ushort[] userDefaultValuesArray = sv.UserDefaults;

                // Fresh zeroed buffers are made each time, so values from an earlier file never
                // carry over into unused bytes.
                ParamSet.Parameter_DataLen = ParaLen;
                ParamSet.Parameter_Data = new byte[ParaLen];
                ParamSet.UserDefaultParam_DataLen = ParaLen;
                ParamSet.UserDefaultParam_Data = new byte[ParaLen];

                int i = 0;
                // Each value becomes two bytes in the machine's byte order. On a little-endian
                // device, 0x1234 is stored as 0x34, 0x12, and the value at index k lands at byte
                // 2k. CopyTo throws if there are more than ParaLen/2 values.
                foreach (ushort s in writeParamDefaultValuesArray)
                {
                    byte[] c = BitConverter.GetBytes(s);
                    c.CopyTo(ParamSet.Parameter_Data, i);

                    i += 2;
                }

                // Bits are OR-ed in, so any status bits already set stay set. 0x10 is only added
                // when the file supplies user defaults.
                ParamSet.DataStatus |= 0x01;

                if (userDefaultValuesArray != null)
                {
                    i = 0;
                    foreach (ushort s in userDefaultValuesArray)
                    {
                        byte[] c = BitConverter.GetBytes(s);
                        c.CopyTo(ParamSet.UserDefaultParam_Data, i);

                        i += 2;
                    }

                    ParamSet.DataStatus |= 0x10;
                }

                //update list item
                int j = -1;

                foreach (NdefDetails IT in NdefDetailsList)
                {
                    j++;
                    if (IT is Ndef_ParamSetDetails && IT.nDefEnumerateType == _fileSelected.nDefEnumerateType)
                    {
                        break;
                    }
                }

                if (j > 0)
                {
                    NdefDetailsList[j] = _fileSelected;
                }
            }
            // Cleared so the 1.5 s check on the next appearance does not apply the same edit
            // again.
            NFC_Main.SaveEditedFile = null;

            // The redraw is sent to the main thread because it changes the ListView's ItemsSource.
            Device.InvokeOnMainThreadAsync(() =>
            {
                RedrawList();
            });
        }

        private async Task FirstRead()
        {
            await Navigation.PushAsync(new NFC_Read());
        }

        /// <summary>
        /// Detaches the header listeners that OnAppearing attached and removes the Tapped handler,
        /// so the next OnAppearing can subscribe again without a second copy.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            driveHeaderControl.DeinitialiseActionListeners();

            if (TriggerCollector)
            {
                //clear up
                this.BindingContext = null;
                this.Content = null;
            }
            tapGesture.Tapped -= OnOptionSelected;
        }

        /// <summary>
        /// Handles taps on the two transfer tiles. The bound item's TargetType decides between
        /// starting a new read and preparing a write.
        /// </summary>
        private async void OnOptionSelected(object sender, EventArgs e)
        {
            if (lockInputs)
            {
                return;
            }
            lockInputs = true;
            // A sender that is not a tile, or a tile without a bound item, ends the handler;
            // lockInputs stays set until OnAppearing clears it.
            if (!((sender as Master_ListView_Item_Frame)?.BindingContext is Master_ListView_Item item))
            {
                return;
            }
            if (item.TargetType == typeof(NFC_Read))
            {
                Logger.Info("NFC read requested");
                await Navigation.PushAsync(new NFC_Read());
                // Unbinds the list once the read page has been pushed, so old rows are not shown
                // when the page comes back; OnAppearing then rebinds the list from the new read.
                nDefListView.ItemsSource = null;
            }
            else if (item.TargetType == typeof(NFC_Write))
            {
                Logger.Info("NFC Write Requested");

                //override app ndef List items

                if (!NdefDetailsList.Contains(item_Ndef_ConfigDetails))
                    NdefDetailsList.Add(item_Ndef_ConfigDetails);
                if (!App.Features.Supports_E && !NdefDetailsList.Contains(Item_Ndef_EDrive))
                {
                    NdefDetailsList.Add(Item_Ndef_EDrive);
                }
                if (!App.Features.Supports_P && !NdefDetailsList.Contains(Item_Ndef_PDrive))
                {
                    NdefDetailsList.Add(Item_Ndef_PDrive);
                }
                if (!App.Features.Supports_Eco && !NdefDetailsList.Contains(Item_Ndef_VDrive))
                {
                    NdefDetailsList.Add(Item_Ndef_VDrive);
                }
                // Points the app-wide list at the rebuilt collection, which is what
                // CreateNFCDataFiles and the write page work from.
                App.NdefDetailsList = NdefDetailsList;
                if (App.NfcHelper.GetNFC_SupportState() != nfcSupportState.Supported)
                {
                    Logger.Warn("NFC write is not supported");
                    return;
                }
                else if (App.NfcHelper.CreateNFCDataFiles())
                {
                    await Navigation.PushAsync(new NFC_Write());
                    nDefListView.ItemsSource = null;
                }
                else
                {
                    Logger.Warn(Resource.NFC_FileError);
                    await DisplayAlert(Resource.NFC_Error.ToUpper(), Resource.NFC_FileError, Resource.Generic_OkString);
                }
            }
            lockInputs = false;
        }

        /// <summary>
        /// ItemsSource is set to null first because assigning the same collection again would not
        /// refresh the rows after records inside it changed.
        /// </summary>
        private void RedrawList()
        {
            nDefListView.ItemsSource = null;
            nDefListView.ItemsSource = App.NdefDetailsList;
        }

        /// <summary>
        /// Decides what a row tap does from the record's state. With no bytes, the user picks a
        /// file from the phone. With bytes that are not saved yet, the user is asked to save them.
        /// With a saved file, it is opened.
        /// </summary>
        private async void OnNdefSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs)
            {
                return;
            }
            lockInputs = true;
            if (e.SelectedItem != null)
            {
                // Case order matters: config and PLC records are matched before the general
                // NdefDetails case, which takes every other record, including the drive parameter
                // sets.
                switch (e.SelectedItem)
                {
                    case Ndef_ConfigDetails selectedItem:
                        {
                            //nothing to do here
                            break;
                        }
                    case Ndef_PLC_Details pLCDetails:
                        {
                            if (pLCDetails.CompressedFileBytes != null)
                            {
                                if (pLCDetails.isSaved)
                                {  //it is opened or has been downloaded from optibus
                                    Logger.Info("PLC file opened");
                                    PLC_helper pLC_Helper = new PLC_helper();
                                    {
                                        PLCDetails plcFileInfo = pLC_Helper.OpenPLCFile(pLCDetails.Detail);
                                        if (plcFileInfo != null)
                                        {
                                            // Firmware is shown with two decimals after dividing
                                            // by 100, so a stored 123 appears as "1.23", and a
                                            // LockFlag of 1 shows as locked.
                                            string plcinfo = string.Format(Resource.ManageParameter_PLC_popup_1 + "\r\n" + Resource.ManageParameter_PLC_popup_2,
                                                                                string.Format("{0:0.00}", (double)plcFileInfo.FirmWare / 100),
                                                                                plcFileInfo.LockFlag == 1 ? Resource.Generic_Locked : Resource.Generic_Unlocked);

                                            await DisplayAlert(Resource.ManageParameter_PLC_Details, plcinfo, Resource.Generic_OkString);
                                        }
                                        else
                                        {
                                            Logger.Warn("Failed to Open PLC file");
                                        }
                                    }
                                }
                                else
                                {
                                    Logger.Info("Prompt user to save PLC file");
                                    await SaveItem(pLCDetails); //prompt user to save file
                                }
                            }
                            else
                            {
                                Logger.Info("Select PLC file");
                                await ShowSelectionList(pLCDetails);//select values off phone's list
                            }
                            break;
                        }
                    case NdefDetails selectedItem:
                        {
                            if (selectedItem.CompressedFileBytes != null)
                            {
                                if (selectedItem.isSaved)
                                {  //it is opened or has been downloaded from optibus
                                    Logger.Info("Open parameter file");
                                    _fileSelected = selectedItem;//a bit of a hack!
                                    Parameter_Helper parameter_Helper = new Parameter_Helper();
                                    DriveDetails dd = parameter_Helper.GetDriveFromBytes(selectedItem.CompressedFileBytes);
                                    // The parameter pages opened here are where SaveEditedFile
                                    // gets filled, so _fileSelected is set before navigating.
                                    await Navigation.PushAsync(new DriveParameterListMenu(dd, selectedItem.DefaultFileName));
                                }
                                else
                                {
                                    Logger.Info("Prompt user to save parameter file");
                                    await SaveItem(selectedItem); //prompt user to save file
                                }
                            }
                            else
                            {
                                Logger.Info("Select parameter file");
                                await ShowSelectionList(selectedItem);//select values off phone's list
                            }
                            break;
                        }
                }
                //deselect item
                ((ListView)sender).SelectedItem = null;
            }
            lockInputs = false;
        }

        /// <summary>
        /// Lets the user choose a parameter file for a drive record and turns it into the record's
        /// write buffers. PLC records are passed to GetPlcFiles, and any other record type does
        /// nothing.
        /// </summary>
        private async Task ShowSelectionList(object SelectedItem)
        {
            Ndef_ParamSetDetails ParamSet = null;
            DriveTypeEnum t = DriveTypeEnum.None;
            Optitools_fileType ParaFileType = Optitools_fileType.Other;
            int Para_FixedLen = 0;


            switch (SelectedItem)
            {
                case Ndef_Param_EdriveDetails eDetails:
                    {
                        ParamSet = eDetails;
                        Para_FixedLen = FixedNdefLen_E_Params;
                        t = DriveTypeEnum.Edrive;
                        ParaFileType = Optitools_fileType.E_Parameters;
                        break;
                    }
                case Ndef_Param_PdriveDetails pDetails:
                    {
                        ParamSet = pDetails;
                        Para_FixedLen = FixedNdefLen_P_Params;
                        t = DriveTypeEnum.Pdrive;
                        ParaFileType = Optitools_fileType.P_Parameters;
                        break;

                    }
                case Ndef_Param_VdriveDetails vDetails:
                    {
                        ParamSet = vDetails;
                        Para_FixedLen = FixedNdefLen_V_Params;
                        t = DriveTypeEnum.Vdrive;
                        ParaFileType = Optitools_fileType.V_Parameters;
                        break;

                    }
                case Ndef_PLC_Details plcDetails:
                    {
                        await GetPlcFiles(plcDetails);//get list of plc files
                        return;
                    }
            }
            if (ParamSet != null)
            {
                Logger.Info(string.Format("Select parameter file for {0}", t));

                //get a selection of parameter files
                IEnumerable<string> allFileNames = _fileHelper.GetFiles();

                // The first choice always lets the user clear the record instead of loading a
                // file.
                List<string> newOutput = new List<string>() { Resource.OptiStick_FileTransfer_NoFileSelected };

                ProgressDialogConfig progressDetails = new ProgressDialogConfig()
                {
                    CancelText = Resource.Generic_CancelString
                };
                progressDetails.SetTitle(Resource.generic_loadingString);
                // A progress dialog is shown while the list is filtered, because CheckFileType
                // reads and decompresses every file whose name contains the parameter extension.
                // The ToList-free query runs inside AddRange, so Dispose comes after all files are
                // checked.
                Acr.UserDialogs.IProgressDialog progress = Acr.UserDialogs.UserDialogs.Instance.Progress(progressDetails);
                // Files are kept only if their name contains the parameter extension and their
                // decompressed content is of the type that matches this drive, so E, P and V files
                // are never mixed.
                newOutput.AddRange(allFileNames
                        .Where(s => s.Contains(Cmn_Resource.fileEx_Parameter))
                        .Select(s => new { s, fileType = CheckFileType(s) })
                        .Where(a => a.fileType == ParaFileType)
                        .Select(a => a.s)
                    );

                progress.Dispose();

                // DisplayActionSheet returns the cancel text, or null when dismissed, and in both
                // cases the record is left unchanged.
                string result1 = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, newOutput.ToArray());

                if (result1 != null && result1 != Resource.Generic_CancelString)
                {
                    ParamSet.Detail = result1;

                    // These detail strings mark a transfer that produced no usable data. The
                    // record is given a zeroed buffer one byte longer than the fixed size, its
                    // status is cleared and it is not marked for writing.
                    if (ParamSet.Detail == Resource.OptiStick_FileTransfer_NoData || ParamSet.Detail == Resource.Transfer_Failure || ParamSet.Detail == Resource.OptiStick_FileTransfer_DataError)
                    {
                        //do not allow these detail to be selected
                        ParamSet.Parameter_DataLen = Para_FixedLen;
                        ParamSet.Parameter_Data = new byte[ParamSet.Parameter_DataLen + 1];
                        ParamSet.DataStatus = 0;
                        ParamSet.WriteRequired = false;
                        Logger.Warn("Cannot select this file " + result1);
                    }
                    else if (ParamSet.Detail == Resource.OptiStick_FileTransfer_NoFileSelected)
                    {
                        Logger.Debug("Clear parameter item");
                        ClearParameterItem(ParamSet);
                    }
                    else
                    {//Get values and create write bytes

                        Logger.Info("Selcted " + result1 + " parameter file");
                        ParamSet.WriteRequired = true;

                        // Same conversion as in ProcessParameterFileEdit: values from the chosen
                        // file become two bytes each in zeroed buffers of the fixed size for this
                        // drive.
                        TransferValuesToWrite sv = OptistickSmart.GetValuesToWrite(ParamSet.Detail);

                        ushort[] writeParamDefaultValuesArray = sv.ParameterValues;
                        ushort[] userDefaultValuesArray = sv.UserDefaults;

                        ParamSet.Parameter_DataLen = Para_FixedLen;
                        ParamSet.Parameter_Data = new byte[Para_FixedLen];
                        ParamSet.UserDefaultParam_DataLen = Para_FixedLen;
                        ParamSet.UserDefaultParam_Data = new byte[Para_FixedLen];

                        int i = 0;
                        foreach (ushort s in writeParamDefaultValuesArray)
                        {
                            byte[] c = BitConverter.GetBytes(s);
                            c.CopyTo(ParamSet.Parameter_Data, i);

                            i += 2;
                        }

                        ParamSet.DataStatus |= 0x01;



                        if (userDefaultValuesArray != null)
                        {
                            i = 0;
                            foreach (ushort s in userDefaultValuesArray)
                            {

                                byte[] c = BitConverter.GetBytes(s);
                                c.CopyTo(ParamSet.UserDefaultParam_Data, i);

                                i += 2;
                            }

                            ParamSet.DataStatus |= 0x10;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Lets the user choose a PLC file from the phone and turns it into the byte layout stored
        /// in the PLC record. Files are filtered only by the PLC extension in their name.
        /// </summary>
        private async Task GetPlcFiles(Ndef_PLC_Details item_PLC_Details)
        {
            //get a selection of plc files
            IEnumerable<string> allFileNames = _fileHelper.GetFiles();

            List<string> newOutput = new List<string>() { Resource.OptiStick_FileTransfer_NoFileSelected };

            ProgressDialogConfig progressDetails = new ProgressDialogConfig()
            {
                CancelText = Resource.Generic_CancelString
            };
            progressDetails.SetTitle(Resource.generic_loadingString);
            Acr.UserDialogs.IProgressDialog progress = Acr.UserDialogs.UserDialogs.Instance.Progress(progressDetails);
            newOutput.AddRange(allFileNames.Where(s => s.Contains(Cmn_Resource.fileEx_PLC)));

            progress.Dispose();

            string result1 = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, newOutput.ToArray());

            // Cancelling or dismissing leaves the record as it was; choosing the first entry
            // clears it instead.
            if (result1 != null && result1 != Resource.Generic_CancelString && result1 != Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                Logger.Info("Selcted " + result1 + " plc file");
                item_PLC_Details.WriteRequired = true;
                item_PLC_Details.Detail = result1;

                PLC_helper pLC_Helper = new PLC_helper();
                {
                    // The program is read using both the chosen file name and the record's current
                    // bytes. Of the values that come out, only the data array is used here.
                    pLC_Helper.DecriptionPlcProgram(
                        pLC_Helper.ReadPlcFromFile(result1, item_PLC_Details.CompressedFileBytes),
                            out string part_no,
                            out string optistick_type,
                            out byte[] data,
                            out int version,
                            out int flag,
                            out string lockHardware,
                            out int control_length);

                    byte[] newData = new byte[data.Length];
                    // byte swap into format used OProg
                    for (int i = 0; i < data.Length; i = i + 2)
                    {
                        newData[i] = data[i + 1];
                        newData[i + 1] = data[i];
                    }
                    
                    // The swapped program is placed after 68 leading bytes that stay zero.
                    // DataStatus is assigned outright, replacing any earlier bits.
                    item_PLC_Details.PLC_Data = new byte[newData.Length + 68];
                    newData.CopyTo(item_PLC_Details.PLC_Data, 68);
                    item_PLC_Details.DataStatus = 0x0C;

                } 
            }
            else if (result1 == Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                Logger.Debug("Clear PLC item");
                ClearPlcItem(item_PLC_Details);
            }
        }
        /// <summary>
        /// Reads a file and returns the type found in its decompressed content. A file that cannot
        /// be read counts as Other, which never matches a parameter type, so it drops out of the
        /// selection list.
        /// </summary>
        private Optitools_fileType CheckFileType(string fileName)
        {
            var helper = new fileHelper();
            var bytes = helper.readBytes(fileName);
            if (bytes == null)
            {
                return Optitools_fileType.Other;
            }
            var file = ParameterSetFileMethods.DeCompressByteArray(bytes);
            return ParameterSetFileMethods.GetFileType(file);
        }

        /// <summary>
        /// The button's CommandParameter carries the record type. Only the first record of that
        /// type that has bytes is saved.
        /// </summary>
        private async void Save_Button_Clicked(object sender, EventArgs e)
        {
            if ((sender as ImageButton)?.CommandParameter is nDefTypeEnum type)
            {//should only have a def file, ie .txt or .odv file
                Logger.Info("Save file data");
                ImageButton button = (ImageButton)sender;

                foreach (NdefDetails item in App.NdefDetailsList)
                {
                    if (item.CompressedFileBytes != null && item.nDefEnumerateType == type)
                    {//ONLY ONE FILE TO SAVE, TAKE FIRST ANSWER!!
                        await SaveItem(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Saves a record's compressed bytes to the phone. On success the record is marked as
        /// saved, so the next tap on it opens the file instead of asking to save again.
        /// </summary>
        private async Task SaveItem(NdefDetails item)
        {

            //save file
            fileHelper helper = new fileHelper();
            FileTypeEnum fileType = FileTypeEnum.Parameter;
            if (item.nDefEnumerateType == nDefTypeEnum.PLC_drive)
            {
                Logger.Debug("Saving PLC file");
                fileType = FileTypeEnum.PLC;
                // The suffix is written into DefaultFileName before saving, so it stays on the
                // record even if the save returns no name.
                item.DefaultFileName = item.DefaultFileName.Trim() + "_PLC";
            }
            else
            {
                Logger.Debug("Saving parameter file");
            }
            string Saved_Filename = await helper.SaveFile(item.DefaultFileName.Trim(), item.CompressedFileBytes, this, fileType, false);

            // An empty or null name from SaveFile is the only sign of failure, and in that case
            // the record is left as not saved.
            if (string.IsNullOrEmpty(Saved_Filename))
            {
                Logger.Warn("Save FAILED");
            }
            else
            {
                item.DefaultFileName = Saved_Filename;
                item.SaveButtonImage = "confirm.png";
                item.Detail = Saved_Filename;
                item.isSaved = true;
                RedrawList();
            }
        }
        /// <summary>
        /// Clears the first record whose type matches the menu item's parameter. The record then
        /// shows the no-file text, has no bytes and is marked for writing with empty buffers.
        /// </summary>
        private void MenuItem_Clear_Clicked(object sender, EventArgs e)
        {
            if ((sender as MenuItem)?.CommandParameter == null)
            {
                return;
            }
            foreach (NdefDetails item in App.NdefDetailsList)
            {
                if (item.nDefEnumerateType == (nDefTypeEnum)((MenuItem)sender).CommandParameter)
                {

                    item.Detail = Resource.OptiStick_FileTransfer_NoFileSelected;
                    item.CompressedFileBytes = null;
                    item.SaveButtonImage = "";

                    switch (item)
                    {
                        case Ndef_ParamSetDetails selectedItem:
                            ClearParameterItem(selectedItem);
                            break;
                        case Ndef_PLC_Details selectedItem:
                            ClearPlcItem(selectedItem);
                            break;
                    }
                    RedrawList();
                    break;
                }
            }
        }
        
        /// <summary>
        /// Marks the PLC record for writing with no program data and zero status, so the write
        /// sends it as empty.
        /// </summary>
        private void ClearPlcItem(Ndef_PLC_Details ndefPLC)
        {
            ndefPLC.WriteRequired = true;
            ndefPLC.PLC_Data = null;
            ndefPLC.DataStatus = 0;
        }
        /// <summary>
        /// Drops all three parameter buffers and marks the record for writing; DataStatus is left
        /// as it is.
        /// </summary>
        private void ClearParameterItem(Ndef_ParamSetDetails ndefItem)
        {
            ndefItem.WriteRequired = true;
            ndefItem.Parameter_Data = null;
            ndefItem.UserDefaultParam_Data = null;
            ndefItem.GroupZero_Data = null;
        }


        /// <summary>
        /// Opens the file selection for the first record whose type matches the menu item's
        /// parameter.
        /// </summary>
        private async void MenuItem_Select_Clicked(object sender, EventArgs e)
        {
            if ((sender as MenuItem)?.CommandParameter == null)
            {
                return;
            }
            foreach (NdefDetails item in App.NdefDetailsList)
            {
                if (item.nDefEnumerateType == (nDefTypeEnum)((MenuItem)sender).CommandParameter)
                {
                    await ShowSelectionList(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Asks for a new stick name of at most 20 characters, starting from the current name. Only
        /// a non-empty, all-ASCII answer is kept; cancelling returns null and changes nothing.
        /// </summary>
        private async void toolBarButton_ChangeStickName_Clicked(object sender, EventArgs e)
        {
            string result = await DisplayPromptAsync(string.Format(Resource.OptiStick_ChangeOptiStickName, BrandingStrings.OptistickSmartName_short),
                                                        string.Format(Resource.OptiStick_EnterNewOptiStickName, BrandingStrings.OptistickSmartName_short),
                                                        Resource.Generic_Confirm_string,
                                                        Resource.Generic_CancelString,
                                                        item_Ndef_ConfigDetails.CopyStickName.Trim(),
                                                        20,
                                                        Keyboard.Text,
                                                        item_Ndef_ConfigDetails.CopyStickName.Trim());
            if (!string.IsNullOrEmpty(result) && OptistickSmart.IsAllCharactersAscii(result))
            {
                Logger.Info("Optistick name changed via NFC");
                // Setting WriteRequired makes the config record part of the next write, and the
                // header control is refreshed so it shows the new name.
                item_Ndef_ConfigDetails.CopyStickName = result;
                item_Ndef_ConfigDetails.WriteRequired = true;
                driveHeaderControl.SetupNfcItems(item_Ndef_ConfigDetails, item_Ndef_PairingDetails);
            }
        }
    }
}
