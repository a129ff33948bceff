using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using Telnedex.Units;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Represents a Pickup String after it's been decoded.  Performs the
    /// core tasks of:
    /// <list type="bullet">
    ///     <item><description>decoding of the string using the pucSolo resources</description></item>
    ///     <item><description>fills in parameterized substitutions that might be present</description></item>
    ///     <item><description>Trims trailing PUC string terminators and whitespace</description></item>
    /// </list>
    /// <para>There's no need to be constrained to the API process locale any longer.
    /// Both the API and the UI can obey the same translation resx files and herein
    /// may apply regional unit substitutions.</para>
    /// </summary>
    internal class ProgressString
    {
        internal string DecodedString { get; private set; }

        internal ProgressString(string encodedString, CultureInfo culture)
        {
            DecodedString = DecodeString(encodedString, culture);
        }
                
        internal static string DecodeString(string encodedString, CultureInfo culture)
        {
            string result;
            //Find any pucSoloParam@ preface.
            Regex preface = new Regex("^([^@]+)@([lsv])(.*)@$");
            // The pattern is anchored and needs a trailing '@'; a string with an '@' but no
            // trailing one falls to the plain lookup branch.
            Match m = preface.Match(encodedString);

            if (m.Success)
            {
                string pucString = m.Groups[1].Value;
                string unitType = m.Groups[2].Value;
                string encodedValue = m.Groups[3].Value;
                //First apply unit conversion if present
                string paramString;
                switch(unitType)
                {
                    case "l":
                        // Numbers from the engine are culture-neutral, so parsing must use the
                        // invariant culture; a non-numeric value throws FormatException here.
                        double internalLength = double.Parse(encodedValue, CultureInfo.InvariantCulture);
                        {
                            double val;
                            string resUnit;
                            InsightUnits.InternalToDisplay(internalLength, InsightUnitTypes.ProgressLengthUnits, out val, out resUnit);
                            // The converted value is formatted with the current thread culture,
                            // not the requested display culture.
                            paramString = string.Format("{0} {1}", val, resUnit);
                        }
                        break;
                    case "v":
                        double internalVolume = double.Parse(encodedValue, CultureInfo.InvariantCulture);
                        {
                            double val;
                            string resUnit;
                            InsightUnits.InternalToDisplay(internalVolume, InsightUnitTypes.ProgressVolumeUnits, out val, out resUnit);
                            paramString = string.Format("{0} {1}", val, resUnit);
                        }
                        break;
                    default:
                        // Type "s" and any other letter pass the raw text through with no unit
                        // conversion.
                        paramString = encodedValue;
                        break;
                }

                //Search first for resource in that locale

                string pucStringResource = PucStringToResourceName(pucString);

                // GetString returns null when no resource matches, and string.Format then throws
                // ArgumentNullException.
                string desiredString = rmPucSolo.GetString(pucStringResource, culture);

                //Then substitute in the ps argument if present
                result = string.Format(desiredString, paramString);
            }
            else
            {
                //Trivial case.  No substitution needed
                string pucStringResource = PucStringToResourceName(encodedString);

                // Returns null when the key has no resource; no fallback to the raw text is made.
                result = rmPucSolo.GetString(pucStringResource, culture);
            }

            return result;
        }

        private static string PucStringToResourceName(string pucString)
        {
            // Trailing CR, LF, periods and spaces are removed before spaces become underscores,
            // e.g. "Loading STL.\r\n" maps to "Loading_STL".
            string result = pucString.TrimEnd(new char[] { '\r', '\n', '.', ' '});
            return result.Replace(' ', '_');
        }

        private static ResourceManager rmPucSolo = new ResourceManager("Telnedex.Insight.GlobalResources.pucSolo.pucSolo", System.Reflection.Assembly.GetExecutingAssembly());
    }
}
