namespace Thorlabs.SpectraData.Management
{

    /// <summary>
    /// Data item types that derives from DataEntity
    /// </summary>
    public enum TypeManagedDataset
    {
        /// <summary>
        /// Project container
        /// </summary>
        RamanSpectra,

        /// <summary>
        /// Instrument container
        /// </summary>
        RamanSpectrometer,

        /// <summary>
        /// Measurements container
        /// </summary>
        RamanAdjustment,

        /// <summary>
        /// Calibration of the instrument (same as RamanSpectrometer)
        /// </summary>
        Calibration = RamanSpectrometer,

        /// <summary>
        /// Adjustment of the instrument (same as RamanAdjustment)
        /// </summary>
        Adjustment = RamanAdjustment
    }

}
