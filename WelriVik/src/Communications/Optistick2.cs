/*
 * Stored-data reads and writes go to a StickStorage built around this connection, so they travel
 * over this link's one-at-a-time exchange. Only the version and lock state are read here.
 * GetOptstickInfo needs an open link first; otherwise the reply is null and both keep their
 * defaults.
 */
using System.Threading.Tasks;
using WelriVik.optibus;

namespace WelriVik.Communications
{
    /// <summary>
    /// The classic Bluetooth copy stick: the same stored sets, PLC program and name as the smart
    /// stick, over a serial port link.
    /// </summary>
    public class Optistick2 : BTDevice, IConnectionStorage
    {
        /// <summary>
        /// Created once with this connection, so every stored-data call goes over this link.
        /// </summary>
        private readonly StickStorage _storage;

        public Optistick2(BtDeviceInfo device) : base(device)
        {
            IconSource_1 = "Composite_Stick.png";
            _storage = new StickStorage(this);
        }

        public string StickVersionString { get; private set; } = "";

        public bool IsLocked { get; private set; }

        /// <summary>Reads the stick's version and lock state after connecting.</summary>
        public async Task GetOptstickInfo()
        {
            if (await SendAndReceiveMessage(new OptiBusMessageBuilder().VersionInformationMessage_Optistick(), 1000) is OptiStick_Version_reply version)
            {
                // The version comes in hundredths, so 123 gives 1.23 with two decimals.
                StickVersionString = (version.OptistickSoftwareVersion / 100.0).ToString("F2");
                // Any other reply, or none, leaves the version and lock state as they were.
                IsLocked = version.IsLocked;
            }
        }

        /// <summary>
        /// The three variants differ only in the drive type they pass on.
        /// </summary>
        public Task<ParameterSetReadResult> ReadParameterSet_E() => _storage.ReadParameterSet(Screens.DriveTypeEnum.Edrive);
        public Task<ParameterSetReadResult> ReadParameterSet_P() => _storage.ReadParameterSet(Screens.DriveTypeEnum.Pdrive);
        public Task<ParameterSetReadResult> ReadParameterSet_V() => _storage.ReadParameterSet(Screens.DriveTypeEnum.Vdrive);
        public Task<bool> WriteParameterSet_E(DriveDetails DriveToWrite) => _storage.WriteParameterSet(DriveToWrite, Screens.DriveTypeEnum.Edrive);
        public Task<bool> WriteParameterSet_P(DriveDetails DriveToWrite) => _storage.WriteParameterSet(DriveToWrite, Screens.DriveTypeEnum.Pdrive);
        public Task<bool> WriteParameterSet_V(DriveDetails DriveToWrite) => _storage.WriteParameterSet(DriveToWrite, Screens.DriveTypeEnum.Vdrive);
        public Task<ParameterSetReadResult> ReadPLC() => _storage.ReadPLC();
        public Task<bool> WritePLC(byte[] PLCToWrite) => _storage.WritePLC(PLCToWrite);
        public Task<string> ReadName() => _storage.ReadName();
        public Task<bool> WriteName(string NameToWrite) => _storage.WriteName(NameToWrite);
    }
}
