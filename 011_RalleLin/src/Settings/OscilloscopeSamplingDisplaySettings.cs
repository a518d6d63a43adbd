using System.Drawing;
using System.Xml.Linq;
using System.Globalization;
using RalleLin.XML;

namespace RalleLin.Settings
{
    /// <summary>
    /// Settings object for use when plotting a time-series style plot.
    /// </summary>
    public class OscilloscopeSamplingDisplaySettings : DisplaySettings
    {
        #region Settings-Relevant Public Members
        public AxisScaling YAxisScaling { get; set; }
        public AxisPowerMode YAxisPowerMode { get; set; }
        public ElectricCurrentMode ElectricCurrentMode { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public OscilloscopeSamplingDisplaySettings()
        {
            // The oscilloscope view defaults to a time axis, counts on the primary y-axis and
            // percent on the secondary y-axis.
            _xAxisUnit = new Second();
            PrimaryYAxisUnit = new Counts();
            SecondaryYAxisUnit = new Percent();
            FullDisplayArea = new RectangleF(0.0f, 0.0f, 10.0f, 10.0f);
            YAxisPowerMode = AxisPowerMode.AbsolutePower;
            YAxisScaling = AxisScaling.Linear;
            ElectricCurrentMode = ElectricCurrentMode.AC;
        }

        /// <summary>
        /// The unit value that should be used to display the x-axis of
        /// data plotted with these settings.
        /// </summary>
        /// <remarks>
        /// This is overridden from the generic DisplaySettings class because
        /// different plotting settings for different graphs require different
        /// units for their range on the x-axis.
        /// </remarks>
        public override RalleLin.Unit XAxisUnit
        {
            // Assignments to this property are ignored, so the x-axis unit always stays seconds.
            get => _xAxisUnit;
            set { }
        }


        public RalleLin.DisplaySettings Settings()
        {
            // Unlike the interferogram views, the scaling and power mode passed on here are the
            // user-set values.
            return new RalleLin.DisplaySettings(_xAxisUnit, YAxisScaling, YAxisPowerMode);
        }

        /// <summary>
        /// <para>
        /// Generic functionality to make sure that something replicates itself through whatever automated
        /// system makes use of this function.  The Settings system will use this to provide internal
        /// copies when values need to be recorded for restoration points.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            OscilloscopeSamplingDisplaySettings returnMe = new OscilloscopeSamplingDisplaySettings();
            returnMe._xAxisUnit = new Second();
            returnMe.PrimaryYAxisUnit = new Counts();
            returnMe.SecondaryYAxisUnit = new Percent();
            returnMe.SetTo(this);

            // These three properties are not covered by the base SetTo, so each one is copied
            // explicitly.
            returnMe.YAxisPowerMode = YAxisPowerMode;
            returnMe.YAxisScaling = YAxisScaling;
            returnMe.ElectricCurrentMode = ElectricCurrentMode;

            return returnMe;
        }

        /// <summary>
        /// <para>
        /// A generic function that allows this object to hand out the name it wishes to be serialized
        /// under.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override string SerializedName() => "osc_DisplaySettings";

        /// <summary>
        /// <para>
        /// Allows reflected and reconfigured copies of this data to be regurgitated as structured data via
        /// the XML mechanism of choice.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override XElement Serialize()
        {
            XElement effectiveXUnit = new XElement("xAxisUnit", _xAxisUnit.ToInt());
            LabelAsDisplaySetting(ref effectiveXUnit);

            XElement effectiveY1Unit = new XElement("yAxisUnit", PrimaryYAxisUnit.ToInt());
            LabelAsDisplaySetting(ref effectiveY1Unit);

            XElement effectiveY2Unit = new XElement("y2AxisUnit", SecondaryYAxisUnit.ToInt());
            LabelAsDisplaySetting(ref effectiveY2Unit);

            // The power mode is stored as its enum number, while the scaling is stored as the text
            // "Linear" or "Log".
            XElement axisPowerMode = new XElement("yAxisPowerMode", ((int)YAxisPowerMode).ToString(System.Globalization.CultureInfo.InvariantCulture));
            LabelAsDisplaySetting(ref axisPowerMode);

            // The current mode is written via its enum name.
            XElement electricCurrentMode = new XElement("electricCurrentMode", ElectricCurrentMode);
            LabelAsDisplaySetting(ref electricCurrentMode);

            // Any scaling other than Linear is saved as "Log".
            XElement axisScaling = new XElement("yAxisScaling", (YAxisScaling == AxisScaling.Linear) ? "Linear" : "Log");
            LabelAsDisplaySetting(ref axisScaling);

            // The zoom rectangle is written only when the base flag asks for it, and then under
            // the element name "osc_ZoomArea".
            if (serializeZoomArea)
            {
                XElement zoomArea = new XElement("osc_ZoomArea",
                new XElement("XMin",
                     ZoomArea.Left.ToString(CultureInfo.InvariantCulture)),
                 new XElement("XMax",
                     ZoomArea.Right.ToString(CultureInfo.InvariantCulture)),
                 new XElement("YMin",
                     ZoomArea.Top.ToString(CultureInfo.InvariantCulture)),
                 new XElement("YMax",
                     ZoomArea.Bottom.ToString(CultureInfo.InvariantCulture)));
                LabelAsDisplaySetting(ref zoomArea);

                // Two return paths build the same element list. A new element must be added to
                // both of them.
                return new XElement(SerializedName(), effectiveXUnit, effectiveY1Unit, effectiveY2Unit, axisScaling, axisPowerMode, electricCurrentMode, zoomArea);
            }

            return new XElement(SerializedName(), effectiveXUnit, effectiveY1Unit, effectiveY2Unit, axisScaling, axisPowerMode, electricCurrentMode);
        }

        /// <summary>
        /// <para>
        /// Allows reenactments of previously-serialized versions of this kind of data by pointing at 
        /// existing XML data that is, in fact, 'readable' by the system.
        /// </para>
        /// </summary>
        /// <param name="serialization"></param>
        public override void DeSerialize(XElement serialization)
        {
            if (serialization != null)
            {
                base.DeSerialize(serialization);
                XElementParser xhookup = new XElementParser(serialization);
                // The locals give the out calls a destination. The properties change only when the
                // matching element parses.
                int axisPowerMode = 0;

                AxisScaling axisScaling = AxisScaling.Linear;
                ElectricCurrentMode electricCurrentMode = ElectricCurrentMode.AC;

                if (xhookup.TryGetInt32Element("yAxisPowerMode", out axisPowerMode))
                {
                    YAxisPowerMode = (AxisPowerMode)axisPowerMode;
                }
                if (xhookup.TryGetAxisScalingElement("yAxisScaling", out axisScaling))
                {
                    YAxisScaling = axisScaling;
                }
                if (xhookup.TryGetElectricCurrentModeElement("electricCurrentMode", out electricCurrentMode))
                {
                    ElectricCurrentMode = electricCurrentMode;
                }
            }
        }
        #endregion
    }

}
