using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Defines static variables/objects that the APIs rely upon for proper operation.
    /// </summary>
    public static class APIStaticVars
    {
        /// <summary>
        /// These defaults seed the public Product and Version fields; the constructor of InsightAPI
        /// exports whatever those fields hold, so changes must happen before the first access to
        /// InsightAPI.API.
        /// </summary>
        private static string DefaultProduct = "CatalystEX";
        private static string DefaultVersion = "4.5";

        /// <summary>
        /// The name of the product being controlled. Must be a valid product. Not validated by the API.
        /// </summary>
        public static string Product = DefaultProduct;
        /// <summary>
        /// The product version string. Not validated by the API.  Used to construct the default path to various files.  (Since this is fourth party we decided it would be easier to mandate a prescribed directory structure.)
        /// </summary>
        public static string Version = DefaultVersion;
    }
}
