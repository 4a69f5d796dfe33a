using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WelriVik.Communications;
using WelriVik.Downloads;
using Xamarin.Essentials;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;

namespace WelriVik.Helpers
{
    public interface IFileHelper
    {
        void ClearDdfsFolder();
        bool WriteDdfsFileToPhone(string fileName, byte[] Contents);
        IEnumerable<string> GetDDFSFiles();

        bool Exists(string filename);

        bool ExistsFW(string filename);

        void WriteText(string filename, string text);

        string ReadText(string filename);

        IEnumerable<string> GetFiles();

        void Delete(string filename);

        string folderPath(bool GetFilesFromMainOptiToolsFolder);

        byte[] readBytes(string filename);

        void writeBytes(string filename, byte[] bytes);

        /// <summary>
        /// Overload with an explicit folder; the two-argument form leaves the folder to the
        /// implementation.
        /// </summary>
        void writeBytes(string filename, byte[] bytes, string folder);

    }

    /// <summary>
    /// List calls take a key version; each download returns the file bytes together with their
    /// signature rather than bare bytes.
    /// </summary>
    public interface IWebServicesHelper
    {
        string[] GetDriveFirmwareFileList(string Company, int keyVersion);
        string[] GetOptionFirmwareFileList(string Company, string OptionName, int keyVersion);
        SignedDataTransfer DownloadDriveFirmwareFile(string Company, string File);
        SignedDataTransfer DownloadOptionFirmwareFile(string Company, string OptionName, string File);
        string FileURL { get; set; }
        string[] GetDDFSFileList(string Company, int keyVersion);
        SignedDataTransfer DownloadDDFSFile(string Company, string File);
    }

    /// <summary>   This interface is used to manage the lock screen or ability of the phone</summary>

    public interface ILockPreventHelper
    {

        /// <summary>   Prevent Lock.</summary>
        ///
        /// <param name="PreventLock">  true to prevent lock. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>

        bool PreventLock(bool PreventLock);
    }
    public interface Iorientation
    {
        void ForceLandscape();
        void ForcePortrait();
        void SetOrientionFree();
    }

    /// <summary>
    /// Support state says whether NFC can be used at all; operating state follows the current
    /// phase, from idle through reading and writing to retry, cancel or tag loss.
    /// </summary>
    public interface InfcHelper
    {
        bool NFCSupported();
        bool NFCEnabled();
        event EventHandler NFC_StateChanged;
        WelriVik.Screens.nfcOperatingState GetNFC_OperatingState();
        bool SetNFC_OperatingState(WelriVik.Screens.nfcOperatingState Mode);
        bool CreateNFCDataFiles();
        WelriVik.Screens.nfcSupportState GetNFC_SupportState();
        bool SetNFC_SupportState(WelriVik.Screens.nfcSupportState Mode);
    }

    public interface ISettingsService
    {
        void OpenLocationSettings();
        void OpenNfcSettings();
        void OpenBluetoothSettings();
    }
    public interface ICloseApp
    {
        void CloseApplication();
    }

    public interface IVersionNumber
    {
        string version { get; }
    }


    /// <summary> Device helper - meant to be kept to minimum as over time bluetooth plugin supports
    /// 'partial' classes'. Thus should only be kept for retrieving data that will be static for much device - not BT enabled
    /// </summary>
    public interface IDeviceHelper
    {
        WelriVik.Screens.HardwareVersion GetModelEnum();
        DeviceHelper_NFC GetNFC_GraphicsData();
        Plugin.DeviceInfo.Abstractions.IDeviceInfo GetDeviceInfo();
    }


    /// <summary> Return the status of the various permissions relating to this app. When we use the Optistick for the first time, asks for this information
    /// </summary>
    internal struct PermissionsStatus
    {
        public bool LocationGranted;
        public bool StorageGranted;
    }


    /// <summary>
    /// Same pair as Xamarin.Essentials permissions: CheckStatusAsync reports the current status,
    /// RequestAsync may prompt the user.
    /// </summary>
    public interface IReadWritePermission
    {
        Task<Xamarin.Essentials.PermissionStatus> CheckStatusAsync();
        Task<Xamarin.Essentials.PermissionStatus> RequestAsync();

    }
}
