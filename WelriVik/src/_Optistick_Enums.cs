/*
 * Declares shared status and choice values for parameter styles, drive types, file types,
 * Optistick erase, unlock and write actions, transfers and updates.
 */
namespace WelriVik
{
	public enum ParamStyleEnum
	{
		Light,
		Dark,
	}

	public enum DriveTypeEnum
	{
		None,
		Edrive,
		Pdrive,
		Vdrive,
	}

	public enum ExtraFeaturesEnum
	{
		None,
		EmbeddedMode,
	}

	public enum FileTypeEnum
	{
		UnKnown,
		Parameter,
		Scope,
		PLC,
		FirmwareUpgradeFile,
		AllFromDrive,
		DeviceID,
	}

	/// <summary>
	/// none is last, so default(OptistickEraseActionEnum) is E_Erase rather than none.
	/// </summary>
	public enum OptistickEraseActionEnum
	{
		E_Erase,
		P_Erase,
		V_Erase,
		PLC_Erase,
		Format,
		none,
	}

	public enum OptistickSmartRemoteUnLock
	{
		GetCurrentStatus,
		UnLock,
		ReLock,
		IsLocked,
		IsUnlocked,
	}

	/// <summary>
	/// Implicit numbering makes Complete 9 and the two later members 10 and 11, so the error values
	/// do not form one contiguous range.
	/// </summary>
	public enum OptistickWriteStatus
	{
		Inactive,
		InProgress,
		ErrorComms,
		ErrorLocked,
		ErrorBootloaderNotDetected,
		ErrorBootloaderAlreadyActive,
		ErrorBootloaderConfigError,
		ErrorBootloaderWriteError,
		ErrorInvalidFile,
		Complete,
		GoingIntoBootloader,
		ErrorBlockedByPairingEnabled,
	}

	public enum ProgessBarInlineTransferStatus
	{
		InActive,
		Active,
		Success,
		Failure,
	}

	/// <summary>
	/// Success is 0, so an unset TransferStatus reads as Success.
	/// </summary>
	public enum TransferStatus
	{
		Success,
		NoData,
		TargetLocked,
		FailureCommunications,
		FailureDecode,
		FailureSave,
		DriveNotSupported,
	}

	public enum UpdateStatusEnum
	{
		None,
		ErrorUnknown,
		ErrorNoInternet,
		CheckingServer,
		DownloadingFiles,
		Finished,
		OpeningFiles,
	}
}
