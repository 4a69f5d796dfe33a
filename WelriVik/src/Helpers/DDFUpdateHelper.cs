using System;
using System.Collections.Generic;
using WelriVik.Screens;
using System.Threading.Tasks;
using System.Threading;

namespace WelriVik.Helpers
    {
    /// <summary>
    /// For checking and handling updates to the drive files
    /// </summary>
    public class DdfsUpdateStatus
        {
        internal bool isUpdateAvailable { get; set; }
        internal bool isOk { get; set; }
        internal List<string> neededFiles { get; set; }
        internal List<string> currentFiles { get; set; }
        }

    /// <summary>
    /// Handle updates to the drive files
    /// </summary>
    public class DDFUpdateHelper
        {
        private WebServicesHelper WSH;
        public CancellationTokenSource CancelTokenSource;
        public event EventHandler StatusUpdate;
        public event EventHandler ProgressUpdate;
        public event EventHandler NumberOfFilesToDownloadUpdate;

        /// <summary>
        /// Web service events are relayed to this helper's subscribers with their original sender.
        /// </summary>
        public DDFUpdateHelper()
            {
            WSH = new WebServicesHelper();
            WSH.NumberOfFilesToDownload += WSH_NumberOfFilesToDownload;
            WSH.UpdateProgress += WSH_UpdateProgress;
            WSH.UpdateStatus += WSH_UpdateStatus;
            }

        /// <summary>
        /// Check to see if there is an update available for the DDF files online
        /// </summary>
        /// <returns></returns>
        internal async Task<DdfsUpdateStatus> IsDdfUpdateAvailable()
            {
            // Each check replaces the public source, so cancelling through CancelTokenSource
            // affects only the latest call.
            CancelTokenSource = new CancellationTokenSource();
            return  await WSH.IsDdfsUpdatesAsync(Globalisation.APP_Resource.CompanyName, Globalisation.APP_Resource.DDF_URL, Globalisation.APP_Resource.RSA_PublicKey, CancelTokenSource.Token, false);
            }

        private void WSH_UpdateStatus(object sender, EventArgs e)
            {
            StatusUpdate?.Invoke(sender, e);
            }

        private void WSH_UpdateProgress(object sender, EventArgs e)
            {
            ProgressUpdate?.Invoke(sender, e);
            }

        private void WSH_NumberOfFilesToDownload(object sender, EventArgs e)
            {
            NumberOfFilesToDownloadUpdate?.Invoke(sender, e);
            }

        /// <summary>
        /// Update the DDF FIles
        /// </summary>
        /// <returns></returns>
        async Task<bool> UpdateDDFs()
            {
            // Without a URL no download is attempted and the update counts as failed.
            if (string.IsNullOrEmpty(Globalisation.APP_Resource.DDF_URL))
                return false;

            CancelTokenSource = new CancellationTokenSource();

            // Only a Finished status counts as success; any other status returns false.
            return (await WSH.DownloadDDfs(Globalisation.APP_Resource.CompanyName, Globalisation.APP_Resource.DDF_URL, Globalisation.APP_Resource.RSA_PublicKey, CancelTokenSource.Token) == UpdateStatusEnum.Finished);
            }

        /// <summary>
        /// Reload all of the DDFs when the app is in the background so that the next time it is opened it will be the new ones.
        /// </summary>
        /// <returns></returns>
        async Task ReloadDDFs()
            {
            // Start is called on the task App.InitTask leaves in App.GetDdFs and is not awaited,
            // so the reload is still running when this returns.
            App.InitTask();
            App.GetDdFs.Start();
            }

        /// <summary>
        /// Update and if update is available reload DDFs
        /// </summary>
        /// <returns>true of updated</returns>
        public async Task<bool> UpdateAndReloadDDFs()
            {
            if (!await UpdateDDFs())
                return false;

            // Cleared only after a successful download, before the reload starts.
            App.NeedToDownloadDdFs = false;

            StatusUpdate?.Invoke(this, new UpdateStatusEventArgs(UpdateStatusEnum.OpeningFiles));

            // OpeningFiles is raised and the delay yields briefly before the reload is started.
            await Task.Delay(50);

            await ReloadDDFs();

            return true;
            }
        }
    }
