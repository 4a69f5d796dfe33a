/*
 * Runs the NFC transfer screen. On its first display it opens the read page. On each later return
 * it splits the shared NDEF list into header items, which driveHeaderControl shows, and data-file
 * rows, which nDefListView shows. The header items are config, pairing, and V-drive when Eco is
 * unsupported. Tapping a row lets the user pick a stored parameter or PLC file, which is decoded
 * into the fixed-size byte blocks the entry carries, or opens a saved entry in the parameter
 * editor. Edits come back through the static SaveEditedFile, which OnAppearing picks up after a
 * delay, and before writing the header items are put back into the list and NFC data files are
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelriVik.Globalisation;
using Acr.UserDialogs;
using WelriVik.Communications;

namespace WelriVik
{
    public partial class NFC_Main : ContentPage
    {
        readonly fileHelper _fileHelper = new fileHelper();
        /// <summary>
        /// Static menu collection, recreated in the constructor and emptied on each return in
        /// OnAppearing.
        /// </summary>
        public static Master_listview_Item_Collection MenuItems;
        /// <summary>
        /// Entry opened for editing in OnNdefSelected; ProcessParameterFileEdit writes the edited
        /// bytes back into this object, so it must be set before SaveEditedFile is acted on.
        /// </summary>
        NdefDetails _fileSelected = null;
        /// <summary>
        /// True until the first OnAppearing timer tick, which sends the user to the read page
        /// instead of building the list.
        /// </summary>
        private bool FirstAppearance = true;
        const int FixedNdefLen_E_Params = 256; // E-Parameters are always 256 bytes long.
        /// <summary>
        /// P- and V-parameter blocks are 640 bytes, room for 320 two-byte values; with the E size
        /// these pick the array length in ShowSelectionList and ProcessParameterFileEdit.
        /// </summary>
        const int FixedNdefLen_P_Params = 640;
        const int FixedNdefLen_V_Params = 640;
        readonly OrientationHelper Oh = new OrientationHelper();
        readonly TapGestureRecognizer tapGesture = new TapGestureRecognizer();
        /// <summary>
        /// Data-file rows after the header items are taken out; OnAppearing sets it from
        /// App.NdefDetailsList, and the write path adds the header items back before handing it to
        /// App again.
        /// </summary>
        public static NdefDetailsCollection NdefDetailsList = null;
        /// <summary>
        /// Header entries taken out of the row list in OnAppearing so driveHeaderControl shows them
        /// instead of nDefListView.
        /// </summary>
        Ndef_ConfigDetails item_Ndef_ConfigDetails = null;
        Ndef_PairingDetails item_Ndef_PairingDetails = null;
        Ndef_Param_VdriveDetails Item_Ndef_VDrive = null;
        /// <summary>
        /// Result of an edit made on another page; only Item2, the new compressed bytes, is read
        /// here, and it is reset to null once applied so each edit is applied once.
        /// </summary>
        public static Tuple<string, byte[]> SaveEditedFile = null;

        /// <summary>
        /// Re-entrancy guard: set while an async tap or selection handler is awaiting, so a second
        /// tap returns at once instead of opening a second dialog or page.
        /// </summary>
        bool lockInputs = false;
        /// <summary>
        /// Being readonly and false, it keeps the cleanup block in OnDisappearing from running.
        /// </summary>
        readonly bool TriggerCollector = false; //Debug Interest

        /// <summary>
        /// Starts each page instance with no pending edit, an empty shared NDEF list and a fresh
        /// menu collection, then applies the company colours and texts; the list is left for the
        /// read page to fill.
        /// </summary>
        public NFC_Main()
        {
            Oh.ForcePortrait();
            NFC_Main.SaveEditedFile = null;
            App.NdefDetailsList.Clear();
            MenuItems = new Master_listview_Item_Collection();

            InitializeComponent();

            toolBarButton_ChangeStickName.IconImageSource = "pencil.png";
            Label_DataFiles.Text = Resource.NFC_DataFiles;
            Label_DataFiles.TextColor = App.CompanyColour.DarkOnLight.Text;
            Label_DataFiles.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_DataFiles.HorizontalTextAlignment = TextAlignment.Start;

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Title = Resource.ScreenTitle_NFC.ToUpper();

            RelativeLayout_ParameterSet.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            Label_DataFiles.Text = Resource.NFC_DataFiles;
            Label_DataFiles.TextColor = App.CompanyColour.DarkOnLight.Text;
            Label_DataFiles.HorizontalOptions = LayoutOptions.StartAndExpand;
            Label_DataFiles.HorizontalTextAlignment = TextAlignment.Start;
            Bar_DataFiles.BackgroundColor = App.CompanyColour.DarkOnLight.Text;
            Bar_DataFiles.Color = App.CompanyColour.DarkOnLight.Text;
            _fileSelected = null;
        }

        /// <summary>
        /// Runs on every display. The 200 ms timer fires once because its callback returns false,
        /// and separates the first visit, which opens the read page, from returns, which rebuild
        /// the screen from App.NdefDetailsList.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            item_Ndef_PairingDetails = null;
            // Cleared here so taps are accepted again whenever the page comes back into view.
            lockInputs = false;

            // Delays the OnAppearing process to allow the look to catch up.
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                if (FirstAppearance)
                {
                    FirstAppearance = false;
                    FirstRead();
                }
                else
                {
                    nDefListView.ItemsSource = null;
                    App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Idle);

                    // With no entries there is nothing to show, so the page pops itself; returning
                    // false stops the timer.
                    if (App.NdefDetailsList.Count == 0)
                    {
                        Navigation.PopAsync();
                        return false;
                    }

                    bg_squares.IsVisible = true;
                    OptionsListView.IsVisible = true;
                    RelativeLayout_ParameterSet.IsVisible = true;

                    NdefDetailsList = App.NdefDetailsList;
                    // Picks out config, V-drive and pairing entries by type, the last of each
                    // winning. A type that is absent leaves its field as it was: pairing was just
                    // reset to null, while the others keep any earlier value.
                    foreach (NdefDetails item in NdefDetailsList)
                    {
                        if (item is Ndef_ConfigDetails ndefConfig)
                        {
                            item_Ndef_ConfigDetails = ndefConfig;
                        }

                        if (item is Ndef_Param_VdriveDetails ndefParamV)
                        {
                            Item_Ndef_VDrive = ndefParamV;
                        }

                        if (item is Ndef_PairingDetails ndefPairing)
                        {
                            item_Ndef_PairingDetails = ndefPairing;
                        }
                    }

                    // The V-drive entry stays a row only when Eco is supported; otherwise it is
                    // handled like the config and pairing header items.
                    if (!App.Features.Supports_Eco)
                    {
                        NdefDetailsList.Remove(Item_Ndef_VDrive);
                    }

                    // Config and pairing are always taken out of the rows and passed to the header
                    // control below.
                    NdefDetailsList.Remove(item_Ndef_ConfigDetails);
                    NdefDetailsList.Remove(item_Ndef_PairingDetails);

                    driveHeaderControl.IsVisible = true;

                    driveHeaderControl.SetupNfcItems(item_Ndef_ConfigDetails, item_Ndef_PairingDetails);
                    driveHeaderControl.InitialiseActionListeners();

                    // Recognisers are cleared before being added again so repeated returns do not
                    // stack the same gesture on a control.
                    TransferToStick.GestureRecognizers.Clear();
                    TransferToPhone.GestureRecognizers.Clear();

                    MenuItems.Clear();

                    TransferToPhone.BindingContext = new Master_ListView_Item(true)
                    {
                        Primary_Text = "<html><body>" + string.Format (Resource.Optistick_transferFromStick, BrandingStrings.OptistickSmartName_short_HTML) + "</body></html>",
                        TargetType = typeof(NFC_Read),
                        IconSource_1 = "Composite_NFC.png",
                        IconSource_2 = "Composite_Transfer_Left.png",
                        IconSource_3 = "Composite_Stick.png"
                    };

                    // The write option shows only when there are entries and NFC reports as
                    // supported.
                    TransferToStick.IsVisible = (App.NdefDetailsList.Count != 0) && (App.NfcHelper.GetNFC_SupportState() == nfcSupportState.Supported);

                    // With no rows the write control gets an empty binding and no gesture, so
                    // tapping it does nothing.
                    if (NdefDetailsList.Count != 0)
                    {
                        TransferToStick.BindingContext = new Master_ListView_Item(true)
                        {
                            Primary_Text = string.Format(Resource.Optistick_transferToStick, BrandingStrings.OptistickSmartName_short_HTML),
                            TargetType = typeof(NFC_Write),
                            IconSource_1 = "Composite_NFC.png",
                            IconSource_2 = "Composite_Transfer_Right.png",
                            IconSource_3 = "Composite_Stick.png"
                        };
                        TransferToStick.GestureRecognizers.Add(tapGesture);
                    }
                    else
                    {
                        TransferToStick.BindingContext = new Master_ListView_Item(true)
                        {
                            Primary_Text = "",
                            TargetType = null,
                            IconSource_1 = "",
                            IconSource_2 = "",
                            IconSource_3 = ""
                        };
                    }
                    // Attached on each return and detached in OnDisappearing so handlers do not
                    // pile up; the one recogniser serves both transfer controls.
                    tapGesture.Tapped += OnOptionSelected;

                    TransferToPhone.GestureRecognizers.Add(tapGesture);
                    
                    RedrawList();

                    // Delays the edit processing to allow the look to catch up.
                    Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
                    {
                        if (NFC_Main.SaveEditedFile != null)
                        {
                            ProcessParameterFileEdit();
                        }

                        return false;
                    });
                }

                return false;
            });
        }

        /// <summary>
        /// Applies the edit in SaveEditedFile to _fileSelected by storing the new compressed bytes.
        /// For a parameter set it also rebuilds the fixed-size parameter and user-default blocks
        /// from the file named in Detail, flags the entry for writing and puts it back in the list.
        /// SaveEditedFile is cleared for any entry type, and the redraw is sent to the main thread
        /// because this runs from a timer callback.
        /// </summary>
        private void ProcessParameterFileEdit()
        {
            _fileSelected.CompressedFileBytes = NFC_Main.SaveEditedFile.Item2;

            if (_fileSelected is Ndef_ParamSetDetails ndefItem)
            {
                // cast the object as a Ndef_ParamSetDetails, and switch on the specific type.
                int FixedLen = 0;
                // These checks only choose the block size, since ndefItem already refers to the
                // same object. For a parameter set of none of the three kinds, FixedLen stays 0
                // and the arrays below are empty.
                if (_fileSelected is Ndef_Param_EdriveDetails)
                {
                    ndefItem = _fileSelected as Ndef_Param_EdriveDetails;
                    FixedLen = NFC_Main.FixedNdefLen_E_Params;
                }
                if (_fileSelected is Ndef_Param_PdriveDetails)
                {
                    ndefItem = _fileSelected as Ndef_Param_PdriveDetails;
                    FixedLen = NFC_Main.FixedNdefLen_P_Params;
                }
                if (_fileSelected is Ndef_Param_VdriveDetails)
                {
                    ndefItem = _fileSelected as Ndef_Param_VdriveDetails;
                    FixedLen = NFC_Main.FixedNdefLen_V_Params;
                }
                // Ensure that a write is required of this item.
                ndefItem.WriteRequired = true;

                // Let the Optistick calculate from the file itself, and return the values required to write to the OptiStick.                
                TransferValuesToWrite transferValues = OptistickSmart.GetValuesToWrite(ndefItem.Detail);
                // ParameterValues fills the main block. UserDefaults may be null, which leaves the
                // user-default block zero-filled and its status bit unset.
                var Parameter_Value = transferValues.ParameterValues;
                var Parameter_Default = transferValues.UserDefaults;

                // Fill the DataLength, specific to this Parameter Block type.
                ndefItem.Parameter_DataLen = FixedLen;
                ndefItem.Parameter_Data = new byte[FixedLen];
                ndefItem.UserDefaultParam_DataLen = FixedLen;
                ndefItem.UserDefaultParam_Data = new byte[FixedLen];

                // Fill the data into the paramter array from the decompressed datafile.
                var bPos1 = 0;
                // Each value's bytes are copied in at a two-byte stride, in the platform byte
                // order BitConverter uses; values 0, 1 and 2 land at offsets 0, 2 and 4. A
                // 256-byte E block holds 128 such values, and more would make CopyTo throw.
                foreach (var item in Parameter_Value)
                {
                    System.BitConverter.GetBytes(item).CopyTo(ndefItem.Parameter_Data, bPos1);
                    bPos1 += 2;
                }
                // Set the data status.
                ndefItem.DataStatus |= 0x01;

                // Fill the data into the paramter array from the decompressed datafile.
                if (Parameter_Default != null)
                {
                    bPos1 = 0;
                    foreach (var item in Parameter_Default)
                    {
                        System.BitConverter.GetBytes(item).CopyTo(ndefItem.UserDefaultParam_Data, bPos1);
                        bPos1 += 2;
                    }
                    // Set the data status.
                    ndefItem.DataStatus |= 0x10;
                }

                // Replace the item in the NFC ndef data set with the new item.
                var iCount = -1;
                // Walks to the first parameter-set entry with the same drive type; iCount ends at
                // its index, or at the last index when none matches.
                foreach (NdefDetails item in NFC_Main.NdefDetailsList)
                {
                    iCount++;
                    if ((item as Ndef_ParamSetDetails != null) &&
                        item.nDefEnumerateType == _fileSelected.nDefEnumerateType)
                        break;

                }
                // Only an index above zero is written back into the list.
                if (iCount > 0)
                    NFC_Main.NdefDetailsList[iCount] = _fileSelected;
            }

            // Done with Save info
            NFC_Main.SaveEditedFile = null;

            // Redraw is marshalled to the UI thread because this method is reached from a timer
            // callback.
            Device.InvokeOnMainThreadAsync(() =>
            {
                RedrawList();
            });

        }

        /// <summary>
        /// Opens the read page; it is called without awaiting from the timer, so the callback
        /// returns while navigation proceeds.
        /// </summary>
        private async Task FirstRead()
        {
            await Navigation.PushAsync((new NFC_Read()));
        }

        /// <summary>
        /// Detaches the header control's listeners and the tap handler that OnAppearing attaches;
        /// both are set up again on the next return.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            driveHeaderControl.DeinitialiseActionListeners();

            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
                GC.Collect();
            }
            tapGesture.Tapped -= OnOptionSelected;
        }

        /// <summary>
        /// Handles taps on the two transfer controls, using the bound item's TargetType to choose
        /// between reading and writing.
        /// </summary>
        private async void OnOptionSelected(object sender, EventArgs e)
        {
            if (lockInputs) return;
            lockInputs = true;

            if ((sender as Master_ListView_Item_Frame)?.BindingContext is Master_ListView_Item item)
            {
                // Clearing the source after the push leaves OnAppearing to rebuild the rows on
                // return.
                if (item.TargetType == typeof(NFC_Read))
                {
                    await Navigation.PushAsync((new NFC_Read()));
                    nDefListView.ItemsSource = null;
                }
                else if (item.TargetType == typeof(NFC_Write))
                {
                    // Add in config and then V drive items.
                    if (!NFC_Main.NdefDetailsList.Contains(item_Ndef_ConfigDetails))
                        NFC_Main.NdefDetailsList.Add(item_Ndef_ConfigDetails);
                    if (!App.Features.Supports_Eco && !NFC_Main.NdefDetailsList.Contains(Item_Ndef_VDrive))
                    {
                        NFC_Main.NdefDetailsList.Add(Item_Ndef_VDrive);
                    }
                    // The full list goes to App, then CreateNFCDataFiles is called; a false result
                    // shows an error, and only success opens the write page.
                    App.NdefDetailsList = NFC_Main.NdefDetailsList;

                    // When NFC is not supported, the list update above is all that happens.
                    if (App.NfcHelper.GetNFC_SupportState() == nfcSupportState.Supported)
                    {
                        if (!App.NfcHelper.CreateNFCDataFiles())
                        {
                            await DisplayAlert(Resource.NFC_Error.ToUpper(), Resource.NFC_FileError, Resource.Generic_OkString);
                        }
                        else
                        {
                            await Navigation.PushAsync(new NFC_Write());
                            nDefListView.ItemsSource = null;
                        }
                    }
                }
            }
            lockInputs = false;
        }

        /// <summary>
        /// Setting the source to null first makes the ListView reload from the same collection, so
        /// changed entry properties show.
        /// </summary>
        private void RedrawList()
        {
            nDefListView.ItemsSource = null;
            nDefListView.ItemsSource = App.NdefDetailsList;
        }

        /// <summary>
        /// Routes a tapped row by runtime type, and the order of cases matters because the PLC
        /// cases must match before the general NdefDetails cases. A loaded and saved entry opens
        /// the PLC details alert or the parameter editor, and a loaded but unsaved one shows a
        /// save-first warning. An entry with no bytes offers a file list, and config entries are
        /// ignored. The selection is reset so the same row can be tapped again.
        /// </summary>
        private async void OnNdefSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs) return;
            lockInputs = true;

            if (e.SelectedItem != null)
            {
                switch (e.SelectedItem)
                {
                    case Ndef_ConfigDetails _:
                        break;
                    // Extract the CRC and Firmware from PLC, pop an alert.
                    case Ndef_PLC_Details item_PLC_Details when (item_PLC_Details.CompressedFileBytes != null) && item_PLC_Details.isSaved:
                        var _PLCHelper = new PLC_helper();
                        var _PlcHeader = _PLCHelper.OpenPLCFile(item_PLC_Details.Detail);
                        if (_PlcHeader != null)
                        {
                            // Firmware is held in hundredths, so 123 shows as 1.23; LockFlag 1
                            // shows locked and any other value unlocked.
                            var Message = string.Format(Resource.ManageParameter_PLC_popup_1 + "\r\n" + Resource.ManageParameter_PLC_popup_2,
                                                        string.Format("{0:0.00}", _PlcHeader.FirmWare / (double)100),
                                                        _PlcHeader.LockFlag == 1 ? Resource.Generic_Locked : Resource.Generic_Unlocked);

                            await DisplayAlert(Resource.ManageParameter_PLC_Details, Message, Resource.Generic_OkString);
                        }
                        break;
                    case Ndef_PLC_Details item_PLC_Details when (item_PLC_Details.CompressedFileBytes != null) && !item_PLC_Details.isSaved:
                        await DisplayAlert(Resource.Generic_ErrorString, Resource.Transfer_SaveBeforeEditWarning, Resource.Generic_OkString);
                        break;
                    case Ndef_PLC_Details item_PLC_Details:
                        await ShowSelectionList(item_PLC_Details);
                        break;
                    case NdefDetails item when (item.CompressedFileBytes != null) && item.isSaved:
                        // Go to parameter Edit.

                        _fileSelected = item;
                        var _ParameterHelper = new Parameter_Helper();
                        var drive = _ParameterHelper.GetDriveFromBytes(item.CompressedFileBytes);
                        await Navigation.PushAsync(new DriveParameterListMenu(drive, item.DefaultFileName));
                        break;
                    case NdefDetails item when (item.CompressedFileBytes != null) && !item.isSaved:
                        await DisplayAlert(Resource.Generic_ErrorString, Resource.Transfer_SaveBeforeEditWarning, Resource.Generic_OkString);
                        break;
                    case NdefDetails item:
                        await ShowSelectionList(item);
                        break;
                }
                ((ListView)sender).SelectedItem = null;
            }

            lockInputs = false;
        }

        /// <summary>
        /// Lets the user pick a stored file for an entry. PLC entries go to GetPlcFiles, and
        /// parameter entries set their block size and expected file type before their list is
        /// built; any other type leaves ParamSet null and shows nothing.
        /// </summary>
        private async Task ShowSelectionList(object SelectedItem)
        {
            Ndef_ParamSetDetails ParamSet = null;
            Optitools_fileType ParaFileType = Optitools_fileType.Other;
            var Para_FixedLen = 0;
            switch (SelectedItem)
            {
                // Show selection list for user to load new file.
                case Ndef_Param_EdriveDetails item_EDrive:
                    ParamSet = item_EDrive;
                    Para_FixedLen = FixedNdefLen_E_Params;
                    ParaFileType = Optitools_fileType.E_Parameters;
                    break;
                case Ndef_Param_PdriveDetails item_PDrive:
                    ParamSet = item_PDrive;
                    Para_FixedLen = FixedNdefLen_P_Params;
                    ParaFileType = Optitools_fileType.P_Parameters;
                    break;
                case Ndef_Param_VdriveDetails item_VDrive:
                    ParamSet = item_VDrive;
                    Para_FixedLen = FixedNdefLen_V_Params;
                    ParaFileType = Optitools_fileType.V_Parameters;
                    break;
                case Ndef_PLC_Details item_PLC_Details:
                    await GetPlcFiles(item_PLC_Details);
                    return;
            }
            if (ParamSet != null)
            {
                var fileList = _fileHelper.GetFiles();
                // The list starts with the no-file option so the user can clear the entry from the
                // same sheet.
                List<string> items = new List<string>() { Resource.OptiStick_FileTransfer_NoFileSelected };

                IProgressDialog LoadingDlg;
                ProgressDialogConfig loadConfg = new ProgressDialogConfig
                {
                    CancelText = Resource.Generic_CancelString
                };
                loadConfg.SetTitle(Resource.generic_loadingString);
                using (LoadingDlg = UserDialogs.Instance.Progress(loadConfg))
                {
                    // Keeps names containing the parameter extension, then opens and decompresses
                    // each through CheckFileType to keep only files of this drive's kind, so an E
                    // entry never lists P or V files. The progress dialog covers that work and
                    // closes when the using block ends.
                    items.AddRange(fileList.Where(s => s.Contains(Cmn_Resource.fileEx_Parameter))
                                        .Select(s => new { s, fileType = CheckFileType(s) })
                                        .Where(a => a.fileType == ParaFileType)
                                        .Select(a => a.s)); // adding files
                }

                var result = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, items.ToArray());

                // Cancel, or a dismissed sheet giving null, leaves the entry unchanged.
                if (result != Resource.Generic_CancelString && result != null)
                {
                    ParamSet.Detail = result;

                    // Detail has already taken the chosen text; if it equals one of these status
                    // texts, the block is reset to an empty array and both the status and the
                    // write flag are cleared.
                    if ((ParamSet.Detail == Resource.OptiStick_FileTransfer_NoData) ||
                        (ParamSet.Detail == Resource.Transfer_Failure) ||
                        (ParamSet.Detail == Resource.OptiStick_FileTransfer_DataError))
                    {
                        ParamSet.Parameter_DataLen = Para_FixedLen;
                        ParamSet.Parameter_Data = new byte[ParamSet.Parameter_DataLen + 1];
                        ParamSet.DataStatus = 0;
                        ParamSet.WriteRequired = false;
                    }

                    else if (ParamSet.Detail == Resource.OptiStick_FileTransfer_NoFileSelected)
                    {
                        // The no-file option clears the block data but still flags the entry for
                        // writing.
                        ClearParameterItem(ParamSet);
                    }
                    else
                    {
                        // Ensure that a write is required of this item.
                        ParamSet.WriteRequired = true;

                        // Let the Optistick calculate from the file itself, and return the values required to write to the OptiStick.                
                        var transferValues = OptistickSmart.GetValuesToWrite(ParamSet.Detail);
                        var Parameter_Value = transferValues.ParameterValues;
                        var Parameter_Default = transferValues.UserDefaults;

                        // Fill the DataLength, specific to this Parameter Block type.
                        ParamSet.Parameter_DataLen = Para_FixedLen;
                        ParamSet.Parameter_Data = new byte[Para_FixedLen];
                        ParamSet.UserDefaultParam_DataLen = Para_FixedLen;
                        ParamSet.UserDefaultParam_Data = new byte[Para_FixedLen];

                        // Fill the data into the paramter array from the decompressed datafile.
                        var bPos1 = 0;
                        foreach (var item in Parameter_Value)
                        {
                            BitConverter.GetBytes (item).CopyTo (ParamSet.Parameter_Data, bPos1);
                            bPos1 += 2;
                        }
                        // Set the data status.
                        ParamSet.DataStatus |= 0x01;

                        // Fill the data into the paramter array from the decompressed datafile.
                        if (Parameter_Default != null)
                        {
                            bPos1 = 0;
                            foreach (var item in Parameter_Default)
                            {
                                BitConverter.GetBytes (item).CopyTo (ParamSet.UserDefaultParam_Data, bPos1);
                                bPos1 += 2;
                            }
                            // Set the data status.
                            ParamSet.DataStatus |= 0x10;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a stored PLC file; unlike parameters, names are filtered only by the
        /// PLC extension, with no check of content.
        /// </summary>
        private async Task GetPlcFiles(Ndef_PLC_Details item_PLC_Details)
        {
            var fileList = _fileHelper.GetFiles();
            List<string> items = new List<string>() { Resource.OptiStick_FileTransfer_NoFileSelected };

            IProgressDialog LoadingDlg;
            ProgressDialogConfig loadConfg = new ProgressDialogConfig
            {
                CancelText = Resource.Generic_CancelString
            };
            loadConfg.SetTitle(Resource.generic_loadingString);
            using (LoadingDlg = UserDialogs.Instance.Progress(loadConfg))
            {
                items.AddRange(fileList.Where(s => s.Contains(Cmn_Resource.fileEx_PLC))); // adding files
            }

            var result = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, items.ToArray());

            // Only a real file name goes on; the no-file option clears the entry below, and cancel
            // or dismiss does nothing.
            if ((result != Resource.Generic_CancelString) && (result != null) && (result != Resource.OptiStick_FileTransfer_NoFileSelected))
            {
                // Ensure that a write is required of this item.
                item_PLC_Details.WriteRequired = true;

                item_PLC_Details.Detail = result;

                var newPLC_Helper = new PLC_helper();
                byte[] tempBytes;
                // Reads the file, passing the entry's current compressed bytes along, and decrypts
                // it; only the program bytes in tempBytes are used, and the other outputs are
                // discarded.
                newPLC_Helper.DecriptionPlcProgram(newPLC_Helper.ReadPlcFromFile(result, item_PLC_Details.CompressedFileBytes),
                                                   out string _FileName, out string _Firmware, out tempBytes,
                                                   out int PLC_crc, out int PLC_num, out string titlehead, out int e);

                // Swap the byte order of each 16-bit word.
                byte[] PLC_ToWrite = new byte[tempBytes.Length];
                // Example: bytes 12 34 56 78 become 34 12 78 56.
                for (int i = 0; i < tempBytes.Length; i = i + 2)
                {
                    PLC_ToWrite[i] = tempBytes[i + 1];
                    PLC_ToWrite[i + 1] = tempBytes[i];
                }

                // The program is placed after 68 zero bytes in PLC_Data, and DataStatus is set
                // outright to 0x0c rather than OR'd.
                item_PLC_Details.PLC_Data = new byte[PLC_ToWrite.Length+68];
                PLC_ToWrite.CopyTo(item_PLC_Details.PLC_Data, 68);
                item_PLC_Details.DataStatus = 0x0c;
            }
            else if (result == Resource.OptiStick_FileTransfer_NoFileSelected)
            {
                ClearPlcItem(item_PLC_Details);
            }
        }

        /// <summary>
        /// Reads a file, decompresses it and asks ParameterSetFileMethods which parameter kind it
        /// holds; ShowSelectionList calls this once per candidate name.
        /// </summary>
        private Optitools_fileType CheckFileType(string fileName)
        {
            var fileHelper = new fileHelper();
            var bytes = fileHelper.readBytes(fileName);
            var fileType = ParameterSetFileMethods.GetFileType(ParameterSetFileMethods.DeCompressByteArray(bytes));

            return fileType;
        }

        /// <summary>
        /// Saves the first entry that has bytes and whose drive type matches the button's
        /// CommandParameter. PLC entries save as PLC type with _PLC added to the name. A null
        /// result from SaveFile leaves the entry unsaved. A returned name becomes its name and
        /// Detail, swaps the icon and sets isSaved, which OnNdefSelected needs before it will open
        /// the entry.
        /// </summary>
        private async void Save_Button_Clicked(object sender, EventArgs e)
        {
            if ((sender as ImageButton)?.CommandParameter != null)
            {
                var button = (ImageButton)sender;
                foreach (NdefDetails item in App.NdefDetailsList)
                {
                    if ((item.CompressedFileBytes != null) &&
                        (item.nDefEnumerateType == (nDefTypeEnum)button.CommandParameter))
                    {
                        var saveHelper = new fileHelper();

                        FileTypeEnum fileType = FileTypeEnum.Parameter;
                        if (item.nDefEnumerateType == nDefTypeEnum.PLC_drive)
                        {
                            fileType = FileTypeEnum.PLC;
                            item.DefaultFileName = item.DefaultFileName.Trim() + "_PLC";
                        }
                        var ReturnedValue = await saveHelper.SaveFile(item.DefaultFileName.Trim(),
                                                                      item.CompressedFileBytes,
                                                                      this,
                                                                      fileType,
                                                                      false);
                        if (ReturnedValue != null)
                        {
                            item.DefaultFileName = ReturnedValue;
                            item.SaveButtonImage = "confirm.png";
                            item.Detail = ReturnedValue;
                            item.isSaved = true;
                            RedrawList();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the first entry matching the menu item's drive type: its shown name, bytes and
        /// save icon, then its typed payload through the matching clear method.
        /// </summary>
        private void MenuItem_Clear_Clicked(object sender, EventArgs e)
        {
            if ((sender as MenuItem)?.CommandParameter == null) return;

            foreach (NdefDetails item in App.NdefDetailsList)
            {
                if ((sender as MenuItem).CommandParameter != null && item.nDefEnumerateType == (nDefTypeEnum)(sender as MenuItem).CommandParameter)
                {
                    item.Detail = Resource.OptiStick_FileTransfer_NoFileSelected;
                    item.CompressedFileBytes = null;

                    item.SaveButtonImage = "";

                    switch (item)
                    {
                        case Ndef_ParamSetDetails item_ParamSetDetails:
                            ClearParameterItem(item_ParamSetDetails);
                            break;
                        case Ndef_PLC_Details item_PLC_Details:
                            ClearPlcItem(item_PLC_Details);
                            break;
                    }

                    RedrawList();
                    break;
                }
            }
        }

        /// <summary>
        /// A cleared PLC entry is still flagged for writing, with no data and status 0.
        /// </summary>
        private void ClearPlcItem (Ndef_PLC_Details ndefPLC)
        {
            ndefPLC.WriteRequired = true;
            ndefPLC.PLC_Data = null;
            ndefPLC.DataStatus = 0;
        }

        /// <summary>
        /// Empties the parameter, user-default and group-zero blocks and flags the entry for
        /// writing; DataStatus and the data lengths are not touched here.
        /// </summary>
        private void ClearParameterItem (Ndef_ParamSetDetails ndefItem)
        {

            // Ensure that a write is required of this item.
            ndefItem.WriteRequired = true;
            ndefItem.Parameter_Data = null;
            ndefItem.UserDefaultParam_Data = null;
            ndefItem.GroupZero_Data = null;
        }

        /// <summary>
        /// Opens the file picker for the first entry whose drive type matches the menu item's
        /// CommandParameter.
        /// </summary>
        private async void MenuItem_Select_Clicked(object sender, EventArgs e)
        {
            if ((sender as MenuItem)?.CommandParameter != null)
                {
                    foreach (NdefDetails item in App.NdefDetailsList)
                    {
                        if (item.nDefEnumerateType == (nDefTypeEnum)((MenuItem)sender).CommandParameter)
                        {
                        await ShowSelectionList (item);
                            break;
                        }
                    }
                }
        }

        /// <summary>
        /// Prompts for a new stick name, pre-filled with the current trimmed name and capped at 20
        /// characters. Cancel or empty input changes nothing. Otherwise the name goes into the
        /// config entry, which is flagged for writing, and the header is refreshed. It reads
        /// item_Ndef_ConfigDetails, which is set only after OnAppearing has found a config entry.
        /// </summary>
        private async void toolBarButton_ChangeStickName_Clicked(object sender, EventArgs e)
        {
            var prompt = new PromptConfig();
            prompt.SetCancelText(Resource.Generic_CancelString);
            prompt.SetOkText(Resource.Generic_Confirm_string);
            prompt.SetMessage(string.Format(Resource.OptiStick_EnterNewOptiStickName, BrandingStrings.OptistickSmartName_short));
            prompt.SetTitle(string.Format(Resource.OptiStick_ChangeOptiStickName, BrandingStrings.OptistickSmartName_short));
            prompt.SetInputMode(InputType.Default);
            prompt.SetText(item_Ndef_ConfigDetails.CopyStickName.Trim());
            prompt.SetMaxLength(20);  
            
            var theResult = await UserDialogs.Instance.PromptAsync(prompt);

            if (theResult.Ok && !string.IsNullOrEmpty(theResult.Text))
            {
                item_Ndef_ConfigDetails.CopyStickName = theResult.Text;
                item_Ndef_ConfigDetails.WriteRequired = true;

                driveHeaderControl.SetupNfcItems(item_Ndef_ConfigDetails, item_Ndef_PairingDetails);
            }
        }
    }
}
