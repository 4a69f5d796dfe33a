using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelriVik.optibus
{
  public abstract class OptiBusMessage
  {
    /// <summary>
    /// The start flag chooses how the drive replies, so it must stay the first byte.
    /// </summary>
    protected static readonly byte StartFlagShowAdr = Convert.ToByte('$'); //tells OptiBus to include adress in reply
    protected static readonly byte StartFlag = Convert.ToByte('*'); //tells Optibus to reply without adress
    protected static readonly byte StartFlagProgIo = Convert.ToByte(':');    // used for stick program command
    protected static readonly byte StartFlagProgPower = Convert.ToByte('S');  // used for drive program command
    protected static readonly byte CopystickStartFlag = Convert.ToByte('+');//what Copystick uses internally
    protected static readonly byte EndFlag = Convert.ToByte('\r');

    private int _messageType;


    internal string Print()
    {
      return MessageString;
    }

    private string MessageString
    {
      get
      {
        // Message.ToArray is called twice here, once for the bytes and once for the length.
        return Encoding.UTF8.GetString(Message.ToArray(),0,Message.ToArray().Length);
      }
    }



    protected List<byte> Message;

    protected OptiBusMessage(List<byte> msg)
    {
      Message = msg;
      UpdateMessageType();
    }

    /// <summary>
    /// Subclasses that use this constructor must fill Message themselves.
    /// </summary>
    protected OptiBusMessage(int cmd, int addr)
    {
      UpdateMessageType(cmd);
    }

    /// <summary>
    /// only used for initial connection test.
    /// default setting when boot is to revert to copysick protocol.
    /// setting message to "$" will permit the opti-stick to take over and populate
    /// the response correctly.
    /// </summary>
    internal void AlwaysShowAddress()
    {
      //only for drive messages - modify the response message so that the opti-stick from Optibus will process correctly
      if (IsOptiStickMsg)
        Message[0] = CopystickStartFlag;
      else
        Message[0] = StartFlagShowAdr;
    }

    /// <summary>
    /// determine if message going to opti-stick
    /// </summary>
    /// <returns></returns>
    private bool IsOptiStickMsg
    {
      get { return (GetAddress() == 0xFF); }
    }

    protected void UpdateMessageType()
    {
      // Bytes 3 and 4 hold the command, as two ASCII hex characters.
      var messageTypeBytes = new[] {Message[3], Message[4]};
      _messageType = AsciiBytesToInt(messageTypeBytes);
    }

    protected void UpdateMessageType(int cmd)
    {
      _messageType = cmd;
    }

    internal int GetMessageType()
    {
      return _messageType;
    }

    internal static int AsciiBytesToInt(byte[] bytes, int Base = 16)
    {
      try
      {
        var codedString = Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        return Convert.ToInt32(codedString, Base);
      }
      catch
      {
        // Non-hex input is reported as 0, so a malformed field cannot be told apart from a real
        // zero.
        return 0; // malform message --> 0
      }
    }

    protected ulong AsciiBytesToUInt64(byte[] bytes)
    {
      try
      {
        var codedString = Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        return Convert.ToUInt64(codedString, 16);
      }
      catch
      {
        return 0; // malform message --> 0
      }
    }

    internal byte[] GetMessageBytes()
    {
      return Message.ToArray();
    }

    protected string IntToAddressCommandString(int address)
    {
      // This gives two characters for 0 to 255, and more for larger values.
      return address.ToString("X2");
    }

    protected string IntToSpeedString(Int16 speed)
    {
      return speed.ToString("X4");
    }

    internal byte[] GetAsciiBytes(int num)
    {
      return GetAsciiBytes(num.ToString("X2"));
    }

    protected byte[] GetAsciiBytes(string s)
    {
      return Encoding.ASCII.GetBytes(s);
    }

    /// <summary>
    ///   Returns a byte array representing the two char ascii checksum (e.g. {?,?}).  For a given byte sum, the lower 8 bits
    ///   are converted into hex string, with the caveat that the string is padded on the left with zeros to length 2 and is
    ///   capitalized  (e.g. "1" becomes "01", " a" becomes "0A").  Finally, the bitwise inverse (~) of this hex value is
    ///   returned by this method (ready to be inserted into a message).  Note: the returned value is a byte representing both
    ///   characters in ascii form, if you want the lower and upper bytes extracted then mask with 0xF then 0xF0
    ///   respectively. Note: the two characters of the hex string are extracted from the right most position in the string.
    /// </summary>
    /// <param name="message"> the message for checksum computation </param>
    /// <param name="startIndex"> start position </param>
    /// <param name="length"> end position </param>
    /// <returns> calculated checksum, ready to be inserted into message. </returns>
    internal byte[] GetChecksum(byte[] message, int startIndex, int length)
    {
      // The byte sum wraps modulo 256 before it is inverted. For example, bytes summing to 0x1C3
      // keep 0xC3, which inverts to 0x3C and is sent as "3C".
      byte checkSum = 0;

      for(var i = startIndex; i < startIndex + length; i++)
      {
        checkSum += message[i];
      }
      checkSum = (byte) ~checkSum;
      return GetAsciiBytes(checkSum);
    }

    /// <summary>
    /// get the address command value, from the message
    /// </summary>
    /// <returns></returns>
    private int GetAddress()
    {
      var addressBytes = new[] {Message[1], Message[2]};
      return AsciiBytesToInt(addressBytes);
    }

    internal static byte[] GenerateBlankMsg(int count)
    {
      var result = new byte [count];
      for(var i = 0; i < count; ++i)
        result[i] = Encoding.ASCII.GetBytes("0")[0];
      return result;
    }

    /// <summary>
    /// set for drive firmware handshake messages
    /// </summary>
    internal bool IsDriveFirmwareMessage { get; set; }
  }
}
