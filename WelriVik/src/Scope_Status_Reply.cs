using System;

namespace WelriVik
{
	/// <summary>
	/// Decodes the scope status byte into separate flags.
	/// </summary>
	public class Scope_Status_Reply
	{
		public Scope_Status_Reply(int scopeStatus)
		{
			Data_valid = ((scopeStatus & 0x80) != 0);
			Pre_trigger_ready = ((scopeStatus & 0x40) != 0);
			Pre_trigger_Buffer_Fill = ((scopeStatus & 0x20) != 0);
			Trigger_data_ready = ((scopeStatus & 0x8) != 0);
			Event_Detected = ((scopeStatus & 0x4) != 0);
			// The mask 0x2 makes this true only when bit 1 is set, so it stays apart from the
			// trigger request flag.
			Trigger_start = ((scopeStatus & 0x2) != 0);
			Trigger_request = ((scopeStatus & 0x1) != 0);
		}

		public Boolean Data_valid { get; set; }

		public Boolean Pre_trigger_ready { get; set; }

		public Boolean Pre_trigger_Buffer_Fill { get; set; }

		public Boolean Trigger_data_ready { get; set; }

		public Boolean Event_Detected { get; set; }

		public Boolean Trigger_start { get; set; }

		public Boolean Trigger_request { get; set; }
	}
}
