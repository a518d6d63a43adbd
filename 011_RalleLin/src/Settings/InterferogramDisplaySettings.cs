using System.Xml.Linq;
using System.Drawing;
using System.Globalization;
using RalleLin.XML;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// Settings related to an interferogram display operation.  Mostly, this is based on the 
    /// DisplaySettings class.
    /// </para>
    /// </summary>
    public class InterferogramDisplaySettings : DisplaySettings
    {
        /// <summary>
        /// Whether or not the interferogram is in a percent-based value on its y-axis.
        /// </summary>
        public bool scaleInterferogramToPercent;

        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public InterferogramDisplaySettings()
        {
            // The interferogram view plots against centimeters and counts by default.
            _xAxisUnit = new Centimeter();
            PrimaryYAxisUnit = new Counts();
            SecondaryYAxisUnit = new Counts();
            FullDisplayArea = new RectangleF(0.0f, 0.0f, 10.0f, 10.0f);
            // The percent scaling flag is on by default.
            scaleInterferogramToPercent = true;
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
            // The setter ignores assignments, so the x-axis unit stays the one chosen in the
            // constructor.
            get => _xAxisUnit;
            set { }
        }

        public RalleLin.DisplaySettings Settings()
        {
            // Scaling and power mode are fixed to linear and absolute for this view; there are no
            // fields for them here.
            return new RalleLin.DisplaySettings(_xAxisUnit, AxisScaling.Linear, AxisPowerMode.AbsolutePower);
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
            InterferogramDisplaySettings returnMe = new InterferogramDisplaySettings();
            returnMe.SetTo(this);
            // The percent flag belongs to this subclass, so it is copied separately after the base
            // fields.
            returnMe.scaleInterferogramToPercent = scaleInterferogramToPercent;

            return returnMe;
        }

        /// <summary>
        /// <para>
        /// A generic function that allows this object to hand out the name it wishes to be serialized
        /// under.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override string SerializedName() => "int_DisplaySettings";

        /// <summary>
        /// <para>
        /// Allows reflected and reconfigured copies of this data to be regurgitated as structured data via
        /// the XML mechanism of choice.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override XElement Serialize()
        {
            // Each unit is stored as its integer code and tagged by LabelAsDisplaySetting before
            // it is added.
            XElement x_unit = new XElement("xAxisUnit", _xAxisUnit.ToInt());
            LabelAsDisplaySetting(ref x_unit);

            XElement y_unit = new XElement("yAxisUnit", PrimaryYAxisUnit.ToInt());
            LabelAsDisplaySetting(ref y_unit);

            XElement y2_unit = new XElement("y2AxisUnit", SecondaryYAxisUnit.ToInt());
            LabelAsDisplaySetting(ref y2_unit);


            // The flag is written with the invariant culture, as "True" or "False".
            XElement percent_flag = new XElement("InterferogramInPercent", scaleInterferogramToPercent.ToString(CultureInfo.InvariantCulture));
            LabelAsDisplaySetting(ref percent_flag);

            return new XElement(SerializedName(), x_unit, y_unit, y2_unit, percent_flag);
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
                // The base class reads the shared display fields first. This method then adds its
                // own flag.
                base.DeSerialize(serialization);
                XElementParser xhookup = new XElementParser(serialization);

                _ = xhookup.TryGetBooleanElement("InterferogramInPercent", out scaleInterferogramToPercent);
            }
        }
        #endregion
    }
}
