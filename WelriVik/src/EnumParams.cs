/*
 * Defines the status, mode and type enums the screens share: PLC data and erase choices, file and
 * transfer kinds, NFC operating and support states, signal and update status, Bluetooth bond
 * state, device models, and write outcomes. Several enums fix their numbers explicitly, so those
 * values stay put if members are reordered, and the rest take their numbers from declaration
 * order.
 */
using WelriVik.optibus;
namespace WelriVik
{
    namespace Screens
    {
        /// <summary>
        /// Values are explicit, and NoData = 0 is also what an unset field of this type holds.
        /// </summary>
        public enum DataStatusPLC
        {
            NoData = 0,
            PV_Drive = 1,
            P_Drive = 2,
            V_Drive = 3
        }

        public enum OptistickEraseActionEnum
        {
            E_Erase,
            P_Erase,
            V_Erase,
            PLC_Erase,
            Format,
            none
        }

        public enum FileTypeEnum
        {
            UnKnown,
            Parameter,
            Scope,
            PLC,
            FirmwareUpgradeFile,
            AllFromDrive,
            DeviceID
        }

        /// <summary>
        /// Success is 0 and the other members count up from 1, so any nonzero value marks a
        /// transfer that did not succeed.
        /// </summary>
        public enum TransferStatus
        {
            Success = 0,
            NoData = 1,
            TargetLocked = 2,
            FailureCommunications = 3,
            FailureDecode = 4,
            FailureSave = 5,
            DriveNotSupported = 6
        }

        /// <summary>
        /// Values follow declaration order, so mode_Inhibited (0) is the state of an unset field.
        /// </summary>
        public enum nfcOperatingState
        {
            mode_Inhibited,
            mode_Idle,
            mode_Read,
            mode_Reading,
            mode_write,
            mode_writing,
            mode_write_Retry,
            mode_Cancelled,
            mode_InvalidTag,
            mode_TagLost
        }

        // NFC supporting state.
        public enum nfcSupportState
        {
            Unknown,
            NotSupported,            // occurs on devices older than iPhone 5s    
            NotSupportedHardware,    // occurs on iPad and iPad Mini
            NotSupportedOs,          // occurs on devices with iPhone 7 and greater and iOS 13
            NotEnabledDevice,        // occurs if the user turns off NFC functionality on their device vis Settings > Profile > NFC
            ReadOnly,                // occurs if the user turns off the ability to detect optistick synatx on their device vis Settings > Profile > NFC
            Supported
        }

        public enum ProgessBarInlineTransferStatus
        {
            InActive,
            Active,
            Success,
            Failure

        }

        /// <summary>
        /// The underlying type is stated as int, and driveCodeOutOfRange is last, at 6.
        /// </summary>
        public enum Optitools_fileType : int
        {
            E_Parameters,
            P_Parameters,
            V_Parameters,
            PLC_Program,
            Scope_Data,
            Other,
            driveCodeOutOfRange
        }
        /// <summary>
        /// Underlying values run opposite to the digit in each name: Q5_Excellent is 0 and
        /// Q0_NoSignal is 5, so a smaller value means a stronger signal.
        /// </summary>
        public enum SignalQuality
        {
            Q5_Excellent, // -50dBm or greater	
            Q4_Good, // Between -51 dBm and -60 dBm
            Q3_Fair, // Between -61 dBm and -70 dBm
            Q2_Poor, // Between -71 dBm and -80 dBm
            Q1_VeryPoor, // Between -81 dBm and -90 dBm-
            Q0_NoSignal,
        }

        public enum UpdateStatusEnum
        {
            None = 0,
            ErrorUnknown = 1,
            ErrorNoInternet = 2,
            CheckingServer = 3,
            DownloadingFiles = 4,
            Finished = 5,
            OpeningFiles = 6,
        }

        /// <summary>
        /// Values are explicit, and Invalid = 0 is the default, while None is 3, not 0.
        /// </summary>
        public enum BtStatusEnum
        {
            Invalid = 0,
            Bonded = 1,
            Bonding = 2,
            None = 3
        }

        /// <summary>
        /// None is first, so it is 0 and the default.
        /// </summary>
        public enum DriveTypeEnum { None, Edrive, Pdrive, Vdrive }

        /// <summary>
        /// Values are positional, so a member added anywhere but the end shifts the number of every
        /// later model, and iPhone_New sits last.
        /// </summary>
        public enum HardwareVersion
        {
            Android_Generic,
            iPhone_notSupported,
            iPhone5,
            iPhone5_C,
            iPhone5_S,
            iPhone6, iPhone6_Plus, iPhone6_S, iPhone6_SPlus, iPhone_SE, iPhone7, iPhone7_Plus,
            iPhone8, iPhone8_Plus, iPhoneX, iPhoneXS, iPhoneXSMax, iPhoneXR, iPhone11, iPhone11Pro, iPhone11ProMax, iPhone_SE2,
            iPhone12, iPhone12Mini, iPhone12Pro, iPhone12ProMax,
            iPhone13, iPhone13Pro, iPhone13ProMax, iPhone13Mini,
            iPhone_New
        }

        /// <summary>
        /// EmbeddedMode is the bit 1 &lt;&lt; 0 = 1, and None = 0 means no feature bits are set.
        /// </summary>
        public enum ExtraFeaturesEnum
        {
            None = 0,
            EmbeddedMode = 1 << 0
        }

        public enum OptistickWriteStatus
        {
            Inactive,
            InProgress,
            ErrorComms,
            ErrorLocked,
            ErrorBootloaderNotDetected,
            ErrorBootloaderAlreadyActive,
            ErrorBootloaderConfigError,
            ErrorBootloaderWriteError,
            ErrorInvalidFile,
            Complete,
            GoingIntoBootloader,
            ErrorBlockedByPairingEnabled
        }

        public enum ParamStyleEnum
        {
            Light,
            Dark
        }

        public enum nDefTypeEnum
        {
            Configuration,
            Param_Edrive,
            Param_Pdrive,
            Param_Vdrive,
            PLC_drive,
            Pairing,
            ClearTag
        }

        public enum E_WriteStatus
        {
            Inactive = 0,
            InProgress = 1,
            Error_Comms = 2,
            Error_InvalidFile = 3,
            Complete = 4
        }

        /// <summary>
        /// NoError is 0, and each failure or cancel reason has its own fixed number from 1 to 8.
        /// </summary>
        public enum WriteStatusEnum
        {
            NoError = 0,
            OptistickLocked = 1,
            AddressAlreadyInUse = 2,

            InvalidAddress = 3,
            OutOfRange = 4,
            OtherError = 5,
            EmptyString = 6,
            Offline = 7,
            UserCancelled = 8
        }

    }
}
