using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NLog;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class About_Main : ContentPage {
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Static and replaced on every refresh, so it always holds the collection most recently
		/// bound by any instance.
		/// </summary>
		public static Master_listview_Item_Collection MenuItems;
		public static ListViewHeaderConfig ListViewHeader;
		/// <summary>
		/// True while OnItemSelected is awaiting navigation or sharing, so taps in that time are
		/// ignored.
		/// </summary>
		private bool lockInputs = false;
		public About_Main() {
			NavigationPage.SetBackButtonTitle(this, Resource.generic_back);

			ListViewHeader = new ListViewHeaderConfig();

			InitializeComponent();

			BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

			Label_Version.TextColor = App.CompanyColour.LightOnDark.TextSubtle;
			Label_Version.FontSize = (18);

			Label_ProductDetails.TextColor = App.CompanyColour.LightOnDark.Text;
			Label_ProductDetails.FontSize = (18);

			toolBarButton_LegalInfo.IconImageSource = "info.png";

			RefreshLabels();
		}

		private void RefreshLabels()
		{
			// Unbinds the old collection while the new one is built; the list is bound again once
			// all entries are added.
			SettingsOptionList.ItemsSource = null;
			MenuItems = new Master_listview_Item_Collection()
			{
				new Master_ListView_Item(true)
				{
					Primary_Text = Resource.ScreenTitle_About_Settings,
					IconSource_1 = "Composite_Setting.png",
					TargetType = typeof(About_Settings),
					HasNavigation = true
				}
			};
			// The support entry is added only when App.UserMans has at least one entry.
			if (App.UserMans.Count > 0) {
				MenuItems.Add(new Master_ListView_Item(true) {
					Primary_Text = Resource.ScreenTitle_Support,
					IconSource_1 = "WorldWideWeb.png",
					TargetType = typeof(About_UserMan),
					HasNavigation = true
				});
			}

			// LogFactory only serves as a marker matched in OnItemSelected and is never created;
			// HasNavigation is false because this entry shares a file instead of opening a page.
			MenuItems.Add(
				new Master_ListView_Item(true)
				{
					Primary_Text = "Export logs",
					IconSource_1 = "ShareIcon.png",
					TargetType = typeof(LogFactory),
					HasNavigation = false
				});

			SettingsOptionList.ItemsSource = MenuItems;

			string EmuString = "";

			VersionHelper lVersion = new VersionHelper();

			Title = Resource.ScreenAbout_Title.ToUpper();
			Label_Version.Text = Resource.About_Version;
			Label_ProductDetails.Text = "<html><body>" + BrandingStrings.AppName_HTML + ": " + lVersion.version + EmuString + "<br />" + String.Format(Resource.About_CopyRightInfo, BrandingStrings.CompanyName) + "</body></html>";
		}

		private async void ToolBarButton_LegalInfo_Clicked(object sender, EventArgs e) {
			Logger.Debug("About tool bar button pressed");

			Assembly assembly = typeof(Branding).GetTypeInfo().Assembly;

			string[] resourceNames = assembly.GetManifestResourceNames();

			// Takes the first embedded resource whose name contains the agreement file name; with
			// none, the agreement option is not offered.
			string fileName = resourceNames.FirstOrDefault(r => r.Contains("OptiToolsAgreement.html"));

			List<string> buttons = new List<string>();

			if (fileName != null) {
				buttons.Add(Resource.AboutScreen_EndUserAgreement);
			}

			buttons.Add(Resource.InstalledPlugins_Title);

			string Result = "";
			// The sheet is shown only when the agreement exists; otherwise the plugin list opens
			// directly. Cancel returns a string that matches neither branch below.
			if (buttons.Count > 1) {
				Result = await DisplayActionSheet(Resource.ScreenAbout_Title.ToUpper(), Resource.Generic_CancelString, null, buttons.ToArray());
			}
			else {
				Result = buttons[0];
			}

			if (Result == Resource.AboutScreen_EndUserAgreement) {
				Logger.Info("End user agreement shown");
				if(fileName == null) {
					Logger.Error("End user agreement failed to load!");
					return;
				}
				byte[] fileBytes = new byte[] { };

				// Reads the whole resource into a buffer sized from the stream length; if the
				// stream is null, fileBytes stays empty and the page gets empty contents.
				await using (Stream dataStream = assembly.GetManifestResourceStream(fileName)) {
					if (dataStream != null) {
						long fileLength = dataStream.Length;
						byte[] buffer = new byte[fileLength];

						await dataStream.ReadAsync(buffer, 0, (int)fileLength);

						fileBytes = buffer;
					}
				}
				string FileContents = Encoding.UTF8.GetString(fileBytes, 0, fileBytes.Length);
				await Navigation.PushAsync(new HtmlLabelPage(Resource.AboutScreen_EndUserAgreement, FileContents));
			}
			else if (Result == Resource.InstalledPlugins_Title) {
				Logger.Info("Third party plugins shown");
				await Navigation.PushAsync(new About_Plugins());
			}

		}

		protected override void OnAppearing() {
			base.OnAppearing();
			RefreshLabels();
			// The extra feature request is made only when the branding supports it, and always
			// after the labels are refreshed.
			if (!App.BrandingData.SupportsExtraFeatures) {
				return;
			}
			ExtraFeatures lFeatures = new ExtraFeatures();
			lFeatures.GenerateRequestForExtraFeature(ExtraFeaturesEnum.EmbeddedMode, this);
		}
		private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e) {
			if (lockInputs) { return; }
			// The flag is set before the selection is cleared, so the ItemSelected event raised by
			// that clearing returns early.
			lockInputs = true;
			((ListView)sender).SelectedItem = null;
			var item = e.SelectedItem as Master_ListView_Item;
			if (item != null) {
				if (item.TargetType == typeof(About_Settings)) {
					Logger.Info("About settings selected");
					await Navigation.PushAsync(new About_Settings());
				} else if (item.TargetType == typeof(About_UserMan)) {
					Logger.Info("User manuals selected");
					await Navigation.PushAsync(new About_UserMan());
				}
				else if (item.TargetType == typeof(LogFactory)) {
					Logger.Info("Export logs selected");
					String compressedLogsFilePath = "";
					// The zip path comes back through the out parameter and is shared only when
					// compression reports success.
					if (App.CompressLogFolder(out compressedLogsFilePath)) {
						await Share.RequestAsync(new ShareFileRequest { Title = BrandingStrings.AppName + " Logs", File = new ShareFile(compressedLogsFilePath) { ContentType = "application/zip" } });
					}
					else {
						Logger.Warn("Error compressing logs");
					}
				}
			}
			((ListView)sender).SelectedItem = null;
			// Released only after all awaits finish, so input stays locked for the whole
			// navigation or share.
			lockInputs = false;
		}
	}
}
