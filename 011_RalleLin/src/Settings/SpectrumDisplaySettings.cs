using System.Globalization;
using System.Xml.Linq;
using System.Drawing;
using RalleLin.XML;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// Settings related to a spectrum display operation.  Mostly, this is based on the DisplaySettings class.
    /// </para>
    /// </summary>
    public class SpectrumDisplaySettings : DisplaySettings
    {
        #region Settings-relevant Public Members
        public AxisScaling YAxisScaling { get; set; }
        public AxisPowerMode YAxisPowerMode { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public SpectrumDisplaySettings()
        {
            // Air wavelength in nanometers is the default x-axis for spectra.
            _xAxisUnit = new NanometersAir();
            PrimaryYAxisUnit = new Counts();
            SecondaryYAxisUnit = new Counts();
            FullDisplayArea = new RectangleF(0.0f, 0.0f, 10.0f, 10.0f);
            YAxisPowerMode = AxisPowerMode.AbsolutePower;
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
        public override Unit XAxisUnit
        {
            get => _xAxisUnit;
            // Unlike the other display settings, this view lets callers change the x-axis unit.
            set => _xAxisUnit = value;
        }

        public RalleLin.DisplaySettings Settings()
        {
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
            SpectrumDisplaySettings returnMe = new SpectrumDisplaySettings();
            returnMe.SetTo(this);
            // The power mode and scaling sit outside the base SetTo, so they are copied
            // explicitly.
            returnMe.YAxisPowerMode = YAxisPowerMode;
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
        public override string SerializedName() => "spec_DisplaySettings";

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

            // The power mode is stored as its enum number with the invariant culture. Reordering
            // AxisPowerMode would change what saved files mean.
            XElement axisPowerMode = new XElement("yAxisPowerMode", ((int)YAxisPowerMode).ToString(System.Globalization.CultureInfo.InvariantCulture));
            LabelAsDisplaySetting(ref axisPowerMode);

            XElement axisScaling = new XElement("yAxisScaling", (YAxisScaling == AxisScaling.Linear) ? "Linear" : "Log");
            LabelAsDisplaySetting(ref axisScaling);
            // The zoom area is included under "spec_ZoomArea" only when serializeZoomArea is set.
            if (serializeZoomArea)
            {
                XElement zoomArea = new XElement("spec_ZoomArea",
                    new XElement("XMin",
                         ZoomArea.Left.ToString(CultureInfo.InvariantCulture)),
                     new XElement("XMax",
                         ZoomArea.Right.ToString(CultureInfo.InvariantCulture)),
                     new XElement("YMin",
                         ZoomArea.Top.ToString(CultureInfo.InvariantCulture)),
                     new XElement("YMax",
                         ZoomArea.Bottom.ToString(CultureInfo.InvariantCulture)));
                LabelAsDisplaySetting(ref zoomArea);

                // Both return paths must list the same elements. A new setting has to be added to
                // each.
                return new XElement(SerializedName(), xAxisUnit, yAxisUnit, y2AxisUnit, axisScaling, axisPowerMode, zoomArea);
            }

            return new XElement(SerializedName(), xAxisUnit, yAxisUnit, y2AxisUnit, axisScaling, axisPowerMode);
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
                int axisPowerMode = 0;
                AxisScaling axisScaling = AxisScaling.Linear;

                // Each property is assigned only on a successful read, so missing elements keep
                // the current values.
                if (xhookup.TryGetInt32Element("yAxisPowerMode", out axisPowerMode))
                {
                    YAxisPowerMode = (AxisPowerMode)axisPowerMode;
                }

                if (xhookup.TryGetAxisScalingElement("yAxisScaling", out axisScaling))
                {
                    YAxisScaling = axisScaling;
                }
            }
        }
        #endregion

    }
}
