using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MoreLinq;
using WelriVik.Globalisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelriVik {
	[XamlFilePath("Screens\\About_Plugins.xaml")]
	public partial class About_Plugins : ContentPage {
		#region "Definitions"
		#region "Private Fields"
		bool lockInputs;
		#endregion "Private Fields"
		#region "Public Properties"
		public static ListViewHeaderConfig plugin_Header;
		public static System.Collections.ObjectModel.ObservableCollection<Plugin_Details> Plugins;
		#endregion "Public Properties"
		#region "Constructors"
		public About_Plugins() {
			#region "Load Plugin Data"
			Assembly assembly = typeof(App).GetTypeInfo().Assembly;
			// Takes the first manifest resource whose name contains the CSV file name; if none
			// matches, Plugins is not reassigned.
			string resourceID = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains("InstalledPackages.csv"));
			if (resourceID != null) {
				Stream stream = assembly.GetManifestResourceStream(resourceID);
				List<Plugin_Details> allPlugins=DataAccess.DataTable.New.ReadLazy(stream).RowsAs<Plugin_Details>().ToList();
				List<Plugin_Details> MicrosoftPlugins=new List<Plugin_Details>();
				List<Plugin_Details> XamarinPlugins = new List<Plugin_Details>();
				// Walks backwards so RemoveAt does not shift the rows still to be visited.
				for(int i=allPlugins.Count-1;i>=0;i--) {
					// Microsoft is tested first, so an author string containing both names lands
					// in the Microsoft list.
					if(allPlugins[i].Author.Contains("Microsoft")) {
						// Grouped rows show their group name and no version, so several packages
						// from one vendor can collapse into one entry.
						allPlugins[i].Plugin=allPlugins[i].PluginGroup;
						allPlugins[i].Version="";
						MicrosoftPlugins.Add(allPlugins[i]);
						allPlugins.RemoveAt(i);
						continue;
					}
					if(allPlugins[i].Author.Contains("Xamarin")) {
						allPlugins[i].Plugin=allPlugins[i].PluginGroup;
						allPlugins[i].Version="";
						XamarinPlugins.Add(allPlugins[i]);
						allPlugins.RemoveAt(i);
						continue;
					}
				}
				// DistinctBy keeps the first row per LicenceUrl. Because the lists were filled in
				// reverse, three Xamarin rows sharing one URL leave only the one that came last in
				// the CSV.
				XamarinPlugins=XamarinPlugins.DistinctBy((i)=>{return i.LicenceUrl; }).ToList();
				MicrosoftPlugins=MicrosoftPlugins.DistinctBy((i)=> { return i.LicenceUrl; }).ToList();
				// Vendor entries are appended after the remaining rows, which are still in reverse
				// CSV order.
				allPlugins.AddRange(MicrosoftPlugins);
				allPlugins.AddRange(XamarinPlugins);
				Plugins = new System.Collections.ObjectModel.ObservableCollection<Plugin_Details>(allPlugins);
			}
			#endregion
			#region "Setup Page Layout"
			plugin_Header = new ListViewHeaderConfig();
			NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
			#endregion
			InitializeComponent();
			this.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
			this.Title = Resource.InstalledPlugins_Title.ToUpper();
			this.FileListView.ItemTapped += (sender, e) => {
				if (e.Item == null) return;
				((ListView)sender).SelectedItem = null;
			};
		}
		#endregion "Constructors"
		#region "Events Overrides"
		protected override void OnAppearing() {
			// Clears the lock when returning from a pushed page.
			lockInputs = false;
			base.OnAppearing();
		}
		#endregion "Events Overrides"
		#region "Event Handlers"
		async void OnItemSelected(object sender, SelectedItemChangedEventArgs e) {
			if (lockInputs == true) return;
			lockInputs = true;
			object selectedItem = e.SelectedItem;
			Plugin_Details myRow = selectedItem as Plugin_Details;
			if (myRow != null) {
				string selectResult = null;
				// Both URLs present: the user chooses. Cancel returns a string that matches
				// neither option, so nothing opens.
				if (string.IsNullOrEmpty(myRow.LicenceUrl) == false && string.IsNullOrEmpty(myRow.CopyrightUrl) == false) {
					List<string> TypeOptions = new List<string> { Resource.InstalledPlugins_Licence.ToUpper(), Resource.InstalledPlugins_Copyright.ToUpper()};
					selectResult = await DisplayActionSheet(Resource.InstalledPlugins_Title.ToUpper(), Resource.Generic_CancelString, null, TypeOptions.ToArray());
				} else if (string.IsNullOrEmpty(myRow.LicenceUrl) == false) {
					selectResult = Resource.InstalledPlugins_Licence.ToUpper();
				} else if (myRow.CopyrightUrl!=null && myRow.CopyrightUrl != "") {
					selectResult = Resource.InstalledPlugins_Copyright.ToUpper();
				}
				if (selectResult != null) {
						if (selectResult == Resource.InstalledPlugins_Licence.ToUpper()) {
							try {
								await Navigation.PushAsync(new HtmlLabelPage(Resource.InstalledPlugins_Licence.ToUpper(), null, myRow.LicenceUrl, false));
							} catch {
							}
						} else if (selectResult == Resource.InstalledPlugins_Copyright.ToUpper()) {
							try {
								await Navigation.PushAsync(new HtmlLabelPage(Resource.InstalledPlugins_Copyright.ToUpper(), null, myRow.CopyrightUrl, false));
							} catch {
							}
						}
				}
			}
			((ListView)sender).SelectedItem = null;
			lockInputs = false;
		}
		#endregion "Event Handlers"
		#endregion "Definitions"
	}
}
