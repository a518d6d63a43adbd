namespace RalleLin
{
    /// <summary>
    /// Static unit properties
    /// </summary>
    public abstract class UnitProperties
    {
        /// <summary>
        /// Tests if a spectrum can be displayed in the spectrum view.
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if 'unit', ignoring its prefix, is allowed in the spectrum view.
        ///          False otherwise.</returns>
        public static bool IsLegalSpectrumXaxisUnit( Unit unit )
        {
            // Matching ignores prefixes, so a unit that differs from an allowed one only in prefix
            // is accepted.
            foreach( Unit u in XAxisUnits.AllowedXUnitInView( DisplayView.Spectrum ) )
            {
                if ( IsEqualWithoutPrefix(unit,u) )
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsEqualWithoutPrefix(Unit u1, Unit u2)
        {
            // Compared by the prefix-free text alone, so any two units whose ToStringWithoutPrefix
            // agree are treated as equal.
            return u1.ToStringWithoutPrefix().Equals(u2.ToStringWithoutPrefix());
        }

        /// <summary>
        /// Tests if a unit is some logarithmic unit.
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if the unit is not linear, e.g. 'dBm', 'dBmNorm', 'logIntensity', 'calibratedLogIntensity'.
        ///          False otherwise.</returns>
        public static bool IsLogUnit(Unit unit)
        {
            return !unit.IsLinear();
        }

        /// <summary>
        /// Test if a unit is some power unit.
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if the unit is 'dBm', 'dBmNorm',
        ///         mW, mWNorm. False otherwise</returns>
        public static bool IsPowerUnit(Unit unit)
        {
            // Decided by type, so any PowerUnit subclass counts, including both normalized forms.
            return unit is PowerUnit;
        }

        /// <summary>
        /// Test if a unit is a time unit
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if the unit is any physical unit of time, false otherwise.</returns>
        public static bool IsTemporalUnit(Unit unit)
        {
            return unit is TimeUnit;
        }

        /// <summary>
        /// Test if a unit is a calibrated unit.
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if the unit is a power unit, 'calibratedIntensity' or
        ///          'calibratedLogIntensity'. False otherwise.</returns>
        public static bool IsCalibratedUnit(Unit unit)
        {
            // Every power unit is also a calibrated unit.
            return IsPowerUnit(unit)
                    || unit == Unit.calibratedIntensity
                    || unit == Unit.calibratedLogIntensity;
        }

        /// <summary>
        /// Test if a unit is some power unit normalized with respect to another unit.
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if the unit is a normalized power unit, false otherwise.</returns>
        public static bool IsNormalizedUnit(Unit unit)
        {
            // Compared by integer code, not by IsNormalized.
            return
                    unit == Unit.mWNorm
                    || unit == Unit.dBmNorm
                    ;
        }

        /// <summary>
        /// Tests if a unit is a specific wavelength unit, i.e. nanometers
        /// in vacuum, or in air.
        /// </summary>
        /// <param name="unit">The unit to be tested.</param>
        /// <returns>True if the unit is of any wavelength type. False otherwise</returns>
        public static bool IsWavelengthUnit(Unit unit)
        {
            return unit == Unit.nmAir || unit == Unit.nmVac;
        }
    }
}
