/*
 * Parses the 42-byte version reply, reading every field as base-16 characters. The fields are a
 * reserved indexer (5–6), software version and revision (7–14), a random number value (15–18), a
 * 16-character serial number (19–34), a status byte (35–36) and reserved data (37–38). The
 * constructor writes the status to App.CommsConnection when that is an OptistickSmart. Status bits
 * are: 0 locked, 1 network, 6 embedded mode, 7 bootloader.
 */
using System.Collections.Generic;
using WelriVik.Communications;
using WelriVik.optibus;

namespace WelriVik
{
	internal class OptiStick_Version_reply : OptiBusMessageReply
	{
		public OptiStick_Version_reply(List<byte> message)
			: base(message)
		{
			// Statuses reads Message here, so Message has to be populated by the time the base
			// constructor returns.
			if (App.CommsConnection is OptistickSmart)
			{
				((OptistickSmart)App.CommsConnection).DeviceStatus = Statuses;
			}
		}

		public int getReservedIndexer()
		{
			byte[] b = {Message[5], Message[6]};
			return OptiBusMessage.AsciiBytesToInt(b, 16);
		}

		public int OptistickSoftwareVersion
		{
			get
			{
				byte[] b = {Message[7], Message[8], Message[9], Message[10]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int OptistickSoftwareRevision
		{
			get
			{
				byte[] b = {Message[11], Message[12], Message[13], Message[14]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public int RandomNumberValue
		{
			get
			{
				byte[] b = {Message[15], Message[16], Message[17], Message[18]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		public ulong SerialNumber
		{
			get
			{
				byte[] resultBytes =
				{
					Message[19], Message[20], Message[21], Message[22],
					Message[23], Message[24], Message[25], Message[26],
					Message[27], Message[28], Message[29], Message[30],
					Message[31], Message[32], Message[33], Message[34]
				};
				return AsciiBytesToUInt64(resultBytes);
			}
		}

		int Statuses
		{
			get
			{
				return OptiBusMessage.AsciiBytesToInt(new[] {Message[35], Message[36]}, 16);
			}
		}

		public bool IsLocked
		{
			get { return (Statuses & 1) != 0; }
		}

		public bool IsOnNetwork
		{
			get { return (Statuses & 2) != 0; }
		}

		public bool IsInBootLoader
		{
			get { return (Statuses & 128) != 0; }
		}

		/// <summary>
		/// For example, status characters "C0" give 0xC0, so IsInEmbeddedMode and IsInBootLoader
		/// are true while IsLocked and IsOnNetwork are false.
		/// </summary>
		public bool IsInEmbeddedMode
		{
			get { return (Statuses & 64) != 0; }
		}

		public int getReservedData
		{
			get
			{
				byte[] b = {Message[37], Message[38]};
				return OptiBusMessage.AsciiBytesToInt(b, 16);
			}
		}

		protected override void CheckLength()
		{
			if (Message.Count != MESSAGE_SIZE)
			{
				throw new BadOptiBusMessageException();
			}
		}

		private readonly int MESSAGE_SIZE = 42;
	}
}
