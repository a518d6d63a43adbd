/*
 * Converts a driver spectrum (wavelength and intensity arrays plus acquisition metadata) into the
 * SPF2 SpectrumStruct that the CCDSpectrum base is built from. The constructor routes the driver
 * object through SpectrumXY_ToSPF. That method checks that the X and Y arrays match, fills
 * metadata via InitializeSpectrumT, then copies the samples via TransferXYdata. The double arrays
 * are narrowed to float and written into the struct's native buffers, after which min/max and
 * wavenumber limits are set using PluginManager's standard air conditions. A failure during
 * conversion reaches the caller as a SpectrometerException wrapping the original exception.
 */
namespace RalleLin.Plugins.CCT.Spectrum
{
  using System;
  using System.Linq;
  using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
  using SelteTia;
  using RalleLin.Data;
  using RalleLin.Plugins.CCT.Properties;

  public class CompactSpectrum : CCDSpectrum
  {
    internal const float VirtualNoiseIntensity_percent = 1f;

    private readonly ISpectrumXY _acquiredSpectrum;
    
    /// <summary>
    /// The base constructor call runs before the body, so a null spectrum is reported by
    /// SpectrumXY_ToSPF as a SpectrometerException before the null check below is reached.
    /// </summary>
    public CompactSpectrum(ISpectrumXY spectrum, string deviceName) : base(SpectrumXY_ToSPF(spectrum, deviceName))
    {
      _acquiredSpectrum = spectrum ?? throw new ArgumentNullException(nameof(spectrum), "Measured Spectrum is Null");
    }

    /// <summary>
    /// Returns the acquired spectrum in SPF2 format.
    /// </summary>
    public static SpectrumStruct SpectrumXY_ToSPF(Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.ISpectrumXY spectrum, string deviceName)
    {
      // This local helper throws instead of returning, so each call site ends the method with a
      // SpectrometerException that carries the original exception as its inner exception.
      Thorlabs.SpectraData.Exchange.SpectrometerException WrapInitializationException(Exception ex)
      {
        throw new Thorlabs.SpectraData.Exchange.SpectrometerException("Error occurred converting Spectrum into SPF2 format", ex);
      }

      if (spectrum == null)
      {
        WrapInitializationException(new ArgumentNullException(nameof(spectrum), "Measured Spectrum is Null"));
      }

      double[] arrayX = spectrum.Wavelength;
      double[] arrayY = spectrum.Intensity;

      try
      {
        // An ArgumentException thrown here is caught below and wrapped, so callers see
        // SpectrometerException. Two empty arrays pass this check and yield a struct with length
        // 0.
        if (arrayX == null || arrayY == null || arrayX.Length != arrayY.Length)
        {
          throw new ArgumentException("Inconsistent dimensions of XY data", nameof(arrayY));
        }

        // number of values
        uint length = (uint)arrayX.Length;

        // get constant meta data from the device spectrum object
        SpectrumStruct output = InitializeSpectrumT(spectrum, length, deviceName, false);

        // copy calibrated data into the SpectrumXY object
        TransferXYdata(output, arrayX, arrayY);

        return output;
      }
      catch (Exception ex)
      {
        WrapInitializationException(ex);
      }

      return null;
    }
    


    /// <summary>
    /// Initializes SPF2 data file metadata based on the provided device spectrum.
    /// </summary>
    public static SpectrumStruct InitializeSpectrumT(ISpectrumXY spectrum, uint length, string deviceName, bool isWavelength)
    {
      if (spectrum == null)
      {
        throw new ArgumentNullException(nameof(spectrum), "Measured Spectrum is Null");
      }

      // Only metadata is read here; the name is fixed to "CCT", the comment is left empty, and
      // isWavelength is passed through unchanged.
      DateTime timestampUtc = spectrum.Acquired;
      float exposure_ms = spectrum.SensorExposureMs;
      int ave = spectrum.HardwareAverage;
      bool inputTrigger = spectrum.InputHardwareTrigger;
      bool amplCorr = spectrum.AmplitudeCorrected;

      string name = "CCT";
      string comment = String.Empty;

      return InitializeSpectrumT(length, deviceName, name, comment, isWavelength, timestampUtc, exposure_ms, ave, inputTrigger, amplCorr);
    }

    public static SpectrumStruct InitializeSpectrumT(uint length, string deviceName, string name, string comment, bool isWavelength, DateTime timestampUtc, float exposure_ms, int ave, bool inputTrigger, bool amplCorr)
    {
      // The Y unit follows the amplitude-correction flag, and the UTC acquisition time is stored
      // as local time. Exposure is rounded up to whole milliseconds, e.g. 12.3 ms becomes 13.
      // Integration time is exposure times averages without rounding, e.g. 12.3 ms with 10
      // averages gives 123 ms.
      return new SpectrumStruct(length, true)
      {
        instrumentType = (byte)InstrumentType.GratingWithCCD,
        instrument_model = 0, // deprecated
        InstrumentModel = Attributes.Default.DeviceModelDefaultCode,
        instrumentSeriesIdentifier = Attributes.Default.SeriesIdentifier,
        interferometerSerial = deviceName ?? "Unknown",
        type = (int)SpectrumType.EmissionSpectrum,

        XAxisUnit = (int)Unit.nmVac,
        YAxisUnit = (amplCorr) ? (int)Unit.calibratedIntensity : (int)Unit.counts,
        TimeStamp = timestampUtc.ToLocalTime(),

        Length = length,
        sensorExposure_ms = (ushort)Math.Ceiling(exposure_ms),
        averageNum = (uint)ave,
        integrationTime_ms = (double)exposure_ms * ave,
        stacking_count = 1,
        triggerMode = (inputTrigger) ? (short)1 : (short)0,
        xValueFormat = XDataFormat.FLOAT_TYPE,

        Name = name,
        Comment = comment,

        air_temp = (float)PluginManager.StandardAir.TemperatureInCelsius,
        air_press = (float)PluginManager.StandardAir.PressureInHectoPascals,
        air_relHum = (float)PluginManager.StandardAir.RelativeHumidityInPercent
      };
    }

    /// <summary>
    /// Transfers the provided double data to the <paramref name="output"/>.
    /// </summary>
    private static void TransferXYdata(SpectrumStruct output, double[] arrayX, double[] arrayY)
    {
      if (output == null)
      {
        throw new ArgumentNullException(nameof(output), "Measured Spectrum is Null");
      }
      if (arrayX == null)
      {
        throw new ArgumentException("Measured Spectrum is Null", nameof(arrayX));
      }
      if (arrayY == null)
      {
        throw new ArgumentException("Measured Spectrum is Null", nameof(arrayY));
      }

      // convert double array to float (due to performance)
      float[] xAxis = arrayX.Select(x => (float)x).ToArray();
      // Select copies into new float arrays, so the driver's double arrays are left unchanged and
      // precision beyond float is dropped.
      float[] yAxis = arrayY.Select(y => (float)y).ToArray();

      // Transfer data to output object
      TransferXYdata(output, xAxis, yAxis);
    }

    /// <summary>
    /// Transfers <paramref name="xAxis"/> and <paramref name="yAxis"/> data to the <paramref name="output"/> object.
    /// </summary>
    /// <param name="xAxis">Native result of the driver (wavelengt in vacuum)</param>
    /// <param name="yAxis">Native amplitude result of the driver (counts, or calibrated intensity when amplitude corrected)</param>
    /// <param name="output">Native object</param>
    internal unsafe static void TransferXYdata(SpectrumStruct output, float[] xAxis, float[] yAxis)
    {
      // Null, mismatched or empty input returns silently, leaving the struct's data, min/max and
      // wavenumber fields untouched. An empty array would also make Min and Max below throw.
      if (output == null || xAxis == null || yAxis == null || xAxis.Length != yAxis.Length || xAxis.Length == 0)
      {
        return;
      }

      float minY = yAxis.Min();
      float maxY = yAxis.Max();

      fixed (float* xNative = xAxis, yNative = yAxis)
      {
        // These native buffers must hold at least xAxis.Length floats; their size comes from the
        // length that InitializeSpectrumT received, taken from the same array.
        float* xSpf = output.GetXArray();
        float* ySpf = output.GetSpectralData();
        
        // Copy operation of managed data arrays (.NET) into native arrays (C++) of the spf2 object
        for (int i = 0; i < xAxis.Length; i++)
        {
          xSpf[i] = xNative[i];
          ySpf[i] = yNative[i];
        }
      }


      // Native min/max values (deprecated)
      output.x_min = xAxis.Min();
      output.x_max = xAxis.Max();

      // calculation for custom units
      var conv = new UnitConversions();
      float temp = (float)PluginManager.StandardAir.TemperatureInCelsius;
      float press = (float)PluginManager.StandardAir.PressureInHectoPascals;
      float humid = (float)PluginManager.StandardAir.RelativeHumidityInPercent;

      // Wavenumber falls as wavelength rises, so the minimum wavenumber is converted from x_max
      // and the maximum from x_min. For example, with limits of 500 nm and 1000 nm, 1000 nm gives
      // the lower wavenumber.
      output.x_minWnr = (float)conv.ConvertNanometerAirToWaveNumber(output.x_max,press,temp,humid);
      output.x_maxWnr = (float)conv.ConvertNanometerAirToWaveNumber(output.x_min,press,temp,humid);
      output.y_min = minY;
      output.y_max = maxY;
    }


    // digital filter coefficients
    static readonly double[] ConfigSmoothingKernel =
    {
      0.0003285668097285,
      0.0153954969387384,
      0.1002219961241172,
      0.2333946951008042,
      0.3013184900532234,
      0.2333946951008042,
      0.1002219961241172,
      0.0153954969387384,
      0.0003285668097285
    };


  }
}
