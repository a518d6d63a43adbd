namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Digits of a double-range (stitching) <see cref="TypeMixtureAnalysis"/> code such as 2211,
    /// read with ToolValidation.ParseCategoryFromEnumValue (position 1 is the most significant digit)
    /// </summary>
    public static class MixtureIdentification
    {
        /// <summary>
        /// Position of each procedure setting within the code
        /// </summary>
        public enum CodeProcedure
        {
            /// <summary>How the two ranges are combined</summary>
            Between_Ranges = 2,

            /// <summary>Which criterion controls the stitched collection</summary>
            Stitching_criteria = 3,

            /// <summary>Whether components found in one range only are kept</summary>
            Stitching_case = 4
        }

        /// <summary>
        /// Digit at <see cref="CodeProcedure.Between_Ranges"/>
        /// </summary>
        public enum CodeBetweenRangesStitching
        {
            /// <summary>Both ranges are analysed, compared and stitched (all 22xx codes)</summary>
            Compare_and_Stitch = 2
        }

        /// <summary>
        /// Digit at <see cref="CodeProcedure.Stitching_criteria"/>
        /// </summary>
        public enum CodeStitchingCriteria
        {
            /// <summary>No control: everything is kept (220x)</summary>
            None = 0,

            /// <summary>Collection control by the minor components (221x)</summary>
            MinorComponents = 1
        }

        /// <summary>
        /// Digit at <see cref="CodeProcedure.Stitching_case"/>
        /// </summary>
        public enum CodeStitchingCase
        {
            /// <summary>Only components found in both ranges are kept (xxx0)</summary>
            MatchMixtures = 0
        }
    }
}
