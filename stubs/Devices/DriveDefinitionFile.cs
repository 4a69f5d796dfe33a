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
using System.Xml.Linq;

namespace Devices
{
    public sealed class DriveParameter
    {
        public int Group;
        public int Number;
        /// <summary>Slot in the bulk (set) transfer, or -1.</summary>
        public int BulkIndex = -1;
        public int Default;
        public int Min;
        public int Max = 0xFFFF;
        public bool ReadOnly;
        public bool IsAddress;
        public int[] Values = new int[1];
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
                SupportsPlc = root.Elements().Any(e => e.Name.LocalName == "plcDescriptions")
            };
            var set = root.Elements().FirstOrDefault(e => e.Name.LocalName == "paramSet");
            if (set == null) return ddf;
            ddf.SupportsBulkTransfer = Attr(set, "supportsBulkTransfer") == "true";
            foreach (var code in set.Elements().Where(e => e.Name.LocalName == "driveCode"))
            {
                var c = ParseInt(Attr(code, "code"));
                if (c != null) ddf.RatingCodes.Add(c.Value);
            }
            foreach (var group in set.Elements().Where(e => e.Name.LocalName == "groups"))
            {
                int groupNumber = ParseInt(Attr(group, "groupNumber")) ?? 0;
                bool groupReadOnly = Attr(group, "writeToDrive") == "false";
                foreach (var p in group.Elements())
                {
                    // A composite holds its components; each takes the composite's number and its own sub-index.
                    var items = p.Name.LocalName == "compositeParameter"
                        ? p.Elements().Where(e => e.Name.LocalName == "components").SelectMany(c => c.Elements()).ToList()
                        : new List<XElement> { p };
                    if (items.Count == 0) continue;
                    var param = new DriveParameter
                    {
                        Group = groupNumber,
                        Number = ParseInt(Attr(p, "paramNumber")) ?? 0,
                        BulkIndex = ParseInt(Attr(p, "bulkTransferIndex")) ?? -1,
                        ReadOnly = groupReadOnly || Attr(p, "readonly") == "true",
                        Values = new int[Math.Max(items.Count, ParseInt(Attr(p, "numberOfSubParams")) ?? 1)]
                    };
                    foreach (var item in items)
                    {
                        ReadLimits(item, param);
                        param.IsAddress |= Attr(item, "isAddressParam") == "true";
                    }
                    for (int i = 0; i < param.Values.Length; i++) param.Values[i] = param.Default;
                    ddf.Parameters.Add(param);
                }
            }
            return ddf;
        }

        /// <summary>Range parameters give "min .. max" in validRanges, lists one value per option.</summary>
        static void ReadLimits(XElement item, DriveParameter param)
        {
            var options = item.Elements().Where(e => e.Name.LocalName == "option").ToList();
            if (options.Count > 0)
            {
                var values = options.Select(o => ParseInt(Attr(o, "value"))).Where(v => v != null).Select(v => v.Value).ToList();
                param.Min = values.Count > 0 ? values.Min() : 0;
                param.Max = values.Count > 0 ? values.Max() : options.Count - 1;
            }
            else
            {
                var range = Attr(item, "validRanges") ?? "";
                var parts = range.Split(new[] { " .. " }, StringSplitOptions.None);
                if (parts.Length == 2)
                {
                    param.Min = ParseInt(parts[0].Split(',').Last().Trim()) ?? param.Min;
                    param.Max = ParseInt(parts[1].Split(',').First().Trim()) ?? param.Max;
                }
            }
            var def = ParseInt(Attr(item, "defaultValue")) ?? ParseInt(Attr(item, "default"));
            param.Default = Math.Max(param.Min, Math.Min(param.Max, def ?? param.Min));
        }

        static string Attr(XElement e, string name) =>
            e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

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
