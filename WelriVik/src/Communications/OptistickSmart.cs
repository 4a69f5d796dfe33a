using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using WelriVik.CopyStick;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;

namespace WelriVik.Communications
{
    /// <summary>
    /// The Bluetooth copy stick. Its status byte (after every reply, or in a version or details
    /// reply) keeps the lock, network, embedded and bootloader flags; it stores E, P and V parameter
    /// sets, a PLC program and its name.
    /// </summary>
    public class OptistickSmart : BLEDevice, IConnectionStorage
    {
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();
        private readonly StickStorage _storage;
        private int _deviceStatus = -1;

        public OptistickSmart(IDevice device, string name) : base(device, name)
        {
            IconSource_1 = "Composite_Stick.png";
            _storage = new StickStorage(this);
        }

        /// <summary>Raised with the new state boxed as sender.</summary>
        public event EventHandler UpdateLocked;
        public event EventHandler UpdateNetworkMode;
        public event EventHandler UpdateBootloaderMode;
        public event EventHandler UpdateEmbeddedMode;

        /// <summary>Starts locked until the stick says otherwise.</summary>
        public bool IsLocked { get; private set; } = true;
        public bool NetworkMode { get; private set; }
        public bool IsBootloaderMode { get; private set; }
        public bool EmbeddedMode { get; set; }

        /// <summary>
        /// The stick's status bits: 0x01 locked, 0x02 on a drive network, 0x40 embedded mode, 0x80
        /// firmware loader. Each flag that changes raises its event.
        /// </summary>
        public int DeviceStatus
        {
            get => _deviceStatus;
            set
            {
                _deviceStatus = value;
                Update(IsLocked, (value & 0x01) != 0, v => IsLocked = v, UpdateLocked);
                Update(NetworkMode, (value & 0x02) != 0, v => NetworkMode = v, UpdateNetworkMode);
                Update(EmbeddedMode, (value & 0x40) != 0, v => EmbeddedMode = v, UpdateEmbeddedMode);
                Update(IsBootloaderMode, (value & 0x80) != 0, v => IsBootloaderMode = v, UpdateBootloaderMode);
            }
        }

        /// <summary>Assigns the new state first, so a handler reads it, then raises the event if it changed.</summary>
        private void Update(bool oldValue, bool newValue, Action<bool> assign, EventHandler changed)
        {
            assign(newValue);
            if (oldValue != newValue)
            {
                changed?.Invoke(newValue, EventArgs.Empty);
            }
        }

        protected override void StatusByteReceived(int StatusByte)
        {
            DeviceStatus = StatusByte;
        }

        public int Svn { get; private set; }
        public string StickVersionString { get; private set; } = "";
        public ulong SerialNumber { get; private set; }
        public string MacAddress { get; private set; }
        public bool IsSecurityEnabled { get; private set; }
        public bool IsPinCodeChangeRequired { get; private set; }
        public StickUpgradeInfo StickUpgradeInformation { get; private set; } = new StickUpgradeInfo();

        /// <summary>
        /// Reads what the connect flow decides on: version and serial, revision (SVN), enabled
        /// features, whether the PIN must still be changed, the MAC address, and which firmware
        /// upgrade applies. False when the stick does not answer the version request.
        /// </summary>
        public async Task<bool> GetRequiredOptions()
        {
            if (!(await SendAndReceiveMessage(_builder.VersionInformationMessage_Optistick(), 1000) is OptiStick_Version_reply version))
            {
                return false;
            }

            SerialNumber = version.SerialNumber;
            StickVersionString = (version.OptistickSoftwareVersion / 100.0).ToString("F2") + "." + version.OptistickSoftwareRevision.ToString().PadLeft(3, '0');

            if (await SendAndReceiveMessage(_builder.OptiStick_SpecialCommand_GetFullDetails(), 1000) is OptiStick_SpecialCommand_GetFullDetails_MessageReply details)
            {
                Svn = details.GetOptistickSoftwareSvn;
                StickVersionString += "." + Svn.ToString().PadLeft(3, '0');
            }

            if (await SendAndReceiveMessage(_builder.OptiStick_SpecialCommand_ReadEnabledFeatures(), 1000) is OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply features)
            {
                IsSecurityEnabled = features.IsSecurityEnabled;
            }

            // Flag 0x0001 of the special features: the PIN is still the factory PIN.
            var special = await SendAndReceiveMessage(_builder.OptiStick_SpecialCommand_SpecialFeatures(0, 0), 1000) as OptiStick_SpecialCommand_SpecialFeatures_MessageReply;
            IsPinCodeChangeRequired = IsSecurityEnabled && special != null && (special.getSpecialFeatureFlags() & 0x0001) != 0;

            // The phone knows the address from the link: the last six bytes of the device id.
            MacAddress = string.Join(":", BLECommunicationDevice.Id.ToByteArray().Skip(10).Select(b => b.ToString("X2")));

            StickUpgradeInformation = new FirmwareFolder().GetFileNameOfNewerOptistickFirmware(Svn);
            return true;
        }

        /// <summary>
        /// Restarts the stick (it applies a new PIN or name on restart) and closes the link, which is
        /// not reported as lost.
        /// </summary>
        public async Task Restart()
        {
            ExpectLinkToEnd();
            await SendAndReceiveMessage(_builder.BootloaderControl_Optistick(0x00), 1000);
            await Disconnect();
        }

        /// <summary>
        /// Unlocking from the phone needs the stick's security (PIN pairing) switched on, and the
        /// user's consent. Other actions are sent as they are. Returns the stick's lock state
        /// afterwards (IsLocked or IsUnlocked).
        /// </summary>
        public async Task<OptistickSmartRemoteUnLock> RemoteUnlock(Page page, OptistickSmartRemoteUnLock lockAction)
        {
            var state = await SendRemoteUnlock(OptistickSmartRemoteUnLock.GetCurrentStatus);
            if (lockAction == OptistickSmartRemoteUnLock.UnLock)
            {
                if (state != OptistickSmartRemoteUnLock.IsLocked || !IsSecurityEnabled)
                {
                    return state;
                }

                if (!await page.DisplayAlert(Resource.RemoteUnlockTitle, Resource.RemoteUnlockMessage, Resource.Generic_Yes_string, Resource.Generic_No_string))
                {
                    return state;
                }
            }

            return lockAction == OptistickSmartRemoteUnLock.GetCurrentStatus ? state : await SendRemoteUnlock(lockAction);
        }

        private async Task<OptistickSmartRemoteUnLock> SendRemoteUnlock(OptistickSmartRemoteUnLock action)
        {
            if (await SendAndReceiveMessage(_builder.OptiStick_SpecialCommand_RemoteUnlock(action), 1000) is OptistickRemoteUnlockReply reply)
            {
                Update(IsLocked, reply.LockState != OptistickSmartRemoteUnLock.IsUnlocked, v => IsLocked = v, UpdateLocked);
            }

            return IsLocked ? OptistickSmartRemoteUnLock.IsLocked : OptistickSmartRemoteUnLock.IsUnlocked;
        }

        /// <summary>Bits 1 E, 2 P, 4 V, 8 PLC, 0x8000 format; the reply says what the stick erased.</summary>
        public async Task<OptiStick_SpecialCommand_EraseOptistickData_MessageReply> EraseParamertSets(ushort dataToErase)
        {
            return await SendAndReceiveMessage(_builder.OptiStick_SpecialCommand_EraseOptistickData(dataToErase), 1000)
                as OptiStick_SpecialCommand_EraseOptistickData_MessageReply;
        }

        public async Task<OptiStick_SpecialCommand_EraseOptistickData_MessageReply> ResetConfigDataOptistickSmart()
        {
            return await SendAndReceiveMessage(_builder.OptiStick_SpecialCommand_ResetConfigDataOptistickSmart(), 1000)
                as OptiStick_SpecialCommand_EraseOptistickData_MessageReply;
        }

        /// <summary>The stick image of a parameter file, as the stick stores a data set.</summary>
        internal static TransferValuesToWrite GetValuesToWrite(string file)
        {
            var drive = new Parameter_Helper().GetDriveFromBytes(new fileHelper().readBytes(file));
            return CopystickTransferArrayFromParamFile.GetValuesToWrite(drive);
        }

        public static bool IsAllCharactersAscii(string text)
        {
            return text.All(c => c < 128);
        }

        #region IConnectionStorage

        public Task<ParameterSetReadResult> ReadParameterSet_E() => _storage.ReadParameterSet(DriveTypeEnum.Edrive);
        public Task<ParameterSetReadResult> ReadParameterSet_P() => _storage.ReadParameterSet(DriveTypeEnum.Pdrive);
        public Task<ParameterSetReadResult> ReadParameterSet_V() => _storage.ReadParameterSet(DriveTypeEnum.Vdrive);
        public Task<bool> WriteParameterSet_E(DriveDetails DriveToWrite) => _storage.WriteParameterSet(DriveToWrite, DriveTypeEnum.Edrive);
        public Task<bool> WriteParameterSet_P(DriveDetails DriveToWrite) => _storage.WriteParameterSet(DriveToWrite, DriveTypeEnum.Pdrive);
        public Task<bool> WriteParameterSet_V(DriveDetails DriveToWrite) => _storage.WriteParameterSet(DriveToWrite, DriveTypeEnum.Vdrive);
        public Task<ParameterSetReadResult> ReadPLC() => _storage.ReadPLC();
        public Task<bool> WritePLC(byte[] PLCToWrite) => _storage.WritePLC(PLCToWrite);
        public Task<string> ReadName() => _storage.ReadName();
        public Task<bool> WriteName(string NameToWrite) => _storage.WriteName(NameToWrite);

        #endregion
    }
}
