using System.Collections.ObjectModel;

namespace RalleLin
{
    public interface IEnvironmentMeasuringDevice
    {
        // 3 Sensor offerings: Temperature, humidity, pressure sensors. Size can be 0, 1, 2 or 3
        Collection<IEnvironmentSensor> Sensor { get; }
    }

    public interface IEnvironmentSensor
    {
        bool Exists { get; }
        string Description();

        // Temperature: Kelvin, Pressure: pascal, humidity: %
        Unit ValueUnit { get; }

        double Value { get; set; } // Reading or writing to device

        /// <summary>
        /// When true, the external value takes precedence over the self-measured one.
        /// </summary>
        bool ManualOverride { get; set; } // true=external measurement prevails, false=always use self-measurement
    }
}
