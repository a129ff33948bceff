/*
 * Builds a print-operation history record and marks it "Initial". It is stamped with the entry
 * application's name and version, the local time, the Windows user and domain, and the given print
 * settings.
 */
using System;
using System.Reflection;

using Telnedex.ProcessingHistory;

namespace Telnedex.ProcessingHistory
{
	public static class ProcHistoryFactory
	{
		public static ProcHistPrintOperation CreateOperation(string supportStyle, string partInteriorStyle, float sliceHeight, double gutterX, double gutterY)
		{
			var procHis = new ProcHistPrintOperation();
			// Needs a managed entry assembly; where GetEntryAssembly returns null, this line
			// throws.
			var asmName = Assembly.GetEntryAssembly().GetName();
			procHis.AppName = asmName.Name;
			procHis.AppVersion = asmName.Version.ToString();
			procHis.PrintDateTime = DateTime.Now;
			procHis.Domain = Environment.UserDomainName;
			procHis.User = Environment.UserName;
			procHis.SupportStyle = supportStyle;
			procHis.PartInteriorStyle = partInteriorStyle;
			procHis.SliceHeight = sliceHeight;
			procHis.GutterX = gutterX;
			procHis.GutterY = gutterY;
			procHis.OperationResult = "Initial";
			procHis.HostPC.Populate();

			return procHis;
		}
	}
}
