/*
 * Declares the engine's variables as properties; those with only a getter report engine state and
 * cannot be set through this interface. JobProcessor sets the printer type, slice height, support
 * type, part interior and default STL units once before a run, so every job in that run uses them.
 * It reads the estimates after each toolpath step.
 */
using System;
using System.Collections.Generic;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// The engine variables a caller reads and writes.
    /// </summary>
    public interface IInsightVars
    {
        void ClearLastError();
        /// <summary>
        /// Called at the start of each JobProcessor run, before any variable is set.
        /// </summary>
        void ClearInterrupts();
        /// <summary>
        /// Takes the printer type as an argument rather than reading PrinterType; JobProcessor
        /// reads the width, depth, height and gutters from the result for the history record.
        /// </summary>
        BuildEnvelope GetBuildEnvelope(PrinterTypes printerType);
        bool AutoCenterToolpath { get; set; }
        bool AutoMinWall { get; set; }
        bool AutoSilentStlUnits { get; }
        bool CheckStlSize { get; set; }
        string CurrentPrinter { get; set; }
        StlUnitStringTypes DefaultStlUnits { get; set; }
        bool DoSectionAfterSlicing { get; set; }
        double EstimatedModelVolume { get; }
        double EstimatedSupportVolume { get; }
        /// <summary>
        /// Read after the toolpath step, together with the two volume estimates, and stored per
        /// job.
        /// </summary>
        TimeSpan EstimatedTime { get; }
        string LastErrorMsg { get; }
        string LastMessage { get; }
        PrinterTypes PrinterType { get; set; }
        IDictionary<PrinterTypes, string> PrinterTypeList { get; }
        ModelSizes ModelSize { get; }
        Size3D OriginalStlSize { get; }
        PartInteriorStyles PartInteriorStyle { get; set; }
        PartInteriorStyles PartInteriorStyleDefault { get; }
        IDictionary<PartInteriorStyles, string> PartInteriorStyleList { get; }
        ProgressResultStates ProgressResult { get; }
        float SliceHeight { get; set; }
        float SliceHeightDefault { get; }
        ICollection<float> SliceHeightList { get; }
        bool SlicesExist { get; }
        int StlAutoClosedCurves { get; }
        int StlBadFacets { get; }
        int StlBadFacetsOrient { get; }
        string StlComment { get; }
        int StlFacetCount { get; }
        int StlFileFacetCount { get; }
        int StlFlippedNormals { get; }
        int StlFreeEdges { get; }
        float StlMemory { get; }
        int StlMergedCurves { get; }
        int StlOpenCurves { get; }
        string StlPath { get; }
        float StlScale { get; set; }
        int StlSelfIntersectCurves { get; }
        Size3D StlSize { get; }
        int StlSmallCurves { get; }
        int StlUniqueEdges { get; }
        int StlUniqueVertices { get; }
        StlUnitStringTypes StlUnits { get; set; }
        IDictionary<StlUnitStringTypes, string> StlUnitsList { get; }
        bool StlUseNormals { get; }
        bool SupportsExist { get; }
        SupportTypes SupportType { get; set; }
        SupportTypes SupportTypeDefault { get; }
        IDictionary<SupportTypes, string> SupportTypeList { get; }
        bool ToolpathsExist { get; }
        string UserName { get; }
    }
}
