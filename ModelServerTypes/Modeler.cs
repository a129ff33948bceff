using System;
using Telnedex;

namespace ModelServerTypes
{
    /// <summary>
    /// A printer (modeler) the status server knows.
    /// </summary>
    public class Modeler
    {
        #region instance

        #endregion

        #region display

        #endregion
    }
}
