/*
 * Parses an erase special-command reply. The constructor parses the four characters at indices
 * 7–10 in base 16 into one 16-bit word, and each Is… property tests one bit of that word: bits 0–3
 * and bit 15. CheckLength demands exactly 14 bytes.
 */
using System.Collections.Generic;
using WelriVik.optibus;

namespace WelriVik
{
	internal class OptiStick_SpecialCommand_EraseOptistickData_MessageReply : OptiStick_SpecialCommandsMessageReply
	{
		int MessageLength = 14;
		public readonly ushort WhatOptistickHasDone;
		public OptiStick_SpecialCommand_EraseOptistickData_MessageReply(List<byte> message)
			: base(message)
		{
			// Reads the constructor argument rather than Message. For example, characters "8003"
			// give 0x8003, so IsErasing_E, IsErasing_P and IsFormatting are true.
			WhatOptistickHasDone = (ushort)(OptiBusMessage.AsciiBytesToInt(message.GetRange(7, 4).ToArray(), 16));

		}
		protected override void CheckLength()
		{
			if (Message.Count != MessageLength)
			{
				throw new BadOptiBusMessageException();
			}
		}

		public bool IsErasing_E
		{
			get
			{
				ushort bitmask = 0x1;
				return ((WhatOptistickHasDone & bitmask) != 0);
			}
		}
		public bool IsErasing_P
		{
			get
			{
				ushort bitmask = 0x2;
				return ((WhatOptistickHasDone & bitmask) != 0);
			}
		}
		public bool IsErasing_V
		{
			get
			{
				ushort bitmask = 0x4;
				return ((WhatOptistickHasDone & bitmask) != 0);
			}
		}
		public bool IsErasing_PLC
		{
			get
			{
				ushort bitmask = 0x8;
				return ((WhatOptistickHasDone & bitmask) != 0);
			}
		}
		public bool IsFormatting
		{
			get
			{
				ushort bitmask = 0x8000;
				return ((WhatOptistickHasDone & bitmask) != 0);
			}
		}
	}
}
