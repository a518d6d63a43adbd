using System;

using RalleLin.Units;

using SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Base class for all supported units in RalleLin
    /// </summary>
    public abstract class Unit : IEquatable<Unit>
    {
        #region Built-in units
        /// <summary>
        /// Integer base representation of the built-in unit noUnit
        /// </summary>
        public const int noUnit = 0;
        /// <summary>
        /// Integer base representation of the SI unit cm
        /// </summary>
        public const int cm = 1;
        /// <summary>
        /// Integer base representation of the built-in unit wavenumbers
        /// </summary>
        public const int wavenumbers = 2;
        /// <summary>
        /// Integer base representation of the built-in unit THz
        /// </summary>
        public const int THz = 3;
        /// <summary>
        /// Integer base representation of the built-in unit nmVac
        /// </summary>
        public const int nmVac = 4;
        /// <summary>
        /// Integer base representation of the built-in unit nmAir
        /// </summary>
        public const int nmAir = 5;
        /// <summary>
        /// Integer base representation of the built-in unit eV
        /// </summary>
        public const int eV = 6;
        /// <summary>
        /// Integer base representation of the built-in unit index
        /// </summary>
        public const int index = 7;
        /// <summary>
        /// Integer base representation of the SI unit seconds
        /// </summary>
        public const int seconds = 8;
        /// <summary>
        /// Integer base representation of the built-in unit pixels
        /// </summary>
        public const int pixels = 9;
        /// <summary>
        /// Integer base representation of the SI unit hz
        /// </summary>
        public const int hz = 10;
        /// <summary>
        /// Integer base representation of the Raman Shift, measured in wavenumbers.
        /// </summary>
        public const int ramanShiftWavenumber = 11;
        /// <summary>
        /// Integer base representation of the built-in unit unknownX
        /// Not to be confused with UnknownUnit!
        /// </summary>
        public const int unknownX = UInt16.MaxValue - 1;
        /// <summary>
        /// Integer base representation of the built-in unit AU
        /// </summary>
        public const int AU = Int16.MaxValue + 2;
        /// <summary>
        /// Integer base representation of the built-in unit counts
        /// </summary>
        public const int counts = Int16.MaxValue + 3;
        /// <summary>
        /// Integer base representation of the built-in unit dBm
        /// </summary>
        public const int dBm = Int16.MaxValue + 4;
        /// <summary>
        /// Integer base representation of the built-in unit dBm/x unit
        /// </summary>
        public const int dBmNorm = Int16.MaxValue + 5;
        /// <summary>
        /// Integer base representation of the built-in unit mW
        /// </summary>
        public const int mW = Int16.MaxValue + 6;
        /// <summary>
        /// Integer base representation of the built-in unit mW/x unit
        /// </summary>
        public const int mWNorm = Int16.MaxValue + 7;
        /// <summary>
        /// Integer base representation of the built-in unit percent
        /// </summary>
        public const int percent = Int16.MaxValue + 8;
        /// <summary>
        /// Integer base representation of the built-in unit radians
        /// </summary>
        public const int radians = Int16.MaxValue + 9;
        /// <summary>
        /// Integer base representation of the built-in unit degrees
        /// </summary>
        public const int degrees = Int16.MaxValue + 10;
        /// <summary>
        /// Integer base representation of the built-in unit Celsius
        /// </summary>
        public const int Celsius = Int16.MaxValue + 11;
        /// <summary>
        /// Integer base representation of the built-in unit Kelvin
        /// </summary>
        public const int Kelvin = Int16.MaxValue + 12;
        /// <summary>
        /// Integer base representation of the built-in unit hPa
        /// </summary>
        public const int hPa = Int16.MaxValue + 13;
        /// <summary>
        /// Integer base representation of the built-in unit logUnit
        /// </summary>
        public const int logUnit = Int16.MaxValue + 14;
        /// <summary>
        /// Integer base representation of the built-in unit dB
        /// </summary>
        public const int dB = Int16.MaxValue + 15;
        /// <summary>
        /// Integer base representation of the built-in unit percentagePoints
        /// </summary>
        public const int percentagePoints = Int16.MaxValue + 16;
        /// <summary>
        /// Integer base representation of the meta-unit mixedUnits. Spectra with this unit
        /// have been computed from other spectra with different units.
        /// </summary>
        /// <seealso cref="MixedUnit"/>
        public const int mixedUnits = Int16.MaxValue + 17;
        /// <summary>
        /// Integer base representation of the built-in power density unit intensity
        /// </summary>
        public const int intensity = Int16.MaxValue + 18;
        /// <summary>
        /// Integer base representation of the built-in power density log unit logIntensity
        /// </summary>
        public const int logIntensity = Int16.MaxValue + 19;
        /// <summary>
        /// Integer base representation of the built-in power density unit calibratedIntensity
        /// </summary>
        public const int calibratedIntensity = Int16.MaxValue + 20;
        /// <summary>
        /// Integer base representation of the built-in power density log unit calibratedLogIntensity
        /// </summary>
        public const int calibratedLogIntensity = Int16.MaxValue + 21;
        /// <summary>
        /// Integer base representation of the built-in unit atmosphere
        /// </summary>
        public const int atmosphere = Int16.MaxValue + 22;
        /// <summary>
        /// Integer base representation of the built-in unit torr
        /// </summary>
        public const int torr = Int16.MaxValue + 23;
        /// <summary>
        /// Integer base representation of the built-in unit psi
        /// </summary>
        public const int psi = Int16.MaxValue + 24;
        /// <summary>
        /// Integer base representation of the built-in unit log counts
        /// </summary>
        public const int logCounts = Int16.MaxValue + 25;
        /// <summary>
        /// Integer base representation of the built-in unit cm^2/molecule
        /// </summary>
        public const int cm2PerMolecule = Int16.MaxValue + 26;
        /// <summary>
        /// Integer base representation of the built-in unit mol/cm^2
        /// </summary>
        public const int moleculesPercm2 = Int16.MaxValue + 27;
        /// <summary>
        /// Integer base representation of the built-in unit g/cm^2
        /// </summary>
        public const int gramsPercm2 = Int16.MaxValue + 28;
        /// <summary>
        /// Integer base representation of the built-in unit mol/cm^3
        /// </summary>
        public const int moleculesPercm3 = Int16.MaxValue + 29;
        /// <summary>
        /// Integer base representation of the built-in unit g/cm^3
        /// </summary>
        public const int gramsPercm3 = Int16.MaxValue + 30;
        /// <summary>
        /// Integer base representation of the built-in unit mol/l
        /// </summary>
        public const int molPerLiter = Int16.MaxValue + 31;
        /// <summary>
        /// Integer base representation of the built-in unit transmittance
        /// </summary>
        public const int transmittance = Int16.MaxValue + 32;
        /// <summary>
        /// Integer base representation of current in ampere, which the level marker dialog shows with an SI prefix
        /// </summary>
        public const int Ampere = Int16.MaxValue + 33;
        /// <summary>
        /// Integer base representation of voltage in volt, which the level marker dialog shows with an SI prefix
        /// </summary>
        public const int Volt = Int16.MaxValue + 34;
        /// <summary>
        /// Integer base representation of the built-in unit unknownY
        /// </summary>
        public const int unknownY = UInt16.MaxValue;
        #endregion // Built-in units

        /// <summary>
        /// The factory is shared by every Unit type and created on first use of Factory; it is not
        /// guarded against concurrent first access.
        /// </summary>
        private static IUnitFactory factoryInstance = null;
        /// <summary>
        /// Each unit instance holds its own converter, created lazily by UnitConvertor unless one
        /// is assigned first.
        /// </summary>
        private ILibUnitConversions unitConvertor = null;

        /// <summary>
        /// Obtain an integer base representation of this unit
        /// </summary>
        /// <returns>An integer representation of this unit, if it is built-in. For user defined
        /// units, returns the internally stored integer code.</returns>
        public abstract int ToInt();

        /// <summary>
        /// The singleton factory used to create unit instances.
        /// This property may only be written by test code
        /// </summary>
        protected static IUnitFactory Factory
        {
            get
            {
                // Lazy creation means a factory assigned through the setter before first use
                // replaces the default entirely.
                if(factoryInstance == null)
                {
                    factoryInstance = new UnitFactory();
                }

                return factoryInstance;
            }
            set
            {
                // Assigning null makes the next read create a fresh UnitFactory rather than return
                // null.
                factoryInstance = value;
            }
        }

        /// <summary>
        /// The library used to convert between unit types
        /// </summary>
        public virtual ILibUnitConversions UnitConvertor
        {
            get
            {
                if(unitConvertor == null)
                {
                    // Lazy default; assigning a converter before the first spectrum conversion
                    // substitutes it for this instance only.
                    unitConvertor = new SelteTia.UnitConversions();
                }

                return unitConvertor;
            }
            set
            {
                unitConvertor = value;
            }
        }

        /// <summary>
        /// Factory method to create a new unit from its integer representation
        /// </summary>
        /// <param name="unit">The unit type requested</param>
        /// <returns>The constructed unit object</returns>
        public static Unit Create( int unit )
        {
            // Every int-to-Unit path, including the implicit operator and Copy, goes through this
            // one factory.
            return Factory.Create(unit);
        }

        /// <summary>
        /// Factory method to create a new unit from its string representation.
        /// </summary>
        /// <param name="unitString">The string representation of the unit.</param>
        /// <returns>A unit class created from the string-based unit.</returns>
        public static Unit Create(string unitString)
        {
            return Factory.Create(unitString);
        }

        /// <summary>
        /// Implicit conversion operator. Converts 'unit' to its integer representation.
        /// </summary>
        /// <param name="unit">The unit type to convert</param>
        /// <returns>An integer describing 'unit'</returns>
        public static implicit operator int( Unit unit )
        {
            // A null unit throws here, because ToInt is called on it directly.
            return unit.ToInt();
        }

        /// <summary>
        /// Implicit conversion operator. Converts an integer to its corresponding Unit class.
        /// </summary>
        /// <param name="integerValue">Integer value to convert to a unit class</param>
        /// <returns>A unit class that corresponds to 'integerValue'</returns>
        public static implicit operator Unit( int integerValue )
        {
            // This implicit conversion is what lets code compare and assign plain constants such
            // as Unit.mW where a Unit is expected; each use creates a new instance through the
            // factory.
            return Create(integerValue);
        }

        /// <summary>
        /// Obtain an SI prefix, e.g. kilo, mega, giga, milli, etc.
        /// </summary>
        /// <param name="prefixOrder">An integer describing the order of magnitude in units of 10^3.</param>
        /// <returns>A string describing the prefix.</returns>
        public static string GetSIPrefix( int prefixOrder )
        {
            SIPrefix si = new SIPrefix();

            return si.GetSIPrefix(prefixOrder);
        }

        /// <summary>
        /// Determine whether a unit corresponds to a known unit.
        /// </summary>
        /// <param name="unit">The unit type in question</param>
        /// <returns>true if unit is no unit or an unknown unit, false
        /// otherwise.</returns>
        public static bool IsNoUnit(Unit unit)
        {
            // The two unknown axis codes are treated the same as noUnit, so values in them pass
            // through conversions unchanged.
            return unit == Unit.noUnit || unit == Unit.unknownX || unit == Unit.unknownY;
        }

        /// <summary>
        /// Determine whether a unit can be converted from or to any other unit.
        /// </summary>
        /// <param name="unit">The unit type in question</param>
        /// <returns>true if unit is wavenumbers, THz, nmVac, noUnit, nmAir or
        /// RamanShift, false otherwise.</returns>
        public static bool IsMutuallyConvertibleXAxisUnit(Unit unit)
        {
            // Only these codes report true; eV, cm, index, pixels and every Y-axis code fall
            // through to false.
            switch( (int)unit )
            {
                case Unit.wavenumbers:
                    return true;
                case Unit.THz:
                    return true;
                case Unit.nmVac:
                    return true;
                case Unit.noUnit:
                    return true;
                case Unit.nmAir:
                    return true;
                case Unit.ramanShiftWavenumber:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The Name property is an alias for Unit.ToString()
        /// </summary>
        public string Name => ToString();

        /// <summary>
        /// Create a copy of a unit
        /// </summary>
        /// <returns>A new unit of the same type</returns>
        public virtual Unit Copy()
        {
            // The copy is rebuilt from the integer code, so it has whatever type the factory maps
            // that code to, and per-instance state such as an assigned UnitConvertor is not
            // carried over.
            return Create(ToInt());
        }

        /// <summary>
        /// Differentiate a unit, if possible.
        /// </summary>
        /// <returns>The resulting unit.</returns>
        public virtual Unit Differentiate()
        {
            return Copy();
        }

        /// <summary>
        /// Test whether a unit can use an SI prefix,
        /// e.g. kilo, mega, giga, milli, etc.
        /// </summary>
        /// <returns>false unless overridden.</returns>
        public virtual bool CanUseSIPrefix()
        {
            return false;
        }

        /// <summary>
        /// Obtain the order of magnitude in units of 10^3. Should be a multiple of 3.
        /// </summary>
        /// <returns>0 unless overridden.</returns>
        public virtual int PrefixOrder()
        {
            return 0;
        }

        /// <summary>
        /// Whether the unit is normalized or not.
        /// </summary>
        /// <returns>false unless overridden.</returns>
        public virtual bool IsNormalized()
        {
            return false;
        }

        /// <summary>
        /// Convert to a string and strip its prefix if it has one, e.g. m with prefix m = milli,
        /// this function returns m again.
        /// </summary>
        /// <returns></returns>
        public virtual string ToStringWithoutPrefix()
        {
            return ToString();
        }

        /// <summary>
        /// Get the 'X' or 'Y' axis label in human-readable language.
        /// 
        /// For instance, the 'X' axis label might be 'Wavenumbers' and the
        /// 'Y' axis label might be 'Intensity'.
        /// </summary>
        /// <returns>The unit translated into human-readable language</returns>
        public virtual string Description()
        {
            return ToString();
        }

        /// <summary>
        /// Test the units linearity
        /// </summary>
        /// <returns>True if the unit is linear</returns>
        public virtual bool IsLinear()
        {
            return true;
        }

        /// <summary>
        /// Obtain the AxisScaling of this unit. This property is for backward
        /// compatibility with code written before the log-friendly improvement of RalleLin.
        /// </summary>
        public AxisScaling Scaling
        {
            get
            {
                // The mapping is binary: any unit that is not linear reports Log.
                if( IsLinear() )
                {
                    return AxisScaling.Linear;
                }
                else
                {
                    return AxisScaling.Log;
                }
            }
        }

        /// <summary>
        /// Obtain the AxisPowerMode of this unit. This property is for backward
        /// compatibility with code written before the log-friendly improvement of RalleLin.
        /// </summary>
        public AxisPowerMode PowerMode
        {
            get
            {
                // Normalized units report PowerDensity; all others report AbsolutePower.
                if( IsNormalized() )
                {
                    return AxisPowerMode.PowerDensity;
                }
                else
                {
                    return AxisPowerMode.AbsolutePower;
                }
            }
        }

        /// <summary>
        /// Get the hash code of this unit. Implemented using ToInt()
        /// </summary>
        /// <seealso cref="ToInt()"/>
        /// <seealso cref="object.GetHashCode()"/>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Consistent with Equals, which also compares only ToInt, so units with the same code
            // hash alike regardless of their class.
            return ToInt();
        }

        /// <summary>
        /// Compares to another unit for equality.
        /// </summary>
        /// <param name="other">The valeu to compare with the current Unit.</param>
        /// <returns>True if the two units have the same type, otherwise false.</returns>
        public bool Equals(Unit other)
        {
            // The cast to object avoids recursing into the overloaded == operator.
            if ((object)other == null)
            {
                return false;
            }

            // Identity is the integer code alone; two different classes returning the same code
            // are equal.
            return this.ToInt() == other.ToInt();
        }

        /// <summary>
        /// Compares to another unit for equality.
        /// </summary>
        /// <param name="obj">The valeu to compare with the current Unit.</param>
        /// <returns>True if the two units have the same type, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // This uses the overloaded Unit == operator, which ends in Equals(Unit), so it
            // compares codes, not references.
            if( obj is Unit && this == (Unit)obj )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the equality of two Unit objects by calling ToInt() on both
        /// of the arguments.
        /// </summary>
        /// <param name="left">The left object to compare in the given binary operation.</param>
        /// <param name="right">The right object to compare in the given binary operation.</param>
        /// <returns>True if the two arguments are equal according to Unit.ToInt(), false otherwise.</returns>
        public static bool operator ==(Unit left,Unit right)
        {
            // The casts compare references and skip the overloads; the same instance or two nulls
            // are equal.
            if( (object)left == (object)right )
            {
                return true;
            }
            else if( (object)left == null )
            {
                // A null left side equals only a null right side.
                return (object)right == null;
            }
            else
            {
                return left.Equals(right);
            }
        }
        /// <summary>
        /// Compares the equality of two Unit objects by calling ToInt() on both
        /// of the arguments.
        /// </summary>
        /// <param name="left">The left object to compare in the given binary operation.</param>
        /// <param name="right">The right object to compare in the given binary operation.</param>
        /// <returns>True if the two arguments are not equal according to Unit.ToInt(), false otherwise.</returns>
        public static bool operator !=(Unit left,Unit right)
        {
            return !(left==right);
        }

        /// <summary>
        /// Compares the equality of a Unit object with an int by calling ToInt()
        /// on the left argument.
        /// </summary>
        /// <param name="left">The left object to compare in the given binary operation.</param>
        /// <param name="right">The right object to compare in the given binary operation.</param>
        /// <returns>True if the two arguments are equal according to Unit.ToInt(), false otherwise.</returns>
        public static bool operator ==(Unit left, int right)
        {
            // A null unit never equals any integer, including noUnit's code 0.
            if( (object)left == null )
            {
                return false;
            }

            return left.ToInt() == right;
        }
        /// <summary>
        /// Compares the equality of a Unit object with an int by calling ToInt()
        /// on the left argument.
        /// </summary>
        /// <param name="left">The left object to compare in the given binary operation.</param>
        /// <param name="right">The right object to compare in the given binary operation.</param>
        /// <returns>True if the two arguments are not equal according to Unit.ToInt(), false otherwise.</returns>
        public static bool operator !=(Unit left, int right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Compares the equality of a Unit object with an int by calling ToInt()
        /// on the right argument.
        /// </summary>
        /// <param name="left">The left object to compare in the given binary operation.</param>
        /// <param name="right">The right object to compare in the given binary operation.</param>
        /// <returns>True if the two arguments are equal according to Unit.ToInt(), false otherwise.</returns>
        public static bool operator ==(int left, Unit right)
        {
            // A null unit never equals any integer, including 0.
            if( (object)right == null )
            {
                return false;
            }

            return left == right.ToInt();
        }
        /// <summary>
        /// Compares the equality of a Unit object with an int by calling ToInt()
        /// on the right argument.
        /// </summary>
        /// <param name="left">The left object to compare in the given binary operation.</param>
        /// <param name="right">The right object to compare in the given binary operation.</param>
        /// <returns>True if the two arguments are not equal according to Unit.ToInt(), false otherwise.</returns>
        public static bool operator !=(int left, Unit right)
        {
            return !( left == right );
        }

        /// <summary>
        /// Test whether a unit can be converted to an argument-provided unit.
        /// </summary>
        /// <param name="otherUnit">The unit type this unit is tested against</param>
        /// <returns>Returns true if this unit type can be converted to 'otherUnit', otherwise false.</returns>
        public virtual bool CanConvertTo( Unit otherUnit )
        {
            // Probes convertibility by performing a trial conversion of 1.0 and treating a
            // ConversionException as "no"; other exception types escape.
            try
            {
                // double.MaxValue stands in for "no excitation wavelength given", the same value
                // the pressure conversions pass when none applies.
                this.ConvertValueTo(1.0,otherUnit,double.MaxValue);
                return true;
            }
            catch( ConversionException )
            {
                return false;
            }
        }

        /// <summary>
        /// Convert a value of the given unit to this unit, for conversions that do not depend on a
        /// Raman excitation wavelength.
        /// </summary>
        public double ConvertValueTo(double value, Unit previousUnit)
        {
            return ConvertValueTo(value, previousUnit, double.MaxValue);
        }

        /// <summary>
        /// Convert the value to this unit, for conversions that do not depend on a Raman
        /// excitation wavelength.
        /// </summary>
        public PhysicalValue ConvertValueTo(PhysicalValue oldValue)
        {
            return ConvertValueTo(oldValue, double.MaxValue);
        }

        /// <summary>
        /// Convert a value of this unit type to the argument-provided unit,
        /// at standard atmospheric conditions.
        /// </summary>
        /// <param name="value">Value of this unit</param>
        /// <param name="previousUnit">The unit type which 'value' is converted from</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>Return 
        ///     <pre> value </pre>
        /// of units 
        ///     <pre> this </pre>
        /// </returns>
        public virtual double ConvertValueTo(double value, Unit previousUnit,double excitationWavelength)
        {
            // A null source unit is treated as noUnit, which every base conversion passes through
            // unchanged.
            if ( previousUnit == null ) { previousUnit = Unit.noUnit; }

            // Without an explicit environment a default AtmosphericEnvironment is used, which the
            // summary calls standard atmospheric conditions.
            return ConvertValueTo(value,previousUnit,new AtmosphericEnvironment() , excitationWavelength);
        }

        /// <summary>
        /// Convert a value of this unit type to the argument-provided unit,
        /// at the argument-provided atmospheric conditions.
        /// </summary>
        /// <param name="value">Value of this unit</param>
        /// <param name="previousUnit">The unit type which 'value' is converted from</param>
        /// <param name="environment">Atmospheric conditions at which to perform the unit conversion.</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>Return 
        ///     <pre> value </pre>
        /// of units 
        ///     <pre> this </pre>
        /// </returns>
        public virtual double ConvertValueTo(double value, Unit previousUnit, AtmosphericEnvironment environment, double excitationWavelength)
        {
            if( previousUnit == null ) { previousUnit = Unit.noUnit; }
            // A null environment is reported as a failed conversion rather than a null reference.
            if( environment == null ) { throw new ConversionException(this,previousUnit); }
            // The pressure, temperature and humidity are passed on separately; this base version
            // ignores them, and only overrides can use them.
            return ConvertValueTo( value,
                                    previousUnit,
                                    environment.PressureInHectoPascals,
                                    environment.TemperatureInCelsius,
                                    environment.RelativeHumidityInPercent,
                                    excitationWavelength);
        }

        /// <summary>
        /// Convert a value of this unit type to the argument-provided unit,
        /// at the argument-provided atmospheric conditions.
        /// </summary>
        /// <param name="value">Value of this unit</param>
        /// <param name="previousUnit">The unit type which 'value' is converted from</param>
        /// <param name="atmPressure_hPa">The atmospheric pressure in hPa</param>
        /// <param name="airTemp_c">The atmospheric temperature in Celsius</param>
        /// <param name="relativeHumididty_perc">The relative humidity in percent</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        /// <returns>Return 
        ///     <pre> value </pre>
        /// of units 
        ///     <pre> this </pre>
        /// </returns>
        public virtual double ConvertValueTo(double value, Unit previousUnit,
            double atmPressure_hPa, double airTemp_c,
            double relativeHumididty_perc, double excitationWavelength)
        {
            // Default rule: only identity or a no-unit source converts, and the value passes
            // through unchanged. previousUnit must not be null here, unlike the shorter overloads.
            if( previousUnit.Equals(this) || IsNoUnit(previousUnit) )
            {
                return value;
            }
            else
            {
                throw new ConversionException(this,previousUnit);
            }
        }

        /// <summary>
        /// Converts a spectrum that had 'no unit' to a unit.
        /// </summary>
        /// <param name="spectrum">The spectrum in question.</param>
        protected virtual void ConvertSpectrumFromNoUnit(SelteTia.SpectrumStruct spectrum)
        {
            // Only Y-axis units may claim a unitless Y axis; other units leave the spectrum
            // untouched.
            if( spectrum.YAxisUnit == noUnit && this is YAxisUnit )
            {
                spectrum.YAxisUnit = ToInt();
            }
        }

        /// <summary>
        /// Convert a spectrum of this unit type to the argument-provided unit type.
        /// 
        /// Spectrum conversions may be lossy in certain cases.
        /// </summary>
        /// <param name="spectrum">The spectrum to be converted. Will 
        ///     <pre> NOT </pre>
        /// be modified,
        /// rather it will be cloned by reference, modified, then returned.</param>
        /// <returns>Return 
        ///     <pre> spectrum </pre>
        /// with the Y-axis converted from its native unit to 
        ///     <pre> this. </pre>
        ///     <pre> spectrum </pre>
        /// that has no valid (YAxis)Unit will be left unchanged.
        ///     <pre> spectrum </pre>
        /// with a YAxis that has a PowerMode of normalized
        /// and scaling of linear will be converted to a linear power mode,
        /// provided that 
        ///     <pre> this </pre>
        /// has its Scaling and PowerMode properties set to AbsolutePower and Linear.
        /// 
        ///     <pre> spectrum </pre>
        /// with unit mWNorm converted to and from unit dBmNorm will likewise be preserved.
        /// </returns>
        /// <exception cref="ConversionException">
        /// If the units are not convertible.</exception>
        /// <exception cref="ArgumentNullException">If spectrum is null.
        /// </exception>
        public virtual void ConvertSpectrumTo(ISpectrum spectrum)
        {
            if( spectrum == null )
            {
                throw new ArgumentNullException("spectrum","The spectrum to convert must not be null.");
            }
            else if( spectrum.xAxisUnit == this || spectrum.yAxisUnit == this )
            {
                return;
            }
            else if( spectrum is Data.SpectrumBase )
            {
                // The conversion works on the underlying struct returned by ViewData, so the
                // spectrum is modified in place through it.
                ConvertSpectrumTo( ( (Data.SpectrumBase)spectrum ).ViewData() );
            }
            else
            {
                throw new System.InvalidOperationException
                ("Cannot convert a spectrum which does not inherit from SpectrumBase.");
            }
        }

        /// <summary>
        /// Helper method to convert a spectrum to this unit type. Supports
        /// backward compatibility with the C library.
        /// </summary>
        /// <param name="spectrum">The spectrum to be converted.</param>
        /// <remarks>
        /// For backwards compatibility with the C library, please use
        /// ConvertSpectrumTo(ISpectrum spectrum).
        /// 
        /// This method throws a ConversionException if the spectrum cannot
        /// be converted to this unit.
        /// </remarks>
        protected virtual void ConvertSpectrumTo( SelteTia.SpectrumStruct spectrum )
        {
            // Same early exit as the ISpectrum overload: a match on either axis means nothing to
            // do.
            if (spectrum.XAxisUnit == ToInt() || spectrum.YAxisUnit == ToInt())
            {
                return;
            }
            else if( spectrum.YAxisUnit == noUnit && this is YAxisUnit )
            {
                ConvertSpectrumFromNoUnit(spectrum);
            }
            else
            {
                throw new ConversionException(this,spectrum);
            }
        }

        /// <summary>
        /// Converts a function to this unit. May be overriden to provide custom
        /// conversion strategies. A sensible default conversion strategy is provided.
        /// </summary>
        /// <param name="function">The function in question. May be mutated and returned if convertable,
        /// may be mutated and thrown if not convertable, or may be mutated and lost forever.</param>
        /// <exception cref="ConversionException">If 'function' does not have a unit 
        /// that is considered convertible by any unit, or if the above conditions are not
        /// respected for any other reason.</exception>
        public virtual void ConvertFunctionTo(MathFunctions.IFunction function)
        {
            // Either the input or the output unit matching this unit counts as already converted.
            if(Equals(function.InputUnit) || Equals(function.OutputUnit))
            {
                return;
            }

            throw new ConversionException(this,function);
        }

        /// <summary>
        /// Convert the value of this unit.
        /// </summary>
        /// <param name="oldValue">old PhysicalValue</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        public virtual PhysicalValue ConvertValueTo( PhysicalValue oldValue, double excitationWavelength)
        {
            // The error is carried through by converting value±error and halving the spread. For a
            // nonlinear conversion such as mW to dBm the two sides are not symmetric: 1±0.5 mW
            // gives about 1.76 and −3.01 dBm, so the error becomes about 2.39 dB.
            var center = ConvertValueTo(oldValue.value,oldValue.unit,excitationWavelength);
            var upper = ConvertValueTo(oldValue.value + oldValue.error,oldValue.unit,excitationWavelength);
            var lower = ConvertValueTo(oldValue.value-oldValue.error,oldValue.unit,excitationWavelength);

            // Math.Abs keeps the error positive when the conversion reverses order.
            return new PhysicalValue( center, Math.Abs(upper-lower)*0.5,this);
        }

        /// <summary>
        /// Convert the value of this unit.
        /// </summary>
        /// <param name="oldValue">old PhysicalValue</param>
        /// <param name="environment">Atmospheric conditions</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        public virtual PhysicalValue ConvertValueTo( PhysicalValue oldValue,
            AtmosphericEnvironment environment, double excitationWavelength )
        {
            // Same error propagation as the overload above, using the given atmospheric
            // conditions.
            var center = ConvertValueTo(oldValue.value,oldValue.unit,environment,excitationWavelength);
            var upper = ConvertValueTo(oldValue.value + oldValue.error,oldValue.unit,environment,excitationWavelength);
            var lower = ConvertValueTo(oldValue.value-oldValue.error,oldValue.unit,environment,excitationWavelength);

            return new PhysicalValue( center, Math.Abs(upper-lower)*0.5,this);
        }

        /// <summary>
        /// Convert the value of this unit.
        /// </summary>
        /// <param name="oldValue">old XAxisRange</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        public virtual XAxisRange ConvertValueTo(XAxisRange oldValue, double excitationWavelength)
        {
            // Low and High are converted independently; a conversion that reverses order, such as
            // wavelength to wavenumber, can yield Low greater than High.
            return new XAxisRange( ConvertValueTo(oldValue.Low,oldValue.Unit,excitationWavelength),
                ConvertValueTo(oldValue.High,oldValue.Unit,excitationWavelength),this);
        }

        /// <summary>
        /// Convert the value of this unit.
        /// </summary>
        /// <param name="oldValue">old XAxisRange</param>
        /// <param name="environment">Atmospheric conditions</param>
        /// <param name="excitationWavelength">The excitation wavelength of the light source in a Raman experiment.</param>
        public virtual XAxisRange ConvertValueTo(XAxisRange oldValue,
            AtmosphericEnvironment environment, double excitationWavelength)
        {
            return new XAxisRange( ConvertValueTo(
                           oldValue.Low,oldValue.Unit,environment,excitationWavelength),
                           ConvertValueTo(oldValue.High,oldValue.Unit,environment,excitationWavelength),
                           this);
        }

        /// <summary>
        /// Gets the equivalent linear unit of this unit. If the unit is already
        /// linear, then a copy is returned.
        /// </summary>
        /// <returns>The newly constructed unit.</returns>
        public virtual Unit GetEquivalentLinearUnit()
        {
            return this.Copy();
        }
        /// <summary>
        /// Gets the equivalent logarithmic unit of this unit. If the unit is already
        /// logarithmic, then a copy is returned.
        /// </summary>
        /// <returns>The newly constructed unit.</returns>
        public virtual Unit GetEquivalentLogUnit()
        {
            // A linear unit is wrapped in a LogarithmicUnit; a unit that is already logarithmic is
            // returned as a copy.
            if( IsLinear() )
            {
                return new LogarithmicUnit(this);
            }
            else
            {
                return Copy();
            }
        }

    } // abstract class Unit
} // Namespace RalleLin
