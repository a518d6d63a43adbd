namespace RalleLin
{
    /// <summary>
    /// Class which contains all display settings
    /// </summary>
    public class DisplaySettings
    {
        // Private variables
        private Unit xAxisUnit;
        /// <summary>
        /// Only the constructor taking an ElectricCurrentMode sets electricCurrentMode; the other
        /// two constructors leave it at the enum's default value, and no property exposes it.
        /// </summary>
        private AxisScaling yAxisScaling;
        private AxisPowerMode yAxisPowerMode;

        /// <summary>
        /// Held with the axis settings but read nowhere in this class.
        /// </summary>
        private ElectricCurrentMode electricCurrentMode;

        /// <summary>
        /// Constructor of DisplaySettings class.
        /// Initializing all values since it's a required parameter.
        /// </summary>
        /// <param name="horizontalUnit">x-axis unit</param>
        /// <param name="verticalScaling">y-axis scaling</param>
        /// <param name="verticalMode">y-axis mode</param>
        public DisplaySettings(Unit horizontalUnit, AxisScaling verticalScaling, AxisPowerMode verticalMode)
        {
            xAxisUnit = horizontalUnit;
            yAxisScaling = verticalScaling;
            yAxisPowerMode = verticalMode;
        }


        /// <summary>
        /// Constructor of DisplaySettings class.
        /// Initializing all values since it's a required parameter.
        /// </summary>
        /// <param name="horizontalUnit">x-axis unit</param>
        /// <param name="verticalUnit">y-axis unit</param>
        public DisplaySettings(Unit horizontalUnit, Unit verticalUnit)
        {
            xAxisUnit = horizontalUnit;
            // Linear y units give linear scaling; every other unit falls back to logarithmic
            // scaling.
            yAxisScaling = verticalUnit.IsLinear() ? AxisScaling.Linear : AxisScaling.Log;

            // A normalized y unit means power per x interval, so it maps to power density; any
            // other unit maps to absolute power.
            if (verticalUnit.IsNormalized())
            {
                yAxisPowerMode = AxisPowerMode.PowerDensity;
            }
            else
            {
                // This goes through the property setter, which only assigns the field, so it
                // matches the direct field write used in the other branch.
                YAxisPowerMode = AxisPowerMode.AbsolutePower;
            }
        }

        /// <summary>
        /// Constructor of DisplaySettings class.
        /// Initializing all values since it's a required parameter.
        /// </summary>
        /// <param name="horizontalUnit">x-axis unit</param>
        /// <param name="verticalScaling">y-axis scaling</param>
        /// <param name="verticalMode">y-axis mode</param>
        /// <param name="electricCurMode">electric current mode</param>
        public DisplaySettings(Unit horizontalUnit, AxisScaling verticalScaling, AxisPowerMode verticalMode, ElectricCurrentMode electricCurMode)
        {
            xAxisUnit = horizontalUnit;
            yAxisScaling = verticalScaling;
            yAxisPowerMode = verticalMode;
            electricCurrentMode = electricCurMode;
        }

        /// <summary>
        /// x-axis unit
        /// </summary>
        public Unit XAxisUnit
        {
            get
            {
                return xAxisUnit;
            }
            set
            {
                xAxisUnit = value;
            }
        }

        /// <summary>
        /// y-axis scaling
        /// </summary>
        public AxisScaling YAxisScaling
        {
            get
            {
                return yAxisScaling;
            }
            set
            {
                yAxisScaling = value;
            }
        }

        /// <summary>
        /// y-axis mode
        /// </summary>
        public AxisPowerMode YAxisPowerMode
        {
            get
            {
                return yAxisPowerMode;
            }
            set
            {
                yAxisPowerMode = value;
            }
        }

    }
}
