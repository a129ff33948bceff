namespace Telnedex
{
	/// <summary>
	/// An enum of all known Telnedex printers. This is stored as an int32 and not the name in all metadata files (SetupFile.gender, print history metadata, etc.)
	/// so key these commonly used in Insight-based apps to this enum.
	/// </summary>
	public enum PrinterTypes
	{
		/// <summary>
		/// The int value, not the name, is what gets stored, so insert new members only at the end.
		/// Moving or inserting one shifts every later value and misreads saved data. Each member
		/// also needs a row in the PrinterGender table.
		/// </summary>
		bst1230,
		caesara,
		caesarb,
		caesarc,
		caesarx,
		connex,
		dimension,
		dorado1,
		dorado2,
		dorado3,
		fdm1650,
		fdm2000,
		fdm3000,
		fox,
		hana,
		kahuku,
		kaila,
		kapaa,
		kapalua,
		kona,
		lahaina,
		lanai,
		lffs,
		mariner,
		mc360,
		mc360l,
		mercury,
		molokai,
		oahu,
		paia,
		quantum,
		schooner,
		solo,
		spinnaker,
		sst1230,
		titanti,
		vt2l,
		vt2s,
		waikiki,
		/// <summary>
		/// The underscore is there because a C# identifier cannot start with a digit.
		/// </summary>
		_200mc,
		UnknownPrinterType,
		Spectrum,
		SLICER,

		// The spellings other parts use for the members above.
		Connex = connex,
		MARINER = mariner,
		SOLO = solo,
		Solo = solo
	}

}
