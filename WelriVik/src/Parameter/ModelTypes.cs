using System.Collections.Generic;
using WelriVik.Screens;

namespace WelriVik
{
    /// <summary>
    /// A PLC program as held in a PLC file or read from a drive (see PLC_helper), with the
    /// OptiBus message data that writes it to a drive.
    /// </summary>
    public class PLCDetails
    {
        public string SerialNumber { get; set; }
        public string DriveType { get; set; }
        public byte[] PLCProgramBytes { get; set; }
        public int FirmWare { get; set; }
        public int LockFlag { get; set; }
        public string ExpireDate { get; set; }
        public int InvalidLicense { get; set; }
        public List<byte[]> OptibusMessageBytes { get; set; }
    }

    /// <summary>
    /// What a stick gives back for one stored data set: the drive rebuilt from a parameter set,
    /// or the bytes of a PLC program, and how the read went.
    /// </summary>
    public class ParameterSetReadResult
    {
        public DriveDetails Drive { get; set; }
        public TransferStatus Status { get; set; }
        public byte[] PlcBytes { get; set; }
    }

    /// <summary>
    /// The contents of a scope data file.
    /// </summary>
    public class ScopeProgram
    {
    }

    /// <summary>
    /// What FirmwareFolder finds about a newer stick firmware among the downloaded files.
    /// </summary>
    public class StickUpgradeInfo
    {
        public string UpgradeFilename { get; set; }
        public bool IsUpgradeMandatory { get; set; }
        public bool NeedToUpdateFilesFromNetwork { get; set; }
        public bool IsUpgradeAvailable { get; set; }
        public string NewStickFirmwareVersionString { get; set; }
    }
}
