/*
 * Declares the NFC contract: support and enabled checks, getting and setting the support and
 * operating states, data-file creation, and a state-change event.
 */
using System;

namespace WelriVik
{
	public interface InfcHelper
	{
		bool NFCSupported();

		bool NFCEnabled();

		nfcOperatingState GetNFC_OperatingState();

		bool SetNFC_OperatingState(nfcOperatingState Mode);

		bool CreateNFCDataFiles();

		nfcSupportState GetNFC_SupportState();

		bool SetNFC_SupportState(nfcSupportState Mode);

		event EventHandler NFC_StateChanged;
	}

	/// <summary>
	/// Numbers are explicit, so each state keeps its value if members are reordered; Unknown is 0
	/// and is therefore the default.
	/// </summary>
	public enum nfcSupportState
	{
		Unknown = 0,
		NotSupported = 1,
		NotSupportedHardware = 2,
		NotSupportedOs = 3,
		NotEnabledDevice = 4,
		ReadOnly = 5,
		Supported = 6,
	}

	public enum nfcOperatingState
	{
		mode_Inhibited = 0,
		mode_Idle = 1,
		mode_Read = 2,
		mode_Reading = 3,
		mode_write = 4,
		mode_writing = 5,
		mode_write_Retry = 6,
		mode_Cancelled = 7,
		mode_InvalidTag = 8,
		mode_TagLost = 9,
	}
}
