/*
 * Holds the fixed description of an optical spectrum analyzer model: name, instrument model,
 * series, wavelength range and whether it is virtual. Both constructors validate through Setup,
 * and afterwards the object exposes only getters.
 */
using System;
using SelteTia;

namespace RalleLin.Devices
{
    /// <summary>
    /// Describe the device model of a optical spectrum analyzer.
    /// </summary>
    public class DeviceModel
    {

        private bool _isVirtual;
        private XAxisRange _wavelengthRange;
        private string _name;
        private InstrumentModel _modelNumber;
        private Series _series;

        /// <summary>
        /// Rejects a range whose unit fails UnitProperties.IsWavelengthUnit before assigning any
        /// field.
        /// </summary>
        private void Setup(string name, InstrumentModel model, XAxisRange wavelengthRange, bool isVirtual, Series series)
        {
            if (!UnitProperties.IsWavelengthUnit(wavelengthRange.Unit))
            {
                throw new ArgumentException("The wavelength range used to create a Device model must be in nanometer air or nanometer vacuum.", "wavelengthRange");
            }

            _name = name;
            _modelNumber = model;
            _wavelengthRange = wavelengthRange;
            _isVirtual = isVirtual;
            _series = series;
        }

        /// <summary>
        /// Defaults to InstrUnspecified and UnknownSeries for models known only by name.
        /// </summary>
        public DeviceModel(string name, XAxisRange wavelengthRange, bool isVirtual)
        {
           Setup(name, InstrumentModel.InstrUnspecified, wavelengthRange, isVirtual, Series.UnknownSeries);
        }
        
        public DeviceModel(string name, InstrumentModel model, XAxisRange wavelengthRange, bool isVirtual, Series series)
        {
            Setup(name, model, wavelengthRange, isVirtual, series);
        }

        public bool IsVirtual
        {
            get
            {
                return _isVirtual;
            }
        }

        public InstrumentModel GetInstrumentType()
        {
            return _modelNumber;
        }

        public Series GetInstrumentSeries()
        {
            return _series;
        }

        /// <summary>
        /// Returns the name given at construction.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }

        public XAxisRange WavelengthRange
        {
            get
            {
                return _wavelengthRange;
            }
        }
    }
}
