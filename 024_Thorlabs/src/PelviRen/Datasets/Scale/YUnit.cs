namespace PelviRen.Datasets.Scale
{
    /// <summary>
    /// <para>Used to describe units of Y-axes in spectral datasets.</para>
    /// <para>Known units are presented with their values, while the user is able to define unit of any required physical quantity even if its not specified here in advance.</para>
    /// </summary>
    public enum YUnit : int
    {
        /// <summary>
        /// Axis Y is defined in arbitrary non-calibrated numeric units. The ratio between each two individual spectral points is still defined.
        /// </summary>
        ArbitraryUnits = 0x8001,

        /// <summary>
        /// Unit for counting discrete events. Mostly for photons–registered in CCD pixels, but can be used for any other similar discrete data.
        /// </summary>
        Counts = 0x8002,

        /// <summary>
        /// A unit of power level, expressed as the ratio of the measured power to one milliwatt.
        /// </summary>
        DecibelMilliwatts = 0x8003,

        /// <summary>
        /// Normalized decibel milliwatt unit of power level expressed as dBm/Hz.
        /// </summary>
        DecibelMilliwattsNorm = 0x8004,

        /// <summary>
        /// Absolute unit of radiant power measured in milliwatts.
        /// </summary>
        Milliwatts = 0x8005,

        /// <summary>
        /// Normalized milliwatt unit of radiant power expressed as mW/Hz, where Hz is defined in X-axis.
        /// </summary>
        MilliwattsNorm = 0x8006,

        /// <summary>
        /// Numeric values–in percents (hundreds of a unit).
        /// </summary>
        Percent = 0x8007,

        /// <summary>
        /// Unit of angle.
        /// </summary>
        Radians = 0x8008,

        /// <summary>
        /// Unit of angle.
        /// </summary>
        Degrees = 0x8009,

        /// <summary>
        /// Unit of temperature.
        /// </summary>
        Celsius = 0x800a,

        /// <summary>
        /// Unit of temperature.
        /// </summary>
        Kelvin = 0x800b,

        /// <summary>
        /// Unit of pressure.
        /// </summary>
        HectoPascals = 0x800c,

        /// <summary>
        /// Unit of optical density (LogarithmicUnit = −log10(Transmittance)).
        /// </summary>
        LogarithmicUnit = 0x800d,

        /// <summary>
        /// Relative unit, used to measure ratios.
        /// </summary>
        Decibels = 0x800e,

        /// <summary>
        /// Relative units  used to measure differences in percents, e.g. for the Absorbance spectra X-axis is in wavelengths and Y-axis is in percents.
        /// </summary>
        PercentagePoints = 0x800f,

        /// <summary>
        /// Ungrouped mixed additional units is created while putting several spectra of different dimensions to the same dataset.
        /// </summary>
        Mixed = 0x8010,

        /// <summary>
        /// Arbitrary physical unit obtained directly from the spectrometer as a spectrum measure of the optical power.
        /// </summary>
        Intensity = 0x8011,

        /// <summary>
        /// Logarithmic scale of the arbitrary physical unit obtained directly from the spectrometer as a spectrum measure of the optical power.
        /// </summary>
        LogIntensity = 0x8012,

        /// <summary>
        /// Amplitude spectrum was calibrated in µW/cm2 sm-1, µW/m2 nm-1 or µW/m2 nm-1/2. Needed in the System Suitability Analysis.
        /// </summary>
        CalibratedIntensity = 0x8013,

        /// <summary>
        /// Log of the calibrated spectrum (a system suitability unit).
        /// </summary>
        LogCalibratedIntensity = 0x8014,

        /// <summary>
        /// Unit of absolute pressure.
        /// </summary>
        Atmospheres = 0x8015,

        /// <summary>
        /// Unit of absolute pressure.
        /// </summary>
        Torr = 0x8016,

        /// <summary>
        /// Unit of absolute pressure.
        /// </summary>
        Psi = 0x8017,

        /// <summary>
        /// Relative unit, Log10 counts.
        /// </summary>
        LogCounts = 0x8018,

        /// <summary>
        /// Absorption cross-section.
        /// </summary>
        SquareCentimeterPerMolecule = 0x8019,

        /// <summary>
        /// Column density units (molecules per area).
        /// </summary>
        MoleculesPerSquareCentimeter = 0x801A,

        /// <summary>
        /// Column density units.
        /// </summary>
        GramsPerSquareCentimeter = 0x801B,

        /// <summary>
        /// Number density unit.
        /// </summary>
        MoleculesPerCubicCentimeter = 0x801C,

        /// <summary>
        /// Mass density.
        /// </summary>
        GramsPerCubicCentimeter = 0x801D,

        /// <summary>
        /// Matter concentration.
        /// </summary>
        Molarity = 0x801E,

        /// <summary>
        /// Relative unit, transmittance on a scale of 0 to 1.
        /// </summary>
        Transmittance = 0x801F,

        /// <summary>
        /// Used to initialize structures as a stub or to create bindings for consumers' code.
        /// </summary>
        Unknown = 0xffff
    }
}
