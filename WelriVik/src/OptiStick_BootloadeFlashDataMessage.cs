/*
 * Builds a raw bootloader flash-data frame with no checksum. It writes a fixed four-byte start
 * marker, then the packet index and packetSize as big-endian 16-bit values, then packetData copied
 * in full, then a fixed five-byte end marker.
 */
using System.Collections.Generic;

namespace WelriVik
{
	public class OptiStick_BootloadeFlashDataMessage : OptiBusRequestMessage
	{
		public OptiStick_BootloadeFlashDataMessage(int cmd, ushort index, ushort packetSize, byte[] packetData)
			: base(cmd, 0)
		{
			UpdateMessageType(cmd);

			byte[] startStr = { 0x3C, 0x44, 0x41, 0x54 };
			byte[] endStr = { 0x44, 0x41, 0x54, 0x3E, 0x0D };

			Message = new List<byte>();
			foreach (byte b in startStr)
			{
				Message.Add(b);
			}

			// Masking and dividing by 0x0100 takes the high byte first; for example, index 0x1234
			// is written as 0x12 then 0x34.
			Message.Add((byte)((index & 0xFF00u) / 0x0100));
			Message.Add((byte)((index & 0xFFu) / 0x0001));

			Message.Add((byte)((packetSize & 0xFF00u) / 0x0100));
			Message.Add((byte)((packetSize & 0xFFu) / 0x0001));

			foreach (byte b in packetData)
			{
				Message.Add(b);
			}

			foreach (byte b in endStr)
			{
				Message.Add(b);
			}
		}
	}
}
