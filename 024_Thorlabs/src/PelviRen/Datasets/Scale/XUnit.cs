namespace PelviRen.Datasets.Scale
{
    using System;

    public enum XUnit
    {
        // No Unit
        NoUnit=0,
        /// <summary>
        /// Values are stored explicitly, so changing a number breaks persisted or native data.
        /// </summary>
        Centimeter=1,
        // Wavenumber
        InverseCentimeter=2,
        Terahertz=3,
        // In vacuum wavelength
        NanometerVacuum=4,
        // Air(atm = 1 atmosphere) wavelength
        NanometerAir=5,
        ElectronVolt=6,
        // eg Interferogram
        Index=7,
        Seconds=8,
        Pixel=9,
        Hertz=10,
        RamanShift = 11,
        /// <summary>
        /// 65534 fits a 16-bit unsigned field such as xAxisUnit.
        /// </summary>
        Unknown = 65534
    }
}
