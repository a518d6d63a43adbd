/*
 * Holds the OSA20X wavelength calibration as four integer device parameters, of which 33 and 34
 * drive the correction. The corrected value is measured × C1 + C2, with C1 = 1 − p33/200000000 and
 * C2 = p34/1000. ActualWavelength runs the inverse, taking C1 from the generator's GetC1. The
 * parameters round-trip through XML next to the base class setup.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace OSACalibrationTool.WavelengthCalibration
{
    public class OSA20XWavelengthCalibration_WavelengthScaling : DeviceWavelengthCalibration
    {
        private Int32 _param33;
        private Int32 _param34;
        private Int32 _param35;
        private Int32 _param36;

        /// <summary>
        /// p33 = 2001 gives C1 = 1 − 0.000010005 = 0.999989995, and p33 = 0 gives exactly 1.
        /// </summary>
        private double _C1 { get { return 1.0 - (_param33 / 200000000.0); } }
        private double _C2 { get { return _param34 / 1000.0; } }

        public OSA20XWavelengthCalibration_WavelengthScaling(int param33, int param34, int param35, int param36) : base()
        {
            _param33 = param33;
            _param34 = param34;
            _param35 = param35;
            _param36 = param36;

            // Marks the values as read from the device; the XML constructor does not set this flag
            // itself.
            IsReadOut = true;
        }

        public OSA20XWavelengthCalibration_WavelengthScaling(XElement serialization)
        {
            Deserialize(serialization);
            ReadParameterValue(serialization, "Parameter33", ref _param33);
            ReadParameterValue(serialization, "Parameter34", ref _param34);
            ReadParameterValue(serialization, "Parameter35", ref _param35);
            ReadParameterValue(serialization, "Parameter36", ref _param36);
        }

        public static string SerializedName { get { return "OSA20XWavelengthCalibration_WavelengthScaling"; } }

        public override double CorrectWavelength(double measuredWavelength)
        {
            // Wavelength correcting
            double NewLambdaNum = measuredWavelength * _C1 + _C2;
            return NewLambdaNum;
        }

        public override double ActualWavelength(double nominalWavelength_nm_vac)
        {
            double C1 = OSA20X_WavelengthCalibrationGenerator.GetC1(this);
            // With p33 = 2001, GetC1 gives 1 − 1000/1e8 = 0.99999, so with p34 = 0 a nominal 1550
            // maps to 1550 / 0.99999 ≈ 1550.0155.
            return (nominalWavelength_nm_vac - _C2) / C1;
        }
        
        public override XElement Serialize()
        {
            XElement calibration = new XElement(SerializedName);
            AddSetup(ref calibration);
            calibration.Add(new XElement("Parameter33", _param33.ToString(CultureInfo.InvariantCulture)));
            calibration.Add(new XElement("Parameter34", _param34.ToString(CultureInfo.InvariantCulture)));
            calibration.Add(new XElement("Parameter35", _param35.ToString(CultureInfo.InvariantCulture)));
            calibration.Add(new XElement("Parameter36", _param36.ToString(CultureInfo.InvariantCulture)));
            return calibration;
        }

        public override int ParameterValue(int indexfParameter)
        {
            switch (indexfParameter)
            {
                case 33: return _param33;
                case 34: return _param34;
                case 35: return _param35;
                case 36: return _param36;
                default:
                    // Any index other than 33 to 36 reads as 0.
                    return 0;
            }
        }
    }

}
