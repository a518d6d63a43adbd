using System.Xml.Linq;
using RalleLin.XML;

namespace RalleLin.Settings
{
    /// <summary>
    /// <para>
    /// This is the environmental ecosystem node within the common settings scheme. It specifies the ambient conditions that
    /// were in place during data collection for the given software usage.
    /// </para>
    /// </summary>
	public class EnvironmentSettings : UserSettingsElement
	{
        #region Settings-relevant Public Members

        /// <summary>
        /// Manually set value for the air temperature.
        /// </summary>
        public float manuallySetTemperature_degC;

        /// <summary>
        /// Manually set value for the air pressure.
        /// </summary>
        public float manuallySetPressure_hPa;

        /// <summary>
        /// Manually set value for the air humidity.
        /// </summary>
        public float manuallySetHumidity_percent;

        #endregion

        #region Internal Worker Functions

        /// <summary>
        /// <para>
        /// Generic functionality to replicate the data from one instance of this class to 
        /// another instance of the same object.
        /// </para>
        /// </summary>
        /// <param name="other"></param>
        protected void SetTo(EnvironmentSettings other)
        {
            // A null source is treated as a request for defaults, so Clone and other callers never
            // leave stale values behind.
            if (other != null)
            {
                // Copies each field one by one. A field added to this class must also be added
                // here, or clones will silently keep the constructor default for it.
                manuallySetTemperature_degC = other.manuallySetTemperature_degC;
                manuallySetPressure_hPa = other.manuallySetPressure_hPa;
                manuallySetHumidity_percent = other.manuallySetHumidity_percent;
            }
            else
            {
                SetToDefault();
            }
        }
        #endregion



        #region Public Methods

        /// <summary>
        /// Constructor method - just makes sure the object is in a workable initial state (defaults)
        /// </summary>
        public EnvironmentSettings() => SetToDefault();

        /// <summary>
        /// <para>
        /// Generic functionality to make sure that something replicates itself through whatever automated
        /// system makes use of this function.  The Settings system will use this to provide internal
        /// copies when values need to be recorded for restoration points.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // The constructor sets the defaults first. SetTo then overwrites every field from this
            // instance.
            EnvironmentSettings returnMe = new EnvironmentSettings();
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
        public virtual string SerializedName() => "Environment";

        /// <summary>
        /// <para>
        /// Allows reflected and reconfigured copies of this data to be regurgitated as structured data via
        /// the XML mechanism of choice.
        /// </para>
        /// </summary>
        /// <returns></returns>
        public virtual XElement Serialize()
        {
            // The "F" format writes two decimals with a '.' separator in every locale. For
            // example, 1013.25 hPa becomes "1013.25". Digits beyond two decimals are rounded away
            // on save.
            return new XElement(
                SerializedName(),
                new XElement("AirTemperature",
                    manuallySetTemperature_degC.ToString("F", System.Globalization.CultureInfo.InvariantCulture)
                ),
                new XElement("AirPressure",
                    manuallySetPressure_hPa.ToString("F", System.Globalization.CultureInfo.InvariantCulture)
                ),
                new XElement("AirHumidity",
                    manuallySetHumidity_percent.ToString("F", System.Globalization.CultureInfo.InvariantCulture)
                )
                );
        }

        /// <summary>
        /// <para>
        /// Allows reenactments of previously-serialized versions of this kind of data by pointing at 
        /// existing XML data that is, in fact, 'readable' by the system.
        /// </para>
        /// </summary>
        /// <param name="serialization"></param>
        public virtual void DeSerialize(XElement serialization)
        {
            // A null node leaves the current values untouched instead of resetting them.
            if (serialization != null)
            {
                XElementParser xhookup = new XElementParser(serialization);

                // Each Try call writes through its out argument. Whether a missing or unparsable
                // element overwrites the field depends on XElementParser.
                _ = xhookup.TryGetFloatElement("AirTemperature", out manuallySetTemperature_degC);
                _ = xhookup.TryGetFloatElement("AirPressure", out manuallySetPressure_hPa);
                _ = xhookup.TryGetFloatElement("AirHumidity", out manuallySetHumidity_percent);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// <para>
        /// Internal setter routine to take all the members for this object to default values
        /// </para>
        /// </summary>
        private void SetToDefault()
        {
            // These are the defaults used when nothing was loaded: 20 °C, 1013 hPa and 50 %
            // relative humidity.
            manuallySetTemperature_degC = 20;
            manuallySetPressure_hPa = 1013;
            manuallySetHumidity_percent = 50;
        }
        #endregion

    }
}
