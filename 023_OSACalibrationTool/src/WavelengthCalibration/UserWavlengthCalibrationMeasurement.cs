using System.Collections.Generic;
using System.Linq;

namespace OSACalibrationTool.WavelengthCalibration
{
    public class UserWavlengthCalibrationMeasurement
    {
        private List<WavelengthCalibrationReading> _readings;

        public string CalibrationInfoText { get; set; }

        public UserWavlengthCalibrationMeasurement()
        {
            _readings = new List<WavelengthCalibrationReading>();
        }

        /// <summary>
        /// Keeps readings sorted ascending by nominal wavelength; an equal wavelength goes after
        /// the existing ones.
        /// </summary>
        public void InsertCalibrationPoint(WavelengthCalibrationReading newReading)
        {
            for (int n = 0; n < _readings.Count; n++)
            {
                if (_readings[n].NominalWavelength_nm_vac > newReading.NominalWavelength_nm_vac)
                {
                    _readings.Insert(n, newReading);
                    return;
                }
            }
            // If we've been through all of the elements, and yet not inserted, then we need to add this element at the end.
            _readings.Add(newReading);
        }

        /// <summary>
        /// Note: this is not a copy, and is assumed to be sorted by wavelength, from low to high.
        /// </summary>
        public List<WavelengthCalibrationReading> Calibration { get { return _readings; } }
    }
}
