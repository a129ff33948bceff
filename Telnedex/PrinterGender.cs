/*
 * Holds one shared descriptor per printer type: label, short resource string, model name, build
 * envelope, and the style and slice-height choices offered for it. The static constructor builds
 * every descriptor once, before first use, and indexes it by type. The private constructor leaves
 * that table as the only source of instances. FromPrinterType hands every caller the same object,
 * so setting its envelope, defaults or valid-item collections changes them for all later callers.
 * Only the identity fields are filled at creation; the style and slice-height members stay null
 * until something sets them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GartaDex.GlobalResources;

namespace Telnedex
{
	/// <summary>
	/// Defines a printer gender type and provides default values for the specific printer gender
	/// </summary>
	[Serializable]
	public class PrinterGender
	{
		/// <summary>
		/// Every descriptor in table order; the dictionary below indexes these same objects.
		/// </summary>
		private static PrinterGender[] allGenderInstances;
		/// <summary>
		/// Keyed by Type. Dictionary.Add throws on a duplicate key, so two rows with one type would
		/// fail the static constructor, and every later use of the class would throw
		/// TypeInitializationException.
		/// </summary>
		private static Dictionary<PrinterTypes, PrinterGender> allGendersDictionary;

		#region Properties

		/// <summary>
		/// CreatePartInteriorStyleList returns a list and a default item that fit this property and
		/// ValidPartInteriorStyles.
		/// </summary>
		public PartInteriorStyleItem DefaultPartInteriorStyle { get; set; }
		public SliceHeightItem DefaultSliceHeight { get; set; }
		public SupportStyleItem DefaultSupportStyle { get; set; }
		public BuildEnvelope Envelope { get; set; }
		public string GenderShortString { get; protected set; } // short string always used with gender specific resources
		/// <summary>
		/// The fourth constructor argument, for example "uprint" for hana, distinct from the
		/// display label.
		/// </summary>
		public string Model { get; protected set; }
		/// <summary>
		/// The dictionary key; it is set only by the constructor.
		/// </summary>
		public PrinterTypes Type { get; protected set; }
		public string TypeLabel { get; protected set; }
		public ObservableCollection<PartInteriorStyleItem> ValidPartInteriorStyles { get; set; }
		public ObservableCollection<SliceHeightItem> ValidSliceHeights { get; set; }
		public ObservableCollection<SupportStyleItem> ValidSupportStyles { get; set; }

		#endregion

		/// <summary>
		/// Shows the enum name, then the label; for example, hana gives "hana (uPrint)".
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0} ({1})", Type, TypeLabel);
		}
		/// <summary>
		/// Static constructor.  Builds every known printer gender once and indexes it by printer type.
		/// </summary>
		static PrinterGender()
		{
			// Arguments are type, label, short string and model. Each distinct PrinterTypes value
			// has exactly one row, 43 in all.
			allGenderInstances = new[]
			{
				new PrinterGender(PrinterTypes.bst1230,		"Dimension BST 1200es",			"BST 1200es",			"bst1200es"),
				new PrinterGender(PrinterTypes.caesara,		"FDM Vantage i",						"Vantage i",			"vantagei"),
				new PrinterGender(PrinterTypes.caesarb,		"FDM Vantage S",						"Vantage S",			"vantages"),
				new PrinterGender(PrinterTypes.caesarc,		"FDM Vantage SE",						"Vantage SE",			"vantagese"),
				new PrinterGender(PrinterTypes.caesarx,		"FDM Vantage X",						"Vantage X",			"vantagex"),
				new PrinterGender(PrinterTypes.connex,		"Objet500 Connex",					"Connex",					"connex"),
				new PrinterGender(PrinterTypes.dimension,	"Dimension/BST/BST 768",		"BST 768",				"bst768"),
				new PrinterGender(PrinterTypes.dorado1,		"Dorado 1",									"Dorado 1",				"dorado1"),
				new PrinterGender(PrinterTypes.dorado2,		"Dorado 2",									"Dorado 2",				"dorado2"),
				new PrinterGender(PrinterTypes.dorado3,		"Dorado 3",									"Dorado 3",				"dorado3"),
				new PrinterGender(PrinterTypes.fdm1650,		"FDM 1650",									"1650",						"1650"),
				new PrinterGender(PrinterTypes.fdm2000,		"FDM 2000",									"2000",						"2000"),
				new PrinterGender(PrinterTypes.fdm3000,		"FDM 3000",									"3000",						"3000"),
				new PrinterGender(PrinterTypes.fox,				"FDM Titan",								"Titan",					"titan"),
				new PrinterGender(PrinterTypes.hana,			"uPrint",										"uPrint",					"uprint"),
				new PrinterGender(PrinterTypes.kahuku,		"Fortus 380mc",							"380mc",					"telnedex4"),
				new PrinterGender(PrinterTypes.kaila,			"uPrint SE",								"uPrint SE",			"uprint3"),
				new PrinterGender(PrinterTypes.kapaa,			"Fortus 250mc",							"250mc",					"telnedex1"),
				new PrinterGender(PrinterTypes.kapalua,		"HP Designjet Color 3D",		"Designjet Color 3D",	"is2"),
				new PrinterGender(PrinterTypes.kona,			"Dimension SST 1200",				"SST 1200",				"sst1200"),
				new PrinterGender(PrinterTypes.lahaina,		"HP Designjet 3D",					"Designjet 3D",			"is1"),
				new PrinterGender(PrinterTypes.lanai,			"Dimension Elite",					"Elite",					"elite"),
				new PrinterGender(PrinterTypes.lffs,			"Fortus 900mc",							"900mc",					"900mc"),
				new PrinterGender(PrinterTypes.mariner,		"Prodigy",									"Prodigy",				"prodigy"),
				new PrinterGender(PrinterTypes.mc360,			"Fortus 360mc Small",				"360mc Small",		"360mcs"),
				new PrinterGender(PrinterTypes.mc360l,		"Fortus 360mc Large",				"360mc Large",		"360mcl"),
				new PrinterGender(PrinterTypes.mercury,		"Fortus 900mc sq",					"900mc sq",				"telnedex3"),
				new PrinterGender(PrinterTypes.molokai,		"uPrint SE Plus",						"uPrint SE Plus",	"uprint4"),
				new PrinterGender(PrinterTypes.oahu,			"Dimension BST 1200",				"BST 1200",				"bst1200"),
				new PrinterGender(PrinterTypes.paia,			"uPrint Plus",							"uPrint Plus",		"uprint2"),
				new PrinterGender(PrinterTypes.quantum,		"FDM Maxum/Quantum",				"Maxum/Quantum",	"maxum"),
				new PrinterGender(PrinterTypes.schooner,	"Dimension SST/SST 768",		"SST 768",				"sst768"),
				new PrinterGender(PrinterTypes.solo,			"Mojo",											"Mojo",						"mojo"),
				new PrinterGender(PrinterTypes.spinnaker,	"Prodigy Plus",							"Prodigy Plus",		"pp768"),
				new PrinterGender(PrinterTypes.sst1230,		"Dimension SST 1200es",			"SST 1200es",			"sst1200es"),
				new PrinterGender(PrinterTypes.titanti,		"FDM TitanTI",							"TitanTI",				"titanti"),
				new PrinterGender(PrinterTypes.vt2l,			"Fortus 400mc Large",				"400mc Large",		"400mcl"),
				new PrinterGender(PrinterTypes.vt2s,			"Fortus 400mc Small",				"400mc Small",		"400mcs"),
				new PrinterGender(PrinterTypes.waikiki,		"Fortus 450mc",							"450mc",					"telnedex2"),
				new PrinterGender(PrinterTypes._200mc,		"Fortus 200mc",							"200mc",					"200mc"),
				new PrinterGender(PrinterTypes.UnknownPrinterType,	"Unknown printer",		"Unknown",				"unknown"),
				new PrinterGender(PrinterTypes.Spectrum,	"Spectrum",									"Spectrum",				"spectrum"),
				new PrinterGender(PrinterTypes.SLICER,		"Slicer",										"Slicer",					"slicer")
			};
			// have fast look-up in the dictionary for these guys
			allGendersDictionary = new Dictionary<PrinterTypes, PrinterGender>();
			// Aliases such as PrinterTypes.Solo share solo's value, so they find solo's entry
			// without a row of their own.
			foreach (PrinterGender gender in allGenderInstances)
			{
				allGendersDictionary.Add(gender.Type, gender);
			}

		}


		/// <summary>
		/// Only the static table above calls this, so each type maps to one object.
		/// </summary>
		private PrinterGender(PrinterTypes type, string typeLabel, string genderShortString, string model)
		{
			this.Type = type;
			this.TypeLabel = typeLabel;
			this.GenderShortString = genderShortString;
			this.Model = model;
			// A placeholder envelope of five zeros until a caller assigns a real one.
			this.Envelope = new BuildEnvelope(0, 0, 0, 0, 0);
		}

		/// <summary>
		/// Retrieve the printer gender for a printer type.
		/// </summary>
		/// <param name="type">The Telnedex PrinterTypes.</param>
		public static PrinterGender FromPrinterType(PrinterTypes type)
		{
			// The indexer throws KeyNotFoundException for a value with no entry, such as
			// (PrinterTypes)99; it does not fall back to UnknownPrinterType.
			return allGendersDictionary[type];
		}

	}
}
