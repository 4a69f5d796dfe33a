/*
 * Runs the app's start screen: it builds the menu entries, prepares drive-definition (DDFS) and
 * firmware files, and sends taps on menu entries to the matching screen. Each time the page
 * appears, OnAppearing rebuilds the menu, reports a failed open-by-file and then raises the
 * private Appeared event. MainMenu_Appeared handles that event: it checks or requests permissions,
 * copies embedded resources, then either prompts for a DDFS download or starts loading
 * definitions, and finally offers a DDFS update. Taps go to the one shared handler,
 * OnItemSelected, and the lockInputs flag blocks a second tap until the first finishes or the page
 * appears again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using WelriVik.Helpers;
using WelriVik.Globalisation;
using WelriVik.Screens;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using PCLExt.FileStorage.Folders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using WelriVik;

namespace WelriVik.Screens
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainMenu : ContentPage
	{
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger(); // gets the name of the current namespace + class

        /// <summary>
        /// Set from the location permission on each tap; both Bluetooth screens need it together
        /// with storage.
        /// </summary>
        bool BLEAllowed;

		/// <summary>
		/// Set when a tap is first handled, cleared at the end of each navigation or rejection
		/// branch and again in OnAppearing.
		/// </summary>
		bool lockInputs;
		bool storageAllowed;

		/// <summary>
		/// The first Appeared requests permissions from the user; each later one only reads their
		/// status.
		/// </summary>
		bool PermissionAsked;

		public MainMenu()
		{
			OrientationHelper orientation = new OrientationHelper();
			orientation.ForcePortrait();

            InitializeComponent();
			SetupGui();

            SetupSeparatorColour(App.CompanyColour.LightOnDark.TextSubtle);

			// A single recognizer serves all five entries; the handler tells them apart by the
			// sender's BindingContext, not by which view raised the tap.
			TapGestureRecognizer tappedItem = new TapGestureRecognizer();
			tappedItem.Tapped += OnItemSelected;

			About.GestureRecognizers.Add(tappedItem);
			OptidriveConnect.GestureRecognizers.Add(tappedItem);
			OptistickConnect.GestureRecognizers.Add(tappedItem);
			NFCConnect.GestureRecognizers.Add(tappedItem);
			FileManager.GestureRecognizers.Add(tappedItem);

            NavigationPage.SetHasNavigationBar(this, false);

            // Darker background colour is bottom of screen so need to set for MainSections that don't stretch
            PageBackground.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            // The page colour shows below sections that don't fill the screen, while
            // PageBackground holds the darker colour.
            this.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;

			// Publishes this page through App so other code can reach the menu.
			App.MainMenu = this;
			// Appeared is raised at the end of every OnAppearing, so the startup work in
			// MainMenu_Appeared reruns on each return to the menu.
			this.Appeared += MainMenu_Appeared;
		}

		void SetupSeparatorColour(Color seperatorColour)
		{
			Seperator1.BackgroundColor = seperatorColour;
			Seperator2.BackgroundColor = seperatorColour;
			Seperator3.BackgroundColor = seperatorColour;
			Seperator4.BackgroundColor = seperatorColour;
			Seperator5.BackgroundColor = seperatorColour;
		}

		void SetupGui()
		{
            // Builds the About entry's BindingContext, including its styling, and OnItemSelected
            // later reads the TargetType back from it.
            About.BindingContext = new Master_ListView_Item(isStartMenu: true)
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
            // The stack behind the About entry copies the colour just set on the item, so both use
            // one source.
            About_stack.BackgroundColor = ((Master_ListView_Item)About.BindingContext).BackGroundColor;

			OptidriveConnect.BindingContext = new Master_ListView_Item(isStartMenu: true)
			{
				Primary_Text = string.Format(Resource.PrimaryScreen_ConnectToDrive_BT, BrandingStrings.DriveName_HTML),
				IconSource_1 = "Composite_BT.png",
				IconSource_2 = "Composite_Transfer.png",
				IconSource_3 = "Composite_GenDrive.png",
				TargetType = typeof(Bluetooth_Detect_Drive)
			};

            // The NFC entry is only considered when OptistickSmart is supported; without it both
            // Optistick rows are hidden.
            if (App.Features.Supports_OptistickSmart)
			{
				OptistickConnect.BindingContext = new Master_ListView_Item(isStartMenu: true)
				{
					Primary_Text = string.Format(Resource.PrimaryScreen_ConnectToOptiStick_BT, BrandingStrings.OptistickSmartName_short_HTML),
                    IconSource_1 = "Composite_BT.png",
                    IconSource_2 = "Composite_Transfer.png",
                    IconSource_3 = "Composite_Stick.png",
                    TargetType = typeof(Bluetooth_Detect_OptiStick)
				};

                if(App.Features.Supports_NFC)
                {
                    NFCConnect.BindingContext = new Master_ListView_Item(isStartMenu: true)
                    {
                        Primary_Text = string.Format(Resource.PrimaryScreen_ConnectToOptiStick_NFC, BrandingStrings.OptistickSmartName_short_HTML),
                        IconSource_1 = "Composite_NFC.png",
                        IconSource_2 = "Composite_Transfer.png",
                        IconSource_3 = "Composite_Stick.png",
                        TargetType = typeof(NFC_Main)
                    };
                } else {
                    NFCConnectStack.IsVisible = false;
                }

            }
            else
			{
				BLEConnectStack_stick.IsVisible = false;
				NFCConnectStack.IsVisible = false;
			}

            var myType = typeof(ManageParameterFiles);
            FileManager.BindingContext = new Master_ListView_Item(isStartMenu: true)
            {
                Primary_Text = Resource.PrimaryScreen_ManageFiles,
                IconSource_1 = "Composite_Setting.png",
                IconSource_3 = "Composite_GenDrive.png",
                TargetType = myType
            };

            // Update Padding for Top & Bottom
            var safeInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(this.On<Xamarin.Forms.PlatformConfiguration.iOS>());
            // The top inset is not used as padding; it is applied below as TopBoxView's height
            // plus 15, so a top inset of 44 gives a height of 59.
            var safeArea = new Thickness(safeInsets.Left, 0, safeInsets.Right, safeInsets.Bottom);
            PageBackground.Padding = safeArea;
            TopBoxView.HeightRequest = safeInsets.Top + 15;
        }

        event EventHandler Appeared;

		/// <summary>
		/// Stays true until the first OnDisappearing, so the usage agreement appears only on the
		/// first appearance of this page instance.
		/// </summary>
		bool isFirstOpen = true;

        async protected override void OnAppearing()
        {
            base.OnAppearing();

            // Rebuilds every entry's BindingContext on each appearance, not just in the
            // constructor.
            SetupGui();

            // Re-enables taps when returning from a screen pushed by OnItemSelected, and clears
            // App.SessionRoot.
            lockInputs = false;
            App.SessionRoot = null;

            // An alert is shown both when the save reports failure and when reading its result
            // throws.
            if (App.OpenedByFile != null)
            {
                Logger.Info("App opened by file");
                try
                {
                    if (App.OpenedByFile.SaveSucess)
                    {
                        Logger.Info("File save successful");
                    }
                    else
                    {
                        Logger.Warn("Was opened by file, but was not saved!");
                        await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Error_openingFileError, Resource.Generic_OkString);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to save open by file!");
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Error_openingFileError, Resource.Generic_OkString);
                }
            }

            // Cleared after handling so a later appearance doesn't report the same file again.
            App.OpenedByFile = null; // Must do last

            // Starts MainMenu_Appeared; OnAppearing doesn't wait for it.
            Appeared?.Invoke(this, new EventArgs());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isFirstOpen = false;
            // Stops an Appeared handler still waiting on a delay or await from showing the update
            // prompt once another screen is on top.
            CanShowDdfsUpdate = false;
        }

        bool IsAlreadyShowingToUser { get; set; } = false;

        /// <summary>
        /// Once the user declines, the update prompt is not shown again for the life of this page
        /// instance.
        /// </summary>
        bool UserSaidNoToUpdate { get; set; } = false;

        private bool CanShowDdfsUpdate { get; set; } = false;

        /// <summary>
        /// Cached result of the update check; the check runs again only while this is null, and it
        /// is reset to null after the user accepts a download.
        /// </summary>
        DdfsUpdateStatus ddfsStatus { get; set; }

        private async void MainMenu_Appeared(object sender, EventArgs e)
        {
            // Set before the delay so an OnDisappearing during the wait can clear it and suppress
            // the prompt.
            CanShowDdfsUpdate = true;
            await Task.Delay(1000); // let oes happen

            if (isFirstOpen && App.Features.showsUsageAgreementEveryStartup)
			{
                // Tell user that they shouldn't edit SMV Files
                await DisplayAlert(Resource.Generic_Warning.ToUpper(), Resource.StartUpUsageAgreement, Resource.Generic_accept);
			}

			bool permissionsGranted;
			if (PermissionAsked)
			{
				Logger.Trace("Check permissions are ok");
				PermissionsStatus permissionsStatus = await PermissionHelper.CheckAllPermissionsStatus();
				// Startup work counts as permitted only when both storage and location are
				// granted.
				permissionsGranted = permissionsStatus.StorageGranted && permissionsStatus.LocationGranted;
			}
			else
			{ 
				PermissionAsked = true;
				Logger.Info("Request permissions from user");
                permissionsGranted = await GetPermissions();
			}
			string grantedString = permissionsGranted ? "Granted" : "Denied";
			Logger.Info($"Permissions are {grantedString}");

            if (permissionsGranted)
            {
                fileHelper myFileHelper = new fileHelper();

                // Find and copy over the firmware files
                if (App.IsFirstRun &&  !App.Features.Supports_InternetFacingSupport)
				{
                    CopyOptistickFirmwareFromResources(myFileHelper);
                }

                // Find and copy over the ddf files
                if (!App.Features.Supports_InternetFacingSupport)
                {
                    CopyDdfsFromResources(myFileHelper);
                }

                // Try opening all the ddf files and adding them to a list
                if (!myFileHelper.GetDDFSFiles().Any())
                {
                    if (App.Features.Supports_InternetFacingSupport)
                    {
                        Logger.Info("User needs to download DDFS");
                        await PromptForDdfDownload(showWarning: true);
                    }
                    else
                    {
                        CopyDdfsFromResources(myFileHelper);
                    }
                }
                else if (App.DriveDefinitionsList.Count < 1)
                {
                    if (App.NeedToDownloadDdFs)
                    {
                        if (App.Features.Supports_InternetFacingSupport)
                        {
                            Logger.Info("App needs to download DDFS");
                            await PromptForDdfDownload(showWarning: true);
                        }
                    }
                    else
                    {
                        // Skipped while a load is already running so that repeated appearances
                        // don't start it twice.
                        if (!App.OpeningDdFs)
                        {
                            Logger.Debug("Start Opening DDFS");
                            App.NeedToDownloadDdFs = false;
                            App.InitTask();
                            App.GetDdFs.Start();
                        }

                    }
                }

                if (App.Features.Supports_InternetFacingSupport)
                {
                    // Are there any updates available
                    if (ddfsStatus == null)
                    {
                        if (App.Features.IsCheckingForDdfsUpdatesAllowed)
                        {
                            if (!App.NeedToDownloadDdFs)
                            {
                                // check for updates
                                bool isUserOnWiFi = CrossConnectivity.Current.ConnectionTypes.Any(type => type == ConnectionType.WiFi || type == ConnectionType.Desktop);
                                if (isUserOnWiFi)
                                {
                                    Logger.Debug($"Check for DDFS updates, user is on WiFi");
                                    DDFUpdateHelper ddfsUpdateHelper = new DDFUpdateHelper();
                                    ddfsStatus = await ddfsUpdateHelper.IsDdfUpdateAvailable();
                                    Logger.Info(ddfsStatus.isUpdateAvailable ? "DDFS updates available" : "No DDFS updates available");
                                } else {
                                    Logger.Debug($"Don't check for DDFS updates, user is on Data");
                                }
                            }
                        }
                    }
                }

                // Is this a good time to check
                if (CanShowDdfsUpdate)
                {
                    // A null status counts as no update; the flags stop the prompt after a refusal
                    // and while one is already on screen.
                    if ((ddfsStatus?.isUpdateAvailable ?? false) && UserSaidNoToUpdate == false && !IsAlreadyShowingToUser)
					{
						// IsAlreadyShowingToUser is set inside the queued callback, so it guards
						// later Appeared runs against a second alert while this one is open.
						Device.BeginInvokeOnMainThread(async () => 
						{
                            Logger.Debug("Show user there is DDFS available");
                            // // Ask user if they want to update drive definitions
                            IsAlreadyShowingToUser = true;
							bool userWantsToDownload = await DisplayAlert(Resource.Generic_UpdateDefinition, 
																		  String.Format(Resource.Generic_FoundDdfsUpdate, BrandingStrings.AppName), 
									                                      Resource.Generic_Yes_string,
	                                                                      Resource.Generic_No_string);
							if (userWantsToDownload)
							{
                                Logger.Info("User wants to download DDFS updates");
                                await PromptForDdfDownload(showWarning: false);
								// Clearing the status makes the next appearance check for updates
								// again.
								ddfsStatus = null;
							}
							else
							{
                                Logger.Info("User declined to download DDFS updates");
                                UserSaidNoToUpdate = true;
							}
							IsAlreadyShowingToUser = false;
						});
					}
				}
            }
        }

        /// <summary>
        /// Copies each embedded resource whose name contains ".upgas" into the firmware download
        /// folder, logging any write failure and moving on to the next resource.
        /// </summary>
        static void CopyOptistickFirmwareFromResources(fileHelper myFileHelper)
		{
			var assembly = typeof(Branding).GetTypeInfo().Assembly;

            string firmwarePath = typeof(Branding).Namespace + ".Firmware";

            foreach (string resource in assembly.GetManifestResourceNames())
			{
                if(resource.Contains(".upgas"))
				{
                    byte[] bytes = null;
					using (var stream = assembly.GetManifestResourceStream(resource))
					{
						if (stream != null)
						{
							var length = stream.Length;
							var bytes2 = new byte[length];
							stream.Read(bytes2, 0, (int)length);
							bytes = bytes2;
						}
					}

					if (bytes != null)
					{
                        // Strips the namespace prefix plus its trailing dot: with namespace "X"
                        // the prefix "X.Firmware" is 10 long, 11 characters are removed, and
                        // "X.Firmware.a.upgas" becomes "a.upgas".
                        string fileName = resource.Remove(0, firmwarePath.Length + 1);
                        try { myFileHelper.writeBytes(fileName, bytes, App.FileTypes.firmwareDownloadLocation); }
                        catch (Exception e) { Logger.Error(e, "Firmware copy not written: " + fileName); }
					}
				}
			}
		}

		/// <summary>
		/// When showWarning is true it marks a download as needed and alerts first; in every case
		/// it pushes the download screen inside the transition page without animation.
		/// </summary>
		async Task PromptForDdfDownload(bool showWarning)
		{
            if (showWarning)
            {
                App.NeedToDownloadDdFs = true;
                await DisplayAlert(Resource.Generic_UpdateDefinition, Resource.Generic_NoDefinitionsFoundPrompt, Resource.Generic_OkString);
            }
            await Navigation.PushAsync(new MainMenu_Trans(Resource.ScreenTitle_MainMenuTransition, new DownloadPage()), false);
        }

        /// <summary>
        /// Writes each embedded resource whose name contains ".ddfs" to the phone unless an
        /// existing DDFS entry already contains its file name.
        /// </summary>
        static void CopyDdfsFromResources(fileHelper myFileHelper)
        {
            var assembly = typeof(Branding).GetTypeInfo().Assembly;

            string ddfsPath = typeof(Branding).Namespace + ".DDFS";

            string[] resourceNames = assembly.GetManifestResourceNames();

            // Read once before the loop, so files written during this loop are not in the list.
            var existingDdfsOnPhone = myFileHelper.GetDDFSFiles();
            foreach (string resourceName in resourceNames)
            {
                if (resourceName.Contains(".ddfs"))
                {
                    byte[] bytes;
                    using (var stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        var length = stream.Length;
                        var bytes2 = new byte[length];
                        stream.Read(bytes2, 0, (int)length);
                        bytes = bytes2;
                    }

                    // Same prefix stripping as the firmware copy, with ".DDFS" as the folder part.
                    string fileName = resourceName.Remove(0, ddfsPath.Length + 1);

                    bool isNotFoundOnPhone = true;
                    foreach (string existingDdf in existingDdfsOnPhone)
                    {
                        // Substring match against the stored entries, so a full path that ends in
                        // the file name counts as found.
                        if (existingDdf.Contains(fileName))
                        {
                            isNotFoundOnPhone = false;
                            break;
                        }
                    }

                    if (isNotFoundOnPhone)
                    {
                        myFileHelper.WriteDdfsFileToPhone(fileName, bytes);
                    }
                }
            }
        }

		async Task<bool> GetPermissions()
		{
			return await PermissionHelper.RequestAllNeededPermissionsAsync(this);
		}

		/// <summary>
		/// Reads fresh permission status, finds the tapped entry's Master_ListView_Item from the
		/// sender's BindingContext, and picks the target page and its permission needs from
		/// TargetType.
		/// </summary>
		async void OnItemSelected(object sender, EventArgs e)
		{
			if (lockInputs == false)
			{
				Logger.Info("User selected a menu item");
				lockInputs = true;

				PermissionsStatus permissionsStatus = await PermissionHelper.CheckAllPermissionsStatus();
				BLEAllowed = permissionsStatus.LocationGranted;
				storageAllowed = permissionsStatus.StorageGranted;

				// Menu rows arrive as Master_ListView_Item_Frame and the About entry as
				// AboutControl; any other sender yields a null item and the tap is ignored.
				Master_ListView_Item_Frame frameView = sender as Master_ListView_Item_Frame;
				Object thisObject;
				if (frameView != null)
				{
					thisObject = frameView;
				}
				else
				{
					thisObject = sender as AboutControl;
				}
				Master_ListView_Item item = (thisObject as BindableObject)?.BindingContext as Master_ListView_Item;
				if (item != null)
				{
					bool doesHaveCorrectPermissions = true; // Assume it does
					NavigationPage.SetHasBackButton(this, true);

					Page page = null;
					if (item.TargetType == typeof(Bluetooth_Detect_Drive))
					{
						// Bluetooth screens need storage and location; NFC and file management
						// need storage only; About needs none.
						doesHaveCorrectPermissions = storageAllowed && BLEAllowed;
						page = new Bluetooth_Detect_Drive();
					}
					else if (item.TargetType == typeof(Bluetooth_Detect_OptiStick))
					{
						doesHaveCorrectPermissions = storageAllowed && BLEAllowed;
						page = new Bluetooth_Detect_OptiStick();
					}
					else if (item.TargetType == typeof(NFC_Main))
					{
                        // NFC_Error is shown without a permission check when the NFC helper is
                        // unavailable or NFC is unsupported or turned off.
                        if (!new deviceHelper().GetNFC_GraphicsData().IsNfcHelperAvailable)
                        {
                            page = new NFC_Error();
                        } else {

    						bool supportsNfc = App.NfcHelper.NFCSupported();
    						bool enableNfc = App.NfcHelper.NFCEnabled();
    						if (!supportsNfc || !enableNfc)
    						{
                                Logger.Debug($"NFC Supported = {supportsNfc}");
                                Logger.Debug($"NFC enabled = {enableNfc}");
                                page = new NFC_Error();
                            } else {
                                doesHaveCorrectPermissions = storageAllowed;
                                page = new NFC_Main();
                            }
                        }
					}
					else if (item.TargetType == typeof(About_Main))
					{
						page = new About_Main();
					}
					else if (item.TargetType == typeof(ManageParameterFiles))
					{
						doesHaveCorrectPermissions = storageAllowed;
						page = new ManageParameterFiles();
					}

					// With missing permissions the user is asked again and the menu stays put,
					// with taps unlocked.
					if (!doesHaveCorrectPermissions)
					{
						Logger.Warn("Permissions must be accepted before going to a new screen");
						await PermissionHelper.RequestAllNeededPermissionsAsync(this);
						lockInputs = false;
					}
					else if (page != null)
					{
						Logger.Debug("Ask for permissions if needed");
						// Permissions are requested again before navigation even when the checks
						// above passed.
						await GetPermissions();

						Analytics.TrackEvent("MainMenu selection", new Dictionary<string, string> { { "Selected", page.ToString() } });
						Logger.Info($"{page.Title} selected");
						// Every destination is wrapped in the transition page and pushed without
						// animation.
						await Navigation.PushAsync(new MainMenu_Trans(Resource.ScreenTitle_MainMenuTransition, page), false);
						lockInputs = false;
					}
					else
					{
						// A TargetType with no matching branch leaves page null, so the tap only
						// unlocks input.
						lockInputs = false;
					}
				}
			}
		}
	}
}
