// Stand-in device code (replaces a drive's Optibus firmware): one drive on the stick's network. Every
// reply is worked out from the drive's own state: parameter table from its definition file, run
// state, speed, trips, name, PLC program and scope buffer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devices
{
    public sealed class SimDrive
    {
        public const int ErrNoSuchCommand = 0x05, ErrOutOfRange = 0x08, ErrNoPlc = 0x14, ErrPlcLocked = 0x15, ErrBadIndex = 0x20;
        /// <summary>Set indexes from 100 hold the user defaults; flags of the special test parameter.</summary>
        const int UserDefaultSets = 100, SaveUserDefaults = 0x1000, EraseUserDefaults = 0x2000;
        /// <summary>A PLC program's bytes 2040-2041 hold its lock flag (1 locked).</summary>
        const int PlcLockFlag = 2040;
        public const int ExternalTrip = 11;

        public SimDrive(DriveDefinitionFile definition, int address, int ratingCode, bool isKw = true, string serial = "12034506708")
        {
            Definition = definition;
            Address = address;
            RatingCode = ratingCode;
            IsKw = isKw;
            Serial = serial;
            Parameters = definition.Parameters.Select(p => p.For(ratingCode, isKw)).ToList();
        }

        public DriveDefinitionFile Definition { get; }
        /// <summary>This drive's parameter table, defaults set for its rating.</summary>
        public List<DriveParameter> Parameters { get; }
        public bool IsKw { get; }
        public int Address { get; set; }
        public int RatingCode { get; }
        public string Serial { get; }
        public string Name { get; set; } = "";
        public bool IsEDrive => Definition.IsEDrive;

        public bool Running { get; private set; }
        /// <summary>The enable input (digital input 1) is closed.</summary>
        public bool Enabled { get; set; } = true;
        /// <summary>Where the speed reference comes from, as the drive's control-mode parameter says: 0 the
        /// terminals, 1 the keypad (forward), 2 the keypad (forward and reverse). In keypad mode the reference is
        /// the keypad's (digital pot) value.</summary>
        public int ControlMode => Parameters.FirstOrDefault(p => p.Name == "Control mode")?.Values[0] ?? 0;
        /// <summary>The user defaults the drive keeps (saved from its values, or written as sets), or null.</summary>
        public Dictionary<DriveParameter, int> UserDefaults { get; private set; }
        public int TripCode { get; set; }
        public int SpeedReference { get; private set; }
        /// <summary>Words of the PLC program; null when the drive holds none.</summary>
        public byte[] PlcProgram { get; set; }
        public bool PlcLocked { get; set; }
        public bool ScopeTriggered { get; set; }

        /// <summary>User defaults for every parameter of the parameter set, each taken as the given value.</summary>
        Dictionary<DriveParameter, int> UserDefaultsOf(Func<DriveParameter, int> value) =>
            Parameters.Where(p => p.BulkIndex >= 0).ToDictionary(p => p, value);

        /// <summary>The external trip input opens (host command "trip"): the drive trips and stops.</summary>
        public void TripExternally()
        {
            TripCode = ExternalTrip;
            Running = false;
        }
        public int LastDisplayMessage { get; private set; } = -1;
        /// <summary>The word written to the special test parameter (fan, screen, sync, save/erase user defaults).</summary>
        public int TestFlags { get; private set; }

        public int Speed => Running && TripCode == 0 ? SpeedReference : 0;
        /// <summary>Current in tenths of an ampere, rising with speed.</summary>
        public int Current => Math.Abs(Speed) / 10;
        public int Temperature => 25 + Math.Abs(Speed) / 100;

        /// <summary>Bit 0 running, bit 1 tripped.</summary>
        public int State => (Running ? 1 : 0) | (TripCode != 0 ? 2 : 0);

        /// <summary>E drives name parameters outside group 0 by number alone (index1); group 0, and
        /// every parameter of other drives, by group (index1) and number (index2).</summary>
        DriveParameter Find(int i1, int i2) => IsEDrive && i1 != 0
            ? Parameters.FirstOrDefault(p => p.Group != 0 && p.Number == i1)
            : Parameters.FirstOrDefault(p => p.Group == i1 && p.Number == i2);

        /// <summary>Read-only monitoring values follow the motor: frequency or speed, and current.</summary>
        int Monitor(DriveParameter p)
        {
            if (!p.ReadOnly) return p.Values[0];
            var name = p.Name.ToLowerInvariant();
            if (name.Contains("frequency") || name.Contains("speed")) return Math.Abs(Speed);
            if (name.Contains("current")) return Current;
            return p.Values[0];
        }

        /// <summary>Answers one request addressed to this drive: a reply payload, or an error code.</summary>
        public string Handle(Frame f, out int error)
        {
            error = 0;
            switch (f.Command)
            {
                case 0x00: return Handshake(f);
                case 0x01: Running = TripCode == 0; return "";
                case 0x02: Running = false; return "";
                case 0x03: TripCode = 0; return "";
                case 0x04:
                case 0x19:
                case 0x2B:
                    foreach (var p in Parameters) Array.Fill(p.Values, p.Default);
                    return "";
                case 0x05: return Frame.Hex2(State) + Frame.Hex2(TripCode);
                case 0x06:
                    return Frame.Hex4(Speed) + "01" + "02" + Frame.Hex4(Current) + Frame.Hex4(Math.Abs(Speed) / 10)
                           + "00" + Frame.Hex2(Temperature) + Frame.Hex2(Running ? 0x11 : 0);
                case 0x07: return ReadParameter(f, out error);
                case 0x08: return WriteParameter(f, out error);
                case 0x0A:
                    SpeedReference = (short)f.Hex(0, 4);
                    return Frame.Hex4(SpeedReference);
                case 0x0B:
                    LastDisplayMessage = f.Hex(0, 2);
                    return Frame.Hex2(LastDisplayMessage);
                case 0x0F: return GroupZeroBlock(f, out error);
                case 0x10:
                case 0x20: return Rating(f.Command == 0x10);
                case 0x11:
                case 0x21:
                    // State, trip, inputs (bit 0 enable), config, control mode, restart mode, input
                    // function, maximum speed, ramp, pot, motor speed.
                    return Frame.Hex2(State) + Frame.Hex2(TripCode) + Frame.Hex2(Enabled ? 1 : 0) + "00" + Frame.Hex2(ControlMode) + "00" + "00"
                           + Frame.Hex4(1500) + Frame.Hex4(50) + Frame.Hex4(ControlMode != 0 ? SpeedReference : 0) + Frame.Hex4(Speed);
                case 0x23:
                    return Frame.Hex4(Current) + Frame.Hex4(Speed) + "01" + "02" + Frame.Hex4(Math.Abs(Speed) / 10)
                           + Frame.Hex4(Definition.IsEDrive ? 325 : 560) + Frame.Hex2(Temperature) + new string('0', 10);
                case 0x17:
                case 0x27: return SetRead(f.Hex(0, 2), out error);
                case 0x18:
                case 0x28: return SetWrite(f, out error);
                case 0x29: return ReadPlc(f.Hex(0, 2), out error);
                case 0x2A: return WritePlc(f, out error);
                case 0x2D: return Scope(f, out error);
                default:
                    error = ErrNoSuchCommand;
                    return null;
            }
        }

        /// <summary>Device number and random number echoed, then the type code: one byte, or two for
        /// the newer families (0x1XXX, 0x2XXX).</summary>
        string Handshake(Frame f)
        {
            string type = Definition.DriveTypeCode > 0xFF ? Frame.Hex4(Definition.DriveTypeCode) : Frame.Hex2(Definition.DriveTypeCode);
            return f.Payload.Substring(0, 2) + f.Payload.Substring(2, 4) + type;
        }

        string Rating(bool eLayout)
        {
            string fw = Frame.Hex4((int)(Definition.FirmwareVersion * 100));
            if (eLayout)
                return Frame.Hex4(RatingCode) + Frame.Hex4(RatingCode & 0xF) + fw + Checksum16(fw) + fw + Checksum16(fw);
            return Frame.Hex4(RatingCode) + "0000" + fw + Checksum16(fw) + fw + Checksum16(fw) + "00" + Frame.Hex4(RatingCode & 0xF);
        }

        static string Checksum16(string s) => Frame.Hex4(~s.Sum(c => c));

        /// <summary>Index1/2 name the parameter, index3 the sub-value. Parameter 0 holds the drive's own
        /// information: sub 255 the BLE flag, 10 (E) or 17 (P) the default parameter index, and
        /// index2 30 the serial number.</summary>
        string ReadParameter(Frame f, out int error)
        {
            error = 0;
            int i1 = f.Hex(0, 2), i2 = f.Hex(2, 2), i3 = f.Hex(4, 2);
            string idx = f.Payload.Substring(0, 6);
            if (i1 == 0 && i2 == 30 && i3 == 0)
            {
                // The serial is handed out in decimal fields: 2 digits value, 4 upper, 2 lower, 1 boundary, 2 symbol.
                string s = Serial.PadLeft(11, '0');
                return idx + Frame.Hex4(int.Parse(s.Substring(0, 2))) + Frame.Hex4(int.Parse(s.Substring(2, 4)))
                       + Frame.Hex4(int.Parse(s.Substring(6, 2))) + Frame.Hex2(int.Parse(s.Substring(8, 1))) + Frame.Hex2(int.Parse(s.Substring(9, 2)));
            }
            if (i1 == 0 && i2 == 0 && (i3 == 255 || i3 == (IsEDrive ? 10 : 17)))
            {
                int value = i3 == 255 ? 0 : Math.Max(Definition.DefaultParameterIndex, 0);
                int lower = i3 == 255 && Definition.BleBuiltIn ? 0x8000 : 0;
                return idx + Frame.Hex4(value) + Frame.Hex4(0xFFFF) + Frame.Hex4(lower) + "0000";
            }
            var p = Find(i1, i2);
            if (p == null || i3 >= p.Values.Length)
            {
                error = ErrBadIndex;
                return null;
            }
            if (p.IsAddress) p.Values[i3] = p.WithAddress(p.Values[i3], Address);
            return idx + Frame.Hex4(i3 == 0 ? Monitor(p) : p.Values[i3]) + Frame.Hex4(p.Max) + Frame.Hex4(p.Min) + "0000";
        }

        string WriteParameter(Frame f, out int error)
        {
            error = 0;
            int i1 = f.Hex(0, 2), i2 = f.Hex(2, 2), i3 = f.Hex(4, 2), value = f.Hex(6, 4);
            if (i1 == 0 && i2 == 0 && i3 == 0xFF)
            {
                TestFlags = value;
                if ((value & SaveUserDefaults) != 0) UserDefaults = UserDefaultsOf(p => p.Values[0]);
                if ((value & EraseUserDefaults) != 0) UserDefaults = null;
                return f.Payload;
            }
            var p = Find(i1, i2);
            if (p == null || i3 >= p.Values.Length)
            {
                error = ErrBadIndex;
                return null;
            }
            int signed = p.Min < 0 ? (short)value : value;
            if (p.ReadOnly || signed < p.Min || signed > p.Max)
            {
                error = ErrOutOfRange;
                return null;
            }
            p.Values[i3] = signed;
            if (p.IsAddress) Address = p.AddressIn(signed);
            return f.Payload;
        }

        /// <summary>Group 0 in blocks of eight: control echoed, index picks the block.</summary>
        string GroupZeroBlock(Frame f, out int error)
        {
            error = 0;
            int index = f.Hex(2, 2);
            var group0 = Parameters.Where(p => p.Group == 0).OrderBy(p => p.Number).ToList();
            if (index * 8 >= Math.Max(group0.Count, 1))
            {
                error = ErrBadIndex;
                return null;
            }
            var sb = new StringBuilder(f.Payload.Substring(0, 4));
            for (int i = 0; i < 8; i++)
                sb.Append(Frame.Hex4(index * 8 + i < group0.Count ? group0[index * 8 + i].Values[0] : 0));
            return sb.ToString();
        }

        /// <summary>The parameter set in blocks of eight words by bulk index, its user defaults from index 100;
        /// 253 and 254 hold the name (one character per two hex digits, padded with spaces), 255 the identity
        /// block.</summary>
        string SetRead(int index, out int error)
        {
            error = 0;
            if (!Definition.SupportsBulkTransfer && index < 253)
            {
                error = ErrNoSuchCommand;
                return null;
            }
            var words = new int[8];
            if (index == 253 || index == 254)
            {
                var name = Name.PadRight(32);
                return Frame.Hex2(index) + Frame.HexBytes(Encoding.ASCII.GetBytes(name.Substring((index - 253) * 16, 16)));
            }
            if (index == 255)
            {
                int fw = (int)(Definition.FirmwareVersion * 100);
                words = IsEDrive
                    ? new[] { Definition.DriveTypeCode, RatingCode, 0, fw, 0, 0, 0, 0 }
                    : new[] { RatingCode, Definition.DriveTypeCode, fw, 0, 0, 0, 0, 0 };
            }
            else
            {
                bool user = index >= UserDefaultSets;
                int set = user ? index - UserDefaultSets : index;
                int max = Parameters.Select(p => p.BulkIndex).DefaultIfEmpty(-1).Max();
                if (set * 8 > max || user && UserDefaults == null)
                {
                    error = ErrBadIndex;
                    return null;
                }
                foreach (var p in Parameters.Where(p => p.BulkIndex >= set * 8 && p.BulkIndex < set * 8 + 8))
                    words[p.BulkIndex - set * 8] = user ? UserDefaults[p]
                        : p.IsAddress ? p.WithAddress(p.Values[0], Address) : p.Values[0];
            }
            return Frame.Hex2(index) + string.Concat(words.Select(Frame.Hex4));
        }

        string SetWrite(Frame f, out int error)
        {
            error = 0;
            int index = f.Hex(0, 2);
            if (index == 253 || index == 254)
            {
                var chars = Frame.FromHexBytes(f.Payload.Substring(2, 32));
                var name = Name.PadRight(32).ToCharArray();
                for (int i = 0; i < 16; i++) name[(index - 253) * 16 + i] = (char)chars[i];
                Name = new string(name).TrimEnd(' ', '\0');
                return Frame.Hex2(index);
            }
            if (!Definition.SupportsBulkTransfer)
            {
                error = ErrNoSuchCommand;
                return null;
            }
            bool user = index >= UserDefaultSets;
            int set = user ? index - UserDefaultSets : index;
            if (user && UserDefaults == null) UserDefaults = UserDefaultsOf(p => p.Default);
            for (int i = 0; i < 8; i++)
            {
                var p = Parameters.FirstOrDefault(x => x.BulkIndex == set * 8 + i);
                if (p == null || p.ReadOnly) continue;
                int value = f.Hex(2 + i * 4, 4);
                int signed = p.Min < 0 ? (short)value : value;
                if (signed < p.Min || signed > p.Max)
                {
                    error = ErrOutOfRange;
                    return null;
                }
                if (user) UserDefaults[p] = signed;
                else p.Values[0] = signed;
            }
            return Frame.Hex2(index);
        }

        string ReadPlc(int index, out int error)
        {
            error = 0;
            if (PlcProgram == null || !Definition.SupportsPlc)
                error = Definition.SupportsPlc ? ErrNoPlc : ErrNoSuchCommand;
            else if (PlcLocked)
                error = ErrPlcLocked;
            else if (index * 16 >= PlcProgram.Length)
                error = ErrBadIndex;
            if (error != 0) return null;
            return Frame.Hex2(index) + Frame.HexBytes(PlcProgram.Skip(index * 16).Take(16).ToArray());
        }

        /// <summary>Blocks arrive in order from 0; block 0 starts a new program, and a program whose lock flag is
        /// set is locked once that block arrives. Block 255 erases the program, locked or not.</summary>
        string WritePlc(Frame f, out int error)
        {
            error = 0;
            int index = f.Hex(0, 2);
            if (!Definition.SupportsPlc || PlcLocked && index != 255)
            {
                error = Definition.SupportsPlc ? ErrPlcLocked : ErrNoSuchCommand;
                return null;
            }
            if (index == 255)
            {
                PlcProgram = null;
                PlcLocked = false;
                return Frame.Hex2(index);
            }
            var block = Frame.FromHexBytes(f.Payload.Substring(2, 32));
            var program = index == 0 || PlcProgram == null ? new List<byte>() : PlcProgram.Take(index * 16).ToList();
            program.AddRange(block);
            PlcProgram = program.ToArray();
            PlcLocked = PlcProgram.Length > PlcLockFlag + 1 && (PlcProgram[PlcLockFlag] << 8 | PlcProgram[PlcLockFlag + 1]) == 1;
            return Frame.Hex2(index);
        }

        /// <summary>Sub-command 0xFF reads the scope status (bit 3: triggered data ready).</summary>
        string Scope(Frame f, out int error)
        {
            error = 0;
            if (Definition.CommsProtocol == "E2")
            {
                error = ErrNoSuchCommand;
                return null;
            }
            int sub = f.Hex(0, 2);
            int status = ScopeTriggered ? 0x08 : 0;
            return Frame.Hex2(sub) + Frame.Hex2(status) + new string('0', 28);
        }
    }
}
