/*
 * Downloads firmware through a WebServicesHelper and re-raises that helper's status, progress and
 * file-count events to its own subscribers, passing on the original sender and arguments. Each
 * download first checks for a configured URL. It then creates a fresh cancellation source that
 * callers can cancel through CancelTokenSource, and reports success only when the web helper
 * returns Finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVik
{
    public class FirmwareUpdateDownloaderHelper
    {
        private WebServicesHelper WSH;

        public event EventHandler StatusUpdate;

        public event EventHandler ProgressUpdate;

        public event EventHandler NumberOfFilesToDownloadUpdate;

        /// <summary>
        /// Replaced at the start of every download, so cancelling must use the source current at
        /// that time; it is null until the first download starts.
        /// </summary>
        public CancellationTokenSource CancelTokenSource;

        public FirmwareUpdateDownloaderHelper()
        {
            WSH = new WebServicesHelper();
            WSH.NumberOfFilesToDownload += WSH_NumberOfFilesToDownload;
            WSH.UpdateProgress += WSH_UpdateProgress;
            WSH.UpdateStatus += WSH_UpdateStatus;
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
        ///     Checks if there are new Firmware files available to download.
        /// </summary>
        public async Task<Boolean> UpdateFirmwareFiles()
        {
            // The Optistick firmware is the one fetched here, and the result is true only when
            // that download finished.
            return await GetOptistickFirmware();
        }


        /// <summary>
        /// Checks here if the optistick has new Firmware Files
        /// </summary>
        /// <returns></returns>
        private async Task<Boolean> GetOptistickFirmware()
        {
            // An empty or missing URL returns false without contacting the web service or creating
            // a token source.
            if (String.IsNullOrEmpty(Globalisation.APP_Resource.DDF_URL))
                return false;

            CancelTokenSource = new CancellationTokenSource();

            var Result = await WSH.DownloadOptistickFirmware(Globalisation.APP_Resource.CompanyName, Globalisation.APP_Resource.DDF_URL, Globalisation.APP_Resource.RSA_PublicKey, CancelTokenSource.Token);
            return (Result == UpdateStatusEnum.Finished);
        }


        private async Task<Boolean> GetDriveFirmware()
        {
            if (String.IsNullOrEmpty(Globalisation.APP_Resource.DDF_URL))
                return false;

            CancelTokenSource = new CancellationTokenSource();

            // Same flow as the Optistick download but for drive firmware, using the same company
            // name, URL and RSA public key resources.
            var Result = await WSH.DownloadDriveFirmware(Globalisation.APP_Resource.CompanyName, Globalisation.APP_Resource.DDF_URL, Globalisation.APP_Resource.RSA_PublicKey, CancelTokenSource.Token);
            return (Result == UpdateStatusEnum.Finished);
        }
    }


}
