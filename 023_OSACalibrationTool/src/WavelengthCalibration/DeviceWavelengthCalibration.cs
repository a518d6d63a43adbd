/*
 * Base type for an analyzer wavelength calibration, plus factories that pick the concrete
 * subclass. A calibration is built in one of two ways: from four raw integer parameters, where the
 * parity of the first selects the subclass and the shared setup fields are filled afterwards, or
 * from an XML element, whose name selects the subclass. Subclasses write their XML by calling
 * AddSetup and then adding their own parameters. They read it back through Deserialize and
 * ReadParameterValue, which keep any missing or unparsable element at its prior value.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace OSACalibrationTool.WavelengthCalibration
{
    public abstract class DeviceWavelengthCalibration
    {
        /// <summary>
        /// Corrects a wavelength value
        /// </summary>
        /// <param name="measuredWavelength">The wavelength in nm in vacuo</param>
        /// <returns>the corrected wavelength in nm in vacuo</returns>
        public abstract double CorrectWavelength(double measuredWavelength);

        /// <summary>
        /// Create an XML compliant serialized version of the calibration data
        /// </summary>
        public abstract XElement Serialize();


        /// <summary>
        /// Returns one of the raw integer parameters by its number; what other numbers return is
        /// decided by the subclass.
        /// </summary>
        public abstract int ParameterValue(int indexfParameter);


        /// <summary>
        /// Calculates the actual wavelength from the OSA reading value.
        /// </summary>
        /// <param name="nominalWavelength_nm_vac">Reference Wavelength (Nominal)</param>
        /// <returns>OSA Wavelength readout</returns>
        public abstract double ActualWavelength(double nominalWavelength_nm_vac);


        public static DeviceWavelengthCalibration CreateCalibration(string serialNumber, double minWavelength, double maxWavelength,
            int param33, int param34, int param35, int param36)
        {
            DeviceWavelengthCalibration calibration = null;

            // Parity of param33 chooses the model: 24 gives LinearOffset and 25 gives
            // WavelengthScaling. Negative odd values also fall to the else branch, since -25 % 2
            // is -1, not 0.
            if (param33 %2 == 0)
            {
                calibration = new OSA20XWavelengthCalibration_LinearOffset(param33, param34, param35, param36);
            }
            else
            {
                calibration = new OSA20XWavelengthCalibration_WavelengthScaling(param33, param34, param35, param36);
            }

            // Setup fields are assigned after construction because the subclass constructors take
            // only the four parameters. TimeStamp is the moment this factory ran.
            calibration.TimeStamp = DateTime.Now;
            calibration.Serial = serialNumber;
            calibration.MinimumWavelength = minWavelength;
            calibration.MaximumWavelength = maxWavelength;

            return calibration;
        }

        public static DeviceWavelengthCalibration CreateCalibration(XElement description)
        {
            // Any element whose name is not the scaling name, including unrelated names, is read
            // as LinearOffset.
            if (description.Name == OSA20XWavelengthCalibration_WavelengthScaling.SerializedName)
            {
                return new OSA20XWavelengthCalibration_WavelengthScaling(description);
            }
            else
            {
                return new OSA20XWavelengthCalibration_LinearOffset(description);
            }
        }

        public DateTime TimeStamp { get; set; }

        public string Serial { get; set; }

        public double MinimumWavelength { get; set; }

        public double MaximumWavelength { get; set; }

        public bool IsReadOut { get; set; }

        /// <summary>
        /// Add the shared setup information of the wavelength calibration to the given serialization
        /// </summary>
        /// <param name="serialization"></param>
        protected void AddSetup(ref XElement serialization)
        {
            // The round-trip "o" format keeps the full date and time so that Deserialize can parse
            // it back.
            serialization.Add(new XElement("TimeStamp", TimeStamp.ToString("o")));

            serialization.Add(new XElement("IsReadOut", IsReadOut.ToString()));

            if (Serial != null)
            {
                serialization.Add(new XElement("SerialNumber", Serial));
            }

            // "R" with the invariant culture writes a decimal point and enough digits to parse
            // back to the same double, whatever the machine's locale.
            serialization.Add(new XElement("MinWavelength", MinimumWavelength.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
            serialization.Add(new XElement("MaxWavelength", MaximumWavelength.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Each element is optional: a missing or unparsable one leaves its property unchanged.
        /// After loading from XML it therefore keeps its default, for example 0 for the wavelength
        /// limits or null for Serial.
        /// </summary>
        protected void Deserialize(XElement serialization)
        {
            var timeStamp = serialization.Element("TimeStamp");
            if (timeStamp != null)
            {
                DateTime stamp;
                if (DateTime.TryParse(timeStamp.Value, out stamp))
                {
                    this.TimeStamp = stamp;
                }
            }

            var serial = serialization.Element("SerialNumber");
            if (serial != null)
            {
                this.Serial = serial.Value;
            }

            var readout = serialization.Element("IsReadOut");
            if (readout != null)
            {
                bool isReadOut;
                if (bool.TryParse(readout.Value, out isReadOut))
                {
                    IsReadOut = isReadOut;
                }
            }

            var minWavelength = serialization.Element("MinWavelength");
            if (minWavelength != null)
            {
                double wavelength;
                if (double.TryParse(minWavelength.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out wavelength))
                {
                    this.MinimumWavelength = wavelength;
                }
            }

            var maxWavelength = serialization.Element("MaxWavelength");
            if (maxWavelength != null)
            {
                double wavelength;
                if (double.TryParse(maxWavelength.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out wavelength))
                {
                    this.MaximumWavelength = wavelength;
                }
            }
        }

        /// <summary>
        /// parameter is passed by ref so it is overwritten only on a successful parse; otherwise
        /// the caller's field keeps its current value.
        /// </summary>
        protected static void ReadParameterValue(XElement serialization, string elementName, ref int parameter)
        {
            var para33 = serialization.Element(elementName);
            if (para33 != null)
            {
                int value;
                if (int.TryParse(para33.Value, out value))
                {
                    parameter = value;
                }
            }
        }

    }
}
