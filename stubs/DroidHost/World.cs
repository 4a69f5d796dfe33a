// The simulated devices around the phone (DroidHost, see Program.cs), from stubs/Devices: the workshop's OptiStick
// Smart and its drives in Bluetooth range; the phone can be held to the stick's NFC tag. The tag reaches the phone's NFC adapter as an Android tag.
using System.IO;
using System.Linq;
using Android.Nfc;
using Devices;

namespace DroidHost
{
    public static class World
    {
        public static OptiStickSmart Stick { get; private set; }

        public static void Create()
        {
            Radio.Clear();
            // The workshop's stick, cabled to one drive per sample definition the download server serves.
            Stick = Workshop.Create(WelriVik.Droid.WebReference.DownloadService.StoreFolder);
        }

        /// <summary>The stick's tag as the phone's NFC service sees it while it is held to the phone.</summary>
        public static Tag HoldTagToPhone()
        {
            Radio.TagInField = Stick.Tag;
            return new Tag(Stick.Tag.Id, new TagChip(Stick.Tag));
        }

        public static void TakeTagAway() => Radio.TagInField = null;

        /// <summary>Android's NDEF wire format over the simulated tag's records.</summary>
        sealed class TagChip : INfcTag
        {
            readonly NfcTag _tag;

            public TagChip(NfcTag tag) { _tag = tag; }

            public bool IsPresent => Radio.TagInField == _tag;

            public bool IsWritable => _tag.IsWritable;

            public int MaxSize => _tag.MaxSize;

            public byte[] ReadNdef()
            {
                var records = _tag.Read();
                if (records.Count == 0) return null;
                return new NdefMessage(records.Select(r => new NdefRecord(r.Tnf, r.Type, r.Id, r.Payload)).ToArray()).ToByteArray();
            }

            public void WriteNdef(byte[] message)
            {
                var records = new NdefMessage(message).GetRecords()
                    .Select(r => new NdefRecordData(r.Tnf, r.GetTypeInfo(), r.GetId(), r.GetPayload())).ToList();
                if (!_tag.Write(records)) throw new IOException("Tag refused the message");
            }
        }
    }
}
