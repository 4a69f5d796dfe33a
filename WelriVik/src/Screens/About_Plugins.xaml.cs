using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using WelriVik.Globalisation;
using Microsoft.AppCenter.Analytics;
using NLog;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

namespace WelriVik.Screens
{
    public partial class About_Plugins : ContentPage
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// True while OnItemSelected is handling a selection, so a second selection during the
        /// awaited action sheet or navigation is ignored. OnAppearing clears it again.
        /// </summary>
        private bool lockInputs;

        public static ListViewHeaderConfig plugin_Header; 

        /// <summary>
        /// Assigned only when the CSV resource is found; otherwise it keeps whatever an earlier
        /// construction set, or null.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<Plugin_Details> Plugins;

        public About_Plugins()
        {
            //Build list of installed packages
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var resourceNames = assembly.GetManifestResourceNames();
            // Matches the first resource whose name contains the file name, so a namespace prefix
            // on the resource name still matches.
            var resource = resourceNames.FirstOrDefault(r => r.Contains("InstalledPackages.csv"));

            if (resource != null)
            {
                // The factory delays opening the stream until ToList enumerates, and the stream is
                // disposed once enumeration ends. Skip(1) drops the header row.
                var allPlugins = ReadLines(() => assembly.GetManifestResourceStream(resource), Encoding.UTF8)
                        .Skip(1)
                        .Select(Plugin_Details.FromCsv)
                        .ToList();

                List<Plugin_Details> pluginMicrosoftList = new List<Plugin_Details>();
                List<Plugin_Details> pluginXamList = new List<Plugin_Details>();

                // Walks backwards so that RemoveAt(i) only shifts rows already visited. Because
                // the groups are therefore filled in reverse file order, Distinct keeps the last
                // row in the file for each LicenceUrl: rows X(url A) then Y(url A) leave only Y.
                for (int i = allPlugins.Count - 1; i >= 0; i--)
                {

                    // The Microsoft test runs first, so an Author containing both words lands in
                    // the Microsoft group.
                    if (allPlugins[i].Author.Contains("Microsoft"))
                    {
                        // Showing the group name with a blank version lets the rows that Distinct
                        // collapses appear as a single entry.
                        allPlugins[i].Plugin = allPlugins[i].PluginGroup;

                        allPlugins[i].Version = "";
                        pluginMicrosoftList.Add(allPlugins[i]);
                        allPlugins.RemoveAt(i);

                    }
                    else if (allPlugins[i].Author.Contains("Xamarin"))
                    {
                        allPlugins[i].Plugin = allPlugins[i].PluginGroup;

                        allPlugins[i].Version = "";
                        pluginXamList.Add(allPlugins[i]);
                        allPlugins.RemoveAt(i);
                    }
                }
                pluginXamList = Distinct(pluginXamList);
                pluginMicrosoftList = Distinct(pluginMicrosoftList);

                // Ungrouped rows keep their file order and are followed by the Microsoft group,
                // then the Xamarin group.
                allPlugins.AddRange(pluginMicrosoftList);
                allPlugins.AddRange(pluginXamList);

                Plugins = new System.Collections.ObjectModel.ObservableCollection<Plugin_Details>(allPlugins);
            }
            



            plugin_Header = new ListViewHeaderConfig();

            NavigationPage.SetBackButtonTitle(this, Globalisation.Resource.generic_back);

            InitializeComponent();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;

            Title = Resource.InstalledPlugins_Title.ToUpper();

            // Clearing the selection lets the same row be tapped again. The ItemSelected event it
            // raises carries a null item, which OnItemSelected skips.
            FileListView.ItemTapped += (sender, e) =>
            {
                if (e.Item == null)
                    return;
                ((ListView)sender).SelectedItem = null;
            };
        }

        /// <summary>
        /// The using blocks run lazily, so the stream is opened on first enumeration and closed at
        /// the end or when the enumerator is disposed early.
        /// </summary>
        static IEnumerable<string> ReadLines(Func<Stream> streamProvider, Encoding encoding)
        {
            using (var stream = streamProvider())
            using (var reader = new StreamReader(stream, encoding))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }

        /// <summary>
        /// Because != is used, two rows whose LicenceUrl is null also count as duplicates, so only
        /// the first of them is kept.
        /// </summary>
        private static List<Plugin_Details> Distinct(IEnumerable<Plugin_Details> plugins)
        {
            List<Plugin_Details> distinctPlugins = new List<Plugin_Details>();

            // The Where is lazy and checks distinctPlugins as it grows, so an item is dropped
            // when an earlier kept item has the same LicenceUrl. For example, URLs A, B, A give A,
            // B. This is O(n²), which is acceptable for short lists.
            foreach (var plugin in plugins.Where(plugin => distinctPlugins.All(s => s.LicenceUrl != plugin.LicenceUrl)))
            {
                distinctPlugins.Add(plugin);
            }

            return distinctPlugins;
        }

        protected override void OnAppearing()
        {
            lockInputs = false;
            base.OnAppearing();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lockInputs)
            {
                return;
            }

            lockInputs = true;

            var item = e.SelectedItem as Plugin_Details;

            if (item != null)
            {
                string action = null;

                Logger.Info("Showing info about " + item.Plugin + " plugin");
                Analytics.TrackEvent("Plugin license selected");

                // With both URLs the user picks one from a sheet. A cancelled sheet yields a value
                // that matches neither label below, so nothing opens.
                if (!string.IsNullOrEmpty(item.LicenceUrl) && ! string.IsNullOrEmpty(item.CopyrightUrl))
                {
                    List<string> actionButtons = new List<string>() { Resource.InstalledPlugins_Licence.ToUpper(), Resource.InstalledPlugins_Copyright.ToUpper()};

                    action = await DisplayActionSheet(Resource.InstalledPlugins_Title.ToUpper(), Resource.Generic_CancelString, null,actionButtons.ToArray());

                }
                else if (!string.IsNullOrEmpty(item.LicenceUrl))
                {
                    action = Resource.InstalledPlugins_Licence.ToUpper(); 
                }
                else if (item.CopyrightUrl != null & item.CopyrightUrl != "")
                {
                    action = Resource.InstalledPlugins_Copyright.ToUpper(); 
                }

                if (action != null)
                {
                    // The action is compared with the same uppercased resource strings that were
                    // shown as buttons, so the two must stay built the same way.
                    if (action == Resource.InstalledPlugins_Licence.ToUpper())
                    {
                        try
                        {
                            // A failed push is logged and reported, and the user stays on this
                            // page.
                            await Navigation.PushAsync(new HtmlLabelPage(Resource.InstalledPlugins_Licence.ToUpper(), null, item.LicenceUrl,false));
                        }
                        catch (Exception exception)
                        {
                            Crashes.TrackError(exception);
                            Logger.Error(exception, "Failed to load license for " + item.Plugin);
                        }
                    }
                    else if (action == Resource.InstalledPlugins_Copyright.ToUpper())
                    {
                        try
                        {
                            await Navigation.PushAsync(new HtmlLabelPage(Resource.InstalledPlugins_Copyright.ToUpper(), null, item.CopyrightUrl, false));
                        }
                        catch (Exception exception)
                        {
                            Crashes.TrackError(exception);
                            Logger.Error(exception, "Failed to load copyright for " + item.Plugin);
                        }
                    }
                }
            }


            ((ListView)sender).SelectedItem = null;
            // The flag is cleared only after the selection is reset, so the ItemSelected event
            // raised by that reset returns early instead of being handled.
            lockInputs = false;

        }
    }

}
