/*
 * Turns cassette status text into CassetteStatus values and compares two statuses by their numeric
 * enum values.
 */
using System;
using GartaDex.GlobalResources;

namespace Telnedex
{
    public static class CassetteStatusExtensions
    {
        public static CassetteStatus Parse(string status)
        {
            CassetteStatus cabState;

            // Lower-casing and dropping spaces makes "Not Loaded", "NOT LOADED" and "notloaded"
            // all match; tabs and other characters are kept, and a null status throws before the
            // switch.
            switch (status.ToLowerInvariant().Replace(" ", String.Empty))
            {
                case "active":
                    cabState = CassetteStatus.Active;
                    break;

                case "loaded":
                    cabState = CassetteStatus.Loaded;
                    break;

                case "notloaded":
                // An empty string, or one made only of spaces, also means NotLoaded.
                case "":
                    cabState = CassetteStatus.NotLoaded;
                    break;

                case "idle":
                    cabState = CassetteStatus.Idle;
                    break;

                case "empty":
                    cabState = CassetteStatus.Empty;
                    break;

                case "loadwarming":
                    cabState = CassetteStatus.LoadWarming;
                    break;

                case "loading":
                    cabState = CassetteStatus.Loading;
                    break;

                case "unloading":
                    cabState = CassetteStatus.Unloading;
                    break;

                case "unloadwarming":
                    cabState = CassetteStatus.UnloadWarming;
                    break;

                default:
                    // Unmatched text gets no default value; the raw input goes into the message.
                    throw (new ApplicationException(String.Format("Unrecognized cassette status in Parse method: [{0}]", status)));

            }

            return cabState;
        }

        public static bool MoreActive(this CassetteStatus stat1, CassetteStatus stat2)
        {
            // True only when stat1's underlying value is strictly greater, so the result follows
            // the numeric order of the enum members.
            return stat1 > stat2;
        }
    }
}
