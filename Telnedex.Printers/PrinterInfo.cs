/*
 * Exposes printer-specific constants (printer types, build envelopes, part interior styles, slice
 * heights, support types) by reading them from the shared API.Vars object. The list lookups
 * briefly switch the shared API.Vars.PrinterType to the requested type, read the values that
 * depend on it, then put the previous type back. Initialize stores product and version in
 * APIStaticVars, and VerifyPrinter hands a printer address to API.Printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Telnedex.Insight.Interop;
using static Telnedex.Insight.Interop.InsightAPI;

namespace Telnedex.Printers
{
	/// <summary>
	/// Lists the different constant and definitive vars from the printer.  Should not be instantiated.
	/// </summary>
	public static class PrinterInfo
	{
		/// <summary>
		/// The keys are the printer types the lookup methods below accept; any other type makes
		/// them throw.
		/// </summary>
		public static IDictionary<PrinterTypes, string> PrinterTypeList
		{
			get { return API.Vars.PrinterTypeList; }
		}

		public static BuildEnvelope GetBuildEnvelope(PrinterTypes printerType)
		{
			return API.Vars.GetBuildEnvelope(printerType);
		}

		public static IDictionary<PartInteriorStyles, string> GetPartInteriorStyleList(PrinterTypes printerType, out PartInteriorStyles defaultPartInterior)
		{
			// Checking first means an unsupported type throws before the shared PrinterType is
			// changed.
			if (!PrinterInfo.PrinterTypeList.ContainsKey(printerType))
			{
				throw new Exception(string.Format("Can't get part interior styles list for unsupported printer gender {0}", printerType.ToString()));
			}
			// The lists and defaults are read while PrinterType is set to the requested type, so
			// the caller's current type is saved to be restored afterwards.
			var printerInitial = API.Vars.PrinterType;
			API.Vars.PrinterType = printerType;
			var partInteriorList = API.Vars.PartInteriorStyleList;
			defaultPartInterior = API.Vars.PartInteriorStyleDefault;
			API.Vars.PrinterType = printerInitial;
			return partInteriorList;
		}

		public static ICollection<float> GetSliceHeightList(PrinterTypes printerType, out float defaultSliceHeight)
		{
			if (!PrinterInfo.PrinterTypeList.ContainsKey(printerType))
			{
				throw new Exception(string.Format("Can't get part interior styles list for unsupported printer gender {0}", printerType.ToString()));
			}
			var printerInitial = API.Vars.PrinterType;
			API.Vars.PrinterType = printerType;
			var sliceHeightList = API.Vars.SliceHeightList;
			// For Spectrum, the default is read from SliceHeight instead of SliceHeightDefault.
			if (printerType == PrinterTypes.Spectrum)
			{
				defaultSliceHeight = API.Vars.SliceHeight;
			}
			else
			{
				defaultSliceHeight = API.Vars.SliceHeightDefault;
			}
			// Restores the saved type so later reads of API.Vars see the same printer type as
			// before this call.
			API.Vars.PrinterType = printerInitial;
			return sliceHeightList;
		}

		public static IDictionary<SupportTypes, string> GetSupportTypeList(PrinterTypes printerType, out SupportTypes defaultSupportType)
		{
			if (!PrinterInfo.PrinterTypeList.ContainsKey(printerType))
			{
				throw new Exception(string.Format("Can't get support type list for unsupported printer gender {0}", printerType.ToString()));
			}
			var printerInitial = API.Vars.PrinterType;
			API.Vars.PrinterType = printerType;
			var supportTypeList = API.Vars.SupportTypeList;
			defaultSupportType = API.Vars.SupportTypeDefault;
			API.Vars.PrinterType = printerInitial;
			return supportTypeList;
		}

		public static void Initialize(string product, string version)
		{
			APIStaticVars.Product = product;
			APIStaticVars.Version = version;
		}

		/// <summary>
		/// Reports whether the address verified, and passes out the printer type and serial number
		/// returned by API.Printer.
		/// </summary>
		public static bool VerifyPrinter(IPAddress newIPAddress, out PrinterTypes printerType, out string serialNumber)
		{
			return API.Printer.VerifyPrinter(newIPAddress, out printerType, out serialNumber);
		}

	}
}
