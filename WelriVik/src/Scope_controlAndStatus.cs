/*
 * Scope control-and-status message holding twelve integer slots, each behind a named property.
 * getBytes serializes the slots in index order as uppercase hex ASCII. Slots 3, 6 and 7 take four
 * characters and the rest take two, so the output is always 30 bytes.
 */
using System.Collections.Generic;

namespace WelriVik
{
	public class Scope_controlAndStatus : scopeMessage
	{
		private readonly int[] ScopeData;

		public Scope_controlAndStatus()
		{
			// The array index of each slot fixes its position in the serialized output.
			ScopeData = new int[12];
		}

		public int scopeCmd
		{
			get { return ScopeData[0]; }
			set { ScopeData[0] = value; }
		}

		public int triggermode
		{
			get { return ScopeData[1]; }
			set { ScopeData[1] = value; }
		}
		
		public int triggerslope
		{
			get { return ScopeData[2]; }
			set { ScopeData[2] = value; }
		}

		public int triggerlevel
		{
			get { return ScopeData[3]; }
			set { ScopeData[3] = value; }
		}

		public int TripType
		{
			get { return ScopeData[4]; }
			set { ScopeData[4] = value; }
		}

		public int digitalInput
		{
			get { return ScopeData[5]; }
			set { ScopeData[5] = value; }
		}

		public int sampleTime
		{
			get { return ScopeData[6]; }
			set { ScopeData[6] = value; }
		}

		public int preTrigger
		{
			get { return ScopeData[7]; }
			set { ScopeData[7] = value; }
		}

		public int channel_1
		{
			get { return ScopeData[8]; }
			set { ScopeData[8] = value; }
		}
		public int channel_2
		{
			get { return ScopeData[9]; }
			set { ScopeData[9] = value; }
		}
		
		public int channel_3
		{
			get { return ScopeData[10]; }
			set { ScopeData[10] = value; }
		}

		public int channel_4
		{
			get { return ScopeData[11]; }
			set { ScopeData[11] = value; }
		}

		public override byte[] getBytes()
		{
			List<byte> bytes = new List<byte>();

			for (int i = 0; i < 12; i++)
			{

				int size = 2;
				// Only trigger level, sample time and pre-trigger are widened. For example,
				// sampleTime 100 becomes "0064", while scopeCmd 300 (0x12C) keeps only "2C".
				switch (i)
				{
					case 3:
					case 6:
					case 7:
						size = 4;
						break;
				}
				byte[] subByte = int_to_Bytes(ScopeData[i], size);
				for (int j = 0; j < size; j++)
				{
					bytes.Add(subByte[j]);
				}
			}
			return bytes.ToArray();
		}
	}
}
