/*
 * Runs a stick firmware update in two visits to this page. Update on a stick in normal mode only
 * sends it into its loader. On a stick already in its loader, Update sends the chosen file and, if
 * that completes, leaves the loader, while Exit leaves the loader without sending a file. Each
 * step's status goes to Finish, which alerts and, on success, pops back to the session root for a
 * new connection. _lockInputs keeps the file picker and the steps from running at once.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.Parameter;

namespace WelriVik.Screens
{
    /// <summary>
    /// Updates the connected stick's firmware with a .upgas file from the firmware folder. A stick
    /// in normal mode is first sent into its firmware loader (it restarts there, and the user
    /// connects to it again); a stick in its loader takes the file and then leaves the loader.
    /// The update engine refuses a locked stick, and the brand's features may not allow updates.
    /// </summary>
    public partial class OptiStick_Update : ContentPage
    {
        /// <summary>
        /// Set while the file sheet or an update step is awaited; every handler returns at once
        /// while it is set.
        /// </summary>
        private bool _lockInputs;
        private string _fileName;
        /// <summary>
        /// Held only during an update step, released after it and again in OnDisappearing in case
        /// the page is left mid-step.
        /// </summary>
        private readonly LockPreventHelper _preventLock = new LockPreventHelper();

        public OptiStick_Update()
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            InitializeComponent();

            Title = Resource.ScreenTitle_OptiStickFirmwarUpgrade.ToUpper();
            BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            dividerLine.Color = dividerLine.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            IntroLabel.Text = Resource.OptiStick_Bootloader_ApplyOptiStickFirmwareUpdate;
            FileLabel.Text = Resource.OptiStick_Bootloader_SelectUpdateFile;
            UpdateButton.Text = Resource.OptiStick_Bootloader_EnterBootloaderMode.ToUpper();
            ExitButton.Text = Resource.OptiStick_Bootloader_Exit.ToUpper();
            foreach (var label in new[] { IntroLabel, VersionLabel, FileLabel, FileEntry, StatusLabel })
            {
                label.TextColor = App.CompanyColour.DarkOnLight.Text;
            }

            var stick = App.CommsConnection as OptistickSmart;
            VersionLabel.Text = stick?.StickVersionString;
            // With no stick connected the null-conditional chain gives null, so the entry shows
            // that no file is selected.
            SetFile(stick?.StickUpgradeInformation.UpgradeFilename);
            // Exit only appears for a stick already in its loader.
            ExitButton.IsVisible = stick != null && stick.IsBootloaderMode;
            // Stick updates are a feature of the brand; leaving the firmware loader is always offered.
            UpdateButton.IsEnabled = App.Features.IsOptistickSmartUpdatesAllowed;

            var tap = new TapGestureRecognizer();
            tap.Tapped += OnFileEntry_Tapped;
            FileEntry.GestureRecognizers.Add(tap);
        }

        private float _progressValue;

        /// <summary>The share of the file sent, 0 to 1; the update engine sets it.</summary>
        public float ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                ProgressBar.Progress = value;
            }
        }

        private void SetFile(string fileName)
        {
            // An empty name counts as none, so _fileName is either null or a real name, and the
            // update checks only for null.
            _fileName = string.IsNullOrEmpty(fileName) ? null : fileName;
            FileEntry.Text = _fileName ?? Resource.OptiStick_FileTransfer_NoFileSelected;
        }

        private async void OnFileEntry_Tapped(object sender, EventArgs e)
        {
            if (_lockInputs) return;
            _lockInputs = true;

            var files = new string[0];
            try
            {
                // Each file in the folder is wrapped and tested, and only valid firmware files are
                // offered, by name; with no folder the sheet shows just Cancel.
                files = new FirmwareFolder().GetFiles("*")
                    .Select(f => new OptiStickFirmwareFile(f))
                    .Where(f => f.IsValidFirmwareFile)
                    .Select(f => f.Name)
                    .ToArray();
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // No firmware has been downloaded yet.
            }

            var selection = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, files);
            // Neither null nor the cancel text changes the chosen file.
            if (selection != null && selection != Resource.Generic_CancelString)
            {
                SetFile(selection);
            }

            _lockInputs = false;
        }

        private async void OnUpdate_Clicked(object sender, EventArgs e)
        {
            // Any connection other than a stick does nothing here, without an alert.
            if (_lockInputs || !(App.CommsConnection is OptistickSmart stick)) return;
            if (_fileName == null)
            {
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.OptiStick_Bootloader_Update_Screen_Warning, Resource.Generic_OkString);
                return;
            }

            _lockInputs = true;
            _preventLock.PreventLock(true);
            CopyStick_Update_Over_Bluetooth.E_WriteStatus status;
            // For example, a normal-mode stick only enters its loader on this tap, and the file is
            // sent on a later tap after reconnecting. ExitBootloader runs only when the Download
            // status is Complete; otherwise the Download status is what Finish reports.
            if (stick.IsBootloaderMode)
            {
                StatusLabel.Text = Resource.OptiStick_Bootloader_Update_Warning;
                status = await new CopyStick_Update_Over_Bluetooth(stick, this).Download(_fileName);
                if (status == CopyStick_Update_Over_Bluetooth.E_WriteStatus.Complete)
                {
                    status = await new CopyStick_Update_ExitPBL(stick, this).ExitBootloader();
                }
            }
            else
            {
                status = await new CopyStick_Update_EnterPBL(stick, this).EnterBootloader();
            }

            // Released before the alert, so the hold does not last while the user reads it.
            _preventLock.PreventLock(false);
            await Finish(status);
            _lockInputs = false;
        }

        private async void OnExit_Clicked(object sender, EventArgs e)
        {
            if (_lockInputs || !(App.CommsConnection is OptistickSmart stick)) return;
            _lockInputs = true;
            // Leaving the loader needs no file, so Exit skips the file check that Update makes.
            await Finish(await new CopyStick_Update_ExitPBL(stick, this).ExitBootloader());
            _lockInputs = false;
        }

        /// <summary>
        /// Shows how the step ended. A finished step has closed the link while the stick restarts,
        /// so the user goes back to connect again.
        /// </summary>
        private async System.Threading.Tasks.Task Finish(CopyStick_Update_Over_Bluetooth.E_WriteStatus status)
        {
            // Clears the warning shown during the download.
            StatusLabel.Text = "";
            switch (status)
            {
                // Only Complete leaves the page; every error keeps it open so the step can be
                // tried again.
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Complete:
                    await DisplayAlert(Resource.OptiStick_Bootloader_OperationSuccessful, Resource.OptiStick_Bootloader_ExitBootloaderMode, Resource.Generic_OkString);
                    await App.PopToSessionRoot(this);
                    return;
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Error_Locked:
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_OptiStickMustBeUnlocked, Resource.Generic_OkString);
                    return;
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Error_Comms:
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.OptiStick_Bootloader_Error_Comms, Resource.Generic_OkString);
                    return;
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Error_Bootloader_AlreadyActive:
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.OptiStick_Bootloader_Error_AlreadyActive, Resource.Generic_OkString);
                    return;
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Error_InvalidFile:
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.OptiStick_Bootloader_Error_InvalidFile, Resource.Generic_OkString);
                    return;
                // The loader's config and write errors share one message saying the stick rejected
                // the file.
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Error_Bootloader_ConfigError:
                case CopyStick_Update_Over_Bluetooth.E_WriteStatus.Error_Bootloader_WriteError:
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.OptiStick_Bootloader_Error_OptiStickRejectedFile, Resource.Generic_OkString);
                    return;
                // Any status not listed above gets the generic failure message.
                default:
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.OptiStick_Bootloader_Error_UpdateFailed, Resource.Generic_OkString);
                    return;
            }
        }

        protected override void OnAppearing()
        {
            // Subscribed on each showing and removed in OnDisappearing, so the handler is attached
            // only once at a time.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _preventLock.PreventLock(false);
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // HandleConnectionLost runs on the main thread whichever thread raises the event.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
            });
        }
    }
}
