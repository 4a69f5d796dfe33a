/*
 * Builds the app's portrait start menu from feature-flagged tiles that share one tap handler, and
 * runs the first-launch setup each time the page appears. OnAppearing rebuilds the tiles, reports
 * a failed open-by-file, and then raises the private Appeared event. Its handler waits a second,
 * may show the usage agreement, and requests permissions. It then copies bundled firmware and
 * drive definition files to storage and either prompts for a definitions download or starts the
 * App's definition-loading task. Taps pass through a lockInputs guard and a per-target permission
 * check before pushing the chosen page inside a MainMenu_Trans transition page.
 */
using WelriVik.Globalisation;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.Page;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ContentPage
    {
        /// <summary>
        /// Bluetooth permission as reported by the latest CheckStatuses call; it is overwritten on
        /// every tap.
        /// </summary>
        private bool BLEAllowed = false;

        /// <summary>
        /// Set while a tap is being handled so repeated taps are dropped; it is cleared after
        /// navigation, after a refused permission, and again in OnAppearing.
        /// </summary>
        bool lockInputs = false;

        /// <summary>
        /// Storage permission from the same CheckStatuses call as BLEAllowed.
        /// </summary>
        private bool storageAllowed;

        /// <summary>
        /// Stays true until the page first disappears, so the usage agreement can show on every
        /// appearance before the user first navigates away.
        /// </summary>
        private bool isFirstOpen = true;

        public MainMenu()
        {
            OrientationHelper MyOrientationHelper = new OrientationHelper();
            MyOrientationHelper.ForcePortrait();

            InitializeComponent();

            // SetupGui runs here and again in every OnAppearing, so the tiles and safe-area
            // padding are rebuilt each time the page is shown.
            SetupGui();
            SetupSeperator(App.CompanyColour.LightOnDark.TextSubtle);

            // One recogniser instance serves all five tiles; OnItemSelected tells them apart by
            // the sender's binding context, not by the recogniser.
            TapGestureRecognizer TapSelection = new TapGestureRecognizer();
            TapSelection.Tapped += OnItemSelected;
            About.GestureRecognizers.Add(TapSelection);
            OptidriveConnect.GestureRecognizers.Add(TapSelection);
            OptistickConnect.GestureRecognizers.Add(TapSelection);
            NFCConnect.GestureRecognizers.Add(TapSelection);
            FileManager.GestureRecognizers.Add(TapSelection);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            PageBackground.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            this.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;

            // Publishes this instance on App so other code can reach the menu.
            App.MainMenu = this;

            // Startup work is hooked to the page's own event instead of running in the
            // constructor, so it starts only once the page has appeared.
            this.Appeared += MainMenu_Appeared;
        }

        private void SetupSeperator(Color seperatorColour)
        {
            //////////////////////////seperator
            Seperator1.BackgroundColor = seperatorColour;
            Seperator2.BackgroundColor = seperatorColour;
            Seperator3.BackgroundColor = seperatorColour;
            Seperator4.BackgroundColor = seperatorColour;
            Seperator5.BackgroundColor = seperatorColour;
        }

        void SetupGui()
        {
            /////////////////////////////////////////////Title
            About.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = "<html><body>" + BrandingStrings.AppName_TitleScreen_HTML + "</body></html>",

                IconSource_1 = "logo_dark.png",
                TargetType = typeof(About_Main),
                NextImageSource = "info_color.png",
                BackGroundColor = App.CompanyColour.MainMenuStyle.BackGroundColor,
                TextColor = App.CompanyColour.MainMenuStyle.TextColour,
                FontSize = 24,
                IconHeightRequest = 65,
                IconWidthRequest = 65
            };
            // The stack behind the title tile takes the colour just put on its binding context, so
            // the two always match.
            About_stack.BackgroundColor = (About.BindingContext as Master_ListView_Item).BackGroundColor;

            OptidriveConnect.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = String.Format(Resource.PrimaryScreen_ConnectToDrive_BT, BrandingStrings.DriveName_HTML),
                IconSource_1 = "Composite_BT.png",
                IconSource_2 = "Composite_Transfer.png",
                IconSource_3 = "Composite_GenDrive.png",
                TargetType = typeof(Bluetooth_Detect_Drive),
            };
            // The NFC tile only appears when the stick feature is on; if the stick is off, both
            // stick tiles are hidden whatever the NFC flag says.
            if (App.Features.Supports_OptistickSmart)
            {
                OptistickConnect.BindingContext = new Master_ListView_Item(true)
                {
                    Primary_Text = String.Format(Resource.PrimaryScreen_ConnectToOptiStick_BT, BrandingStrings.OptistickSmartName_short_HTML),
                    IconSource_1 = "Composite_BT.png",
                    IconSource_2 = "Composite_Transfer.png",
                    IconSource_3 = "Composite_Stick.png",
                    TargetType = typeof(Bluetooth_Detect_OptiStick),
                };


                if (App.Features.Supports_NFC)
                {
                    NFCConnect.BindingContext = new Master_ListView_Item(true)
                    {
                        Primary_Text = String.Format(Resource.PrimaryScreen_ConnectToOptiStick_NFC, BrandingStrings.OptistickSmartName_short_HTML),
                        IconSource_1 = "Composite_NFC.png",   //has to be NFC or it will break on mainmenu
                        IconSource_2 = "Composite_Transfer.png",
                        IconSource_3 = "Composite_Stick.png",
                        TargetType = typeof(NFC_Main),
                    };
                }
                else
                {
                    NFCConnectStack.IsVisible = false;
                }
            }
            else
            {
                BLEConnectStack_stick.IsVisible = false;
                NFCConnectStack.IsVisible = false;
            }

            // The tile's TargetType is the key OnItemSelected compares against to choose
            // FileManager as the next page.
            var FileManager_Type = typeof(FileManager);

            FileManager.BindingContext = new Master_ListView_Item(true)
            {
                Primary_Text = Resource.PrimaryScreen_ManageFiles,
                IconSource_1 = "Composite_Setting.png",
                IconSource_3 = "Composite_GenDrive.png",
                TargetType = FileManager_Type,
            };

            // On iOS the safe-area top inset is left out of the padding and given to TopBoxView
            // instead, plus 15; a top inset of 44 gives a box height of 59.
            Thickness safeEdges = this.On<iOS>().SafeAreaInsets();
            Thickness adjustedEdges = new Thickness(safeEdges.Left,
                                                    0,
                                                    safeEdges.Right,
                                                    safeEdges.Bottom);
            PageBackground.Padding = adjustedEdges;

            TopBoxView.HeightRequest = safeEdges.Top + 15;

        }

        /// <summary>
        /// Raised at the end of OnAppearing and handled by MainMenu_Appeared; since that handler is
        /// async void, OnAppearing does not wait for it.
        /// </summary>
        private event EventHandler Appeared;

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            SetupGui();

            lockInputs = false;
            // Clears any session root set by a page visited earlier.
            App.SessionRoot = null;

            if (App.OpenedByFile != null)
            {
                // Reading the file-open result can throw; a throw gets the same error alert as a
                // failed save.
                try
                {
                    if (!App.OpenedByFile.SaveSucess)
                    {
                        await this.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Error_openingFileError, Resource.Generic_OkString);
                    }
                }
                catch
                {
                    await this.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Error_openingFileError, Resource.Generic_OkString);
                }
            }

            // Cleared whatever the outcome, so a later appearance does not report the same file
            // again.
            App.OpenedByFile = null;
            Appeared?.Invoke(this, new EventArgs());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isFirstOpen = false;
        }

        private async void MainMenu_Appeared(object sender, EventArgs e)
        {
            // One-second pause after the page appears, before the agreement alert and the
            // permission requests.
            await Task.Delay(1000);

            if (isFirstOpen)
            {
                if (App.Features.showsUsageAgreementEveryStartup)
                {
                    await this.DisplayAlert(Resource.Generic_Warning.ToUpper(), Resource.StartUpUsageAgreement, Resource.Generic_accept);
                }
            }

            // Nothing below runs unless every permission is granted; it is tried again the next
            // time the page appears.
            if (await GetPermissions())
            {
                var DDFSHelper = new fileHelper();

                if (App.IsFirstRun && !App.Features.Supports_InternetFacingSupport)
                {
                    // Firmware is copied only on the app's first run, and only in builds without
                    // internet support.
                    CopyOptistickFirmwareFromResources(DDFSHelper);
                }

                if(!App.Features.Supports_InternetFacingSupport)
                {
                    // Builds without internet support always refresh bundled definitions first;
                    // files already on the phone are skipped.
                    CopyDdfsFromResources(DDFSHelper);
                }

                // With no definition files on the phone, internet builds ask to download them,
                // while other builds copy the bundled set again.
                if (!DDFSHelper.GetDDFSFiles().Any())
                {
                    if (App.Features.Supports_InternetFacingSupport)
                    {
                        await PromptForDdfDownload();
                    }
                    else
                    {
                        //copy from firmware folder
                        CopyDdfsFromResources(DDFSHelper);
                    }
                }
                else
                {
                    // If definitions are already in memory there is nothing left to load.
                    if (!(App.DriveDefinitionsList.Count < 1))
                    {
                        return;
                    }

                    if (App.NeedToDownloadDdFs)
                    {
                        //not an internet facing app so no point downloading definitions
                        if(App.Features.Supports_InternetFacingSupport)
                        {
                            await PromptForDdfDownload();
                        }
                    }
                    else
                    {
                        // Returns if definitions are already being opened, so the loading task is
                        // not started twice.
                        if (App.OpeningDdFs)
                        {
                            return;
                        }

                        App.NeedToDownloadDdFs = false;
                        // InitTask creates the GetDdFs task, and Start then runs it.
                        App.InitTask();
                        App.GetDdFs.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Writes every embedded resource whose name contains ".upgas" to the firmware download
        /// location, overwriting nothing by choice and checking no existing files.
        /// </summary>
        private static void CopyOptistickFirmwareFromResources(fileHelper myFileHelper)
        {
            var assembly = typeof(Branding).GetTypeInfo().Assembly;

            var nameSpace = typeof(Branding).Namespace + ".Firmware";

            foreach (var resource in assembly.GetManifestResourceNames())
            {
                if (!resource.Contains(".upgas"))
                {
                    continue;
                }

                byte[] file = null;

                // A missing stream leaves file null, and that resource is skipped below.
                using (var stream = assembly.GetManifestResourceStream(resource))
                {
                    if (stream != null)
                    {
                        long length = stream.Length;
                        var bytes = new byte[length];
                        stream.Read(bytes, 0, (int)length);
                        file = bytes;
                    }
                }


                if (file != null)
                {
                    // Drops the first nameSpace.Length + 1 characters, which is the prefix and its
                    // dot when the name starts with it: with namespace "N", prefix "N.Firmware" is
                    // 10 characters, so "N.Firmware.a.upgas" loses 11 and becomes "a.upgas".
                    var fileName = resource.Remove(0, nameSpace.Length + 1);
                    myFileHelper.writeBytes(fileName, file, App.FileTypes.firmwareDownloadLocation);
                }
            }
        }

        private async Task PromptForDdfDownload()
        {
            // Sets the flag before the alert so that later passes through MainMenu_Appeared take
            // the download branch.
            App.NeedToDownloadDdFs = true;

            await this.DisplayAlert(Resource.Generic_UpdateDefinition, Resource.Generic_NoDefinitionsFoundPrompt, Resource.Generic_OkString); //message box to explain.
            // Pushed without animation, inside the same transition page used for menu navigation.
            await this.Navigation.PushAsync(new MainMenu_Trans(Resource.ScreenTitle_MainMenuTransition, new DownloadPage()), false);
        }

        /// <summary>
        /// Copies embedded ".ddfs" resources to the phone, skipping any whose file name already
        /// appears inside an existing file's name.
        /// </summary>
        private static void CopyDdfsFromResources(fileHelper myFileHelper)
        {
            var assembly = typeof(Branding).GetTypeInfo().Assembly;

            var nameSpace = typeof(Branding).Namespace + ".DDFS";

            var allResources = assembly.GetManifestResourceNames();
            // The list of files already on the phone is taken once before the loop, so files
            // written during this loop are not checked against it.
            var foundResources = myFileHelper.GetDDFSFiles();

            foreach (var resource in allResources)
            {
                if (!resource.Contains(".ddfs"))
                {
                    continue;
                }

                byte[] file;

                using (var stream = assembly.GetManifestResourceStream(resource))
                {
                    long length = stream.Length;
                    var bytes = new byte[length];
                    stream.Read(bytes, 0, (int)length);
                    file = bytes;
                }

                // Strips the namespace prefix plus ".DDFS." the same way as the firmware copy
                // above.
                var fileName = resource.Remove(0, nameSpace.Length + 1);

                var copyFile = true;
                foreach (var found in foundResources)
                {
                    // Substring match rather than equality, so any stored name that contains
                    // fileName counts as already present.
                    if (found.Contains(fileName))
                    {
                        copyFile = false;
                        break;
                    }
                }

                if (copyFile)
                {
                    myFileHelper.WriteDdfsFileToPhone(fileName, file);
                }
            }
        }

        private async Task<bool> GetPermissions()
        {
            var PermHelper = new PermissionHelper(this);

            // True only when PermissionHelper reports that all requested permissions were granted.
            return await PermHelper.GetPermissionAll();
        }


        private async void OnItemSelected(object sender, EventArgs e)
        {
            if (lockInputs)
            {
                return;
            }
            lockInputs = true;

            var PermHelper = new PermissionHelper(this);

            // Item1 is taken as the storage status and Item2 as the Bluetooth status.
            var permissions = await PermHelper.CheckStatuses();

            BLEAllowed = permissions.Item2;
            storageAllowed = permissions.Item1;

            // The layout is only found when the sender is a Master_ListView_Item_Frame or an
            // AboutControl and is also a Grid; any other sender gives null.
            var layout = ((sender as Master_ListView_Item_Frame) ?? (object)(sender as AboutControl)) as Grid;

            if (!(layout?.BindingContext is Master_ListView_Item item))
            {
                return;
            }

            var allowed = true;

            Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);
            Page nextPage = null;

            if (item.TargetType == typeof(Bluetooth_Detect_Drive))
            {
                // Both Bluetooth targets need storage and Bluetooth permission.
                allowed = storageAllowed && BLEAllowed;
                nextPage = new Bluetooth_Detect_Drive();
            }
            else if (item.TargetType == typeof(Bluetooth_Detect_OptiStick))
            {
                allowed = storageAllowed && BLEAllowed;
                nextPage = new Bluetooth_Detect_OptiStick();
            }
            else if (item.TargetType == typeof(NFC_Main))
            {
                var deviceHelper = new deviceHelper();
                var NFCInfo = deviceHelper.GetNFC_GraphicsData();

                // If NFC is unavailable, unsupported or turned off, the app shows NFC_Error with
                // no permission check, since allowed stays true.
                if (!NFCInfo.IsNfcHelperAvailable)
                {
                    nextPage = new NFC_Error();
                }
                else
                {
                    var NFCHardwareSupported = App.NfcHelper.NFCSupported();
                    var NFCSoftwareEnabled = App.NfcHelper.NFCEnabled();
                    if (!NFCHardwareSupported || !NFCSoftwareEnabled)
                    {
                        nextPage = new NFC_Error();
                    }
                    else
                    {
                        allowed = storageAllowed;
                        nextPage = new NFC_Main();
                    }
                }
            }
            else if (item.TargetType == typeof(About_Main))
            {
                // About needs no permissions.
                nextPage = new About_Main();
            }
            else if (item.TargetType == typeof(FileManager))
            {
                allowed = storageAllowed;
                nextPage = new FileManager();
            }

            if (!allowed)
            {
                // When a permission is missing, the app asks again and unlocks the inputs without
                // navigating, so the user must tap again after granting.
                await new PermissionHelper(this).GetPermissionAll();

                lockInputs = false;
                return;
            }

            if (nextPage != null && allowed)
            {
                // Requests permissions once more before pushing the page, and does not use the
                // result.
                await GetPermissions();
                await this.Navigation.PushAsync(new MainMenu_Trans(Resource.ScreenTitle_MainMenuTransition, nextPage), false);
            }

            lockInputs = false;
        }
    }
}
