/*
 * Maps printer states in several directions: raw English status text to PrinterStates, enum member
 * names to values, and a state to an icon-file suffix or a localized display string. Three static
 * tables are built once when the class is first used, and each lookup method catches a missing key
 * and returns a fallback instead of throwing. Several texts lead to one state (for example
 * "offline", "not connected" and "unable to get" all give Disconnected), and several states share
 * one icon suffix, so a state cannot be recovered from its suffix or its display text. Adding a
 * PrinterStates member needs an entry in each table, or the fallbacks appear.
 */
using System;
using GartaDex.GlobalResources;
namespace Telnedex
{
    public static class PrinterStatesExtensions
    {
        /// <summary>
        /// Special naming convention for icon states - these are names of the icon files
        /// not the state names.
        /// </summary>
        static System.Collections.Generic.Dictionary<PrinterStates, string> iconSuffixLookup =
            new System.Collections.Generic.Dictionary<PrinterStates, string>()
            {
                { PrinterStates.AutoChangeover, "Unavailable" },
                { PrinterStates.Building, "Printing" },
                { PrinterStates.Calibrating, "Unavailable" },
                { PrinterStates.Connecting, "Unavailable" },
                { PrinterStates.CoolDown, "Unavailable" },
                { PrinterStates.Disconnected, "Offline" },
                { PrinterStates.Error, "Error" },
                { PrinterStates.Idle, "Idle" },
                { PrinterStates.InvalidModeler, "Error" },
                { PrinterStates.Maintenance, "Unavailable" },
                { PrinterStates.ModelerNeedsSetup, "Error" },
                { PrinterStates.NA, "" },
                { PrinterStates.OutOfMaterial, "OOM" },
                { PrinterStates.PartDone, "PartDone" },
                { PrinterStates.Pause, "Paused" },
                { PrinterStates.PendingStart, "Idle" },
                { PrinterStates.Rebooting, "Error" },
                { PrinterStates.RecheckingModelerType, "Error" },
                { PrinterStates.UNKNOWN, "?Unknown Status?" },
                { PrinterStates.Upgrade, "Unavailable" },
                { PrinterStates.WaitingForPart, "Idle" },
            };

        /// <summary>
        /// English to PrinterStates lookup table.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, PrinterStates> printerStateLookup =
            new System.Collections.Generic.Dictionary<string, PrinterStates>()
            {
                { "unable to establish", PrinterStates.Disconnected },
                { "unable to get", PrinterStates.Disconnected },
                { "not connected", PrinterStates.Disconnected },
                { "disconnected", PrinterStates.Disconnected },
                { "not responding", PrinterStates.Disconnected },
                { "connecting", PrinterStates.Connecting },
                { "building", PrinterStates.Building },
                { "pause", PrinterStates.Pause },
                { "upgrade", PrinterStates.Upgrade },
                { "upgrading", PrinterStates.Upgrade },
                { "rebooting", PrinterStates.Rebooting },
                { "part done", PrinterStates.PartDone },
                { "pending start", PrinterStates.PendingStart },
                { "auto changeover", PrinterStates.AutoChangeover },
                { "cooldown", PrinterStates.CoolDown },
                { "out of material", PrinterStates.OutOfMaterial },
                { "idle", PrinterStates.Idle },
                { "waiting for part", PrinterStates.WaitingForPart },
                { "maintenance", PrinterStates.Maintenance },
                { "calibrating", PrinterStates.Calibrating },
                { "invalid modeler", PrinterStates.InvalidModeler },
                { "invalid printer", PrinterStates.InvalidModeler },
                { "rechecking modeler type", PrinterStates.RecheckingModelerType },
                { "modeler needs setup", PrinterStates.ModelerNeedsSetup },
                { "error", PrinterStates.Error },
                { "error loss of position", PrinterStates.Error },
                { "", PrinterStates.NA },
                // The words the status display shows, as the design-time samples give them.
                { "printing", PrinterStates.Building },
                { "paused", PrinterStates.Pause },
                { "offline", PrinterStates.Disconnected },
                { "part canceled", PrinterStates.PartDone },
            };

        /// <summary>
        /// Localized strings for the PrinterState enumerations.
        /// </summary>
        static System.Collections.Generic.Dictionary<PrinterStates, string> stateStringLookup =
            new System.Collections.Generic.Dictionary<PrinterStates, string>()
            {
                { PrinterStates.AutoChangeover, Resources.PSE_State_AutoChangeover },
                { PrinterStates.Building, Resources.PSE_State_Printing },
                { PrinterStates.Calibrating,Resources.PSE_State_Calibrating },
                { PrinterStates.Connecting, Resources.PSE_State_Connecting },
                { PrinterStates.CoolDown, Resources.PSE_State_CoolDown },
                { PrinterStates.Disconnected, Resources.PSE_State_Offline },
                { PrinterStates.Error, Resources.PSE_State_Error },
                { PrinterStates.Idle, Resources.PSE_State_Idle },
                { PrinterStates.InvalidModeler, Resources.PSE_State_InvalidPrinter },
                { PrinterStates.Maintenance, Resources.PSE_State_Maintenance },
                { PrinterStates.ModelerNeedsSetup, Resources.PSE_State_PrinterNeedsSetup },
                { PrinterStates.NA, "..." },
                { PrinterStates.OutOfMaterial, Resources.PSE_State_OutOfMaterial },
                { PrinterStates.PartDone, Resources.PSE_State_PartDone },
                { PrinterStates.Pause, Resources.PSE_State_Paused },
                { PrinterStates.PendingStart, Resources.PSE_State_PendingStart },
                { PrinterStates.Rebooting, Resources.PSE_State_Rebooting },
                { PrinterStates.RecheckingModelerType, Resources.PSE_State_RecheckingType },
                { PrinterStates.UNKNOWN, Resources.PSE_State_Unknown },
                { PrinterStates.Upgrade, Resources.PSE_State_Upgrade },
                { PrinterStates.WaitingForPart, Resources.PSE_State_WaitingForPart },
            };

        /// <summary>
        /// Returns the icon file suffix for a printer state.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static string IconSuffix(this PrinterStates state)
        {
            // A state with no entry in iconSuffixLookup throws KeyNotFoundException, which is
            // caught below.
            try
            {
                return iconSuffixLookup[state];
            }
            catch
            {
                // The fallback is the bare enum name with no "??" markers, so an unlisted state
                // named Foo looks for an icon with suffix "Foo".
                return string.Format("{0}", state.ToString());
            }
        }

        /// <summary>
        /// Converts a printer state to a string in the local language.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static string ToLocalizedString(this PrinterStates state)
        {
            // Same catch-and-fallback pattern as IconSuffix, but over stateStringLookup.
            try
            {
                return stateStringLookup[state];
            }
            catch
            {
                // Unlike IconSuffix, the fallback is wrapped in "??" so a missing translation is
                // visible on screen: an unlisted state Foo shows "??Foo??".
                return string.Format("??{0}??", state.ToString());
            }
        }

        /// <summary>
        /// Converts an English printer state string to the PrinterStates value.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="debugInfo"></param>
        /// <returns></returns>
        public static PrinterStates ToPrinterState(this string state, string debugInfo)
        {
            // A null state throws inside this try from ToLowerInvariant and is caught, so it also
            // yields UNKNOWN.
            try
            {
                // Lower-casing makes the match case-insensitive, but the whole text must equal a
                // key, spaces included: "Part Done" gives PartDone and "Printing" gives Building,
                // while " idle" or "part  done" give UNKNOWN.
                return printerStateLookup[state.ToLowerInvariant()];
            }
            catch
            {
                // Any text not in printerStateLookup ends here, so callers cannot tell
                // unrecognized text from a printer that reports an unknown state.
                return PrinterStates.UNKNOWN;
            }
        }

        /// <summary>
        /// Converts a string of the PrinterStates enum to the enumerated value.
        /// </summary>
        /// <param name="stateString"></param>
        /// <returns></returns>
        public static PrinterStates EnumStringToPrinterState(this string stateString)
        {
            // UNKNOWN is the result whenever the name check below fails.
            PrinterStates s = PrinterStates.UNKNOWN;
            // Enum.IsDefined with a string matches member names exactly and case-sensitively, and
            // takes no numbers: "Idle" passes, while "idle" or "2" give UNKNOWN. A null string
            // makes IsDefined throw ArgumentNullException, and nothing here catches it.
            if (Enum.IsDefined(typeof(PrinterStates), stateString))
            {
                // Parse cannot fail here, because IsDefined has already confirmed the exact member
                // name.
                s = (PrinterStates)Enum.Parse(typeof(PrinterStates), stateString);
            }
            return s;
        }
    }
}
