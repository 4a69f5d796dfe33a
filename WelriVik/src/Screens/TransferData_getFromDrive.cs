using System;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.OptibusMessageHelpers;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    /// <summary>
    /// The "transfer to phone" side of Transfer_Data: reads the connected drive's parameter set
    /// or PLC program. The page turns what is read into file bytes and saves them on request.
    /// </summary>
    internal class TransferData_getFromDrive
    {
        private readonly DriveDetails _drive;
        private readonly Parameter_Helper _parameterHelper = new Parameter_Helper();
        private readonly PLC_helper _plcHelper = new PLC_helper();

        internal TransferData_getFromDrive(DriveDetails drive)
        {
            _drive = drive;
        }

        /// <summary>
        /// Reads the values (and user defaults) of every writable parameter into the drive.
        /// Transfer_Data shows the progress text in its parameter row, and leaving it stops the
        /// read. Returns the drive and whether every value was read.
        /// </summary>
        internal async Task<(DriveDetails drive, bool isRead)> SaveParameter(Page page)
        {
            var transferPage = page as Transfer_Data;
            var token = transferPage?.CancelTokenSource?.Token ?? CancellationToken.None;
            var progress = transferPage == null ? null : new RowStatus(transferPage);
            var result = await _parameterHelper.CollectParametersFromDrive(_drive, token, progress);
            return (result.Item1, result.Item2);
        }

        /// <summary>
        /// Reads the drive's PLC program into the PLC file layout; null when the read failed.
        /// </summary>
        internal Task<PLCDetails> SavePLC(CancellationToken token)
        {
            return _plcHelper.ReadPLCFromDrive(_drive.Address, _drive, token);
        }

        /// <summary>
        /// Shows each step of the read in the page's parameter row as it is reported.
        /// </summary>
        private class RowStatus : IProgress<string>
        {
            private readonly Transfer_Data _page;

            internal RowStatus(Transfer_Data page)
            {
                _page = page;
            }

            public void Report(string value)
            {
                _page.ParameterProgressStatus = value;
            }
        }
    }
}
