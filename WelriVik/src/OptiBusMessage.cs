/*
 * Base class for bus frames stored as lists of ASCII bytes, with helpers that convert between
 * numbers and ASCII hex digits. A received frame is wrapped by the list constructor, which reads
 * the message type from bytes 3 and 4; bytes 1 and 2 hold the address that getAddress reads.
 * Static helpers turn integers into two- or four-digit hex text, build a two-character
 * one's-complement checksum over a byte range and decode hex-encoded text. Subclasses fill message
 * themselves through the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelriVik
{
	public abstract class OptiBusMessage
	{
          /// <summary>
          /// Frame marker characters are held as single ASCII bytes; END_FLAG is a carriage return.
          /// </summary>
          protected static readonly byte START_FLAG_SHOW_ADR = Convert.ToByte('$');
          protected static readonly byte START_FLAG = Convert.ToByte('*');
		protected static readonly byte START_FLAG_PROG_IO = Convert.ToByte(':');
		protected static readonly byte START_FLAG_PROG_POWER = Convert.ToByte('S');
		protected static readonly byte COPYSTICK_START_FLAG = Convert.ToByte('+');
		protected static readonly byte END_FLAG = Convert.ToByte('\r');
          private int messageType = 0;
          protected List<byte> message;
		private int cmd;
		private int addr;

          public string PRINT()
          {
               return MessageString;
          }

		protected OptiBusMessage(){}

		public OptiBusMessage(List<byte> msg)
		{
               message = msg;
               // msg must hold at least five bytes, since the type is read from indexes 3 and 4.
               updateMessageType();
          }

          public string MessageString{
               get {
                    byte [] bytes = message.ToArray ();
                    return Encoding.UTF8.GetString (bytes, 0, bytes.Count());
               }
          }
          
          public OptiBusMessage(int cmd, int addr)
          {
               this.cmd = cmd;
               this.addr = addr;
          }

		protected void updateMessageType()
          {
               // Two ASCII hex digits give the type, e.g. '1','A' becomes 0x1A = 26; digits that
               // cannot be parsed yield 0.
               byte[] arr = { message[3], message[4] };
               messageType = asciiBytesToInt(arr);
          }

		protected void updateMessageType(int cmd)
          {
               messageType = cmd;
          }

		public int getMessageType()
          {
               return messageType;
          }

		//Assumes big endian
		public static UInt16 asciiBytesToUInt16(byte[] bytes)
          {
               string hex = "";

               for (int i = 0; i < bytes.Length; i++)
               {
                    hex = hex + ((char)bytes[i]).ToString();
               }

               return Convert.ToUInt16(hex, 16);
          }

		public static int asciiBytesToInt(byte[] bytes)
          {
               try
               {
                    string hex = "";

                    for (int i = 0; i < bytes.Length; i++)
                    {
                         hex = hex + ((char)bytes[i]).ToString();
                    }

                    return Convert.ToInt32(hex, 16);
               }
               catch
               {
                    // A parse failure returns 0, which cannot be told apart from a real "00".
                    return 0;
               }
               
          }

		//for Serial Number specifically
		public static UInt64 asciiBytesToUInt64(byte[] bytes)
          {
               try
               {
                    string hex = "";
                    for (int i = 0; i < bytes.Length; i++)
                    {
                         hex += ((char)bytes[i]).ToString();
                    }
                    return Convert.ToUInt64(hex, 16);
               }
               catch
               {
                    return 0UL;
               }
          }



          public static double asciiBytesToDouble(byte[] bytes)
          {
               string hex = "";
               for (int i = 0; i < bytes.Length; i++)
               {
                    hex = hex + ((char)bytes[i]).ToString();
               }
               try
               {
                    // The text is parsed as a 32-bit int first, so the result is always whole;
                    // text that cannot be parsed or is too long gives 0.
                    return (double)int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
               }
               catch
               {
                    return 0d;
               }

          }

		public byte[] getMessageBytes()
          {
               return message.ToArray();
          }

		protected string intToAddressCommandString(int address)
          {
               string addr = address.ToString("X");

               // A single hex digit gets a leading zero, e.g. 5 becomes "05" and 26 stays "1A".
               if (addr.Length != 2)
               {
                    addr = "0" + addr;
               }

               return addr;
          }

		protected string intToSpeedString(int speed)
          {
               string spd = speed.ToString("X");

               // Pads to four hex digits and keeps only the lowest four, e.g. 100 gives "0064" and
               // 0x12345 gives "2345".
               while (spd.Length < 4)
               {
                    spd = "0" + spd;
               }

               if (spd.Length > 4)
               {
                    return spd.Substring(spd.Length - 4);
               }

               return spd;
          }

		public static byte[] getAsciiBytes(int num)
          {
               string hex = num.ToString("X2");

               // Keeps the last two hex digits, which is the low byte: 10 gives '0','A' and 300
               // ("12C") gives '2','C'.
               byte[] asciiStr = { 0x00, (byte)char.ToUpper(hex[hex.Length - 1]) };
               asciiStr[0] = (byte)char.ToUpper(hex[hex.Length - 2]);
               return asciiStr;
          }

          //overloaded method for getting ascii representation of a string
          protected byte[] getAsciiBytes(string s)
          {
               // The string needs at least two characters; only the last two are used.
               byte[] asciiStr = { 0x00, (byte)char.ToUpper(s[s.Length - 1]) };
               asciiStr[0] = (byte)char.ToUpper(s[s.Length - 2]);
               return asciiStr;
          }

		public static byte[] getChecksum(byte[] message, int startIndex, int length)
          {
               // The byte sum wraps modulo 256 before the one's complement. Example: 0x31 and 0x32
               // sum to 0x63, the complement is 0x9C, and it is returned as '9','C'.
               byte checksum = 0x00;
               byte[] ret = new byte[2];
               for (int i = startIndex; i < startIndex + length; i++)
               {
                    checksum += message[i];
               }

               //1's complement
               checksum = (byte)(~checksum);

               string hex = checksum.ToString("X");

               // A complement below 16 formats as one digit, e.g. 0x0A gives "A", which becomes
               // "0A".
               if (checksum < 16)
               {
                    hex = "0" + hex;
               }

               ret[1] = (byte)char.ToUpper(hex[hex.Length - 1]);
               ret[0] = (byte)char.ToUpper(hex[hex.Length - 2]);
               return ret;
          }

		public int getAddress()
          {
               // The address is read from the two ASCII hex digits at indexes 1 and 2.
               byte [] arr = { message[1], message[2] };
               return asciiBytesToInt(arr);
          }

          public static string getString(byte[] bytes)
          {
               string hex = "";
               for (int i = 0; i < bytes.Length; i++)
               {
                    hex += ((char)bytes[i]).ToString();
               }
               string ret = "";


               // Each pair of hex digits becomes one character and NUL characters are dropped,
               // e.g. "414200" gives "AB". The digit count must be even.
               for (int i = 0; i < hex.Length; i += 2)
               {
                    char c = (char)int.Parse(hex[i].ToString() + hex[i + 1].ToString(), System.Globalization.NumberStyles.HexNumber);
                    if (c.ToString() != "\0" && c.ToString() != "\0")
                    {
                         ret += c;
                    }
               }
               return ret;
          }

          public static byte[] generateBlankMsg(int count)
          {
               byte[] ret = new byte[count];

               for (int i = 0; i < count; i++)
               {
                    // 0x30 is ASCII '0', so the result is count zero digits.
                    ret[i] = 0x30;
               }

               return ret;

          }

     }
}
