/*
 * Drives a screen that downloads definition files (DDFs) and firmware updates. It shows a progress
 * bar, a status label and one button that toggles between start and cancel. The button handler
 * checks storage permission, then ChangeButtonStatus flips the running state and raises the
 * private StartClicked event, whose handler checks connectivity, may ask before using mobile data,
 * and starts the DDF update on a background task. Two updater helpers and static App events feed
 * file counts, progress and status back into guarded properties that only accept values while a
 * run is active. Subscriptions made in OnAppearing are undone in OnDisappearing, so the handlers
 * are live only while the page is shown.
 */
using System;
using System.Threading.Tasks;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantDefaultMemberInitializer")]
    // ReSharper disable once InconsistentNaming
    public partial class DownloadPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Created fresh on every OnAppearing; its CancelTokenSource is what a cancel press
        /// signals.
        /// </summary>
        private DDFUpdateHelper _ddfUpdater;
        /// <summary>
        /// Also created on each OnAppearing and wired to the same three handlers as the DDF
        /// updater, so both report into the same progress bar and label.
        /// </summary>
        private FirmwareUpdateDownloaderHelper _firmWareUpdater;
        private string _statusText = string.Empty;
        /// <summary>
        /// Counts DDFs opened during a run and is divided by NumberOfFiles to give progress; it is
        /// reset to 0 right after StartClicked is raised.
        /// </summary>
        private double _ddfOpenedCount;
        private double _Progress = 0;
        /// <summary>
        /// Starts at 1 so the divisions in App_DDFOpened and Updater_ProgressUpdate never divide by
        /// zero; only positive counts replace it.
        /// </summary>
        private double _numberOfFiles = 1;
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// True means the next ChangeButtonStatus call stops a run: it is set when a run starts and
        /// cleared when a run stops.
        /// </summary>
        private bool _stopUpdate = false;
        /// <summary>
        /// Gates the StatusText, Progress and NumberOfFiles setters, so updates arriving while idle
        /// are dropped.
        /// </summary>
        private bool _isRunning = false;
        /// <summary>
        /// Set only after a successful storage permission check and never cleared here;
        /// App_FinishedLoadingDDFs acts only when both this and _isRunning are set.
        /// </summary>
        private bool _buttonHasBeenPressed;

        public DownloadPage()
        {
            InitializeComponent();


            ShowActivity.IsVisible = false;
            ShowActivity.Color = App.CompanyColour.LightOnDark.ActivityIndicator;
            ControlButton.Text = Resource.Generic_Start;
            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            ControlButton.BorderColor = App.CompanyColour.LightOnDark.BackGround;
            ControlButton.BackgroundColor = App.CompanyColour.LightOnDark.ButtonColor;
            ControlButton.TextColor = App.CompanyColour.LightOnDark.ButtonTextColor;

            Title = Resource.ScreenTitle_DDFDownload.ToUpper();
            TipLabel.Text = Resource.Generic_Warning.ToUpper();
            TipLabel.TextColor = App.CompanyColour.LightOnDark.Text;
            Tip.Text =  Resource.Generic_DataUsageWarning;
            Tip.TextColor = App.CompanyColour.LightOnDark.Text;
            Tip.TextColor = App.CompanyColour.LightOnDark.Text;
            StatusLabel.TextColor = App.CompanyColour.LightOnDark.Text;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Back navigation is hidden while the app still requires DDFs to be downloaded, so the
            // user cannot leave before they are present.
            NavigationPage.SetHasBackButton(this, !App.NeedToDownloadDdFs);

            // Each appearance creates new helpers, and OnDisappearing unsubscribes from these same
            // instances, so the two methods must stay balanced.
            _ddfUpdater = new DDFUpdateHelper();
            
            _ddfUpdater.NumberOfFilesToDownloadUpdate += Updater_NumberOfFilesToDownloadUpdate;
            _ddfUpdater.ProgressUpdate += Updater_ProgressUpdate;
            _ddfUpdater.StatusUpdate += Updater_StatusUpdate;

            _firmWareUpdater = new FirmwareUpdateDownloaderHelper();
            
            _firmWareUpdater.NumberOfFilesToDownloadUpdate += Updater_NumberOfFilesToDownloadUpdate;
            _firmWareUpdater.ProgressUpdate += Updater_ProgressUpdate;
            _firmWareUpdater.StatusUpdate += Updater_StatusUpdate;

            //if we did not need to download ddfs user may navigate away
            //if we do then this is since it has been resumed and first time around
            ControlButton.IsEnabled = App.NeedToDownloadDdFs || !App.OpeningDdFs;

            StartClicked += DownloadPage_StartClicked;

            App.DdfOpened += App_DDFOpened;
            // The app's DDF count goes into the same handler as the updaters' counts, so
            // NumberOfFiles holds whichever positive count was reported last.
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

        /// <summary>
        /// Raised when DDF loading ends. The button is re-enabled in every case, but only a run
        /// started from this page is stopped and followed by a notice and a pop back to the
        /// previous page.
        /// </summary>
        private void App_FinishedLoadingDDFs(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                ControlButton.IsEnabled = true;
                if (_isRunning && _buttonHasBeenPressed)
                {
                    // _stopUpdate is true during a run, so this call takes the stop branch and
                    // resets the indicator and back button.
                    ChangeButtonStatus();
                    Logger.Info("Finished downloading DDFS");

                    //go back otherwise may get double DDFS load
                    await DisplayAlert(Resource.Generic_autoNav_goingBack, string.Empty, Resource.Generic_OkString);
                    await Navigation.PopAsync();
                }
            });
        }

        /// <summary>
        /// Example: with NumberOfFiles 4, the third opened DDF sets Progress to 3 / 4 = 0.75; the
        /// fourth reaches 1, which reports Finished.
        /// </summary>
        private void App_DDFOpened(object sender, EventArgs e)
        {
            _ddfOpenedCount += 1;
            Progress = _ddfOpenedCount / NumberOfFiles;
        }

        /// <summary>
        /// The setter ignores values unless a run is active; the label gets a trailing line break
        /// and is updated on the main thread.
        /// </summary>
        private string StatusText
        {
            get => _statusText;

            set
            {
                if (_isRunning)
                {
                    _statusText = value;
                    Device.BeginInvokeOnMainThread(() => { StatusLabel.Text = _statusText + "\r\n"; });
                    OnPropertyChanged(nameof(StatusText));
                }
            }
        }

        /// <summary>
        /// Unlike the properties, this is not gated by _isRunning; it maps the status to a
        /// localized string on the main thread, and unmapped values blank the label.
        /// </summary>
        private void Updater_StatusUpdate(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                StatusLabel.Text = GetStatusString(((UpdateStatusEventArgs) e).Status);
            });
        }

        /// <summary>
        /// Only values set during a run reach the progress bar; a value of exactly 1 also writes
        /// the Finished status through Updater_StatusUpdate.
        /// </summary>
        private double Progress
        {
            get => _Progress;
            set
            {
                if (_isRunning)
                {
                    _Progress = value;
                    Device.BeginInvokeOnMainThread(() => { progressBar.Progress = _Progress; });

                    if (_Progress == 1)
                    {
                        Updater_StatusUpdate(this, new UpdateStatusEventArgs(UpdateStatusEnum.Finished));
                    }

                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        /// <summary>
        /// Helper progress is divided by the file count: a reported 2 with NumberOfFiles 4 gives
        /// 0.5.
        /// </summary>
        private void Updater_ProgressUpdate(object sender, EventArgs e)
        {
            Progress = ((UpdateProgressEventArgs) e).Progress / NumberOfFiles;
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
        /// <summary>
        /// The arguments must be NumberOfFilesToDownloadEventArgs. Counts of zero or less are
        /// ignored, so the divisor keeps its last positive value.
        /// </summary>
        private void Updater_NumberOfFilesToDownloadUpdate(object sender, EventArgs e)
        {
            var updatedNoOfFiles = (e as NumberOfFilesToDownloadEventArgs).NumberOfFiles;
            if (updatedNoOfFiles > 0)
                NumberOfFiles = updatedNoOfFiles;
        }

        /// <summary>
        /// Storage permission is checked first. Without it, only the permission request is shown
        /// and no run starts, so the user has to press again.
        /// </summary>
        private async void ControlButton_Clicked(object sender, EventArgs e)
        {
            if ((await PermissionHelper.CheckAllPermissionsStatus()).StorageGranted)
            {
                _buttonHasBeenPressed = true;
                ChangeButtonStatus();
            }
            else
            {
                //ask for permission, when done do not call changebuttonstatus, permission helper will remove busy indicator and unbusy button
                await PermissionHelper.RequestAllNeededPermissionsAsync(this);
            }
        }

        /// <summary>
        /// Toggles between starting and stopping. With _stopUpdate set, it cancels the DDF updater
        /// and restores the idle UI; otherwise, if idle, it marks a run active, shows the busy
        /// state and raises StartClicked. Called while running with _stopUpdate clear, it does
        /// nothing.
        /// </summary>
        private void ChangeButtonStatus()
        {
            if (_stopUpdate)
            {
                Logger.Info("Stop updating ddfs files");
                // Exceptions from Cancel, such as one from a disposed token source, are swallowed
                // so the UI still resets.
                try
                {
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
                    ControlButton.Text = Resource.ScreenTitle_OptiStickFirmwarUpgrade.ToUpper();
                    NavigationPage.SetHasBackButton(this, true);
                    // The same rule as in OnAppearing decides whether the button may be pressed.
                    ControlButton.IsEnabled = App.NeedToDownloadDdFs || !App.OpeningDdFs;
                });

                // Both flags are cleared after the UI work is queued, leaving the page idle for
                // the next start.
                _stopUpdate = false;
                _isRunning = false;
            }
            else
            {
                if (!_isRunning)
                {
                    Logger.Info("Start checking / downloading updates");
                    // Setting _stopUpdate before raising StartClicked makes the next button press
                    // act as cancel.
                    _stopUpdate = true;
                    _isRunning = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        NavigationPage.SetHasBackButton(this, false);
                        ShowActivity.IsVisible = true;
                        ShowActivity.IsRunning = true;
                        ControlButton.Text = Resource.Generic_CancelString.ToUpper();
                    });

                    // Handlers run synchronously up to their first await;
                    // DownloadPage_StartClicked then continues on its own.
                    StartClicked?.Invoke(this, new EventArgs());
                    _ddfOpenedCount = 0;
                }
            }
        }

        //this is needed to, to be run on another thread
        //if it is async/await update process destroyed
        //if it is a task.run it will get a collection modified error when calling NumberOfFiles = 0/1 from a different thread
        private event EventHandler StartClicked; 
        /// <summary>
        /// Runs only when connected. A WiFi or Desktop connection proceeds directly, and other
        /// listed types prompt before using mobile data. A refusal or a missing connection stops
        /// the run through ChangeButtonStatus.
        /// </summary>
        private async void DownloadPage_StartClicked(object sender, EventArgs e) 
        {
            if(CrossConnectivity.Current.IsConnected)
            {
                //if user is on mobile data see if they want to continue
                var AreWeOk = false;
                // The loop stops at the first WiFi or Desktop connection; a type not named in the
                // switch reaches the default and throws.
                foreach (var connection in CrossConnectivity.Current.ConnectionTypes)
                {
                    switch (connection)
                    {
                        case ConnectionType.WiFi:
                            AreWeOk = true;
                            Logger.Debug("User is on WIFI");
                            break;
                        case ConnectionType.Desktop:
                            Logger.Debug("User is using an ethernet adapter");
                            AreWeOk = true;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                        case ConnectionType.Cellular:
                        case ConnectionType.Wimax:
                        case ConnectionType.Other:
                        case ConnectionType.Bluetooth:
                            // ignored
                            break;
                    }

                    if (AreWeOk)
                    {
                        break;
                    }
                }

                if (!AreWeOk)
                {
                    Logger.Warn("User is on Data, ask permission to download");
                    AreWeOk = await DisplayAlert(Resource.Generic_Warning, Resource.Generic_DataUsage_Popup, Resource.Generic_Yes_string, Resource.Generic_No_string);
                }

                if(AreWeOk)
                {

                    // The update runs on a thread pool task that is not awaited, so this handler
                    // returns while the download continues.
                    new Task(async () =>
                    {
                        Logger.Info("Look for updates and download");
                        // A true result is treated as failure: the warning is logged and the run
                        // stays active with the cancel button showing.
                        if (await _ddfUpdater.UpdateAndReloadDDFs())
                        {
                            Logger.Warn("Error occured whilst trying to update");
                            return;
                        }

                        _stopUpdate = true; //we do not want to run ddfsopened again
                        // Forces the stop branch so the UI returns to idle after a successful
                        // update.
                        ChangeButtonStatus();

                    }).Start();
                }
                else
                {
                    Logger.Info("DDFS update cancelled");
                    // Declining the data prompt stops the run just started, since _stopUpdate is
                    // still set.
                    ChangeButtonStatus();
                }

            }
            else
            {
                Logger.Warn("no Internet connection available, cannot update");
                await DisplayAlert(Resource.Generic_ErrorString, Resource.Generic_NoInternetConnection, Resource.Generic_OkString);
                // After the error alert is dismissed, the run just started is stopped the same
                // way.
                ChangeButtonStatus();
            }
        }
        /// <summary>
        /// Maps each status to its localized resource; unlisted values give an empty string.
        /// </summary>
        private string GetStatusString(UpdateStatusEnum status)
        {
            switch (status)
            {
                case UpdateStatusEnum.CheckingServer:
                    return Resource.Generic_CheckingServer;

                case UpdateStatusEnum.DownloadingFiles:
                    return Resource.Generic_DownloadingFiles;

                case UpdateStatusEnum.ErrorUnknown:
                    return Resource.Generic_ErrorString;

                case UpdateStatusEnum.Finished:
                    return Resource.Generic_Finished;

                case UpdateStatusEnum.OpeningFiles:
                    return Resource.Generic_OpeningDefinitionFiles;

                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Hides the inherited PropertyChanged with a new event, so these property notifications go
        /// only to subscribers of this event, not to those of the base type's event.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
