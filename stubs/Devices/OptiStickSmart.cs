// Stand-in device code (replaces the OptiStick Smart's firmware): the Bluetooth copy stick. One
// Transparent-UART characteristic carries Optibus frames both ways; every reply is followed by
// "<HH>", the stick's status byte. The stick keeps lock state, name, PIN, stored E/P/V/PLC data
// sets and the drives on its network, and answers from that state alone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devices
{
    public class OptiStickSmart : BlePeripheral
    {
        public static readonly Guid UartService = Guid.Parse("49535343-fe7d-4ae5-8fa9-9fafd205e455");
        public static readonly Guid UartCharacteristic = Guid.Parse("49535343-1e4d-4bd9-ba61-23c647249616");
        public static readonly Guid DeviceInformationService = Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb");
        public static readonly Guid FirmwareRevision = Guid.Parse("00002a26-0000-1000-8000-00805f9b34fb");

        public const string FactoryPin = "000000";
        public const int StickAddress = 0xFF, DefaultDriveAddress = 85;
        public const int ErrLocked = 0x05, ErrNoDrive = 0x02, ErrNotInMode = 0xFE, ErrEndOfMap = 20, ErrNotEnabled = 0xF9;
        /// <summary>Status byte bits.</summary>
        public const int StatusLocked = 0x01, StatusNetwork = 0x02, StatusEmbedded = 0x40, StatusBootloader = 0x80;

        readonly GattService[] services;
        readonly GattCharacteristic uart;
        readonly StringBuilder received = new StringBuilder();
        readonly Dictionary<int, SortedDictionary<int, string>> sets = new Dictionary<int, SortedDictionary<int, string>>();
        readonly Random random = new Random(7);
        bool restartPending;

        public OptiStickSmart(string name, byte[] mac, ulong serial, byte brandCode = 0) : base(name, mac)
        {
            Serial = serial;
            BrandCode = brandCode;
            PairingPin = FactoryPin;
            uart = new GattCharacteristic(UartCharacteristic, null, OnUartWrite);
            services = new[]
            {
                new GattService(UartService, uart),
                new GattService(DeviceInformationService, new GattCharacteristic(FirmwareRevision, () => Encoding.ASCII.GetBytes(BluetoothFirmware)))
            };
            Tag = new StickTag(this);
        }

        public ulong Serial { get; }
        public byte BrandCode { get; }
        public int SoftwareVersion { get; set; } = 310;
        public int SoftwareRevision { get; set; } = 2;
        public int SoftwareSvn { get; set; } = 120;
        public string BluetoothFirmware { get; set; } = "1.30";
        /// <summary>Remote unlock and PIN pairing are switched on (feature bit 0).</summary>
        public bool SecurityEnabled { get; set; } = true;

        /// <summary>Set at the stick itself (the host's unlock and lock) or by the remote unlock; the status
        /// byte after the next reply tells the phone.</summary>
        public bool Locked { get; set; } = true;
        public bool EmbeddedMode { get; set; }
        public bool BootloaderMode { get; private set; }
        public string Pin => PairingPin;
        /// <summary>The drives cabled to the stick.</summary>
        public List<SimDrive> Drives { get; } = new List<SimDrive>();
        /// <summary>On a multi-drive network the stick addresses drives by bus address; plugged into one
        /// drive it answers for that drive at the default address too.</summary>
        public bool OnNetwork => Drives.Count > 1;

        public int Status => (Locked ? StatusLocked : 0) | (OnNetwork ? StatusNetwork : 0)
                             | (EmbeddedMode ? StatusEmbedded : 0) | (BootloaderMode ? StatusBootloader : 0);

        public NfcTag Tag { get; }

        public override IReadOnlyList<GattService> Services => services;

        /// <summary>The stick goes on advertising while linked, so a phone that still holds its link finds it again.</summary>
        public override bool AdvertisesWhileConnected => true;

        /// <summary>The complete local name: the shown name, one spare byte, brand and checksum as hex
        /// text; the checksum adds up the hex text of every byte before it.</summary>
        public override IReadOnlyList<KeyValuePair<byte, byte[]>> Advert
        {
            get
            {
                var head = Encoding.ASCII.GetBytes(Name + "-" + BrandCode.ToString("X2"));
                byte sum = 0;
                foreach (char c in BitConverter.ToString(head).Replace("-", "")) sum += (byte)c;
                var data = head.Concat(Encoding.ASCII.GetBytes(sum.ToString("X2"))).ToArray();
                return new[] { new KeyValuePair<byte, byte[]>(AdvertCompleteLocalName, data) };
            }
        }

        protected override void OnConnected() => received.Clear();

        /// <summary>Bytes arrive in MTU-sized writes; each complete frame (up to CR) is answered.</summary>
        void OnUartWrite(byte[] data)
        {
            string reply = null;
            lock (received)
            {
                received.Append(Encoding.ASCII.GetString(data));
                string text = received.ToString();
                int cr = text.IndexOf('\r');
                if (cr < 0) return;
                received.Remove(0, cr + 1);
                reply = Answer(text.Substring(0, cr + 1));
            }
            if (reply == null) return;
            var bytes = Encoding.ASCII.GetBytes(reply + "<" + Status.ToString("X2") + ">");
            int chunk = Mtu - 3;
            for (int i = 0; i < bytes.Length && IsConnected; i += chunk)
                uart.Notify(bytes.Skip(i).Take(chunk).ToArray());
            if (restartPending)
            {
                restartPending = false;
                Restart();
            }
        }

        /// <summary>The reply text for one request frame, or null for none.</summary>
        public string Answer(string text)
        {
            if (text.StartsWith(":") || text.StartsWith("S"))
            {
                // A drive firmware line goes through to the drive, which sends it back as accepted.
                return Drives.Count == 0 ? Frame.Error('%', 0, ErrNotInMode) : text;
            }
            var f = Frame.Parse(text);
            if (f == null) return null;
            if (f.Address == StickAddress) return StickCommand(f);
            if (BootloaderMode || EmbeddedMode || Drives.Count == 0) return Frame.Error('%', f.Address, ErrNotInMode);
            var drive = Drives.FirstOrDefault(d => d.Address == f.Address)
                        ?? (!OnNetwork && f.Address == DefaultDriveAddress ? Drives[0] : null);
            if (drive == null) return Frame.Error('%', f.Address, ErrNoDrive);
            if (Locked && ChangesDrive(f)) return Frame.Error('%', f.Address, ErrLocked);
            var payload = drive.Handle(f, out int error);
            return error != 0 ? Frame.Error('%', f.Address, error) : Frame.Reply('%', f.Address, f.Command, payload);
        }

        /// <summary>A locked stick passes reads but no writes to a drive.</summary>
        static bool ChangesDrive(Frame f) => f.Command == 0x08 && f.Payload.Substring(0, 6) != "0000FF"
                                            || new[] { 0x04, 0x09, 0x18, 0x19, 0x28, 0x2A, 0x2B }.Contains(f.Command);

        string StickCommand(Frame f)
        {
            string Ok(string payload) => Frame.Reply(',', StickAddress, f.Command, payload);
            string Err(int code) => Frame.Error(',', StickAddress, code);
            switch (f.Command)
            {
                case 0xE0: case 0xE1: case 0xE2: case 0xF1: case 0xF3: case 0xF5: case 0xF9:
                    return ReadSet(f.Command, f.Hex(0, 2), Ok, Err);
                case 0xE3:
                    return f.Payload.Length > 2 ? WriteSet(0xE3, f, Ok, Err) : ReadSet(0xE3, f.Hex(0, 2), Ok, Err);
                case 0xF2: case 0xF4: case 0xF6: case 0xFA:
                    return WriteSet(f.Command, f, Ok, Err);
                case 0xF0:
                    return Ok("00" + Frame.Hex4(SoftwareVersion) + Frame.Hex4(SoftwareRevision) + Frame.Hex4(random.Next(0x10000))
                              + Serial.ToString("X16") + Frame.Hex2(Status) + "00");
                case 0xF7:
                    return Ok(Frame.Hex2(Drives.Count));
                case 0xF8:
                {
                    // Action 1 renames (locked or not: the name is the stick's own), then both
                    // actions answer with the name padded to its 20 characters.
                    if (f.Hex(0, 2) == 1)
                        Name = Encoding.ASCII.GetString(Frame.FromHexBytes(f.Payload.Substring(2, 40))).TrimEnd(' ', '\0');
                    return Ok(Frame.Hex2(20) + Frame.HexBytes(Encoding.ASCII.GetBytes(Name.PadRight(20).Substring(0, 20))));
                }
                case 0xD5:
                {
                    // A new pairing PIN of the given length in decimal digits.
                    int length = f.Hex(0, 2);
                    var pin = f.Payload.Substring(2, length);
                    if (length != 6 || !pin.All(char.IsDigit)) return Err(SimDrive.ErrOutOfRange);
                    SetPin(pin);
                    return Ok(Frame.Hex2(length));
                }
                case 0xE5:
                    return Bootloader(f.Hex(0, 2), Ok);
                case 0xE9:
                    return Special(f, Ok, Err);
                default:
                    return Err(SimDrive.ErrNoSuchCommand);
            }
        }

        string ReadSet(int set, int index, Func<string, string> ok, Func<int, string> err)
        {
            if (BootloaderMode) return err(ErrNotInMode);
            return sets.TryGetValue(set, out var blocks) && blocks.TryGetValue(index, out var block)
                ? ok(Frame.Hex2(index) + block)
                : err(ErrEndOfMap);
        }

        string WriteSet(int command, Frame f, Func<string, string> ok, Func<int, string> err)
        {
            // Each write command stores into the set its read command reads (F2 -> F1 ...; E3 both).
            int set = command == 0xE3 ? 0xE3 : command == 0xFA ? 0xF9 : command - 1;
            if (Locked) return err(ErrLocked);
            int index = f.Hex(0, 2);
            if (!sets.TryGetValue(set, out var blocks)) sets[set] = blocks = new SortedDictionary<int, string>();
            blocks[index] = f.Payload.Substring(2);
            return ok(Frame.Hex2(index));
        }

        string Bootloader(int action, Func<string, string> ok)
        {
            // 0x01 enters the firmware loader, 0x00 leaves it; either way the stick restarts.
            // Either way the stick restarts once the answer is out.
            string reply = ok(Frame.Hex2(action));
            if (action == 0x01 || action == 0xA5) BootloaderMode = true;
            else if (action == 0x00) BootloaderMode = false;
            restartPending = true;
            return reply;
        }

        string Special(Frame f, Func<string, string> ok, Func<int, string> err)
        {
            int sub = f.Hex(0, 2);
            string data = f.Payload.Substring(2);
            string sub2 = Frame.Hex2(sub);
            switch (sub)
            {
                case 0x01: return ok(sub2 + data.PadRight(26, '0').Substring(0, 26));
                case 0x02:
                    return ok(sub2 + Frame.Hex4(SoftwareVersion) + Frame.Hex4(SoftwareRevision) + Frame.Hex4(SoftwareSvn)
                              + Serial.ToString("X16") + Frame.Hex2(Status));
                case 0x04: return ok(sub2 + Frame.HexBytes(Encoding.ASCII.GetBytes(Address.Replace(":", ""))));
                case 0x05: return ok(sub2 + Frame.Hex2(RemoteUnlock(data.Length >= 2 ? Convert.ToInt32(data.Substring(0, 2), 16) : 0)));
                case 0x06:
                    return ok(sub2 + "01" + Frame.Hex4(100) + Frame.Hex4(1) + Frame.Hex4(10) + Frame.Hex4(0xBEEF)
                              + Frame.Hex4(SoftwareVersion) + Frame.Hex4(SoftwareRevision) + Frame.Hex4(SoftwareSvn)
                              + Serial.ToString("X16") + ((SecurityEnabled ? 1UL : 0) | 2UL).ToString("X16"));
                case 0x07:
                case 0x08:
                {
                    if (Locked) return err(ErrLocked);
                    int what = sub == 0x08 ? 0x8000 : Convert.ToInt32(data.Substring(0, 4), 16);
                    Erase(what);
                    return ok(sub2 + Frame.Hex4(what));
                }
                case 0x83:
                {
                    // Action 0 reads the flags; bit 0 says the PIN is still the factory PIN and must change.
                    int flags = SecurityEnabled && PairingPin == FactoryPin ? 1 : 0;
                    return ok(sub2 + data.PadRight(2, '0').Substring(0, 2) + Frame.Hex4(flags));
                }
                default:
                    return err(SimDrive.ErrNoSuchCommand);
            }
        }

        /// <summary>Remote unlock works only with security on, over the PIN-bonded link. Action 0 asks the
        /// state, 1 unlocks, 2 locks again; the answer is 3 (locked) or 4 (unlocked).</summary>
        int RemoteUnlock(int action)
        {
            if (action == 1 && SecurityEnabled && IsConnected && Radio.BondKey(Address) == PairingPin) Locked = false;
            else if (action == 2) Locked = true;
            return Locked ? 3 : 4;
        }

        /// <summary>Bits 1 E, 2 P, 4 V, 8 PLC; 0x8000 formats the card (all of them).</summary>
        void Erase(int what)
        {
            if ((what & 0x8001) != 0) { sets.Remove(0xF1); sets.Remove(0xE0); }
            if ((what & 0x8002) != 0) { sets.Remove(0xF3); sets.Remove(0xE1); }
            if ((what & 0x8004) != 0) { sets.Remove(0xF9); sets.Remove(0xE2); }
            if ((what & 0x8008) != 0) { sets.Remove(0xF5); sets.Remove(0xE3); }
        }

        /// <summary>Sets a new PIN (takes effect at once: the phone's bond key is stale after it).</summary>
        public void SetPin(string pin) => PairingPin = pin;

        /// <summary>Restarts the stick: the link drops.</summary>
        public void Restart() => LoseLink();

        /// <summary>Words of a stored set in order, or null when the set is empty.</summary>
        public int[] SetWords(int set, int firstIndex, int count)
        {
            if (!sets.TryGetValue(set, out var blocks)) return null;
            var words = new List<int>();
            for (int i = 0; i < count; i++)
            {
                int index = (firstIndex + i + 256) % 256;
                if (!blocks.TryGetValue(index, out var block)) return null;
                for (int w = 0; w < 8; w++) words.Add(Convert.ToInt32(block.Substring(w * 4, 4), 16));
            }
            return words.ToArray();
        }

        public void StoreWords(int set, int firstIndex, IReadOnlyList<int> words)
        {
            if (!sets.TryGetValue(set, out var blocks)) sets[set] = blocks = new SortedDictionary<int, string>();
            for (int i = 0; i * 8 < words.Count; i++)
                blocks[(firstIndex + i + 256) % 256] = string.Concat(Enumerable.Range(0, 8).Select(w => Frame.Hex4(i * 8 + w < words.Count ? words[i * 8 + w] : 0)));
        }

        public bool HasSet(int set) => sets.ContainsKey(set) && sets[set].Count > 0;

        /// <summary>The stick's own copy button: reads the drive's parameter set into the E or P data set
        /// (values, user defaults at +100, group 0), laid out as the stick stores it.</summary>
        public void CopyFromDrive(SimDrive drive)
        {
            bool e = drive.IsEDrive;
            int blocks = e ? 16 : 40;
            var words = new int[blocks * 8];
            var def = drive.Definition;
            int fw = (int)(def.FirmwareVersion * 100);
            int code = def.DriveTypeCode, index = def.DefaultParameterIndex & 0xFF;
            def.Power.TryGetValue(drive.RatingCode, out var power);
            int hundredths = (int)((drive.IsKw ? power.kW : power.HP) * 100);
            // The header as the phone writes it: an E3 set keeps the type code's upper byte in word 0
            // and its low nibble (motor type) in word 9, other E sets the lower byte in word 0; a P set
            // the upper byte in word 0 and the whole code in word 2. Power in hundredths of kW or HP.
            bool e3 = def.CommsProtocol == "E3";
            words[0] = e && !e3 ? code & 0xFF : code >> 8;
            if (e3) words[9] = code & 0xF;
            words[1] = drive.RatingCode;
            words[2] = e ? hundredths : code;
            if (!e) words[8] = hundredths;
            words[3] = words[5] = fw;
            // Default parameter index (low byte, 0xFF none) and units: E index high, low byte 1 for HP; P 0x100 for HP.
            words[7] = e ? (index << 8) + (drive.IsKw ? 0 : 1) : (drive.IsKw ? 0 : 0x100) + index;
            var defaults = (int[])words.Clone();
            foreach (var p in drive.Parameters.Where(p => p.BulkIndex >= 0 && 10 + p.BulkIndex < words.Length))
            {
                words[10 + p.BulkIndex] = p.Values[0] & 0xFFFF;
                defaults[10 + p.BulkIndex] = p.Default & 0xFFFF;
            }
            int nameStart = e ? 101 : 290;
            for (int j = 0; j < drive.Name.Length && j < 32; j++)
            {
                words[nameStart + j / 2] += drive.Name[j] * (j % 2 == 0 ? 256 : 1);
                defaults[nameStart + j / 2] += drive.Name[j] * (j % 2 == 0 ? 256 : 1);
            }
            int endOfParams = e ? 120 : 312;
            foreach (var w in new[] { words, defaults })
            {
                w[endOfParams + 1] = ~w.Skip(10).Take(endOfParams - 9).Sum() & 0xFFFF;
                w[w.Length - 1] = ~w.Take(w.Length - 1).Sum() & 0xFFFF;
            }
            int set = e ? 0xF1 : 0xF3;
            sets.Remove(set);
            StoreWords(set, 0, words);
            StoreWords(set, 100, defaults);
            var group0 = drive.Parameters.Where(p => p.Group == 0).OrderBy(p => p.Number).Select(p => p.Values[0] & 0xFFFF).ToList();
            StoreWords(e ? 0xE0 : 0xE1, -2, group0.Concat(new int[Math.Max(0, 34 * 8 - group0.Count)]).ToList());
            if (!e && drive.PlcProgram != null)
            {
                var plc = drive.PlcProgram;
                sets.Remove(0xF5);
                for (int i = 0; i * 16 < plc.Length; i++)
                {
                    if (!sets.ContainsKey(0xF5)) sets[0xF5] = new SortedDictionary<int, string>();
                    sets[0xF5][i] = Frame.HexBytes(plc.Skip(i * 16).Take(16).ToArray()).PadRight(32, '0');
                }
            }
        }
    }
}
