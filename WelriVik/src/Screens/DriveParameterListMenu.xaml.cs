using System;
using System.Linq;
using NLog;
using WelriVik.Globalisation;
using WelriVik.Parameter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    /// <summary>
    /// The parameter groups of a drive, each opening its parameters (DriveParameterListView). The
    /// drive is either connected (read by Drive_GetParametersWaitingScreen) or rebuilt from a
    /// parameter file; edits to a file's set are handed back to the page that opened it, through
    /// its SaveEditedFile, whenever this page is left with the set changed.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveParameterListMenu : ContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly DriveDetails _drive;
        private readonly string _fileName;
        private readonly bool _isOffline;
        private byte[] _savedSet;
        private Page _opener;
        private bool _lockInputs;

        public DriveParameterListMenu(DriveDetails drive, string fileName)
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            _drive = drive;
            _fileName = fileName;
            _isOffline = !drive.IsOnline;

            InitializeComponent();

            Title = Resource.Screen_Title_ParameterListMenu.ToUpper();
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            GroupList.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;

            // Rows alternate light and dark, as the parameter rows do.
            for (int i = 0; i < _drive.GroupParameters.Count; i++)
            {
                var style = i % 2 == 0 ? App.ListViewColour.Light : App.ListViewColour.Dark;
                _drive.GroupParameters[i].BackgroundColor = style.BackgroundColor;
                _drive.GroupParameters[i].Fontcolour = style.TextColor;
            }
            GroupList.ItemsSource = _drive.GroupParameters;

            if (_isOffline)
            {
                _savedSet = ParameterSetFileMethods.CompressParameterListToByteArray(_drive);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var stack = Navigation.NavigationStack;
            if (_opener == null && stack.Count > 1)
            {
                _opener = stack[stack.Count - 2];
            }
            DriveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
            DriveHeaderControl.InitialiseActionListeners();
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            _lockInputs = false;
        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => await App.HandleConnectionLost(this));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DriveHeaderControl.DeinitialiseActionListeners();
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
            if (_isOffline)
            {
                HandBackEdits();
            }
        }

        /// <summary>
        /// Gives the opener the edited set when it differs from the one last handed back (or
        /// opened); the opener saves it when it shows again.
        /// </summary>
        private void HandBackEdits()
        {
            byte[] set = ParameterSetFileMethods.CompressParameterListToByteArray(_drive);
            if (set.SequenceEqual(_savedSet))
            {
                return;
            }
            _savedSet = set;
            Logger.Info("Parameter set edited: " + _fileName);
            switch (_opener)
            {
                case ManageParameterFiles _:
                    ManageParameterFiles.SaveEditedFile = _drive;
                    break;
                case NFC_Main _:
                    // The NFC page rebuilds the set it writes from the file, so the edit goes there first.
                    try { new Helpers.fileHelper().writeBytes(_fileName, set); }
                    catch (Exception e) { Logger.Error(e, "Edited set not written: " + _fileName); }
                    NFC_Main.SaveEditedFile = Tuple.Create(_fileName, set);
                    break;
                case Transfer_Data _:
                    Transfer_Data.SaveEditedFile = Tuple.Create(_fileName, set);
                    break;
                case CopyStickMain _:
                    CopyStickMain.SaveEditedFile = Tuple.Create(_fileName, set);
                    break;
            }
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (_lockInputs || !(e.SelectedItem is ParameterGroup group))
            {
                return;
            }
            _lockInputs = true;
            GroupList.SelectedItem = null;
            Logger.Info("Open parameter group " + group.groupNumber);
            await Navigation.PushAsync(new DriveParameterListView(group, _drive, _isOffline));
        }
    }
}
