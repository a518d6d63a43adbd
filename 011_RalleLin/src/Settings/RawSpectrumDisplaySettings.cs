using System.Globalization;
using System.Xml.Linq;
using RalleLin.XML;
using System.Drawing;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// Settings related to a raw spectrum display operation.  Mostly this is based on the 
    /// DisplaySettings class.
    /// </para>
    /// </summary>
    public class RawSpectrumDisplaySettings : DisplaySettings
    {
        #region Settings-relevant public members
        public AxisScaling YAxisScaling { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public RawSpectrumDisplaySettings()
        {
            // The raw spectrum view defaults to a frequency axis with counts on both y-axes.
            _xAxisUnit = new Hertz();
            PrimaryYAxisUnit = new Counts();
            SecondaryYAxisUnit = new Counts();
            FullDisplayArea = new RectangleF(0.0f, 0.0f, 10.0f, 10.0f);
            YAxisScaling = AxisScaling.Linear;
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
            // Assignments are ignored, so the x-axis unit always stays hertz.
            get => _xAxisUnit;
            set { }
        }


        public RalleLin.DisplaySettings Settings()
        {
            // Only the scaling can vary here; the power mode is always absolute.
            return new RalleLin.DisplaySettings(_xAxisUnit, YAxisScaling, AxisPowerMode.AbsolutePower);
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
            RawSpectrumDisplaySettings returnMe = new RawSpectrumDisplaySettings();
            returnMe._xAxisUnit = new Hertz();
            returnMe.PrimaryYAxisUnit = new Counts();
            returnMe.SecondaryYAxisUnit = new Counts();

            returnMe.SetTo(this);

            // YAxisScaling is not part of the base SetTo, so it is copied here.
            returnMe.YAxisScaling = YAxisScaling;

            return returnMe;
        }

        /// <summary>
        /// <para>
        /// A generic function that allows this object to hand out the name it wishes to be serialized
        /// under.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override string SerializedName() => "rawSpec_DisplaySettings";

        /// <summary>
        /// <para>
        /// Allows reflected and reconfigured copies of this data to be regurgitated as structured data via
        /// the XML mechanism of choice.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override XElement Serialize()
        {
            XElement xAxisUnit = new XElement("xAxisUnit", _xAxisUnit.ToInt());
            LabelAsDisplaySetting(ref xAxisUnit);
            XElement yAxisUnit = new XElement("yAxisUnit", PrimaryYAxisUnit.ToInt());
            LabelAsDisplaySetting(ref yAxisUnit);
            XElement y2AxisUnit = new XElement("y2AxisUnit", SecondaryYAxisUnit.ToInt());
            LabelAsDisplaySetting(ref y2AxisUnit);
            // Any scaling other than Linear is stored as "Log".
            XElement axisScaling = new XElement("yAxisScaling", (YAxisScaling == AxisScaling.Linear) ? "Linear" : "Log");
            LabelAsDisplaySetting(ref axisScaling);
            // The zoom area is written under "rawSpec_ZoomArea" only when serializeZoomArea is
            // set.
            if (serializeZoomArea)
            {
                XElement zoomArea = new XElement("rawSpec_ZoomArea",
                    new XElement("XMin",
                         ZoomArea.Left.ToString(CultureInfo.InvariantCulture)),
                     new XElement("XMax",
                         ZoomArea.Right.ToString(CultureInfo.InvariantCulture)),
                     new XElement("YMin",
                         ZoomArea.Top.ToString(CultureInfo.InvariantCulture)),
                     new XElement("YMax",
                         ZoomArea.Bottom.ToString(CultureInfo.InvariantCulture)));
                LabelAsDisplaySetting(ref zoomArea);

                return new XElement(SerializedName(), xAxisUnit, yAxisUnit, y2AxisUnit, axisScaling, zoomArea);
            }

            return new XElement(SerializedName(), xAxisUnit, yAxisUnit, y2AxisUnit, axisScaling);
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

                AxisScaling axisScaling = AxisScaling.Linear;
                // The scaling changes only when the element parses. Otherwise the current value
                // stays.
                if (xhookup.TryGetAxisScalingElement("yAxisScaling", out axisScaling))
                {
                    YAxisScaling = axisScaling;
                }
            }
        }
        #endregion
    }
}
