/*
 * Parses the 40-byte full-details special-command reply. It reads version, revision and SVN as
 * four characters each (indices 7–18), the serial number as sixteen characters (19–34) and a
 * status byte as two characters (35–36). Constructing this reply has a side effect: it copies the
 * status to App.CommsConnection when that is an OptistickSmart. The three Boolean properties test
 * bits 0, 1 and 7 of the same status.
 */
using System;
using System.Collections.Generic;
using WelriVik.Communications;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_GetFullDetails_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		private int MessageLength = 40;

		public OptiStick_SpecialCommand_GetFullDetails_MessageReply(List<byte> message)
			: base(message)
		{
			// The constructor reads bytes 35 and 36 directly; only an OptistickSmart connection
			// takes the status, other connection types are left alone.
			int status =
				optibus.OptiBusMessage.AsciiBytesToInt(new[] {
					message[35], message[36]}, 16);
			if (App.CommsConnection is OptistickSmart)
			{
				((OptistickSmart)App.CommsConnection).DeviceStatus = status;
			}
		}
		protected override void CheckLength()
		{
			if (Message.Count != MessageLength)
			{
				throw new BadOptiBusMessageException();
			}
		}

		public int GetOptistickSoftwareVersion
		{
			get
			{
				return
					optibus.OptiBusMessage.AsciiBytesToInt(new[] {
						Message[7], Message[8], Message[9], Message[10]}, 16);
			}
		}

		public int GetOptistickSoftwareRevision
		{
			get
			{
				return
					optibus.OptiBusMessage.AsciiBytesToInt(new[] {
						Message[11], Message[12], Message[13], Message[14]}, 16);
			}
		}

		public int GetOptistickSoftwareSvn
		{
			get
			{
				return
					optibus.OptiBusMessage.AsciiBytesToInt(new[] {
						Message[15], Message[16], Message[17], Message[18]}, 16);
			}
		}

		public ulong GetSerialNumber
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
				// The sixteen serial-number characters convert through AsciiBytesToUInt64 into a
				// single 64-bit value.
				return AsciiBytesToUInt64(resultBytes);
			}
		}

		/// <summary>
		/// Re-parses indices 35–36 on every read; the constructor does the same parse on its own.
		/// </summary>
		int GetStatuses
		{
			get
			{
				return
					optibus.OptiBusMessage.AsciiBytesToInt(new[] {
						Message[35], Message[36]}, 16);
			}
		}

		public Boolean GetLockedStatus
		{
			// For example, status characters "83" give 0x83, which makes the locked, network and
			// PBL flags all true.
			get { return (GetStatuses & 1) != 0; }
		}

		public Boolean GetNetworkStatus
		{
			get { return (GetStatuses & 2) != 0; }
		}

		public Boolean GetPblStatus
		{
			get { return (GetStatuses & 128) != 0; }
		}
	}
}
