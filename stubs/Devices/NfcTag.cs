// Stand-in device code: an NFC tag as the phone reads and writes it (NDEF records, size, write
// protection). The host holds it to the phone through Radio.TagInField.
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    /// <summary>One NDEF record: type name format, type, id and payload.</summary>
    public sealed class NdefRecordData
    {
        public const short TnfExternalType = 4;

        public NdefRecordData(short tnf, byte[] type, byte[] id, byte[] payload)
        {
            Tnf = tnf;
            Type = type ?? new byte[0];
            Id = id ?? new byte[0];
            Payload = payload ?? new byte[0];
        }

        public short Tnf { get; }
        public byte[] Type { get; }
        public byte[] Id { get; }
        public byte[] Payload { get; }

        public string TypeName => System.Text.Encoding.ASCII.GetString(Type);

        /// <summary>Size of the record in an NDEF message (short record header when it fits).</summary>
        public int EncodedSize => 3 + (Payload.Length < 256 ? 0 : 3) + (Id.Length > 0 ? 1 : 0) + Type.Length + Id.Length + Payload.Length;
    }

    public class NfcTag
    {
        List<NdefRecordData> records = new List<NdefRecordData>();

        public NfcTag(byte[] id, int maxSize = 8192)
        {
            Id = id;
            MaxSize = maxSize;
        }

        public byte[] Id { get; }
        public int MaxSize { get; }
        public virtual bool IsWritable { get; set; } = true;

        public virtual IReadOnlyList<NdefRecordData> Read() => records.ToList();

        /// <summary>Stores the message; false when the tag is protected or the message does not fit.</summary>
        public bool Write(IReadOnlyList<NdefRecordData> message)
        {
            if (!IsWritable || message.Sum(r => r.EncodedSize) > MaxSize) return false;
            Store(message);
            return true;
        }

        protected virtual void Store(IReadOnlyList<NdefRecordData> message) => records = message.ToList();
    }
}
