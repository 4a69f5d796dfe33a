/*
 * Base for scope messages, plus a factory. int_to_Bytes renders an int as fixed-width uppercase
 * hex ASCII. getMsgObject maps sub-command 0 to a control-and-status message, 1–4 to a channel
 * reading, 255 to get-settings, and any other value to null.
 */
namespace WelriVik
{
	public abstract class scopeMessage
	{
		public abstract byte[] getBytes();

		protected byte[] int_to_Bytes(int val, int LengthOfByteArray)
		{
			string s = val.ToString("X");
			// Left-pads with '0' up to the requested width; a longer string is left as it is.
			while (s.Length < LengthOfByteArray)
			{
				s = "0" + s;
			}
			byte[] finalercd = new byte[LengthOfByteArray];
			for (int i = 0; i < LengthOfByteArray; i++)
			{
				// Picks the rightmost characters, so wider values are truncated: 0x1234 at width 2
				// gives "34". A negative int formats as eight hex digits and is cut down the same
				// way.
				finalercd[i] = (byte)char.ToUpper((s[s.Length - (LengthOfByteArray - i)]));
			}
			return finalercd;
		}
	}

	class ScopeObjects
	{
		public ScopeObjects(int subCommand)
		{
		}

		public static object getMsgObject(int subcommand)
		{
			if (subcommand == 0)
			{
				return new Scope_controlAndStatus();
			}
			if (subcommand > 0 && subcommand < 5)
			{
				return new Scope_ChannelReading();
			}
			if (subcommand == 255)
			{
				return new Scope_GetSettings();
			}

			return null;
		}
	}
}
