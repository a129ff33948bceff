using System;
using System.Linq;
using System.Text;
using Telnedex.Insight.Interop;

namespace PackMethods
{
	/// <summary>
	/// The packing code's calls into the engines and its printer-class tests. The packing tab's
	/// PrinterPacking.Module1 derives from it, so both namespaces reach the same members. Engine
	/// calls go straight to the engines' entry points, without the interop's error variables.
	/// </summary>
	public class Module1
	{
		// The printer classes, by engine type name. T class: the production printers, of which
		// the VT2 class is the newer generation; QM and S: two older production lines; P: the
		// printers that are not extrusion printers, H being one branch of them; horizontal: the
		// printers that take one job at a time, built from the front edge.
		private static readonly string[] vt2Class = { "vt2l", "vt2s", "kahuku", "kapaa", "lffs", "mc360", "mc360l", "mercury", "waikiki", "200mc" };

		private static readonly string[] tNotVT2Class = { "fox", "titanti", "caesara", "caesarb", "caesarc", "caesarx" };

		private static readonly string[] qmClass = { "quantum" };

		private static readonly string[] sClass = { "fdm1650", "fdm2000", "fdm3000" };

		private static readonly string[] hClass = { "Spectrum" };

		private static readonly string[] pNotHClass = { "connex" };

		private static readonly string[] horizontalClass = { "solo" };

		// VT2 types that build each other's jobs: the two sizes of one printer.
		private static readonly string[][] vt2Compatible = { new[] { "vt2l", "vt2s" }, new[] { "mc360", "mc360l" }, new[] { "lffs", "mercury" } };

		protected Module1()
		{
		}

		public static void doSpdqCmd(string cmd, StringBuilder result, int capacity)
		{
			SpdqInterop.doSpdqCmd(cmd, result, capacity);
		}

		public static void doInsightCmd(string cmd, StringBuilder result, int capacity)
		{
			InsightInterop.doInsightCmd(cmd, result, capacity);
		}

		public static void PackCmbOverlapAll(int n, int[] modelNumbers, int[] flags)
		{
			SpdqInterop.PackCmbOverlapAll(n, modelNumbers, flags);
		}

		public static void makeSacrificeCMB(string firstJobPath, int layers, int mode, double sliceHeight, double zFirstLayer, double zSecondLayer, double zShrink, double firstLayerBeadArea, StringBuilder outPath)
		{
			SpdqInterop.makeSacrificeCMB(firstJobPath, layers, mode, sliceHeight, zFirstLayer, zSecondLayer, zShrink, firstLayerBeadArea, outPath);
		}

		public static bool isModelerVT2ClassChar(string modelerType)
		{
			return vt2Class.Contains(modelerType);
		}

		public static bool isModelerTNotVT2ClassChar(string modelerType)
		{
			return tNotVT2Class.Contains(modelerType);
		}

		public static bool isModelerTClassChar(string modelerType)
		{
			return isModelerVT2ClassChar(modelerType) || isModelerTNotVT2ClassChar(modelerType);
		}

		public static bool isModelerQMClassChar(string modelerType)
		{
			return qmClass.Contains(modelerType);
		}

		public static bool isModelerSClassChar(string modelerType)
		{
			return sClass.Contains(modelerType);
		}

		public static bool isModelerHClassChar(string modelerType)
		{
			return hClass.Contains(modelerType);
		}

		public static bool isModelerPNotHClassChar(string modelerType)
		{
			return pNotHClass.Contains(modelerType);
		}

		public static bool isModelerPClassChar(string modelerType)
		{
			return isModelerHClassChar(modelerType) || isModelerPNotHClassChar(modelerType);
		}

		public static bool isModelerHorizontalClassChar(string modelerType)
		{
			return horizontalClass.Contains(modelerType);
		}

		/// <summary>
		/// Whether a job made for cmbType builds on a modelerType printer, both of the VT2 class.
		/// </summary>
		public static bool isCompatibleVT2ModelerChar(string modelerType, string cmbType)
		{
			return string.Equals(modelerType, cmbType) || vt2Compatible.Any(pair => pair.Contains(modelerType) && pair.Contains(cmbType));
		}

		/// <summary>
		/// Printers that build in a chosen build mode: the T and QM classes.
		/// </summary>
		public static bool modelerCanAcceptBuildModeChar(string modelerType)
		{
			return isModelerTClassChar(modelerType) || isModelerQMClassChar(modelerType);
		}
	}
}
