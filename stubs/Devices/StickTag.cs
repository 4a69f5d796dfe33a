// Stand-in device code: the OptiStick Smart's NFC tag. It is a window on the stick's own memory:
// reading gives the stick's config, PIN and stored data sets as NDEF records; writing stores the
// records' data sets and name into the stick. A locked stick's tag is read-only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devices
{
    public sealed class StickTag : NfcTag
    {
        public const string Prefix = "drive-support-studio.com:";
        readonly OptiStickSmart stick;

        public StickTag(OptiStickSmart stick) : base(stick.Mac.ToArray(), 8192)
        {
            this.stick = stick;
        }

        public override bool IsWritable { get => !stick.Locked; set { } }

        static NdefRecordData Record(string type, IEnumerable<byte> payload) =>
            new NdefRecordData(NdefRecordData.TnfExternalType, Encoding.ASCII.GetBytes(Prefix + type), null, payload.ToArray());

        static byte[] Le(int v) => new[] { (byte)(v & 0xFF), (byte)((v >> 8) & 0xFF) };

        static byte[] WordsToBytes(int[] words) => words == null ? new byte[0] : words.SelectMany(Le).ToArray();

        static int[] BytesToWords(byte[] data, int offset, int length) =>
            Enumerable.Range(0, length / 2).Select(i => data[offset + 2 * i] | data[offset + 2 * i + 1] << 8).ToArray();

        public override IReadOnlyList<NdefRecordData> Read()
        {
            var name = Encoding.UTF8.GetBytes(stick.Name);
            var config = new List<byte> { 2, 2 };
            config.AddRange(Le(stick.SoftwareVersion).Concat(Le(stick.SoftwareRevision)).Concat(Le(stick.SoftwareSvn)).Concat(Le(stick.Status)));
            config.AddRange(name.Take(20));
            var pin = new List<byte> { 1, 1 };
            pin.AddRange(Encoding.ASCII.GetBytes(stick.Pin));
            var records = new List<NdefRecordData> { Record("DSStk_Cfg", config), Record("DSStk_PIN", pin) };
            records.Add(Record("DSStk_DtE", ParamSet(0xF1, 0xE0, 16)));
            records.Add(Record("DSStk_DtP", ParamSet(0xF3, 0xE1, 40)));
            records.Add(Record("DSStk_DtV", ParamSet(0xF9, 0xE2, 40)));
            var plc = WordsToBytes(stick.SetWords(0xF5, 0, PlcBlocks(0xF5)));
            var plcRecord = new List<byte> { 1, 1, (byte)(plc.Length > 0 ? 4 : 0) };
            plcRecord.AddRange(Le(plc.Length));
            plcRecord.AddRange(plc);
            records.Add(Record("DSStk_PLC", plcRecord));
            return records;
        }

        int PlcBlocks(int set)
        {
            int n = 0;
            while (stick.SetWords(set, 0, n + 1) != null) n++;
            return n;
        }

        /// <summary>Version 2 layout: status (1 values, 2 group 0, 16 user defaults), three lengths, data.</summary>
        IEnumerable<byte> ParamSet(int set, int group0Set, int blocks)
        {
            var values = WordsToBytes(stick.SetWords(set, 0, blocks));
            var group0 = WordsToBytes(stick.SetWords(group0Set, -2, 34));
            var defaults = WordsToBytes(stick.SetWords(set, 100, blocks));
            int status = (values.Length > 0 ? 1 : 0) | (group0.Length > 0 ? 2 : 0) | (defaults.Length > 0 ? 16 : 0);
            var data = new List<byte> { 2, 2, (byte)status };
            data.AddRange(Le(values.Length).Concat(Le(group0.Length)).Concat(Le(defaults.Length)));
            return data.Concat(values).Concat(group0).Concat(defaults);
        }

        protected override void Store(IReadOnlyList<NdefRecordData> message)
        {
            foreach (var r in message)
            {
                var p = r.Payload;
                switch (r.TypeName.Replace(Prefix, ""))
                {
                    case "DSStk_Cfg" when p.Length > 10 && p[1] == 2:
                        stick.Name = Encoding.UTF8.GetString(p, 10, p.Length - 10).Replace("\0", "");
                        break;
                    case "DSStk_DtE": StoreParamSet(p, 0xF1); break;
                    case "DSStk_DtP": StoreParamSet(p, 0xF3); break;
                    case "DSStk_DtV": StoreParamSet(p, 0xF9); break;
                    case "DSStk_PLC" when p.Length >= 5:
                        int len = p[3] | p[4] << 8;
                        if (p[2] != 0 && len > 0) stick.StoreWords(0xF5, 0, BytesToWords(p, 5, Math.Min(len, p.Length - 5)));
                        break;
                }
            }
        }

        void StoreParamSet(byte[] p, int set)
        {
            if (p.Length < 9 || p[1] != 2) return;
            int status = p[2], valuesLen = p[3] | p[4] << 8, group0Len = p[5] | p[6] << 8, defaultsLen = p[7] | p[8] << 8;
            if ((status & 1) != 0) stick.StoreWords(set, 0, BytesToWords(p, 9, valuesLen));
            if ((status & 16) != 0) stick.StoreWords(set, 100, BytesToWords(p, 9 + valuesLen + group0Len, defaultsLen));
        }
    }
}
