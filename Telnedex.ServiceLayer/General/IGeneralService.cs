/*
 * Declares the general service contract: checking for updates with or without a dialog, listing
 * default unit systems and STL units, and setting the UI culture.
 */
namespace Telnedex.ServiceLayer.General
{
    using System.Collections.Generic;
    using Telnedex.ServiceTypes.General;
    using Telnedex.Units;
    using System.Globalization;
using Telnedex.ServiceTypes;

    public interface IGeneralService
    {
        void CheckForUpdates(bool showDialog);
        IEnumerable<UnitSystemInfo> GetDefaultUnitSystemList();
        IEnumerable<STLUnitInfo> GetSTLUnitList();
        void SetUICulture(CultureInfo uiCulture);
    }
}
