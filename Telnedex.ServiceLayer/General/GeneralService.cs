/*
 * Gives the middle layer's general services: the constructor hands product and version to the
 * printer info, two lists pair localized names with unit systems and length scales, and the UI
 * culture is passed on to the job processor. CheckForUpdates starts an external updater on a
 * background worker, so the caller does not wait for it. Exceptions are written to the trace
 * output rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Globalization;

using Telnedex.ServiceTypes.General;
using Telnedex.ServiceLayer.GlobalResources;
using Telnedex.Printers;

// Needed for using STL Unit System data
using Telnedex.Units;

namespace Telnedex.ServiceLayer.General
{
    #region GeneralService

    /// <summary>
    /// General services provided by middle layer.
    /// </summary>
    public class GeneralService : IGeneralService
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        public GeneralService(string product, string version)
        {
            // A static call, so it runs again for every GeneralService that is constructed.
            PrinterInfo.Initialize(product, version);
        }
        
        #endregion Constructors

        #region Methods

        #region IGeneralService Methods

        /// <summary>
        /// Start a process to check for updates.
        /// </summary>
        /// 
        public void CheckForUpdates(bool showDialog)
        {
            // This try covers only creating and starting the worker; failures inside the work are
            // caught in its DoWork handler.
            try
            {
                BackgroundWorker bwCheckForUpdates = new BackgroundWorker();
                bwCheckForUpdates.DoWork += new DoWorkEventHandler(bwCheckForUpdates_DoWork);
                // The flag is passed as the boxed worker argument and cast back in
                // bwCheckForUpdates_DoWork.
                bwCheckForUpdates.RunWorkerAsync(showDialog); 
            }
            catch(Exception ex)
            {
                Trace.WriteLine(string.Format("*** Exception in GeneralService.CheckForUpdates(). {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Returns the default Unit System list.
        /// </summary>
        /// 
        public IEnumerable<UnitSystemInfo> GetDefaultUnitSystemList()
        {
            // Names come from Resources, so they follow the resource culture in effect when the
            // list is built.
            List<UnitSystemInfo> usInfoList = new List<UnitSystemInfo>
            {
                new UnitSystemInfo(Resources.Gen_EnglishUnits, UnitSystems.English), 
                new UnitSystemInfo(Resources.Gen_MetricUnits, UnitSystems.SI),
            };
            return usInfoList;
        }

        /// <summary>
        /// Returns the STL Units list.
        /// </summary>
        /// 
        public IEnumerable<STLUnitInfo> GetSTLUnitList()
        {
            // Each entry pairs a name with the length scale of that unit system, from
            // DisplayUnits.ScaleToInternal.
            List<STLUnitInfo> stlUnitInfoList = new List<STLUnitInfo>
            {
                new STLUnitInfo(Resources.Gen_Inches, DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.English)),
                new STLUnitInfo(Resources.Gen_Millimeters, DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.SI)),
            };
            return stlUnitInfoList;
        }

        /// <summary>
        /// Set the UI culture in the service layer
        /// </summary>
        /// 
        public void SetUICulture(CultureInfo uiCulture)
        {
            // JobProcessor is static, so this culture applies to the job processing of every
            // caller.
            Jobs.JobProcessor.UICulture = uiCulture;
        }
        #endregion IGeneralService Methods

        #region Workers

        /// <summary>
        /// Starts a process to check for updates.
        /// </summary>
        /// 
        private void bwCheckForUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            // Without this catch, an exception would go to RunWorkerCompleted, which nothing here
            // subscribes to.
            try
            {
                TelnedexApplication application = TelnedexApplication.FromProduct(TelnedexProducts.ModelWorks);
                bool showDialog = (bool)e.Argument;
                // The application is always ModelWorks, whatever product the constructor received;
                // the path is CommonApplicationData, then Brand, then "Check For
                // Updates\PWupdater.exe".
                string executable = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), application.Brand);
                executable = Path.Combine(executable, "Check For Updates");
                executable = Path.Combine(executable, "PWupdater.exe");
                // For example, showDialog true gives "/app /NOFOCUS" and false gives "/silent
                // /NOFOCUS".
                string args = (true == showDialog) ? "/app /NOFOCUS" : "/silent /NOFOCUS";
                // Returns once the process starts; a missing executable throws and is traced
                // below.
                Process.Start(executable, args);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** Exception in GeneralService.bwCheckForUpdates_DoWork(). {0}", ex.ToString()));
            }
        }

        #endregion Workers

        #endregion Methods
    }

    #endregion GeneralService
}
