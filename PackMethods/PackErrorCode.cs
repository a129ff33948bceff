namespace PackMethods
{
	/// <summary>
	/// Why a job could not be packed, merged or sent. PackMethod and the packing tab spell the
	/// codes differently; the tab's spellings are aliases at the end.
	/// </summary>
	public enum PackErrorCode
	{
		Success,
		MissingCmb,
		/// <summary>
		/// The job was made for another printer type.
		/// </summary>
		IncompatibleModeler,
		/// <summary>
		/// The printer does not hold the job's model material.
		/// </summary>
		UnavailableMaterial,
		IncompatibleLayerResolution,
		IncompatiblePartMaterial,
		IncompatibleSupportMaterial,
		IncompatiblePartTip,
		IncompatibleSupportTip,
		IncompatibleBuildMode,
		/// <summary>
		/// No free place on the tray; the job would overlap another.
		/// </summary>
		PartDoesNotFit,
		PartLargerThanEnvelope,
		PriorSWVersion,
		UnableToConnect,
		PrintFailed,
		OutOfEnvelope,
		EnvelopeMinX,
		EnvelopeMinY,
		EnvelopeMaxX,
		EnvelopeMaxY,
		UserCancel,
		cmbPathNotSet,
		/// <summary>
		/// The pack holds as many jobs as it may.
		/// </summary>
		maxCount,
		FutureCMBVersion,
		ReadCMBFailed,
		FileTimeModification,

		// The packing tab's spellings.
		none = Success,
		missingFile = MissingCmb,
		missingPrinterSw = IncompatibleModeler,
		materialIncompatible = UnavailableMaterial,
		incompatibleLayer = IncompatibleLayerResolution,
		modelMaterialIncompatible = IncompatiblePartMaterial,
		supportMaterialIncompatible = IncompatibleSupportMaterial,
		modelTipIncompatible = IncompatiblePartTip,
		supportTipIncompatible = IncompatibleSupportTip,
		buildModeIncompatible = IncompatibleBuildMode,
		excessOverlap = PartDoesNotFit,
		cmbTooSmall = PartLargerThanEnvelope,
		priorVersionCMB = PriorSWVersion,
		printerConnectionError = UnableToConnect,
		printerDownloadFailure = PrintFailed,
		outsideEnvelope = OutOfEnvelope,
		outsideEnvelopeX = EnvelopeMinX,
		outsideEnvelopeY = EnvelopeMinY,
		outsideEnvelopeXPositive = EnvelopeMaxX,
		outsideEnvelopeYPositive = EnvelopeMaxY,
		cancelled = UserCancel,
		incompatibleCmbVersion = FutureCMBVersion,
		cmbNotValid = ReadCMBFailed,
		fileModifiedTime = FileTimeModification
	}
}
