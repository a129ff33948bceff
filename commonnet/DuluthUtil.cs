using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Program-wide helpers: the two string tables, which product the program runs as, its data
    /// directory and the focus tests for accelerator keys.
    /// </summary>
    public static class DuluthUtil
    {
        private static ResourceManager _applicationResources;
        private static ResourceManager _stringResources;
        private static string _dataDir;

        /// <summary>
        /// The texts naming the product and its windows (commonnet.ApplicationResources).
        /// </summary>
        public static ResourceManager GetApplicationResources()
        {
            return _applicationResources ?? (_applicationResources = new ResourceManager("commonnet.ApplicationResources", typeof(DuluthUtil).Assembly));
        }

        /// <summary>
        /// The messages and labels (commonnet.StringResources).
        /// </summary>
        public static ResourceManager GetStringResources()
        {
            return _stringResources ?? (_stringResources = new ResourceManager("commonnet.StringResources", typeof(DuluthUtil).Assembly));
        }

        /// <summary>
        /// The product the engines were started for (the STRATAPROD setting they read): a
        /// product named after an ApplicationID is that one, any other the first ApplicationID.
        /// </summary>
        public static ApplicationID GetApplicationID()
        {
            string product = Environment.GetEnvironmentVariable("STRATAPROD") ?? "";
            foreach (ApplicationID id in new[] { ApplicationID.CatalystEx, ApplicationID.Designjet, ApplicationID.SeniorBeachBuild })
            {
                if (product.StartsWith(id.ToString(), StringComparison.OrdinalIgnoreCase))
                    return id;
            }
            return ApplicationID.Catalyst;
        }

        public static bool IsCatalystEX()
        {
            return GetApplicationID() == ApplicationID.CatalystEx;
        }

        public static bool IsDesignjet3D()
        {
            return GetApplicationID() == ApplicationID.Designjet;
        }

        /// <summary>
        /// The folder the program keeps its data and traces in: by default the product's folder
        /// in the user's local application data.
        /// </summary>
        public static string StrataDatadir
        {
            get
            {
                if (_dataDir == null)
                {
                    string product = Environment.GetEnvironmentVariable("STRATAPROD");
                    _dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                            string.IsNullOrEmpty(product) ? "Telnedex" : product);
                }
                return _dataDir;
            }
            set { _dataDir = value; }
        }

        /// <summary>
        /// Keys a text or grid entry field uses for editing itself.
        /// </summary>
        public static bool IsEntryWidgetKey(Keys key)
        {
            return key == Keys.Delete || key == Keys.Back;
        }

        /// <summary>
        /// Whether the focused control of the active window is a text, number, list or grid
        /// entry field.
        /// </summary>
        public static bool IsEntryOrGridWidget()
        {
            Control control = Form.ActiveForm;
            while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
                control = ((ContainerControl)control).ActiveControl;
            return control is TextBoxBase || control is UpDownBase || control is ComboBox || control is DataGridView;
        }
    }
}
