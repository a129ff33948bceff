namespace Telnedex
{
	public enum PrinterStates
	{
		/// <summary>
		/// Connecting is 0 and is the default. UNKNOWN and NA are listed last.
		/// </summary>
		Connecting,
		Building,
		Pause,
		Disconnected,
		Upgrade,
		Rebooting,
		PartDone,
		PendingStart,
		AutoChangeover,
		CoolDown,
		OutOfMaterial,
		Idle,
		WaitingForPart,
		Calibrating,
		InvalidModeler,
		RecheckingModelerType,
		ModelerNeedsSetup,
		Maintenance,
		Error,
		NA,
		UNKNOWN,

		// The spellings the service layer uses for the same states.
		DISCONNECTED = Disconnected,
		ERROR = Error,
		OUT_OF_MATERIAL = OutOfMaterial,
		PAUSED = Pause,
		READY_TO_BUILD = PendingStart
	}
}
