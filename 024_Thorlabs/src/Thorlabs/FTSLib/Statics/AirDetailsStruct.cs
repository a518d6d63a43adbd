/*
 * Holds one set of air conditions as an immutable IAirDetails value: temperature in °C, pressure
 * in hPa and relative humidity in percent. ToString, equality, hashing and deconstruction are
 * written out by hand in the style of a record. StandardAirExtensions supplies preset conditions
 * and copies any IAirDetails into this struct. Values are stored as given and no ranges are
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Thorlabs.FTSLib.Statics.Datasets;

namespace Thorlabs.FTSLib.Statics;

public readonly struct AirDetailsStruct : IAirDetails, IEquatable<AirDetailsStruct>
{
    private readonly double _temperatureInCelsius;
    private readonly double _pressureInHectoPascals;
    private readonly double _relativeHumidityInPercent;
    /// <summary>
    /// Stores the three values unchanged. The presets instead call the parameterless form, which
    /// starts from zeros and then sets each value through the init accessors.
    /// </summary>
    public AirDetailsStruct(double TemperatureInCelsius, 
        double PressureInHectoPascals, 
        double RelativeHumidityInPercent)
    {
        _temperatureInCelsius = TemperatureInCelsius;
        _pressureInHectoPascals = PressureInHectoPascals;
        _relativeHumidityInPercent = RelativeHumidityInPercent;
    }

    public double TemperatureInCelsius
    {
        get => _temperatureInCelsius;
        // The init accessor writes the readonly field, so an object initializer can set the value
        // only while the struct is being created.
        init => _temperatureInCelsius = value;
    }
    public double PressureInHectoPascals
    {
        get => _pressureInHectoPascals;
        init => _pressureInHectoPascals = value;
    }
    public double RelativeHumidityInPercent
    {
        get => _relativeHumidityInPercent;
        init => _relativeHumidityInPercent = value;
    }
    /// <summary>
    /// With the ISO preset this gives "AirDetailsStruct { TemperatureInCelsius = 20,
    /// PressureInHectoPascals = 1013, RelativeHumidityInPercent = 50 }". The doubles are formatted
    /// with the current culture, and because PrintMembers returns true the space before the brace
    /// is always added.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(nameof(AirDetailsStruct));
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("TemperatureInCelsius = ");
        builder.Append(TemperatureInCelsius);
        builder.Append(", PressureInHectoPascals = ");
        builder.Append(PressureInHectoPascals);
        builder.Append(", RelativeHumidityInPercent = ");
        builder.Append(RelativeHumidityInPercent);
        return true;
    }
    public static bool operator !=(AirDetailsStruct left, AirDetailsStruct right) => !(left == right);
    public static bool operator ==(AirDetailsStruct left, AirDetailsStruct right) => left.Equals(right);
    public override int GetHashCode()
    {
        // Combines the three field hashes by multiplying by -1521134295 and adding, so the same
        // values held in different fields give different hashes.
        return ((EqualityComparer<double>.Default.GetHashCode(_temperatureInCelsius) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(_pressureInHectoPascals)) * -1521134295) + EqualityComparer<double>.Default.GetHashCode(_relativeHumidityInPercent);
    }
    public override bool Equals(object? obj) => obj is AirDetailsStruct @struct && Equals(@struct);
    public bool Equals(AirDetailsStruct other)
    {
        // Compares with double.Equals, so two structs that both hold NaN are equal, and == on the
        // struct follows this unlike == on raw doubles.
        return EqualityComparer<double>.Default.Equals(_temperatureInCelsius, other._temperatureInCelsius) && EqualityComparer<double>.Default.Equals(_pressureInHectoPascals, other._pressureInHectoPascals) && EqualityComparer<double>.Default.Equals(_relativeHumidityInPercent, other._relativeHumidityInPercent);
    }
    public void Deconstruct(out double TemperatureInCelsius, out double PressureInHectoPascals, out double RelativeHumidityInPercent)
    {
        TemperatureInCelsius = this.TemperatureInCelsius;
        PressureInHectoPascals = this.PressureInHectoPascals;
        RelativeHumidityInPercent = this.RelativeHumidityInPercent;
    }
}

public static class StandardAirExtensions
{
    /// <summary>
    /// i.e. at 20 °C, 1013 hPa pressure and 50% relative humidity
    /// </summary>
    public static AirDetailsStruct Air_ISO5011() => new AirDetailsStruct()
    {
        TemperatureInCelsius = 20,
        PressureInHectoPascals = 1013,
        RelativeHumidityInPercent = 50,
    };

    public static AirDetailsStruct Air_STP_IUPAC() => new AirDetailsStruct()
    {
        TemperatureInCelsius = 0,
        PressureInHectoPascals = 1000,
        RelativeHumidityInPercent = 0
    };

    public static AirDetailsStruct Air_NIST_ASD_STANDARD() => new AirDetailsStruct()
    {
        TemperatureInCelsius = 15,
        PressureInHectoPascals = 1013.25,
        RelativeHumidityInPercent = 0
    };

    /// <summary>
    /// Copies the explicit details of any Air source.
    /// </summary>
    /// <returns>An explicit value instance that contains the internal settings.</returns>
    public static AirDetailsStruct CopyDetailsStruct(this IAirDetails src)
    {
        // Reads each property of src once. A null src throws NullReferenceException even though
        // this is called in extension form.
        return new AirDetailsStruct
        {
            TemperatureInCelsius = src.TemperatureInCelsius,
            PressureInHectoPascals = src.PressureInHectoPascals,
            RelativeHumidityInPercent = src.RelativeHumidityInPercent
        };
    }
}
