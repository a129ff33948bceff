using System.Collections.Generic;
using System.Globalization;

using Telnedex.ServiceTypes.General;

// Needed for using STL Unit System data
using Telnedex.Units;

namespace Telnedex.ServiceLayer.General
{
    #region DesignGeneralService

    /// <summary>
    /// General services provided by middle layer.
    /// </summary>
    public class DesignGeneralService : IGeneralService
    {
        #region Methods

        #region IGeneralService Methods

        /// <summary>
        /// Start a process to check for updates.
        /// </summary>
        /// 
        public void CheckForUpdates(bool showDialog)
        {
        }

        /// <summary>
        /// Returns the default Unit System list.
        /// </summary>
        /// 
        public IEnumerable<UnitSystemInfo> GetDefaultUnitSystemList()
        {
            List<UnitSystemInfo> usInfoList = new List<UnitSystemInfo>
            {
                new UnitSystemInfo("English", UnitSystems.English),
                new UnitSystemInfo("SI", UnitSystems.SI),
            };
            // English comes first, matching the order GeneralService returns.
            return usInfoList;
        }

        /// <summary>
        /// Returns the STL Units list.
        /// </summary>
        /// 
        public IEnumerable<STLUnitInfo> GetSTLUnitList()
        {
            // The scale factors still come from DisplayUnits.ScaleToInternal, so design-time
            // values match the running service; only the labels differ.
            List<STLUnitInfo> stlUnitInfoList = new List<STLUnitInfo>
            {
                new STLUnitInfo("Inches", DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.English)),
                new STLUnitInfo("Millimeters", DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.SI)),
            };
            return stlUnitInfoList;
        }

        /// <summary>
        /// Set the UI culture in the service layer
        /// </summary>
        /// 
        public void SetUICulture(CultureInfo uiCulture)
        {
        }
        #endregion IGeneralService Methods
        #endregion Methods
    }
    #endregion DesignGeneralService
}
