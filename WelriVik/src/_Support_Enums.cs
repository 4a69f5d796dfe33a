/*
 * Declares status values for E writes and other writes, the hub firmware generation, NDEF record
 * kinds, file categories and signal quality.
 */
namespace WelriVik
{
	public enum E_WriteStatus
	{
		Inactive,
		InProgress,
		Error_Comms,
		Error_InvalidFile,
		Complete,
	}

	public enum HubFirmare
	{
		Old,
		New,
	}

	public enum nDefTypeEnum
	{
		Configuration,
		Param_Edrive,
		Param_Pdrive,
		Param_Vdrive,
		PLC_drive,
		Pairing,
	}

	public enum Optitools_fileType
	{
		E_Parameters,
		P_Parameters,
		V_Parameters,
		PLC_Program,
		Scope_Data,
		Other,
		driveCodeOutOfRange,
	}

	/// <summary>
	/// Numbers run against the labels: Q5_Excellent is 0 and Q0_NoSignal is 5, so a larger value
	/// means a weaker signal.
	/// </summary>
	public enum SignalQuality
	{
		Q5_Excellent = 0,
		Q4_Good = 1,
		Q3_Fair = 2,
		Q2_Poor = 3,
		Q1_VeryPoor = 4,
		Q0_NoSignal = 5,
	}

	public enum WriteStatusEnum
	{
		NoError,
		OptistickLocked,
		AddressAlreadyInUse,
		InvalidAddress,
		OutOfRange,
		OtherError,
		EmptyString,
		Offline,
		UserCancelled,
	}
}
