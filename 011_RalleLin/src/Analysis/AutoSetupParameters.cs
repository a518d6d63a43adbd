namespace RalleLin.Analysis
{
    /// <summary>
    /// Contains additional data that LXAutoSetup may use in its decision making.
    /// </summary>
    public class AutoSetupParameters
    {
        /// <summary>
        /// A null range means no displayed range is known.
        /// </summary>
        public AutoSetupParameters(DisplayRange? displayRange)
        {
            DisplayedRange = displayRange;
        }

        public DisplayRange? DisplayedRange { get; private set; }
    }
}
