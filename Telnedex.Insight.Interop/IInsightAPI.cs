using System.Globalization;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The engines behind one object: variables, STL and CMB commands, job processing and printers.
    /// </summary>
    public interface IInsightAPI
    {
        IInsightVars Vars { get; }
        IInsightSTL STL { get; }
        IInsightCMB CMB { get; }
        IInsightJob Job { get; }
        IInsightPrinter Printer { get; }
        CultureInfo UICulture { get; set; }
    }
}
