using GartaDex.GlobalResources;
namespace Telnedex
{
    /// <summary>
    /// Extension methods for the JobOperations enum.
    /// </summary>
    public static class JobOperationsExtensions
    {
        /// <summary>
        /// Maps a JobOperations enum to a localized string.
        /// </summary>
        static System.Collections.Generic.Dictionary<JobOperations, string> operStringLookup =
            new System.Collections.Generic.Dictionary<JobOperations, string>()
        {
            { JobOperations.DetectSupportBottom, Resources.Enum_JobOp_DetSuppBott },
            { JobOperations.FindInteriorArea, Resources.Enum_JobOp_FindInt },
            { JobOperations.GenerateSupports, Resources.Enum_JobOp_SuppGen },
            { JobOperations.GenerateToolpaths, Resources.Enum_JobOp_ToolpathGen },
            { JobOperations.MergeSTLs, Resources.Enum_JobOp_MergeSTLs },
            { JobOperations.SaveCMBFile, Resources.Enum_JobOp_SaveCMB },
            { JobOperations.SendCMB, Resources.Enum_JobOp_SendCMB },
            { JobOperations.Slice, Resources.Enum_JobOp_Slicing },
            { JobOperations.UNKNOWN, "Unknown" },
        };

        /// <summary>
        /// Mapping of the JobOperations enum to strings about what kind of error the operation
        /// was running.
        /// </summary>
        static System.Collections.Generic.Dictionary<JobOperations, string> errorDuringOperation =
            new System.Collections.Generic.Dictionary<JobOperations, string>()
        {
            { JobOperations.DetectSupportBottom, Resources.Enum_JobOp_DetSuppBott_Error },
            { JobOperations.FindInteriorArea, Resources.Enum_JobOp_FindInt_Error},
            { JobOperations.GenerateSupports, Resources.Enum_JobOp_SuppGen_Error },
            { JobOperations.GenerateToolpaths, Resources.Enum_JobOp_ToolpathGen_Error },
            { JobOperations.MergeSTLs, Resources.Enum_JobOp_MergeSTLs_Error },
            { JobOperations.SaveCMBFile, Resources.Enum_JobOp_SaveCMB_Error },
            { JobOperations.SendCMB, Resources.Enum_JobOp_SendCMB_Error },
            { JobOperations.Slice, Resources.Enum_JobOp_Slicing_Error },
            { JobOperations.UNKNOWN, "Error." },
        };

        /// <summary>
        /// Method form of the operStringLookup table.
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public static string ToLocalizedString(this JobOperations operation)
        {
            try
            {
                // Unmapped operations come back as "??Name??" instead of throwing.
                return operStringLookup[operation];
            }
            catch
            {
                return string.Format("??{0}??", operation.ToString());
            }
        }

        /// <summary>
        /// Method form of the errorDuringOperation table.
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public static string ToLocalizedErrorString(this JobOperations operation)
        {
            try
            {
                return errorDuringOperation[operation];
            }
            catch
            {
                return string.Format("??{0}??", operation.ToString());
            }
        }
    }
}
