using System;
using WelriVik.Screens;

namespace WelriVik.Helpers
{
    /// <summary>
    /// Raised through WebServicesHelper.UpdateStatus: the stage a download has reached.
    /// </summary>
    public class UpdateStatusEventArgs : EventArgs
    {
        public UpdateStatusEventArgs(UpdateStatusEnum status)
        {
            Status = status;
        }

        public UpdateStatusEnum Status { get; }
    }

    /// <summary>
    /// Raised through WebServicesHelper.UpdateProgress: how many files of the run have been fetched so far.
    /// </summary>
    public class UpdateProgressEventArgs : EventArgs
    {
        public UpdateProgressEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; }
    }

    /// <summary>
    /// Raised before a run (files to download) and before the definitions load (files to open).
    /// </summary>
    public class NumberOfFilesToDownloadEventArgs : EventArgs
    {
        public NumberOfFilesToDownloadEventArgs(int numberOfFiles)
        {
            NumberOfFiles = numberOfFiles;
        }

        public int NumberOfFiles { get; }
    }
}
