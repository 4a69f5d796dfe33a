/*
 * Drives a page that, on a button press, downloads firmware files and then updated definition
 * files, and shows progress while the app opens the definition files. Pressing the button checks
 * permissions and then toggles between starting and cancelling a run through ChangeButtonStatus.
 * Starting raises the private StartClicked event, which checks connectivity and the data-use
 * prompt, then runs the firmware update and the ddf update in order on a background task.
 * Progress, file-count and status events from both helpers and from App share one set of handlers.
 * Those handlers write to the _isRunning-gated properties, which push values onto the UI thread.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    /// <inheritdoc cref="ContentPage" />
    /// <summary>
    /// Downloads updated ddfs from server and opens them with the OptiToolsApp.
    /// </summary>
    /// <seealso cref="T:Xamarin.Forms.ContentPage" />
    /// <seealso cref="T:System.ComponentModel.INotifyPropertyChanged" />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadPage : ContentPage, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// The ddf updater
        /// </summary>
        private DDFUpdateHelper _ddfUpdater;

        /// <summary>
        /// Second download helper; it shares every progress, count and status handler with
        /// _ddfUpdater, so the page shows one combined progress bar.
        /// </summary>
        private FirmwareUpdateDownloaderHelper _firmWareUpdater;

        /// <summary>
        /// Number of App.DdfOpened events since the current run started, used as the numerator of
        /// Progress.
        /// </summary>
        private double _ddfOpenedCount;

        private string _statusText = string.Empty;

        /// <summary>
        /// Divisor for every progress value; it starts at 1 and is only replaced by positive
        /// counts, so it never becomes zero.
        /// </summary>
        private double _numberOfFiles = 1;

        private double _Progress;

        /// <summary>
        /// True while a run is active, meaning the next ChangeButtonStatus call stops the run
        /// instead of starting one.
        /// </summary>
        private bool _stopUpdate;

        /// <summary>
        /// Gates the StatusText, Progress and NumberOfFiles setters, so helper or App events that
        /// arrive while idle change nothing.
        /// </summary>
        private bool _isRunning;
        private bool _buttonHasBeenPressed = false;

        #endregion

        #region Public Constructors

        public DownloadPage()
        {
            InitializeComponent();

            ShowActivity.IsVisible = false;
            ShowActivity.Color = App.CompanyColour.LightOnDark.ActivityIndicator;
            ControlButton.Text = WelriVik.Globalisation.Resource.Generic_Start;
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            ControlButton.BorderColor = App.CompanyColour.LightOnDark.BackGround;
            ControlButton.BackgroundColor = App.CompanyColour.LightOnDark.ButtonColor;
            ControlButton.TextColor = App.CompanyColour.LightOnDark.ButtonTextColor;
            Title = WelriVik.Globalisation.Resource.ScreenTitle_DDFDownload.ToUpper();
            TipLabel.Text = WelriVik.Globalisation.Resource.Generic_Warning.ToUpper();
            TipLabel.TextColor = App.CompanyColour.LightOnDark.Text;
            Tip.Text = WelriVik.Globalisation.Resource.Generic_DataUsageWarning;
            Tip.TextColor = App.CompanyColour.LightOnDark.Text;
            Tip.TextColor = App.CompanyColour.LightOnDark.Text;
            StatusLabel.TextColor = App.CompanyColour.LightOnDark.Text;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The back button is hidden while App still needs definition files, which keeps the
            // user on this page until they are downloaded.
            NavigationPage.SetHasBackButton(this, App.NeedToDownloadDdFs ? false : true);
            // The helpers are created fresh on each appearance, and OnDisappearing removes every
            // handler added here, so handlers do not stack when the page reappears.
            _ddfUpdater = new DDFUpdateHelper();

            _ddfUpdater.NumberOfFilesToDownloadUpdate += Updater_NumberOfFilesToDownloadUpdate;
            _ddfUpdater.ProgressUpdate += Updater_ProgressUpdate;
            _ddfUpdater.StatusUpdate += Updater_StatusUpdate;

            _firmWareUpdater = new FirmwareUpdateDownloaderHelper();

            _firmWareUpdater.NumberOfFilesToDownloadUpdate += Updater_NumberOfFilesToDownloadUpdate;
            _firmWareUpdater.ProgressUpdate += Updater_ProgressUpdate;
            _firmWareUpdater.StatusUpdate += Updater_StatusUpdate;

            // The button is enabled when definition files are still needed or when the app is not
            // opening them.
            ControlButton.IsEnabled =  (App.NeedToDownloadDdFs || !App.OpeningDdFs);
            StartClicked += DownloadPage_StartClicked;

            App.DdfOpened += App_DDFOpened;
            // App's count event feeds the same handler as the helpers, so its arguments must also
            // be NumberOfFilesToDownloadEventArgs.
            App.NumberOfDdFs += Updater_NumberOfFilesToDownloadUpdate;
            App.FinishedLoadingDdFs += App_FinishedLoadingDDFs;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            _ddfUpdater.NumberOfFilesToDownloadUpdate -= Updater_NumberOfFilesToDownloadUpdate;
            _ddfUpdater.ProgressUpdate -= Updater_ProgressUpdate;
            _ddfUpdater.StatusUpdate -= Updater_StatusUpdate;

            _firmWareUpdater.NumberOfFilesToDownloadUpdate -= Updater_NumberOfFilesToDownloadUpdate;
            _firmWareUpdater.ProgressUpdate -= Updater_ProgressUpdate;
            _firmWareUpdater.StatusUpdate -= Updater_StatusUpdate;
            
            StartClicked -= DownloadPage_StartClicked;

            App.DdfOpened -= App_DDFOpened;
            App.NumberOfDdFs -= Updater_NumberOfFilesToDownloadUpdate;
            App.FinishedLoadingDdFs -= App_FinishedLoadingDDFs;
        }

        #endregion
        
        private void App_FinishedLoadingDDFs(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                    ControlButton.IsEnabled = true;
                    // Only a run the user started is ended here; because _stopUpdate is true while
                    // running, ChangeButtonStatus takes its stop branch and resets the page before
                    // the alert and the navigation back.
                    if (_isRunning && _buttonHasBeenPressed)
                    {
                        ChangeButtonStatus();
                        await DisplayAlert(Globalisation.Resource.Generic_autoNav_goingBack, string.Empty, Globalisation.Resource.Generic_OkString);
                        await Navigation.PopAsync();
                    }
            });
        }

        private void App_DDFOpened(object sender, EventArgs e)
        {
            _ddfOpenedCount++;
            // Each opened file adds one share of the bar; for example, 3 opened of 4 files gives
            // 0.75.
            Progress = _ddfOpenedCount / NumberOfFiles;
        }

        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        private string StatusText
        {
            get => _statusText;
            set
            {
                if (_isRunning)
                {
                    _statusText = value;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The value is not an argument of the UI-thread closure; the closure reads
                        // the field when it runs, so a later write wins.
                        StatusLabel.Text = _statusText + "\r\n";
                    });

                    OnPropertyChanged(nameof(StatusText));
                }
            }
        }

        private void Updater_StatusUpdate(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Expects e to be UpdateStatusEventArgs; the enum is turned into localised text by
                // GetStatusString.
                StatusLabel.Text = GetStatusString((e as UpdateStatusEventArgs).Status);
            });
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        private double Progress
        {
            get => _Progress;
            set
            {
                if (_isRunning)
                {
                    _Progress = value;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        progressBar.Progress = _Progress;
                    });

                    // Reaching exactly 1 makes the page report the Finished status itself,
                    // whatever the helpers last reported.
                    if (_Progress == 1)
                        Updater_StatusUpdate(this, new UpdateStatusEventArgs(UpdateStatusEnum.Finished));

                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        private void Updater_ProgressUpdate(object sender, EventArgs e)
        {
            // The helper's value is scaled by the file count; for example, 2 with 4 files gives
            // 0.5.
            Progress = (e as UpdateProgressEventArgs).Progress / NumberOfFiles;
        }

        private double NumberOfFiles
        {
            get => _numberOfFiles;
            set
            {
                if (_isRunning)
                {
                    _numberOfFiles = value;
                    OnPropertyChanged(nameof(NumberOfFiles));
                }
            }
        }

        private void Updater_NumberOfFilesToDownloadUpdate(object sender, EventArgs e)
        {
            var numberOfFiles = (e as NumberOfFilesToDownloadEventArgs).NumberOfFiles;
            // Counts of zero or less are ignored, which keeps NumberOfFiles usable as a divisor.
            if (numberOfFiles > 0)
                NumberOfFiles = numberOfFiles;
        }

        private async void ControlButton_Clicked(object sender, EventArgs e)
        {
            var permHelp = new PermissionHelper(this);
            // Only the first value of the tuple is used; when permissions are not all allowed, the
            // run does not start and permissions are requested instead.
            var (permissionsSetToAllow, permissionsNeverAsk) = await permHelp.CheckStatuses();

            if (permissionsSetToAllow)
            {
                _buttonHasBeenPressed = true;
                ChangeButtonStatus();
            }
            else
            {
                await permHelp.GetPermissionAll();
            }
        }

        /// <summary>
        /// Toggles the run; _stopUpdate chooses the branch, and the failure paths elsewhere set it
        /// to true before calling this so that it always resets the page.
        /// </summary>
        private void ChangeButtonStatus()
        {
            if (_stopUpdate)
            {
                try
                {
                    // Only the ddf updater's token is cancelled, and any exception from cancelling
                    // is swallowed so the reset below still happens.
                    _ddfUpdater.CancelTokenSource.Cancel();
                }
                catch
                {
                    // ignored
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowActivity.IsVisible = false;
                    ShowActivity.IsRunning = false;
                    ControlButton.Text = WelriVik.Globalisation.Resource.ScreenTitle_OptiStickFirmwarUpgrade.ToUpper();
                    NavigationPage.SetHasBackButton(this, true);
                    ControlButton.IsEnabled =  (App.NeedToDownloadDdFs || !App.OpeningDdFs);
                });

                // Both flags are cleared on the calling thread before the queued UI changes run,
                // so later events are gated at once.
                _stopUpdate = false;
                _isRunning = false;
            }
            else
            {
                if (!_isRunning)
                {
                    // The flags are set before StartClicked is raised, so events raised during the
                    // start are already accepted by the gated setters.
                    _stopUpdate = true;
                    _isRunning = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NavigationPage.SetHasBackButton(this, false);
                        ShowActivity.IsVisible = true;
                        ShowActivity.IsRunning = true;
                        ControlButton.Text = WelriVik.Globalisation.Resource.Generic_CancelString.ToUpper();
                    });

                    StartClicked?.Invoke(this, new EventArgs());
                    // The async handler returns at its first await, so this reset normally happens
                    // before any DdfOpened event from the new run.
                    _ddfOpenedCount = 0;
                }
            }
        }

        private event EventHandler StartClicked;
        
        private async void DownloadPage_StartClicked(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var dataPlanWarningShow = false;
                // The loop stops at the first WiFi or Desktop connection; a connection type not
                // listed in the switch throws.
                foreach (var item in CrossConnectivity.Current.ConnectionTypes)
                {
                    switch (item)
                    {
                        case ConnectionType.WiFi:
                            dataPlanWarningShow = true;
                            break;
                        case ConnectionType.Desktop:
                            dataPlanWarningShow = true;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                        case ConnectionType.Cellular:
                            break;
                        case ConnectionType.Wimax:
                            break;
                        case ConnectionType.Other:
                            break;
                        case ConnectionType.Bluetooth:
                            break;
                    }

                    if (dataPlanWarningShow)
                    {
                        break;
                    }
                }

                // When only other connection types are present, the user is asked whether to
                // accept data use, and the answer decides whether to continue.
                if (!dataPlanWarningShow)
                {
                    dataPlanWarningShow = await DisplayAlert(WelriVik.Globalisation.Resource.Generic_Warning, WelriVik.Globalisation.Resource.Generic_DataUsage_Popup, WelriVik.Globalisation.Resource.Generic_Yes_string, WelriVik.Globalisation.Resource.Generic_No_string);
                }

                if (dataPlanWarningShow)
                {
                    // The updates run off the UI thread, which is why the setters marshal their UI
                    // changes; the ddf update runs only after the firmware update reports success.
                    new Task(async () =>
                    {
                        if (await _firmWareUpdater.UpdateFirmwareFiles())
                        {
                            if (!await _ddfUpdater.UpdateAndReloadDDFs())
                            {
                                // A false result from either helper ends the run through the stop
                                // branch, re-enabling navigation back.
                                _stopUpdate = true;
                                ChangeButtonStatus();
                            }
                        }
                        else
                        {
                            _stopUpdate = true;
                            ChangeButtonStatus();
                        }
                    }).Start();
                }
                else
                {
                    // The user declined the data-use prompt; since _stopUpdate is true here, this
                    // returns the page to idle.
                    ChangeButtonStatus();
                }
            }
            else
            {
                await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString,
                    WelriVik.Globalisation.Resource.Generic_NoInternetConnection,
                    WelriVik.Globalisation.Resource.Generic_OkString);

                // With no connection the run started by ChangeButtonStatus is undone the same way
                // after the alert.
                ChangeButtonStatus();
            }
        }

        /// <summary>
        /// Statuses without a case give an empty string, which clears the status label.
        /// </summary>
        private string GetStatusString(UpdateStatusEnum status)
        {
            var retVal = string.Empty;
            switch (status)
            {
                case UpdateStatusEnum.OpeningFiles:
                    retVal = WelriVik.Globalisation.Resource.Generic_OpeningDefinitionFiles;
                    break;
                case UpdateStatusEnum.DownloadingFiles:
                    retVal = WelriVik.Globalisation.Resource.Generic_DownloadingFiles;
                    break;
                case UpdateStatusEnum.CheckingServer:
                    retVal = WelriVik.Globalisation.Resource.Generic_CheckingServer;
                    break;
                case UpdateStatusEnum.ErrorUnknown:
                    retVal = WelriVik.Globalisation.Resource.Generic_ErrorString;
                    break;
                case UpdateStatusEnum.Finished:
                    retVal = WelriVik.Globalisation.Resource.Generic_Finished;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Hides the event inherited from the page; because the class lists INotifyPropertyChanged
        /// itself, that interface maps to this event, which OnPropertyChanged below raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected new virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
