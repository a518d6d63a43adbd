using System.Globalization;
using System.Xml.Linq;
using RalleLin.XML;
using System.Drawing;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// Settings related to a raw interferogram display operation.  Mostly this is based on the 
    /// DisplaySettings class.
    /// </para>
    /// </summary>
    public class RawInterferogramDisplaySettings : DisplaySettings
    {
        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public RawInterferogramDisplaySettings()
        {
            // The raw interferogram view defaults to a time axis, with counts on the primary
            // y-axis and percent on the secondary y-axis.
            _xAxisUnit = new Second();
            PrimaryYAxisUnit = new Counts();
            SecondaryYAxisUnit = new Percent();
            FullDisplayArea = new RectangleF(0.0f, 0.0f, 10.0f, 10.0f);
        }

        /// <summary>
        /// The unit value that should be used to display the x-axis of
        /// data plotted with these settings.
        /// </summary>
        public override RalleLin.Unit XAxisUnit
        {
            // Assignments are ignored, so the x-axis unit always stays seconds.
            get => _xAxisUnit;
            set { }
        }

        public RalleLin.DisplaySettings Settings()
        {
            // Scaling is always linear and the power mode absolute, since this class has no fields
            // for either.
            return new RalleLin.DisplaySettings(_xAxisUnit, AxisScaling.Linear, AxisPowerMode.AbsolutePower);
        }

        /// <summary>
        /// <para>
        /// Generic functionality to make sure that something replicates itself through whatever automated
        /// system makes use of this function.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            RawInterferogramDisplaySettings returnMe = new RawInterferogramDisplaySettings();
            returnMe._xAxisUnit = new Second();
            returnMe.PrimaryYAxisUnit = new Counts();
            returnMe.SecondaryYAxisUnit = new Percent();

            returnMe.SetTo(this);

            return returnMe;
        }

        /// <summary>
        /// <para>
        /// A generic function that allows this object to hand out the name it wishes to be serialized
        /// under.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override string SerializedName() => "rawInt_DisplaySettings";

        /// <summary>
        /// <para>
        /// Allows copies of this data to be written out as structured XML data.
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
            // The zoom area is included only when serializeZoomArea is set, under the element name
            // "rawInt_ZoomArea".
            if (serializeZoomArea)
            {
                XElement zoomArea = new XElement("rawInt_ZoomArea",
                    new XElement("XMin",
                         ZoomArea.Left.ToString(CultureInfo.InvariantCulture)),
                     new XElement("XMax",
                         ZoomArea.Right.ToString(CultureInfo.InvariantCulture)),
                     new XElement("YMin",
                         ZoomArea.Top.ToString(CultureInfo.InvariantCulture)),
                     new XElement("YMax",
                         ZoomArea.Bottom.ToString(CultureInfo.InvariantCulture)));
                LabelAsDisplaySetting(ref zoomArea);

                return new XElement(SerializedName(), xAxisUnit, yAxisUnit, y2AxisUnit, zoomArea);
            }

            return new XElement(SerializedName(), xAxisUnit, yAxisUnit, y2AxisUnit);
        }

        /// <summary>
        /// <para>
        /// Restores previously-serialized versions of this kind of data from existing XML data.
        /// </para>
        /// </summary>
        /// <param name="serialization"></param>
        public override void DeSerialize(XElement serialization)
        {
            if (serialization != null)
            {
                // Every stored value is read by the base class. This class adds no fields of its
                // own to read.
                base.DeSerialize(serialization);
                _ = new XElementParser(serialization);
            }
        }
        #endregion
    }
}
