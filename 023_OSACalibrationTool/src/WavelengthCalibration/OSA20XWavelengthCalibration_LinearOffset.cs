/*
 * Wavelength calibration model that shifts every wavelength by a constant offset taken from the
 * second raw parameter. All four raw parameters are kept and written to XML.
 */
using System.Xml.Linq;

namespace OSACalibrationTool.WavelengthCalibration
{
    class OSA20XWavelengthCalibration_LinearOffset : DeviceWavelengthCalibration
    {
        private int _param33;
        private int _param34;
        private int _param35;
        private int _param36;

        private double _T0 { get { return _param33; } }

        /// <summary>
        /// The offset is the raw integer divided by 100000, so param34 = 12345 gives 0.12345 and
        /// CorrectWavelength(1550.0) returns 1550.12345.
        /// </summary>
        private double _lambdaOffset { get { return _param34 / 100000.0; } }

        private double _lambdaTC { get { return _param35 * 1.0e3; } }

        public OSA20XWavelengthCalibration_LinearOffset(int param33, int param34, int param35, int param36)
        {
            this._param33 = param33;
            this._param34 = param34;
            this._param35 = param35;
            this._param36 = param36;

            // Only this parameter constructor marks the calibration as read out; the XML
            // constructor takes IsReadOut from the serialized element.
            this.IsReadOut = true;
        }

        public OSA20XWavelengthCalibration_LinearOffset(XElement serialization)
        {
            // Missing parameter elements leave their field at 0.
            Deserialize(serialization);
            ReadParameterValue(serialization, "Parameter33", ref this._param33);
            ReadParameterValue(serialization, "Parameter34", ref this._param34);
            ReadParameterValue(serialization, "Parameter35", ref this._param35);
            ReadParameterValue(serialization, "Parameter36", ref this._param36);
        }

        public static string SerializedName
        {
            get { return "OSA20XWavelengthCalibration_LinearOffset"; }
        }

        public override double CorrectWavelength(double measuredWavelength)
        {
            return _lambdaOffset + measuredWavelength;
        }

        public override XElement Serialize()
        {
            // The root element is named SerializedName, and setup elements come before the four
            // parameters.
            XElement serialization = new XElement(SerializedName);
            AddSetup(ref serialization);
            serialization.Add(new XElement("Parameter33", _param33.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            serialization.Add(new XElement("Parameter34", _param34.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            serialization.Add(new XElement("Parameter35", _param35.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            serialization.Add(new XElement("Parameter36", _param36.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            return serialization;
        }

        public override int ParameterValue(int indexfParameter)
        {
            switch (indexfParameter)
            {
                case 33:
                    return _param33;
                case 34:
                    return _param34;
                case 35:
                    return _param35;
                case 36:
                    return _param36;
                // Any number other than 33 to 36 returns 0.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Subtracts the offset, undoing CorrectWavelength: with an offset of 0.12345, 1550.12345
        /// maps back to 1550.0, up to rounding.
        /// </summary>
        public override double ActualWavelength(double nominalWavelength_nm_vac)
        {
            return -_lambdaOffset + nominalWavelength_nm_vac;
        }
    }
}
