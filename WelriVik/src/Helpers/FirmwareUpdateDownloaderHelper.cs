/*
 * Wraps a WebServicesHelper to download firmware files from the DDF_URL resource, relaying that
 * helper's status, progress and file-count events to its own subscribers. Callers subscribe to the
 * three events, call UpdateFirmwareFiles, and can stop a running download through
 * CancelTokenSource.
 */
using WelriVik.Globalisation;
using WelriVik.Screens;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelriVik.Helpers
{
    public class FirmwareUpdateDownloaderHelper
    {
        private WebServicesHelper WSH;

        /// <summary>
        /// Replaced with a new source on each download call, so cancelling affects only the
        /// download most recently started; null until the first download.
        /// </summary>
        public CancellationTokenSource CancelTokenSource = null;


        public event EventHandler StatusUpdate;

        public event EventHandler ProgressUpdate;

        public event EventHandler NumberOfFilesToDownloadUpdate;



        public FirmwareUpdateDownloaderHelper()
        {
            WSH = new WebServicesHelper();
            WSH.NumberOfFilesToDownload += WSH_NumberOfFilesToDownload;
            WSH.UpdateProgress += WSH_UpdateProgress;
            WSH.UpdateStatus += WSH_UpdateStatus;
        }

        /// <summary>
        /// The relay handlers pass the original sender and arguments through unchanged, so
        /// subscribers see the WebServicesHelper as sender.
        /// </summary>
        private void WSH_UpdateStatus(object sender,EventArgs e)
        {
            StatusUpdate?.Invoke(sender, e);
        }

        private void WSH_UpdateProgress(object sender,EventArgs e)
        {
            ProgressUpdate?.Invoke(sender, e);
        }

        private void WSH_NumberOfFilesToDownload(object sender,EventArgs e)
        {
            NumberOfFilesToDownloadUpdate?.Invoke(sender, e);
        }

        public async Task<bool> UpdateFirmwareFiles()
        {
            return await GetOptistickFirmware();
        }

        private async Task<bool> GetOptistickFirmware()
        {
            // An empty or missing URL resource ends the call with false before any cancellation
            // source is created or request made.
            if (String.IsNullOrEmpty(APP_Resource.DDF_URL))
                return false;

            CancelTokenSource = new CancellationTokenSource();

            // Only UpdateStatusEnum.Finished counts as success; any other final status gives
            // false.
            return await WSH.DownloadOptistickFirmware(APP_Resource.CompanyName,APP_Resource.DDF_URL,APP_Resource.RSA_PublicKey,CancelTokenSource.Token) == UpdateStatusEnum.Finished;
        }

        private async Task<bool> GetDriveFirmware()
        {
            if (String.IsNullOrEmpty(APP_Resource.DDF_URL))
                return false;

            CancelTokenSource = new CancellationTokenSource();

            return await WSH.DownloadDriveFirmware(APP_Resource.CompanyName,APP_Resource.DDF_URL,APP_Resource.RSA_PublicKey,CancelTokenSource.Token) == UpdateStatusEnum.Finished;
        }
    }
}
