using System;
using System.Linq;
using System.Net;
using System.Text;
using Telnedex.Insight.Interop;
using Telnedex.Printers;
using Xunit;

namespace Telnedex.Tests
{
    public class EngineTests
    {
        static EngineTests()
        {
            PrinterInfo.Initialize("TestProduct", "9.9");
        }

        [Fact]
        public void EnginesStartWithProductAndVersion()
        {
            IInsightAPI api = InsightAPI.API;
            Assert.NotNull(api.Vars);
            var sb = new StringBuilder(512);
            InsightInterop.getInsightString("applicationName", sb, sb.Capacity);
            Assert.Equal("TestProduct", sb.ToString());
            InsightInterop.getInsightString("productVersion", sb, sb.Capacity);
            Assert.Equal("9.9", sb.ToString());
        }

        [Fact]
        public void PrinterProfilesThroughPrinterInfo()
        {
            var types = PrinterInfo.PrinterTypeList;
            Assert.Contains(PrinterTypes.hana, types.Keys);
            Assert.Contains(PrinterTypes._200mc, types.Keys);
            BuildEnvelope envelope = PrinterInfo.GetBuildEnvelope(PrinterTypes.kona);
            Assert.Equal(10, envelope.Width);
            float defaultHeight;
            var heights = PrinterInfo.GetSliceHeightList(PrinterTypes.kona, out defaultHeight);
            Assert.Equal(new[] { 0.007f, 0.010f, 0.013f }, heights.ToArray());
            Assert.Equal(0.010f, defaultHeight);
            SupportTypes defaultSupport;
            Assert.Contains(SupportTypes.surround, PrinterInfo.GetSupportTypeList(PrinterTypes.kona, out defaultSupport).Keys);
            Assert.Equal(SupportTypes.sparse, defaultSupport);
            PartInteriorStyles defaultInterior;
            Assert.Contains(PartInteriorStyles.semisparse, PrinterInfo.GetPartInteriorStyleList(PrinterTypes.hana, out defaultInterior).Keys);
            Assert.Equal(PartInteriorStyles.sparse, defaultInterior);
            Assert.Throws<Exception>(() => PrinterInfo.GetSupportTypeList(PrinterTypes.fox, out defaultSupport));
        }
    }
}
