// Stand-in device code: what a simulated drive takes from a drive definition file (DDF): its type
// code, firmware, rating codes and parameter table. Reads the XML by element and attribute names,
// plain or inside the signed wrapper that the download store serves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Devices
{
    public sealed class DriveParameter
    {
        public int Group;
        public int Number;
        public string Name = "";
        /// <summary>Slot in the bulk (set) transfer, or -1.</summary>
        public int BulkIndex = -1;
        /// <summary>The default as the file gives it: a number, or a choice on IS_KW and DRIVE_CODE.</summary>
        public string DefaultText = "";
        public int Default;
        public int Min;
        public int Max = 0xFFFF;
        public bool ReadOnly;
        public bool IsAddress;
        /// <summary>The bits that hold the address: the whole word, or one part of a composite.</summary>
        public int AddressShift, AddressMask = 0xFFFF;
        public int[] Values = new int[1];

        public int WithAddress(int word, int address) => (word & ~AddressMask) | ((address << AddressShift) & AddressMask);

        public int AddressIn(int word) => (word & AddressMask) >> AddressShift;

        /// <summary>A drive's own copy, its default worked out for the drive's rating and units.</summary>
        public DriveParameter For(int ratingCode, bool isKw)
        {
            var copy = (DriveParameter)MemberwiseClone();
            copy.Default = Math.Max(Min, Math.Min(Max, Evaluate(DefaultText, ratingCode, isKw) ?? Default));
            copy.Values = Enumerable.Repeat(copy.Default, Values.Length).ToArray();
            return copy;
        }

        static readonly Regex IfElse = new Regex(@"^\s*if\s*\(([^)]*)\)\s*\{\s*(-?\d+)\s*;\s*\}\s*else\s*(.*)$", RegexOptions.Singleline);
        static readonly Regex Block = new Regex(@"^\s*\{\s*(-?\d+)\s*;\s*\}\s*$");

        static readonly Regex DriveCode = new Regex(@"^DRIVE_CODE(==|!=|>=|<=|>|<)(-?\d+)$");

        /// <summary>Works out "N", or "if (COND) { N; } else ..." where COND is IS_KW, !IS_KW or
        /// DRIVE_CODE compared (==, !=, >=, <=, >, <) with a number; null for anything else.</summary>
        static int? Evaluate(string text, int ratingCode, bool isKw)
        {
            if (int.TryParse(text.Trim(), out var plain)) return plain;
            var block = Block.Match(text);
            if (block.Success) return int.Parse(block.Groups[1].Value);
            var m = IfElse.Match(text);
            if (!m.Success) return null;
            string cond = m.Groups[1].Value.Replace(" ", "");
            bool holds;
            if (cond == "IS_KW") holds = isKw;
            else if (cond == "!IS_KW") holds = !isKw;
            else if (DriveCode.Match(cond) is Match c && c.Success)
            {
                int n = int.Parse(c.Groups[2].Value);
                switch (c.Groups[1].Value)
                {
                    case "==": holds = ratingCode == n; break;
                    case "!=": holds = ratingCode != n; break;
                    case ">=": holds = ratingCode >= n; break;
                    case "<=": holds = ratingCode <= n; break;
                    case ">": holds = ratingCode > n; break;
                    default: holds = ratingCode < n; break;
                }
            }
            else return null;
            return holds ? int.Parse(m.Groups[2].Value) : Evaluate(m.Groups[3].Value, ratingCode, isKw);
        }
    }

    public sealed class DriveDefinitionFile
    {
        public string DriveId = "";
        public string CommsProtocol = "";
        public int DriveTypeCode;
        public decimal FirmwareVersion;
        public bool BleBuiltIn;
        public int DefaultParameterIndex = -1;
        public bool SupportsBulkTransfer;
        public bool SupportsPlc;
        public readonly List<int> RatingCodes = new List<int>();
        /// <summary>Power of each rating code in kW and HP, as the file gives it.</summary>
        public readonly Dictionary<int, (decimal kW, decimal HP)> Power = new Dictionary<int, (decimal, decimal)>();
        public readonly List<DriveParameter> Parameters = new List<DriveParameter>();

        /// <summary>E drives speak the E protocol family (rating 0x10, sets 0x17/0x18).</summary>
        public bool IsEDrive => CommsProtocol.StartsWith("E", StringComparison.OrdinalIgnoreCase);

        public static DriveDefinitionFile Load(string path) => Parse(File.ReadAllBytes(path));

        public static DriveDefinitionFile Parse(byte[] fileBytes)
        {
            var root = FindDefinition(fileBytes) ?? throw new InvalidDataException("no DriveDefinition in file");
            var ddf = new DriveDefinitionFile
            {
                DriveId = Attr(root, "driveID") ?? "",
                CommsProtocol = Attr(root, "driveCommsProtocol") ?? "",
                DriveTypeCode = ParseInt(Attr(root, "driveTypeCode")) ?? 0,
                FirmwareVersion = decimal.Parse(Attr(root, "firmwareVersion") ?? "0", CultureInfo.InvariantCulture),
                BleBuiltIn = Attr(root, "isBluetoothBuiltIn") == "true",
                DefaultParameterIndex = ParseInt(Attr(root, "defaultParameterIndex")) ?? -1,
                SupportsPlc = Attr(root, "supportPLCParam") == "true"
            };
            var set = root.Elements().FirstOrDefault(e => e.Name.LocalName == "paramSet");
            if (set == null) return ddf;
            ddf.SupportsBulkTransfer = Attr(set, "supportsBulkTransfer") == "true";
            foreach (var code in set.Elements().Where(e => e.Name.LocalName == "driveCode"))
            {
                var c = ParseInt(Attr(code, "code"));
                if (c == null) continue;
                ddf.RatingCodes.Add(c.Value);
                ddf.Power[c.Value] = (Number(Attr(code, "power_kW")), Number(Attr(code, "power_HP")));
            }
            foreach (var group in set.Elements().Where(e => e.Name.LocalName == "groups"))
            {
                int groupNumber = ParseInt(Attr(group, "groupNumber")) ?? 0;
                bool groupReadOnly = Attr(group, "writeToDrive") == "false";
                foreach (var p in group.Elements())
                {
                    if (!p.Name.LocalName.EndsWith("Parameter")) continue;
                    var param = new DriveParameter
                    {
                        Group = groupNumber,
                        Number = ParseInt(Attr(p, "paramNumber")) ?? 0,
                        BulkIndex = ParseInt(Attr(p, "bulkTransferIndex")) ?? -1,
                        ReadOnly = groupReadOnly || Attr(p, "readonly") == "true",
                        IsAddress = Attr(p, "isAddressParam") == "true",
                        Name = Value(p, "name") ?? "",
                        Values = new int[Math.Max(1, ParseInt(Value(p, "numberOfSubParams")) ?? 1)]
                    };
                    if (p.Name.LocalName == "compositeParameter")
                    {
                        // The components share one word, each at its bit position.
                        int packed = 0;
                        foreach (var component in p.Elements().Where(e => e.Name.LocalName == "components"))
                        {
                            var part = new DriveParameter();
                            var limits = component.Elements().First(e => e.Name.LocalName == "list" || e.Name.LocalName == "range");
                            ReadLimits(limits, part);
                            int shift = ParseInt(Value(component, "bitShift")) ?? 0;
                            packed |= (ParseInt(part.DefaultText) ?? part.Min) << shift;
                            if (Attr(limits, "isAddressParam") == "true")
                            {
                                param.IsAddress = true;
                                param.AddressShift = shift;
                                param.AddressMask = ((1 << (ParseInt(Value(component, "bitWidth")) ?? 16)) - 1) << shift;
                            }
                        }
                        param.Min = 0;
                        param.Max = 0xFFFF;
                        param.DefaultText = packed.ToString();
                    }
                    else
                    {
                        ReadLimits(p, param);
                    }
                    ddf.Parameters.Add(param);
                }
            }
            return ddf;
        }

        /// <summary>Range parameters give "min .. max" in validRanges, lists one value per option.</summary>
        static void ReadLimits(XElement item, DriveParameter param)
        {
            var options = item.Elements().Where(e => e.Name.LocalName == "option").ToList();
            var values = options.Count > 0
                ? options.Select(o => ParseInt(Value(o, "optionValue"))).Where(v => v != null).Select(v => v.Value).ToList()
                // "0, 20 .. 500": special values and ranges; the limits are the outermost numbers.
                : (Value(item, "validRanges") ?? "").Split(new[] { ",", ".." }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(ParseInt).Where(v => v != null).Select(v => v.Value).ToList();
            if (values.Count > 0)
            {
                param.Min = values.Min();
                param.Max = values.Max();
            }
            param.DefaultText = Value(item, "defaultValue") ?? "";
            param.Default = param.Min;
        }

        static string Attr(XElement e, string name) =>
            e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        /// <summary>An attribute, or else a child element of that name.</summary>
        static string Value(XElement e, string name) =>
            Attr(e, name) ?? e.Elements().FirstOrDefault(c => c.Name.LocalName == name)?.Value;

        static decimal Number(string text) =>
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var n) ? n : 0;

        /// <summary>Decimal or 0x-hex; null when the text is no plain number (an expression).</summary>
        static int? ParseInt(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hex))
                return hex;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var dec) ? dec : (int?)null;
        }

        /// <summary>The DriveDefinition element of a plain DDF, or of the XML held (base64, maybe compressed)
        /// in a signed wrapper's Data element.</summary>
        static XElement FindDefinition(byte[] bytes)
        {
            string text = DecodeText(bytes);
            if (text == null) return null;
            XDocument doc;
            try { doc = XDocument.Parse(text); } catch { return null; }
            var def = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "DriveDefinition");
            if (def != null) return def;
            var data = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "Data");
            if (data == null) return null;
            try { return FindDefinition(Convert.FromBase64String(data.Value.Trim())); } catch (FormatException) { return null; }
        }

        static string DecodeText(byte[] bytes)
        {
            if (bytes.Length > 2 && bytes[0] == 0x1F && bytes[1] == 0x8B)
                bytes = Inflate(new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress));
            var text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
            if (text.TrimStart().StartsWith("<")) return text;
            try { return Encoding.UTF8.GetString(Inflate(new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress))); }
            catch { return null; }
        }

        static byte[] Inflate(Stream s)
        {
            using (s)
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
