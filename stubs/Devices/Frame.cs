// Stand-in device code (replaces the real stick and drive firmware): the Optibus text frame as both
// ends put it on the wire. start flag, 2 hex address, 2 hex command, payload, 2 hex checksum, CR.
using System;
using System.Text;

namespace Devices
{
    /// <summary>One parsed request frame, or the builder of a reply frame.</summary>
    public sealed class Frame
    {
        public char Start;
        public int Address;
        public int Command;
        /// <summary>The text between the command and the checksum.</summary>
        public string Payload = "";

        /// <summary>The checksum is the inverted byte sum of everything between start flag and checksum.</summary>
        public static string Checksum(string body)
        {
            byte sum = 0;
            foreach (char c in body) sum += (byte)c;
            return ((byte)~sum).ToString("X2");
        }

        /// <summary>Parses "S AA CC payload KK \r"; null when the frame is short or its checksum is wrong.</summary>
        public static Frame Parse(string text)
        {
            if (text.Length < 8 || text[text.Length - 1] != '\r') return null;
            string body = text.Substring(1, text.Length - 4);
            if (Checksum(body) != text.Substring(text.Length - 3, 2)) return null;
            try
            {
                return new Frame
                {
                    Start = text[0],
                    Address = Convert.ToInt32(body.Substring(0, 2), 16),
                    Command = Convert.ToInt32(body.Substring(2, 2), 16),
                    Payload = body.Substring(4)
                };
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>Reads a hex field of the payload.</summary>
        public int Hex(int offset, int length) => Convert.ToInt32(Payload.Substring(offset, length), 16);

        /// <summary>A reply frame: start flag, address, command, payload, checksum, CR.</summary>
        public static string Reply(char start, int address, int command, string payload)
        {
            string body = address.ToString("X2") + command.ToString("X2") + payload;
            return start + body + Checksum(body) + "\r";
        }

        /// <summary>The error reply: command FF, two hex error code, four hex extra information.</summary>
        public static string Error(char start, int address, int code, int extra = 0)
            => Reply(start, address, 0xFF, code.ToString("X2") + extra.ToString("X4"));

        public static string Hex2(int v) => (v & 0xFF).ToString("X2");
        public static string Hex4(int v) => (v & 0xFFFF).ToString("X4");

        /// <summary>Each byte as two hex characters.</summary>
        public static string HexBytes(byte[] bytes)
        {
            var sb = new StringBuilder();
            foreach (var b in bytes) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        public static byte[] FromHexBytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
