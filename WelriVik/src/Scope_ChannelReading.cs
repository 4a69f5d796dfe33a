/*
 * Scope channel-reading message with two integer slots, of which only slot 0 is exposed, as
 * dataIndex. getBytes writes both slots as two uppercase hex characters each, giving four bytes in
 * total.
 */
using System.Collections.Generic;

namespace WelriVik
{
	public class Scope_ChannelReading : scopeMessage
	{
		private readonly int[] ScopeData;

		public Scope_ChannelReading()
		{
			ScopeData = new int[2];
		}

		public int dataIndex
		{
			get { return ScopeData[0]; }
			set { ScopeData[0] = value; }
		}

		public override byte[] getBytes()
		{
			List<byte> bytes = new List<byte>();

			for (int i = 0; i < 2; i++)
			{

				int size = 2;
				if (i == 2)
					size = 28;
				// int_to_Bytes keeps only the rightmost digits; for example, dataIndex 0x1A5 is
				// sent as "A5".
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
