/*
 * Lists the stored files on one page, grouped by type, and lets the user open, delete, rename,
 * e-mail, sort and filter them. It also saves parameter sets that were edited on other pages.
 * RefreshList fills the shared static FileList from the file helper's names and keeps
 * FileList_Copy as a snapshot. FilterBy restores FileList from that snapshot before it sorts and
 * filters, while SortBy reorders and refilters FileList in place. Opening a parameter file records
 * its name in FILE_OPENED_FILENAME. When the page reappears, OnAppearing raises Appeared, and if
 * another page has set SaveEditedFile, SaveParametersToFile compresses it and writes it under that
 * name.
 */
using Acr.UserDialogs;
using WelriVik.Downloads;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using PCLExt.FileStorage;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageParameterFiles : ContentPage
    {
        /// <summary>
        /// Localised captions for the row context actions, held in public static fields so other
        /// code can read them.
        /// </summary>
        public static string deleteText = Resource.Parameter_management_delete;
        public static string exportText = Resource.generic_Export;
        public static string RenameText = Resource.Generic_Rename;

        /// <summary>
        /// The sort orders SortBy understands. The none value is the starting state, and FilterBy
        /// then keeps the current order instead of re-sorting.
        /// </summary>
        private enum SortByEnum
        {
            Name = 0,
            type = 1,
            date = 2,
            none = 3
        }

        /// <summary>
        /// The filter choices. GetFileTypeEnum maps each one to the FileTypeEnum value that rows
        /// are compared against.
        /// </summary>
        private enum FilterByEnum
        {
            parameter = 0,
            plc = 1,
            firmware = 2,
            scope = 3,
            DeviceID = 4,
            none = 5
        }

        /// <summary>
        /// Remembers the last sort chosen so that FilterBy can apply the same order again after it
        /// rebuilds the list.
        /// </summary>
        private SortByEnum _SortBy { get; set; }

        /// <summary>
        /// Maps a filter choice to a file type: parameter to Parameter, plc to PLC, firmware to
        /// FirmwareUpgradeFile, scope to Scope and DeviceID to DeviceID. Any other value, including
        /// none, maps to AllFromDrive.
        /// </summary>
        private FileTypeEnum GetFileTypeEnum(FilterByEnum option)
        {
            FileTypeEnum ft;
            switch (option)
            {
                case FilterByEnum.parameter:
                    ft = FileTypeEnum.Parameter;
                    break;

                case FilterByEnum.plc:
                    ft = FileTypeEnum.PLC;
                    break;

                case FilterByEnum.firmware:
                    ft = FileTypeEnum.FirmwareUpgradeFile;
                    break;

                case FilterByEnum.scope:
                    ft = FileTypeEnum.Scope;
                    break;

                case FilterByEnum.DeviceID:
                    ft = FileTypeEnum.DeviceID;
                    break;

                default:
                    ft = FileTypeEnum.AllFromDrive;
                    break;
            }
            return ft;
        }

        /// <summary>
        /// Remembers the active filter so that SortBy can keep hiding rows of other types when it
        /// rebuilds FileList.
        /// </summary>
        private FilterByEnum _FilterBy { get; set; }

        /// <summary>
        /// When set, OnDisappearing detaches the page's binding context and content and forces a
        /// garbage collection.
        /// </summary>
        private bool TriggerCollector = false;

        /// <summary>
        /// Static, so a new collection replaces it each time this page is constructed. It is the
        /// ItemsSource of the list view and is changed in place by sorting, filtering and deleting.
        /// </summary>
        public static Master_listview_Item_Collection FileList;

        /// <summary>
        /// Snapshot of every row added by the last RefreshList. FilterBy uses it to bring back rows
        /// that an earlier filter removed.
        /// </summary>
        private List<Master_ListView_Item> FileList_Copy;

        /// <summary>
        /// Set by other pages to ask for a save. ManageParameterFiles_Appeared checks it after the
        /// page appears, and the constructor and OnDisappearing clear it.
        /// </summary>
        public static DriveDetails SaveEditedFile = null;
        /// <summary>
        /// Name of the parameter file last opened from this list. When it is non-empty,
        /// SaveParametersToFile writes the edited set over that file.
        /// </summary>
        private static string FILE_OPENED_FILENAME = "";

        private fileHelper fHelper = new fileHelper();
        private fileHelper FileHelper = new fileHelper();
        private DDF_functions ddf_function = new DDF_functions();

        // used to scroll to last used file
        private FileItem ItemLastUsed = null;


        /// <summary>
        /// Builds the page, gives it a fresh empty FileList and no pending save, and applies the
        /// colours and localised captions. It wires pull-to-refresh to RefreshList and subscribes
        /// to the private Appeared event. It starts with no filter and no sort.
        /// </summary>
        public ManageParameterFiles()
        {
            InitializeComponent();

            SaveEditedFile = null;

            // show the screen title
            Title = Resource.ScreenTitle_FileManager.ToUpper();

            FileList = new Master_listview_Item_Collection();

            ParameterFileList.RefreshCommand = new Command(RefreshList);

            // set the colour scheme
            this.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            ParameterFileList.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            CreateParameterSet.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;

            CreateParameterSet.TextColor = App.CompanyColour.DarkOnLight.Text;

            SortItem.Text = Resource.Sort;
            FilterItem.Text = Resource.Filter;

            CreateParameterSet.Text = Resource.Parameter_management_create;

            this.Appeared += ManageParameterFiles_Appeared;
            _FilterBy = FilterByEnum.none;
            _SortBy = SortByEnum.none;
        }

        // receives instructions from other pages when appears
        private async void ManageParameterFiles_Appeared(object sender, EventArgs e)
        {
            // Waits a second before checking for a pending save, then saves only when another page
            // has set SaveEditedFile since this page last disappeared.
            await Task.Delay(1000);
            if (SaveEditedFile != null )
            {
                await SaveParametersToFile();
            }
        }

        // save file
        private async Task SaveParametersToFile()
        {
            // get compressed file data
            byte[] DataBytes = ParameterSetFileMethods.CompressParameterListToByteArray(SaveEditedFile);

            // now save the file
            if (FILE_OPENED_FILENAME != "")
            {
                // save over the original file
                await FileHelper.SaveFile(FILE_OPENED_FILENAME, DataBytes, this, FileTypeEnum.Parameter);
            }
            else
            {
                // prompt the saving of the file as new
                await FileHelper.SaveFile(SaveEditedFile.FileName, DataBytes, this, FileTypeEnum.Parameter);
            }
        }


        // open saved file and load details
        protected async override void OnAppearing()
        {
            // Scrolls back to the last opened entry when that item is still in FileList; in that
            // case it does not reload. Otherwise it rebuilds the list from storage.
            base.OnAppearing();
            try
            {
                if (ItemLastUsed != null && FileList.Contains(ItemLastUsed))
                {
                    ParameterFileList.ScrollTo(ItemLastUsed, ScrollToPosition.Center, true);
                }
                else
                {
                    // populate file list
                    RefreshList();
                }
            }
            catch (UnauthorizedAccessException u)
            {
                // Missing file access permission shows an error and leaves the page for the root
                // of the navigation stack. Any other exception is swallowed and the page stays as
                // it is.
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Error_openingFileError, Resource.Generic_OkString);
                await Navigation.PopToRootAsync();
            }
            catch (Exception e)
            {
                // can not access the system files
            }
            // Appeared is raised after every appearance, including after an error. The
            // constructor's handler then decides whether an edited parameter set needs saving.
            Appeared.Invoke(this, new EventArgs());
        }
        private event EventHandler Appeared;

        /// <summary>
        /// Rebuilds FileList from the helper's file names. Each name is matched, case-insensitively
        /// and anywhere in the name, against the known extensions in this order: parameter, scope,
        /// firmware upgrade, PLC, then extra-feature request and install. The extra-feature ones
        /// count only when the branding supports them. The first match decides the icon and
        /// FileType, and names that match nothing are skipped.
        /// </summary>
        private void RefreshList()
        {
            // Clears the remembered entry because the items are recreated, so the old reference
            // would no longer be found in the list.
            ItemLastUsed = null;

            FileList.Clear();
            IEnumerable<string> infoPath = fHelper.GetFiles();
            bool isBlue = false;

            int count = 0;

            foreach (string n in infoPath)
            {
                bool Added = false;
                // count grows only for rows actually added, so shading alternates across the rows
                // shown. Rows at even counts get the light background and rows at odd counts get
                // the dark one; for example, the first three shown rows are light, dark, light.
                isBlue = count % 2 == 0 ? false : true;

                if (n.IndexOf(Cmn_Resource.fileEx_Parameter, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    FileList.Add(new FileItem(false, "Composite_Setting.png")
                    {
                        Filename = n,
                        HasNavigation = false,
                        HasProgressBar = false,
                        TextColor = App.CompanyColour.DarkOnLight.Text,
                        GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor,
                        FileType = FileTypeEnum.Parameter,
                        IsVisable = true
                    });
                    Added = true;
                }
                else if (n.IndexOf(Cmn_Resource.fileEx_Scope, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    FileList.Add(new FileItem(false, "Composite_Scope.png")
                    {
                        Filename = n,
                        HasNavigation = false,
                        HasProgressBar = false,
                        TextColor = App.CompanyColour.DarkOnLight.Text,
                        GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor,
                        FileType = FileTypeEnum.Scope,
                        IsVisable = true
                    });
                    Added = true;
                }
                else if (n.IndexOf(Cmn_Resource.fileEx_stickFwareUpgrade, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    FileList.Add(new FileItem(false, "Composite_Stick.png")
                    {
                        Filename = n,
                        HasNavigation = false,
                        HasProgressBar = false,
                        TextColor = App.CompanyColour.DarkOnLight.Text,
                        GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor,
                        FileType = FileTypeEnum.FirmwareUpgradeFile,
                        IsVisable = true
                    });
                    Added = true;
                }
                else if (n.IndexOf(Cmn_Resource.fileEx_PLC, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    FileList.Add(new FileItem(false, "Composite_PLC.png")
                    {
                        Filename = n,
                        HasNavigation = false,
                        HasProgressBar = false,
                        TextColor = App.CompanyColour.DarkOnLight.Text,
                        GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor,
                        FileType = FileTypeEnum.PLC,
                        IsVisable = true
                    });
                    Added = true;
                }
                // extra feature files, only when supported
                else if (n.IndexOf(Cmn_Resource.fileEx_ExtraFeature_Request, StringComparison.OrdinalIgnoreCase) >= 0 && App.BrandingData.SupportsExtraFeatures)
                {
                    FileList.Add(new FileItem(false, "Composite_Stick.png")
                    {
                        Filename = n,
                        HasNavigation = false,
                        HasProgressBar = false,
                        TextColor = App.CompanyColour.DarkOnLight.Text,
                        GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor,
                        FileType = FileTypeEnum.DeviceID,
                        IsVisable = true
                    });
                    Added = true;
                }
                else if (n.IndexOf(Cmn_Resource.fileEx_ExtraFeature_Install, StringComparison.OrdinalIgnoreCase) >= 0 && App.BrandingData.SupportsExtraFeatures)
                {
                    FileList.Add(new FileItem(false, "Composite_Stick.png")
                    {
                        Filename = n,
                        HasNavigation = false,
                        HasProgressBar = false,
                        TextColor = App.CompanyColour.DarkOnLight.Text,
                        GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor,
                        FileType = FileTypeEnum.DeviceID,
                        IsVisable = true
                    });
                    Added = true;
                }

                if (Added) count += 1;

            }

            // Takes the snapshot only after all rows are added, so FilterBy can restore exactly
            // this set of rows.
            FileList_Copy = FileList.ToList();

            ParameterFileList.ItemsSource = FileList;
            // Ends the pull-to-refresh spinner, because RefreshList is also the RefreshCommand.
            ParameterFileList.IsRefreshing = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // SaveEditedFile is cleared every time the page disappears, including when it opens a
            // parameter file. A save therefore happens only if the opened page sets it again
            // before this page reappears.
            if (TriggerCollector)
            {
                this.BindingContext = null;
                this.Content = null;
                GC.Collect();
            }

            SaveEditedFile = null;

        }


        #region submenu methods

        /// <summary>
        /// Asks the user to confirm, then finds the row whose Filename equals the command parameter
        /// with any angle-bracket tags removed and trimmed. It removes that row from FileList,
        /// deletes the file and reloads the list.
        /// </summary>
        private async void Delete_Clicked(object sender, EventArgs e)
        {
            // file management context action
            var menu = ((MenuItem)sender);
            if (menu.CommandParameter != null)
            {
                if (!await DisplayAlert(Resource.Generic_Confirm_string.ToUpper(), Resource.Parameter_management_deleteFileConfimationMessage, Resource.Generic_Yes_string, Resource.Generic_No_string))
                {
                    // clicked cancel
                }
                else
                {
                    // clicked yes
                    // remove from datasource (will also update behind)
                    FileItem itemSelected = null;
                    // Removes markup from the parameter before comparing; for example,
                    // "<b>name</b>" becomes "name".
                    string filter = Regex.Replace((string)menu.CommandParameter, "<.*?>", String.Empty).Trim();
                    // The loop does not stop at the first match, so if several rows share the
                    // name, the last one is the one chosen.
                    foreach (FileItem item in FileList)
                    {
                        if (item.Filename == filter)
                        {
                            itemSelected = item;
                        }
                    }

                    if (itemSelected != null)
                    {
                        Master_ListView_Item[] items = FileList.ToArray();
                        int idx = Array.IndexOf(items, itemSelected);
                        if (idx > 0) idx--;
                        // Remembers the row one position above the deleted one. If the deleted row
                        // is first (index 0), it remembers the deleted row itself.
                        ItemLastUsed = (FileItem)FileList[idx];

                        FileList.Remove(itemSelected);
                        fHelper.Delete(itemSelected.Filename);
                    }

                }


                ParameterFileList.SelectedItem = null;
            }
            ParameterFileList.ItemsSource = FileList;
            // Reloads from storage whether or not anything was deleted, so the list always matches
            // the files on disk afterwards.
            RefreshList();

            if (FileList.Contains(ItemLastUsed) && FileList.Contains(ItemLastUsed))
            {
                ParameterFileList.ScrollTo(ItemLastUsed, ScrollToPosition.Center, true);
            }
        }

        /// <summary>
        /// Passes the command parameter text, unchanged, together with this page to the helper's
        /// rename. The list is reloaded afterwards so the new name is shown.
        /// </summary>
        private async void Rename_Clicked(object sender, EventArgs e)
        {
            // file management context action
            var menu = ((MenuItem)sender);
            if (menu.CommandParameter != null)
            {
                await fHelper.RenameFile(menu.CommandParameter.ToString(), this);
                RefreshList();
            }
        }

        /// <summary>
        /// Sends the file as an e-mail attachment when the device's messenger can send attachments;
        /// otherwise it does nothing. The path is the folder the helper reports for this name, then
        /// "/", then the name.
        /// </summary>
        private void Export_Clicked(object sender, EventArgs e)
        {
            // file management context action
            var menu = ((MenuItem)sender);
            if (menu.CommandParameter != null)
            {
                string fileName = Regex.Replace((string)menu.CommandParameter, "<.*?>", String.Empty).Trim();

                string filePath = fHelper.folderPath(fHelper.Exists(fileName)) + "/" + fileName;

                var email = CrossMessaging.Current.EmailMessenger;
                if (email.CanSendEmailAttachments)
                {

                    string emailAddress = "";
                    string subject = "";
                    string bodyAsHtml = "";

                    // Only extra-feature request files get a preset recipient, subject and HTML
                    // body. Every other file opens a mail with these left empty.
                    if (fileName.EndsWith(Cmn_Resource.fileEx_ExtraFeature_Request))
                    {
                        emailAddress = APP_Resource.Export_DeviceID_EmailAddress;
                        subject = APP_Resource.Export_DeviceID_Subject;
                        bodyAsHtml = APP_Resource.Export_DeviceID_BodyAsHtml;
                    }

                    var emailMessage = new EmailMessageBuilder()
                      .To(emailAddress)
                      .Subject(subject)
                      .BodyAsHtml(bodyAsHtml)
                      .WithAttachment(filePath, "application/octet-stream")
                      .Build();

                    email.SendEmail(emailMessage);
                }
            }

        }

        #endregion

        /// <summary>
        /// Guards the selection handler while an earlier selection is still being awaited. A second
        /// tap during that time is ignored.
        /// </summary>
        private bool lockInputs;
        /// <summary>
        /// Opens the selected row according to its FileType, then clears the selection so the same
        /// row can be tapped again. The remembered item lets OnAppearing scroll back to it when the
        /// user returns.
        /// </summary>
        private async void ParameterFileList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs) return;
            lockInputs = true;
            if (ParameterFileList.SelectedItem != null)
            {
                FileItem item = (FileItem)ParameterFileList.SelectedItem;

                ItemLastUsed = item;

                if (item.FileType == FileTypeEnum.Parameter)
                {
                    // open parameter file
                    var config = new ProgressDialogConfig()
                    {
                        CancelText = Resource.Generic_CancelString
                    };
                    config.SetTitle(Resource.generic_loadingString);

                    // The progress dialog stays open while the handler waits for the definition
                    // files and decodes the file. It is disposed only after the drive page has
                    // been pushed or the update prompt has been answered.
                    var progress = UserDialogs.Instance.Progress(config);

                    // check that the ddfs are loaded
                    while (App.OpeningDdFs)
                    {
                        await Task.Delay(1000);
                    }


                    // open the file and load the details now
                    DriveDetails dd = null;

                    // Reads and decodes the file on a worker thread so the UI stays responsive. A
                    // null result means the content was not recognised.
                    await Task.Run(() =>
                    {
                        Parameter_Helper Ph = new Parameter_Helper();
                        dd = Ph.GetDriveFromBytes(FileHelper.readBytes(item.Filename));
                    });

                    if (dd != null)
                    {
                        // Records the opened name so that a later save from the drive page
                        // overwrites this file instead of creating a new one.
                        FILE_OPENED_FILENAME = item.Filename;
                        SaveEditedFile = null;
                        await Navigation.PushAsync(new DriveParameterListMenu(dd, item.Filename));
                    }
                    else
                    {
                        // file format not recognised, possible out of date and requiring DDF update
                        if (await DisplayAlert(Resource.Generic_UpdateDefinition, Resource.Generic_UpdateDefinitionPrompt, Resource.Generic_Yes_string, Resource.Generic_No_string))
                        {
                            // When the file cannot be decoded, the user may open the download page
                            // to fetch newer definitions.
                            await Navigation.PushAsync(new DownloadPage(), false);
                        }
                    }

                    progress.Dispose();

                }
                else if (item.FileType == FileTypeEnum.Scope)
                {
                    if (App.EnableScope)
                    {
                    }

                }
                else if (item.FileType == FileTypeEnum.FirmwareUpgradeFile)
                {
                    // open firmware file and show its release notes
                    try
                    {
                        string publicKey = APP_Resource.RSA_PublicKey;
                        // Loads the signed container from the file's folder and checks its
                        // signature against the app's public key. If the signature is not valid,
                        // nothing is shown.
                        SignedDataTransfer signedData = SignedDataTransfer.Deserialize(fHelper.folderPath(fHelper.Exists(item.Filename)) + "/" + item.Filename);
                        signedData.SetKey(publicKey);
                        if (signedData.ValidSignature())
                        {

                            // load the signed data into a stream for the xml reader
                            Byte[] unencodedData = signedData.Data;
                            MemoryStream unCode = new MemoryStream();

                            XmlReader xmlReader = null;

                            // Copies the signed payload into a memory stream and rewinds it to the
                            // start so that the XML reader reads from the beginning.
                            unCode.Write(unencodedData, 0, unencodedData.Length);
                            unCode.Position = 0;
                            XmlReaderSettings readerSettings = new XmlReaderSettings();

                            xmlReader = XmlReader.Create(unCode, readerSettings);

                            XmlSerializer serializer = new XmlSerializer(typeof(FLASH));


                            // decode the base64 release notes
                            Byte[] rawData = Convert.FromBase64String(((FLASH)serializer.Deserialize(xmlReader)).ReleaseNotes);

                            // Decodes all but the final byte of the release notes as UTF-8 and
                            // shows the text on an HTML label page.
                            await Navigation.PushAsync(new HtmlLabelPage(Resource.ScreenTitle_ParameterManager_OptistickFirmwareFile, System.Text.Encoding.UTF8.GetString(rawData, 0, rawData.Count() - 1)));
                        }

                    }
                    catch
                    {
                        // Any failure here, such as an unreadable container, bad XML or invalid
                        // base64, is reported as an invalid firmware file.
                        await DisplayAlert(Resource.ScreenTitle_ParameterManager_OptistickFirmwareFile.ToUpper(), Resource.OptiStick_Bootloader_Error_InvalidFile, Resource.Generic_OkString);
                    }

                }
                else if (item.FileType == FileTypeEnum.PLC)
                {
                    PLC_helper p = new PLC_helper();
                    PLCDetails pd = p.OpenPLCFile(item.Filename);
                    if (pd != null)
                    {
                        // Shows the PLC firmware value divided by 100 with two decimals, so 123
                        // becomes "1.23". A LockFlag of 1 reads as locked and any other value as
                        // unlocked.
                        string msg = string.Format(Resource.ManageParameter_PLC_popup_1 + "\r\n" + Resource.ManageParameter_PLC_popup_2, string.Format("{0:0.00}", (pd.FirmWare / 100d)), pd.LockFlag == 1 ? Resource.Generic_Locked : Resource.Generic_Unlocked);
                        await DisplayAlert(Resource.ManageParameter_PLC_Details, msg, Resource.Generic_OkString);

                    }
                }
                // extra feature files
                else if (item.Filename.IndexOf(".plc", StringComparison.OrdinalIgnoreCase) < 0 && item.FileType == FileTypeEnum.DeviceID && App.BrandingData.SupportsExtraFeatures)
                {
                    if (item.Filename.IndexOf(Cmn_Resource.fileEx_ExtraFeature_Install, StringComparison.OrdinalIgnoreCase) >= 0 && App.BrandingData.SupportsExtraFeatures)
                    {
                        string s = FileHelper.ReadText(item.Filename);
                        ExtraFeatures ef = new ExtraFeatures();
                        // Reads the install file's text and asks ExtraFeatures which features it
                        // enables. Any enabled feature counts as success, and each one is listed
                        // by its enum name on its own line.
                        List<ExtraFeaturesEnum> res = ef.EnabledFeatures(s);

                        if (res.Count > 0)
                        {
                            string msg = Resource.ManageParameter_FeaturesAdded;

                            foreach (ExtraFeaturesEnum added in res)
                            {
                                msg += "\r\n" + added.ToString();
                            }
                            DisplayAlert(Resource.ManageParameter_FeaturesAddedSuccessfully, msg, Resource.Generic_OkString);
                        }
                        else
                        {
                            DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.ManageParameter_FeaturesAddedFailed, Resource.Generic_OkString);
                        }



                    }
                    else if (item.Filename.IndexOf(Cmn_Resource.fileEx_ExtraFeature_Request, StringComparison.OrdinalIgnoreCase) >= 0 && App.BrandingData.SupportsExtraFeatures)
                    {
                        // A request file's text is shown as it is in the alert body.
                        string s = FileHelper.ReadText(item.Filename);
                        DisplayAlert(Resource.About_DeviceIdCreated, s, Resource.Generic_OkString);
                    }
                }
            }
            // Clearing the selection while lockInputs is still set means that any selection event
            // raised by this reset stops at the guard.
            ParameterFileList.SelectedItem = null;
            lockInputs = false;
        }

        /// <summary>
        /// Shows a progress dialog until the definition files finish loading, polling once a
        /// second, then opens the virtual drive setup page.
        /// </summary>
        private async void CreateParameterSet_Clicked(object sender, EventArgs e)
        {
            // check that the ddfs are loaded
            var config = new ProgressDialogConfig()
            {
                CancelText = Resource.Generic_CancelString
            };
            config.SetTitle(Resource.generic_loadingString);

            var progress = UserDialogs.Instance.Progress(config);

            while (App.OpeningDdFs)
            {
                await Task.Delay(1000);
            }
            progress.Dispose();

            await Navigation.PushAsync(new VirtualDriveSetup());
        }


        /// <summary>
        /// Offers the sort choices from an action sheet and maps the chosen caption back to a
        /// SortByEnum value. Cancel, or an answer that matches no caption, leaves the order
        /// unchanged.
        /// </summary>
        private async void SortItem_Clicked(object sender, EventArgs e)
        {
            List<string> Options = new List<string>() { Resource.ManageParameter_Sort_Name, Resource.ManageParameter_Sort_Type };
            string answer = await DisplayActionSheet(Resource.ManageParameter_Sort_SortBy, Resource.Generic_CancelString, null, Options.ToArray());
            if (answer != Resource.Generic_CancelString)
            {
                if (answer == Resource.ManageParameter_Sort_Name)
                {
                    // sort by name
                    SortBy(SortByEnum.Name);
                }
                else if (answer == Resource.ManageParameter_Sort_Type)
                {
                    SortBy(SortByEnum.type);
                }
                else if (answer == Resource.ManageParameter_Sort_Date)
                {
                    SortBy(SortByEnum.date);
                }
            }
        }

        /// <summary>
        /// Sorts FileList by its primary text or by file type, then rebuilds it with fresh
        /// alternating shading. When a filter other than none is active, rows of other types are
        /// dropped.
        /// </summary>
        private void SortBy(SortByEnum sortBy)
        {
            _SortBy = sortBy;

            int count = 0;
            List<Master_ListView_Item> SortedList = new List<Master_ListView_Item>();
            switch (sortBy)
            {
                case SortByEnum.Name:
                    // OrderBy is a stable sort, so rows with the same key keep their current
                    // relative order.
                    SortedList = FileList.OrderBy(x => x.Primary_Text).ToList();
                    break;

                case SortByEnum.type:
                    SortedList = FileList.OrderBy(x => ((FileItem)x).FileType).ToList();
                    break;

                case SortByEnum.date:
                    break;

            }
            FileList.Clear();
            foreach (var n in SortedList)
            {
                // The first row gets the dark background here, the opposite of RefreshList, and
                // the shading is counted over every sorted row, including ones the filter then
                // drops.
                bool isBlue = count % 2 == 0;
                count += 1;
                n.GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor;

                if (_FilterBy == FilterByEnum.none)
                {
                    // no filter
                    FileList.Add(n);
                }
                else
                {
                    FileTypeEnum f = GetFileTypeEnum(_FilterBy);
                    if (((FileItem)n).FileType == f)
                    {
                        FileList.Add(n);
                    }
                }
            }
        }

        /// <summary>
        /// Offers the filter choices, adding a device-ID choice only when extra features are
        /// supported. It maps the chosen caption back to a FilterByEnum value, and Cancel leaves
        /// the filter unchanged.
        /// </summary>
        private async void FilterItem_Clicked(object sender, EventArgs e)
        {
            List<string> Options = new List<string>() { Resource.ManageParameter_filter_filetype_None, Resource.ManageParameter_filter_filetype_Parameter, Resource.ManageParameter_filter_filetype_PLC, Resource.ManageParameter_filter_filetype_FirmwareFile };
            if (App.BrandingData.SupportsExtraFeatures) Options.Add(Resource.ManageParameter_filter_filetype_deviceID);
            string answer = await DisplayActionSheet(Resource.ManageParameter_filter_FilterBy, Resource.Generic_CancelString, null, Options.ToArray());
            if (answer != Resource.Generic_CancelString)
            {
                if (answer == Resource.ManageParameter_filter_filetype_Parameter)
                {
                    // show parameter files only
                    FilterBy(FilterByEnum.parameter);
                }
                else if (answer == Resource.ManageParameter_filter_filetype_PLC)
                {
                    // show plc files only
                    FilterBy(FilterByEnum.plc);
                }
                else if (answer == Resource.ManageParameter_filter_filetype_FirmwareFile)
                {
                    // show firmware files only
                    FilterBy(FilterByEnum.firmware);
                }
                else if (answer == Resource.ManageParameter_filter_filetype_Scope)
                {
                    // show scope files only
                    FilterBy(FilterByEnum.scope);
                }
                else if (answer == Resource.ManageParameter_filter_filetype_deviceID)
                {
                    // show device id files only
                    FilterBy(FilterByEnum.DeviceID);
                }
                else if (answer == Resource.ManageParameter_filter_filetype_None)
                {
                    // show all files
                    FilterBy(FilterByEnum.none);
                }
            }

        }

        /// <summary>
        /// Rebuilds FileList for the chosen filter. It first restores any rows that an earlier
        /// filter removed, then re-applies the remembered sort and keeps only the rows of the
        /// chosen type.
        /// </summary>
        private void FilterBy(FilterByEnum option)
        {
            // refresh view
            ParameterFileList.IsRefreshing = true;
            // The list view is detached while FileList is cleared and refilled, and is reattached
            // at the end.
            ParameterFileList.ItemsSource = null;
            _FilterBy = option;

            FileTypeEnum f = GetFileTypeEnum(option);
            int count = 0;

            List<Master_ListView_Item> SortedList = new List<Master_ListView_Item>(); // make copy of list

            // The rows are restored from the snapshot only when the counts differ; for example, 3
            // rows shown out of 10 in the snapshot brings all 10 back.
            if (FileList.Count != FileList_Copy.Count)
            {
                FileList.Clear();
                foreach (var n in FileList_Copy)
                {
                    FileList.Add(n);
                }
            }

            switch (_SortBy)
            {
                case SortByEnum.Name:
                    SortedList = FileList.OrderBy(x => x.Primary_Text).ToList();
                    break;

                case SortByEnum.type:
                    SortedList = FileList.OrderBy(x => ((FileItem)x).FileType).ToList();
                    break;

                case SortByEnum.date:
                    break;
                default:
                    // With no sort chosen, the rows keep the order they currently have.
                    SortedList = FileList.ToList();
                    break;
            }

            FileList.Clear();


            // The shading count grows only for rows that are kept, so the visible rows alternate
            // starting with dark.
            foreach (var n in SortedList)
            {

                if (option == FilterByEnum.none)
                {
                    // no filter
                    bool isBlue = count % 2 == 0;
                    count += 1;
                    n.GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor;
                    FileList.Add(n);

                    // Each kept row is marked visible again.
                    n.IsVisable = true;
                }
                else if (((FileItem)n).FileType == f)
                {
                    bool isBlue = count % 2 == 0;
                    count += 1;
                    n.GridBackGroundColor = isBlue ? App.ListViewColour.Dark.BackgroundColor : App.ListViewColour.Light.BackgroundColor;
                    FileList.Add(n);

                    n.IsVisable = true;
                }
            }

            ParameterFileList.ItemsSource = FileList;
            ParameterFileList.IsRefreshing = false;
        }
    }
}
