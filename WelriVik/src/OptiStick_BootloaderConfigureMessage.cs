/*
 * Builds a raw bootloader configure frame with no checksum. It writes a fixed four-byte start
 * marker, then expectedSize as a big-endian 32-bit value, then the binary signature bytes followed
 * by the AES signature bytes, unchanged, then a fixed five-byte end marker.
 */
using System.Collections.Generic;

namespace WelriVik
{
	public class OptiStick_BootloaderConfigureMessage : OptiBusRequestMessage
	{
		public OptiStick_BootloaderConfigureMessage(int cmd, uint expectedSize, byte[] expectedSignature_Bin, byte[] expectedSignature_AES)
			: base(cmd, 0)
		{
			UpdateMessageType(cmd);

			byte[] startStr = { 0x3C, 0x43, 0x46, 0x47 };
			byte[] endStr = { 0x43, 0x46, 0x47, 0x3E, 0x0D };

			Message = new List<byte>();
			foreach (byte b in startStr)
			{
				Message.Add(b);
			}

			// Each line masks out one byte and divides it down to the low position; for example,
			// 0x00012345 is written as 0x00, 0x01, 0x23, 0x45.
			Message.Add((byte)((expectedSize & 0xFF000000u) / 0x01000000));
			Message.Add((byte)((expectedSize & 0x00FF0000u) / 0x00010000));
			Message.Add((byte)((expectedSize & 0x0000FF00u) / 0x00000100));
			Message.Add((byte)((expectedSize & 0x000000FFu) / 0x00000001));

			foreach (byte b in expectedSignature_Bin)
			{
				Message.Add(b);
			}
			foreach (byte b in expectedSignature_AES)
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
