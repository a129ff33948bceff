using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Telnedex.Extensions;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Implementation of the <code>IInsightVars</code> API.
    /// </summary>
    internal class InsightVars : IInsightVars
    {
        #region Properties

   
        /// <summary>
        /// If false, the STL model won't be centered before slicingand creating the toolpath. Otherwise it will.
        /// </summary>
        public bool AutoCenterToolpath
        {
            // The getter reads through GetInsightBool while the setter writes the literal strings
            // "true"/"false".
            get { return InteropHelper.GetInsightBool("autoCenterToolpath"); }
            set { InteropHelper.PutInsightString("autoCenterToolpath", value ? "true" : "false"); }
        }

        /// <summary>
        /// If false then the actual outside shell of the part will be created when slicing. Otherwise it will attempt to make the part
        ///                         have invisible solid walls or not, based upon the native available uniform wall thickness. This is known as
        ///                         autoMinWall.  INSIGHT OVERRIDES THIS VARIABLE.
        /// </summary>
        public bool AutoMinWall
        {
            get { return InteropHelper.GetInsightBool("autoMinWall"); }
            set { InteropHelper.PutInsightString("autoMinWall", value ? "true" : "false"); }
        }

        /// <summary>
        /// If true then Telnedex.Insight uses the unit type guess from SpdQ and not fall back to asking the user to pick
        /// </summary>
        public bool AutoSilentStlUnits
        {
            get
            {
                return InteropHelper.GetInsightBool("autoSilentStlUnits"); 
            }
        }
        /// <summary>
        /// If true then the build size check to see if the part fits inside the build box is done after loading a new STL .If false
        ///                         then no STL size to printer build envelope check is done. Although Insight will still fail silently.
        /// </summary>
        public bool CheckStlSize
        {
            get { return InteropHelper.GetInsightBool("checkStlSize"); }
            // Unlike most setters this writes through the global put, the same call the API
            // constructor uses to default this variable to true.
            set { InteropHelper.PutInsightStringGlobal("checkStlSize", value ? "true" : "false"); }
        }
        /// <summary>
        /// The printer's name. Dynamically created from the connex property files or the spdq.ini file. Used when writing CMB files to
        ///                         check the temperature profile and when calling spdq to create directories and names.
        /// </summary>
        public string CurrentPrinter
        {
            get { return InteropHelper.GetSpdqString("currentModeler"); }
            set
            {
                // currentModelerChanged contains forceInit(); 
                InteropHelper.PutSpdqString("currentModeler", value);
                // Writing the variable alone does not apply it; the follow-up command makes spdq
                // act on the new printer, so the two calls must stay in this order.
                InteropHelper.DoSpdqCommand("currentModelerChanged currentModeler value");
            }
        }
        /// <summary>
        /// Unit string associated with the Insight variable "defaultStlUnits".  When Insight.exe loads an STL, one of four unit types
        ///                         is assumed.  Two of the possibilities involve asking the user what their intention is.  This variable, by
        ///                         default, automatically defaults that answer.  It can also be set interactively as an easy way to reset or
        ///                         otherwise control that behavior.
        /// </summary>
        /// <example>English = 1, Metric = 2, Auto Detect = 0</example>
        public StlUnitStringTypes DefaultStlUnits
        {
            get { return EnumMapper<StlUnitStringTypes>.FromString(InteropHelper.GetInsightString("defaultStlUnits")); }
            set { InteropHelper.PutInsightString("defaultStlUnits", value.ToString()); }
        }
        /// <summary>
        /// If non-zero then Insight will execute the sected twice after slicing the model.
        /// </summary>
        public bool DoSectionAfterSlicing
        {
            get { return InteropHelper.GetInsightBool("doSectionAfterSlicing"); }
            set { InteropHelper.PutInsightString("doSectionAfterSlicing", value ? "true" : "false"); }
        }
        /// <summary>
        /// Gets the estimated total model volume in cubic inches. This is an estimate because it chances after each round of 3D Section
        ///                         activity.  If positive then a recent estimate is available for printing or other uses.  Being negative
        ///                         indicates an estimate is not available (undetermined).
        /// </summary>
        public double EstimatedModelVolume
        {
            get
            {
                // Negative values mean no estimate is available; an empty or non-numeric engine
                // string makes Convert throw.
                return Convert.ToDouble(InteropHelper.GetInsightString("mainMatlVolume"), CultureInfo.InvariantCulture);
            }
        }

        public double EstimatedSupportVolume
        {
            get
            {
                return Convert.ToDouble(InteropHelper.GetInsightString("altMatlVolume"), CultureInfo.InvariantCulture);
            }

        }

        public TimeSpan EstimatedTime
        {
            get
            {
                // The engine reports seconds, e.g. "5400" becomes 1 h 30 min.
                return TimeSpan.FromSeconds(Convert.ToDouble(InteropHelper.GetInsightString("estimatedTime"), CultureInfo.InvariantCulture));
            }
        }
        public string LastErrorMsg
        {
            get { return InteropHelper.GetInsightString("lastErrorMsg"); }
        }
        public string LastMessage
        {
            get { return InteropHelper.GetInsightString("lastMessage"); }
        }
        /// <summary>
        /// enum/short value of the printer type chosen.
        /// </summary>
        public PrinterTypes PrinterType
        {
            get
            {
                // Connex is never stored in Insight; it lives only in this instance flag, so the
                // getter must check it before reading modelerType.
                if (connexOverride) return PrinterTypes.Connex;
                return EnumMapper<PrinterTypes>.FromString(InteropHelper.GetInsightString("modelerType"));
            }
            set
            {
                // Setting Connex leaves modelerType and the def files untouched, so Insight keeps
                // the previous printer's settings.
                if (value == PrinterTypes.Connex)
                {
                    connexOverride = true;
                    return;
                }
                connexOverride = false;

                // Order matters: the type is written first, then def files are reread, then
                // support types are refreshed against the new type.
                InteropHelper.PutInsightString("modelerType", value.ToUnmString());
                // updates the def variables based upon printer type
                InteropHelper.RereadDefFiles();
                // updates the printer profile pull down menus
                InteropHelper.DoInsightCommand("updateSupportTypes");
            }
        }

        private bool connexOverride = false;

        /// <summary>
        /// A map of printers to their enum value.  Version dependent.
        /// </summary>
        public IDictionary<PrinterTypes, string> PrinterTypeList
        {
            get
            {
                return ModeLister<PrinterTypes>.GetVariableModes("modelerType");
            }
        }

        public ModelSizes ModelSize
        {
            get { return EnumMapper<ModelSizes>.FromString(InteropHelper.GetInsightString("modelSize")); }
        }
        /// <summary>
        /// The original size of the STL-defined model
        /// </summary>
        public Size3D OriginalStlSize
        {
            get { return new Size3D(InteropHelper.GetInsightString("originalStlSize")); }
        }
        /// <summary>
        /// Part interior style represents the speed and material utilization trade-off. UltraFast is minimal utilization, Solid is
        ///                         maximal utilization.
        /// </summary>
        /// <example>UltraFast = 0, Fast = 1, Solid = 2</example>
        public PartInteriorStyles PartInteriorStyle
        {
            get { return EnumMapper<PartInteriorStyles>.FromString(InteropHelper.GetInsightString("partInteriorStyle")); }
            set { InteropHelper.PutInsightString("partInteriorStyle", value.ToString()); }
        }

        /// <summary>
        /// Obtains the default part interior style for the current printer profile. The default value is dependent on the printer type within the
        /// printer profile.
        /// </summary>
        public PartInteriorStyles PartInteriorStyleDefault
        {
            get
            {
                // Connex has no Insight-side profile, so fixed values are returned instead of
                // querying the engine; the same pattern repeats in the slice height and support
                // members.
                if (PrinterType == PrinterTypes.Connex) return PartInteriorStyles.polyjet;
                string defInterior = InteropHelper.DoInsightCommand(string.Format("vardata {0} -default", "partInteriorStyle"));
                return EnumMapper<PartInteriorStyles>.FromString(defInterior);
            }
        }

        /// <summary>
        /// A map of possible values for the current printer. Version dependent.
        /// </summary>
        public IDictionary<PartInteriorStyles, string> PartInteriorStyleList
        {
            get
            {
                if (PrinterType == PrinterTypes.Connex)
                {
                    return new Dictionary<PartInteriorStyles, string>() { { PartInteriorStyles.polyjet, "polyjet" } };
                }
                else
                {
                    return ModeLister<PartInteriorStyles>.GetVariableModes("partInteriorStyle");
                }
            }
        }

        /// <summary>
        /// Acompanies an API call to pickup result strings from Insight and SpdQ that indicate a Progress String with potential user aggravating restart or
        ///                         abort options.  Doesn't apply to non-progress API calls.
        /// </summary>
        /// <example>Unknown = 0, Interrupted = 1, Failed = 2, OK = 3</example>
        public ProgressResultStates ProgressResult
        {
            get { return EnumMapper<ProgressResultStates>.FromString(InteropHelper.GetInsightString("progressResult")); }
        }
        /// <summary>
        /// Sets the cmb sliceheight to the value relative to inch units using global units context outside of this result set. Valid only for Ultra
        ///                         printers.
        /// </summary>
        [FloatPropertyValidator(0, false, 0.013f, true)]
        public float SliceHeight
        {
            get { return InteropHelper.GetInsightFloat("sliceHeight"); }
            set
            {
                // Allowed range is above 0 and at most 0.013; ValidateProp runs before the write
                // so a rejected value leaves the engine unchanged.
                ValidationMgr.ValidateProp(this, "SliceHeight", value);
                InteropHelper.PutInsightFloat( "sliceHeight", value);
                // Updates all def variables
                InteropHelper.RereadDefFiles();
            }
        }

        /// <summary>
        /// Obtains the default slice height for the current printer profile. The default value is dependent on the printer type within the printer profile
        /// </summary>
        [Obsolete("Don't use, due to bug (CR6817).  Use SliceHeight property instead")]
        public float SliceHeightDefault
        {
            get
            {
                // Fixed Connex slice height, matching the single entry in SliceHeightList.
                if (PrinterType == PrinterTypes.Connex) return 0.0006f;
                return InteropHelper.DoInsightCommandFloat(string.Format( "vardata {0} -default", "sliceHeight"));
            }
        }

        /// <summary>
        /// Gets the list of possible values slice heights for the current printer. The possible values list is dependent on the printer types within the printer profile.
        /// </summary>
        public ICollection<float> SliceHeightList
        {
            get
            {
                List<float> result = new List<float>();

                if (PrinterType == PrinterTypes.Connex)
                {
                    result.Add(0.0006f);
                    return result;
                }

                //A printer profile is required before this property can be filled in.
                string possibleValues = InteropHelper.DoInsightCommand(string.Format("getPossibleValuesList {0} length", "sliceHeight"));
                // Empty entries are dropped, so an empty reply yields an empty list; each token
                // must parse with the invariant culture or FormatException is thrown.
                string[] values = possibleValues.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                result = new List<float>();
                foreach (string value in values)
                {
                    result.Add(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
                }
                return result;
            }
        }

        /// <summary>
        /// Returns whether slices have been generated or not.
        /// </summary>
        public bool SlicesExist
        {
            get
            {
                return InteropHelper.DoInsightCommandBool("slicesExist");
            }
        }
        /// <summary>
        /// Returns the number of Auto Closed curves that were introduced when loading the STL file from third party software. Auto Closed,
        ///                         merged, and open isle information are provided during load time, and thus are appropriate to call after a
        ///                         new STL file is loaded, but don't have to be recalled after the STL file is loaded.
        /// </summary>
        public int StlAutoClosedCurves
        {
            get { return InteropHelper.GetInsightInt("stlAutoClose"); }
        }
        /// <summary>
        /// This is according to user specifications, not just things we found to be bad.  It's actually a sum of bad, very bad, and flipped.
        /// </summary>
        public int StlBadFacets
        {
            get { return InteropHelper.GetInsightInt("stlBadFacets"); }
        }
        /// <summary>
        /// This is according to user specifications, not just things we found to be bad.  It's actually a sum of bad, very bad, and flipped.
        /// </summary>
        public int StlBadFacetsOrient
        {
            // This reads stlVeryBadFacets, not an orientation-specific variable.
            get { return InteropHelper.GetInsightInt("stlVeryBadFacets"); }
        }
        public string StlComment
        {
            get { return InteropHelper.GetInsightString("stlComment"); }
        }
        /// <summary>
        /// Returns the number of facets after improving the quality of the facets (removing redundant and improper facets).
        /// </summary>
        public int StlFacetCount
        {
            get { return InteropHelper.GetInsightInt("stlFacetCount"); }
        }
        /// <summary>
        /// Returns the number of facets in the file before improving the quality of the facets (removing redundant and improper facets).
        /// </summary>
        public int StlFileFacetCount
        {
            get { return InteropHelper.GetInsightInt("stlFacets"); }
        }
        /// <summary>
        /// Returns the number of facets that have normals that point the wrong direction.
        /// </summary>
        public int StlFlippedNormals
        {
            get { return InteropHelper.GetInsightInt("stlFlipNormal"); }
        }

        public int StlFreeEdges
        {
            get { return InteropHelper.GetInsightInt("stlFreeEdges"); }
        }
        /// <summary>
        /// Returns the amount of memory Insight used on the last STL load.
        /// </summary>
        public float StlMemory
        {
            get { return InteropHelper.GetInsightFloat("stlMemory"); }
        }
        /// <summary>
        /// Returns the number of curves that were merged together throughout the STL file to cause the loaded geometry to be more polyhedral,
        ///                         watertight, and manifold in nature.
        /// </summary>
        public int StlMergedCurves
        {
            get { return InteropHelper.GetInsightInt("stlMerged"); }
        }
        /// <summary>
        /// Returns the number of open isles that were introduced from the STL file from third party software. Auto Closed, merged, and open isle
        ///                         information are provided during load time, and thus are appropriate to call after a new STL file is loaded, but
        ///                         don't have to be recalled after the STL file is loaded.
        /// </summary>
        public int StlOpenCurves
        {
            get { return InteropHelper.GetInsightInt("stlOpenIsle"); }
        }
        /// <summary>
        /// Returns the full path of the current STL file.
        /// </summary>
        public string StlPath
        {
            get { return InteropHelper.GetInsightString("stlPath"); }
        }
        /// <summary>
        /// Glues floats to the variable assigned to this property with preset validation rules.  Specifically Insight requires a positive,
        ///                         finite value (which is enforced by this property unless turned off in the validationmgr library).
        /// </summary>
        [FloatPropertyValidator(0, false, float.MaxValue, true)]
        public float StlScale
        {
            get { return InteropHelper.GetInsightFloat("stlScale"); }
            set
            {
                // Accepts only values above 0 up to float.MaxValue; zero, negatives and NaN are
                // rejected before reaching Insight.
                ValidationMgr.ValidateProp(this, "StlScale", value);
                InteropHelper.PutInsightFloat("stlScale", value);
            }
        }
        /// <summary>
        /// Returns the number of curves that self intersect between the STL slices. This is purely for information.
        /// </summary>
        public int StlSelfIntersectCurves
        {
            get { return InteropHelper.GetInsightInt("stlSelfIntersect"); }
        }
        /// <summary>
        /// The STL size after scale but before rounding to inches or millimeters.
        /// </summary>
        public Size3D StlSize
        {
            get { return new Size3D(InteropHelper.GetInsightString("stlSize")); }
        }
        /// <summary>
        /// Returns the number of curves that are so small that they are considered to be a point with respect to the slice number and spacing.
        /// </summary>
        public int StlSmallCurves
        {
            get { return InteropHelper.GetInsightInt("stlSmall"); }
        }
        /// <summary>
        /// Returns the number of edges in the STL file.
        /// </summary>
        public int StlUniqueEdges
        {
            get { return InteropHelper.GetInsightInt("stlUniqueEdges"); }
        }
        /// <summary>
        /// Returns the number of vertices in the STL file (typically vertices * 3 = number of facets for large models).
        /// </summary>
        public int StlUniqueVertices
        {
            get { return InteropHelper.GetInsightInt("stlUniqueVertices"); }
        }
        /// <summary>
        /// Unit string associated with the Insight variable "stlUnits".  The unit is associated with how the original STL was created:
        ///                         either english inches or metric millimeters.  This is mostly for informational purposes.  However setting
        ///                         the unit string programatically does result in the scale being converted.
        /// </summary>
        /// <example>English = 1, Metric = 2, Auto Detect = 0</example>
        public StlUnitStringTypes StlUnits
        {
            get { return EnumMapper<StlUnitStringTypes>.FromString(InteropHelper.GetInsightString("stlUnits")); }
            set 
            {
                // Note an inherent difference between set and get.  On set, the StlUnitStringTypes.AutoDetect enum is *not a valid value*.
                InteropHelper.PutInsightString("stlUnits", value.ToString());
            }
        }

        /// <summary>
        /// A map of StlUnitStringy type to its enum value.  Version dependent.
        /// </summary>
        public IDictionary<StlUnitStringTypes, string> StlUnitsList
        {
            get
            {
                return ModeLister<StlUnitStringTypes>.GetVariableModes("stlUnits");
            }
        }

        /// <summary>
        /// Returns whether the STL file uses normals in the file or not.
        /// </summary>
        public bool StlUseNormals
        {
            get
            {
                return InteropHelper.GetInsightBool("stlUseNormals");
            }
        }

        /// <summary>
        /// Returns whether supports have been generated or not.
        /// </summary>
        public bool SupportsExist
        {
            get
            {
                return InteropHelper.DoInsightCommandBool("supportsExist");
            }
        }
        /// <summary>
        /// The enum value of the Support fill type.
        /// </summary>
        public SupportTypes SupportType
        {
            get { return EnumMapper<SupportTypes>.FromString(InteropHelper.GetInsightString("supportType")); }
            set
            {
                // Development Note:
                // Deciding to purposely leave out validation against our static lists here, since it may be possible to make the user
                // value (e.g. thick support fill type) default to something versus return an error.
                // The preferred method to creating Ultra slices is:
                //   Set PrinterType
                //   Set PartInteriorStyle
                //   Call UpdatePrinterTypeSpecific method
                //   Set SupportType
                //   Set SliceHeight
                //   Call Rsection method
                // If the reset section methods are needed earlier they can always be custom implemented too, since they're simply
                // multiple property reads and writes along with calls to DoInsightCommand.

                InteropHelper.PutInsightString("supportType", value.ToString());
            }
        }

        /// <summary>
        /// Obtains the default support type for the current printer profile. The default value is dependent on the printer type within the printer
        /// profile.
        /// </summary>
        public SupportTypes SupportTypeDefault
        {
            get
            {
                if (PrinterType == PrinterTypes.Connex) return SupportTypes.fullcure;
                string defSupport = 
                    InteropHelper.DoInsightCommand(
                        string.Format("vardata {0} -default", "supportType"));
                return EnumMapper<SupportTypes>.FromString(defSupport);
            }
        }

        /// <summary>
        /// A map of printers to their enum value.  Version dependent.
        /// </summary>
        public IDictionary<SupportTypes, string> SupportTypeList
        {
            get
            {
                if (PrinterType == PrinterTypes.Connex) return new Dictionary<SupportTypes, string>() { { SupportTypes.fullcure, "fullcure" } };
                return ModeLister<SupportTypes>.GetVariableModes("supportType");
            }
        }

        /// <summary>
        /// Returns whether toolpaths have been generated or not.
        /// </summary>
        public bool ToolpathsExist
        {
            get { return InteropHelper.DoInsightCommandBool("toolpathsExist"); }
        }

        public string UserName
        {
            get { return InteropHelper.GetInsightString("userName"); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears last error
        /// </summary>
        public void ClearLastError()
        {
            // Both engines keep their own copies of these messages, so all four must be cleared
            // for a full reset.
            InteropHelper.PutInsightString("lastErrorMsg", "");
            InteropHelper.PutSpdqString("lastErrorMsg", "");
            InteropHelper.PutInsightString("unmHiddenCmdErrMsg", "");
            InteropHelper.PutSpdqString("unmHiddenCmdErrMsg", "");
        }
        /// <summary>
        /// Manually clears the "interrupt" variable in spdq.ini and sets the next insight send actions result to "ok" (overriding errors, interrupts, selfTests, etc)
        /// </summary>
        public void ClearInterrupts()
        {
            // always clear the interrupt before start a job so there isn't any carryover
            InteropHelper.DoSpdqCommand("resetInterrupt");
            // Forces the next progress result to "ok" so a prior failure or interrupt is not
            // reported by the next job.
            InteropHelper.DoInsightCommand(string.Format("set {0} {1}", "progressResult", "ok"));
        }


        public BuildEnvelope GetBuildEnvelope(PrinterTypes printerType)
        {
            PrinterTypes saveType = PrinterType;
            // Switching type rereads def files and refreshes support types, so every branch must
            // restore saveType before returning; an exception thrown below leaves the requested
            // type selected.
            PrinterType = printerType;
            if (printerType == PrinterTypes.Connex)
            {
                PrinterType = saveType;
                // Connex dimensions are fixed here with zero gutters, since Insight holds no
                // profile for it.
                return new BuildEnvelope(19.3, 15.4, 7.9, 0d, 0d);
            }
            else
            {
                // express the system name in a way that Insight expects.
                string resultStr = InteropHelper.DoInsightCommand(string.Format("set {0}:envelope", printerType.ToUnmString()));
                // The envelope reply must contain at least three space-separated numbers; fewer
                // throws IndexOutOfRangeException after the printer type has already been changed.
                string[] envelopeValues = resultStr.Trim().Split(' ');
                //get the platform heights
                string gutter_x_str = InteropHelper.DoInsightCommand(string.Format("set {0}:packGutterX", printerType.ToUnmString()));
                string gutter_y_str = InteropHelper.DoInsightCommand(string.Format("set {0}:packGutterY", printerType.ToUnmString()));
                // restore and dump cache
                PrinterType = saveType;
                return new BuildEnvelope(
                    double.Parse(envelopeValues[0], CultureInfo.InvariantCulture),
                    double.Parse(envelopeValues[1], CultureInfo.InvariantCulture),
                    double.Parse(envelopeValues[2], CultureInfo.InvariantCulture),
                    double.Parse(gutter_x_str, CultureInfo.InvariantCulture),
                    double.Parse(gutter_y_str, CultureInfo.InvariantCulture));
            }
        }
        #endregion
    }
}
