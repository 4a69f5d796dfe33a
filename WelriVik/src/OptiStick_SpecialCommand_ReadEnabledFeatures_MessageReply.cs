/*
 * Parses the read-enabled-features reply. The constructor reads a two-character message version at
 * indices 7–8 and decodes the rest only for version 1. That rest is: PBL version, revision, SVN
 * and checksum; application version, revision and SVN; a 16-character serial number; and a
 * 16-character feature mask. For any other version these properties stay 0 and both feature flags
 * read false. MessageLength is 72 in either case.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	public class OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		int MessageLength = 72;

		internal OptiStick_SpecialCommand_ReadEnabledFeatures_MessageReply(List<byte> message)
			: base(message)
		{
			// GetRange needs at least 9 bytes in message at this point, otherwise it throws before
			// any version check.
			getMessageVersion = OptiBusMessage.AsciiBytesToInt(message.GetRange(7, 2).ToArray(), 16);

			if (getMessageVersion == 1)
			{
				MessageLength = 72;

				// The fields run back to back in four-character steps: PBL fields at 9, 13, 17 and
				// 21, then application fields at 25, 29 and 33.
				getPblSw_Version = OptiBusMessage.AsciiBytesToInt(message.GetRange(9, 4).ToArray(), 16);
				getPblSw_Revision = OptiBusMessage.AsciiBytesToInt(message.GetRange(13, 4).ToArray(), 16);
				getPblSw_SVN = OptiBusMessage.AsciiBytesToInt(message.GetRange(17, 4).ToArray(), 16);
				getPblSw_Checksum = OptiBusMessage.AsciiBytesToInt(message.GetRange(21, 4).ToArray(), 16);
				getAppSw_Version = OptiBusMessage.AsciiBytesToInt(message.GetRange(25, 4).ToArray(), 16);
				getAppSw_Revision = OptiBusMessage.AsciiBytesToInt(message.GetRange(29, 4).ToArray(), 16);
				getAppSw_SVN = OptiBusMessage.AsciiBytesToInt(message.GetRange(33, 4).ToArray(), 16);
				getSerialNumber = AsciiBytesToUInt64(message.GetRange(37, 16).ToArray());
   
				// The mask occupies indices 53–68, ending inside the 72-byte frame.
				_enabledFeaturesUlong = AsciiBytesToUInt64(message.GetRange(53, 16).ToArray());

				return;
			}
		}
		protected override void CheckLength()
		{
			if (Message.Count != MessageLength)
			{
				throw new BadOptiBusMessageException();
			}
		}

		public int getMessageVersion { get; }

		public int getPblSw_Version { get; }
		public int getPblSw_Revision { get; }
		public int getPblSw_SVN { get; }
		public int getPblSw_Checksum { get; }

		public int getAppSw_Version { get; }
		public int getAppSw_Revision { get; }
		public int getAppSw_SVN { get; }

		public ulong getSerialNumber { get; }
		readonly ulong _enabledFeaturesUlong;
		/// <summary>
		/// Bit 0 of the feature mask; bit 1 belongs to IsParameterSetEraseSupported.
		/// </summary>
		public bool IsSecurityEnabled
		{
			get
			{
				ulong _bitmask = 0x0000000000000001;
				return ((_enabledFeaturesUlong & _bitmask) != 0);
			}
		}
		public bool IsParameterSetEraseSupported
		{
			get
			{
				ulong _bitmask = 0x0000000000000002;
				return ((_enabledFeaturesUlong & _bitmask) != 0);
			}
		}
	}
}
