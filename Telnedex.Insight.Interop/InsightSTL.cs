using System.Diagnostics.CodeAnalysis;
using Telnedex.Extensions;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Implementation of the <code>IInsightSTL</code> API.
    /// </summary>
    internal class InsightSTL : IInsightSTL
    {
        public void RotateSTL(RotationDirections direction, [FloatParameterValidator(0, true, 360, true)] float degrees)
        {
            // Validation runs before any command is sent, so an out-of-range angle never reaches
            // Insight; the attribute allows 0 through 360 inclusive.
            ValidationMgr.ValidateParam(this, "RotateSTL", "degrees", degrees);
            string directionCmd = direction.ToCmdString();
            

            // The invariant culture keeps the decimal point a period, e.g. 12.5 degrees is sent as
            // "12.5" even under a comma-decimal UI culture.
            InteropHelper.DoInsightCommand(string.Format("rotateSTL {0} {1}", directionCmd, degrees.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        #region Other Methods
   
       /// <summary>
        /// Tests to see if the loaded STL will fit in the current printer's build envelope
        /// </summary>
        /// <returns>"ok" if STL fits in the envelope.  Otherwise returns a user friendly error message that can be presented to the user as-is.</returns>
        public string StlFitsInEnvelope()
        {
            // The result is passed through unchanged; callers compare against "ok" to detect a
            // fit.
            return InteropHelper.DoInsightCommand("StlFitsInEnvelope");
        }

        #endregion
   
    }
}
