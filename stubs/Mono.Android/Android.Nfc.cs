// Stand-in for Mono.Android's Android.Nfc (see Java.cs): the phone's NFC adapter with foreground dispatch, tags and
// NDEF messages in their wire format. A tag's chip is an INfcTag: the host adapts the simulated tag to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Nfc
{
    public class NfcManager : Java.Lang.Object
    {
        public NfcAdapter DefaultAdapter { get; } = new NfcAdapter();
    }

    public sealed class NfcAdapter : Java.Lang.Object
    {
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ActionTechDiscovered = "android.nfc.action.TECH_DISCOVERED";
        public const string ActionAdapterStateChanged = "android.nfc.action.ADAPTER_STATE_CHANGED";
        public const string ExtraTag = "android.nfc.extra.TAG";

        Activity _dispatchActivity;
        PendingIntent _dispatchIntent;
        IntentFilter[] _dispatchFilters;

        internal NfcAdapter() { }

        /// <summary>
        /// The setter exists only in this stub; on Android, apps can only read whether NFC is
        /// enabled.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public static NfcAdapter GetDefaultAdapter(Context context) => (context.GetSystemService(Context.NfcService) as NfcManager)?.DefaultAdapter;

        /// <summary>
        /// The tech lists are ignored and the activity is not checked. Android throws unless this
        /// is called on the main thread while the activity is resumed.
        /// </summary>
        public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists)
        {
            _dispatchActivity = activity;
            _dispatchIntent = intent;
            _dispatchFilters = filters;
        }

        public void DisableForegroundDispatch(Activity activity)
        {
            if (_dispatchActivity == activity) _dispatchActivity = null;
        }

        /// <summary>
        /// A tag has come into the field: the activity in the foreground with dispatch enabled gets it, through its
        /// pending intent. Null filters take every tag as TAG_DISCOVERED, as on Android. False when nobody takes it.
        /// </summary>
        public bool DispatchTag(Tag tag)
        {
            if (!IsEnabled || _dispatchActivity == null) return false;
            string action = ActionTagDiscovered;
            if (_dispatchFilters != null)
            {
                // Filters are matched by action alone. Their MIME types and URIs are not compared
                // with the message, and a TECH_DISCOVERED filter never matches, unlike on Android.
                if (tag.HasNdef && _dispatchFilters.Any(f => f.HasAction(ActionNdefDiscovered))) action = ActionNdefDiscovered;
                else if (!_dispatchFilters.Any(f => f.HasAction(ActionTagDiscovered))) return false;
            }
            // The intent carries only the tag. Android also adds the tag's ID and, when the tag
            // holds one, its NDEF messages as extras.
            _dispatchIntent.Send(new Intent(action).PutExtra(ExtraTag, tag));
            return true;
        }
    }

    /// <summary>A tag's chip as the phone's NFC service reaches it.</summary>
    public interface INfcTag
    {
        /// <summary>False once the tag has left the field.</summary>
        bool IsPresent { get; }
        bool IsWritable { get; }
        int MaxSize { get; }
        /// <summary>The stored NDEF message, or null when the tag holds none.</summary>
        byte[] ReadNdef();
        void WriteNdef(byte[] message);
    }

    public sealed class Tag : Java.Lang.Object, IParcelable
    {
        readonly byte[] _id;

        public Tag(byte[] id, INfcTag chip)
        {
            _id = id;
            Chip = chip;
        }

        internal INfcTag Chip { get; }

        internal bool HasNdef => Chip.IsPresent && Chip.ReadNdef() != null;

        public byte[] GetId() => (byte[])_id.Clone();
    }

    public sealed class NdefRecord : Java.Lang.Object
    {
        public const short TnfEmpty = 0;
        public const short TnfWellKnown = 1;
        public const short TnfMimeMedia = 2;
        public const short TnfAbsoluteUri = 3;
        public const short TnfExternalType = 4;
        public const short TnfUnknown = 5;

        readonly byte[] _type, _id, _payload;

        public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload)
        {
            // Only the TNF range is checked. Android also rejects type, ID and payload fields that
            // the TNF does not allow, such as any non-empty field for TnfEmpty.
            if (tnf < 0 || tnf > 7) throw new ArgumentException("TNF out of range " + tnf);
            Tnf = tnf;
            _type = type ?? new byte[0];
            _id = id ?? new byte[0];
            _payload = payload ?? new byte[0];
        }

        public short Tnf { get; }

        public byte[] GetTypeInfo() => (byte[])_type.Clone();

        public byte[] GetId() => (byte[])_id.Clone();

        public byte[] GetPayload() => (byte[])_payload.Clone();

        internal void Write(Stream s, bool first, bool last)
        {
            bool shortRecord = _payload.Length < 256;
            int header = (first ? 0x80 : 0) | (last ? 0x40 : 0) | (shortRecord ? 0x10 : 0) | (_id.Length > 0 ? 0x08 : 0) | Tnf;
            s.WriteByte((byte)header);
            s.WriteByte((byte)_type.Length);
            if (shortRecord) s.WriteByte((byte)_payload.Length);
            else foreach (int shift in new[] { 24, 16, 8, 0 }) s.WriteByte((byte)(_payload.Length >> shift));
            if (_id.Length > 0) s.WriteByte((byte)_id.Length);
            s.Write(_type, 0, _type.Length);
            s.Write(_id, 0, _id.Length);
            s.Write(_payload, 0, _payload.Length);
        }

        internal static NdefRecord Read(BinaryReader r, out bool last)
        {
            int header = r.ReadByte();
            // Android's parser joins chunked records into one record; this stub throws on them
            // instead.
            if ((header & 0x20) != 0) throw new FormatException("chunked NDEF records are not supported");
            last = (header & 0x40) != 0;
            int typeLength = r.ReadByte();
            int payloadLength = (header & 0x10) != 0 ? r.ReadByte() : (r.ReadByte() << 24) | (r.ReadByte() << 16) | (r.ReadByte() << 8) | r.ReadByte();
            int idLength = (header & 0x08) != 0 ? r.ReadByte() : 0;
            byte[] type = r.ReadBytes(typeLength), id = r.ReadBytes(idLength), payload = r.ReadBytes(payloadLength);
            if (payload.Length != payloadLength) throw new FormatException("NDEF record cut short");
            return new NdefRecord((short)(header & 0x07), type, id, payload);
        }
    }

    public sealed class NdefMessage : Java.Lang.Object
    {
        readonly NdefRecord[] _records;

        public NdefMessage(NdefRecord[] records)
        {
            if (records == null || records.Length < 1) throw new ArgumentException("must have at least one record");
            if (records.Any(r => r == null)) throw new ArgumentNullException(nameof(records), "records cannot contain null");
            _records = (NdefRecord[])records.Clone();
        }

        /// <summary>Parses a message in NDEF wire format; a malformed one throws FormatException.</summary>
        public NdefMessage(byte[] data)
        {
            var records = new List<NdefRecord>();
            try
            {
                using (var r = new BinaryReader(new MemoryStream(data)))
                {
                    bool last;
                    do records.Add(NdefRecord.Read(r, out last)); while (!last);
                }
            }
            catch (EndOfStreamException e) { throw new FormatException("NDEF message cut short", e); }
            _records = records.ToArray();
        }

        public NdefRecord[] GetRecords() => (NdefRecord[])_records.Clone();

        public byte[] ToByteArray()
        {
            var s = new MemoryStream();
            for (int i = 0; i < _records.Length; i++) _records[i].Write(s, i == 0, i == _records.Length - 1);
            return s.ToArray();
        }
    }
}

namespace Android.Nfc.Tech
{
    /// <summary>NDEF access to a tag: connect, then read or write its message.</summary>
    public sealed class Ndef : Java.Lang.Object
    {
        readonly Tag _tag;

        Ndef(Tag tag)
        {
            _tag = tag;
            IsWritable = tag.Chip.IsWritable;
            MaxSize = tag.Chip.MaxSize;
        }

        /// <summary>Null for a tag that does not do NDEF (or no tag).</summary>
        public static Ndef Get(Tag tag) => tag?.Chip != null ? new Ndef(tag) : null;

        public bool IsWritable { get; }

        public int MaxSize { get; }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            if (IsConnected) throw new InvalidOperationException("Close other technology first!");
            CheckPresent();
            IsConnected = true;
        }

        public void Close() => IsConnected = false;

        /// <summary>The tag's message, or null when it holds none.</summary>
        public NdefMessage NdefMessage
        {
            get
            {
                CheckConnected();
                byte[] data = _tag.Chip.ReadNdef();
                return data == null ? null : new NdefMessage(data);
            }
        }

        public void WriteNdefMessage(NdefMessage msg)
        {
            CheckConnected();
            if (!IsWritable) throw new IOException("Tag is read-only");
            byte[] data = msg.ToByteArray();
            if (data.Length > MaxSize) throw new IOException("Message is larger than the tag");
            _tag.Chip.WriteNdef(data);
        }

        void CheckConnected()
        {
            if (!IsConnected) throw new InvalidOperationException("Call connect() first!");
            CheckPresent();
        }

        void CheckPresent()
        {
            if (!_tag.Chip.IsPresent) throw new IOException("Tag was lost.");
        }
    }
}
