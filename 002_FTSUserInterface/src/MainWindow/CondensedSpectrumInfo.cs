/*
 * Builds two one-line summaries of a single spectrum for the main window: Message, covering FT
 * acquisition details, grating integration time and resolution, and ToolTip, covering device modes
 * or the amplitude-correction state. The constructor captures the spectrum, device, channel index
 * and settings once and rejects null references. Both properties rebuild their text from these on
 * every read. Each Generate method returns an empty string when its case does not apply, so
 * callers can join only the parts that have text. The spectrum's runtime type (FTSpectrum,
 * IGratingSpectrum or CCDSpectrum) and, for gain, the device's type decide which parts appear.
 */
using System;
using RalleLin;
using RalleLin.Data;
using RalleLin.Formatting;

namespace FTSUserInterface.MainWindow
{
  public class CondensedSpectrumInfo
  {
    private ISpectrum _spectrum;
    private SoftwareSettings _settings;
    private ISpectrumDevice _device;
    private UInt16 _channelIndex;

    /// <summary>
    /// channelIndex is not range-checked here; it is later used to index osa.OSAChannels and is
    /// compared against MaxNumberOfChannels to decide whether gain is shown.
    /// </summary>
    public CondensedSpectrumInfo(ISpectrum lastSpectrum, ISpectrumDevice device, UInt16 channelIndex, SoftwareSettings settings)
    {
      if (lastSpectrum == null)
      {
        throw new ArgumentNullException("lastSpectrum", "Cannot display info on a null spectrum.");
      }
      if (device == null)
      {
        throw new ArgumentNullException("device", "Cannot display info on a null device.");
      }
      if (settings == null)
      {
        throw new ArgumentNullException("settings", "Cannot display info using null settings.");
      }
      _spectrum = lastSpectrum;
      _device = device;
      _channelIndex = channelIndex;
      _settings = settings;
    }

    public String Message
    {
      get
      {
        // An empty spectrum yields an empty message before any resolution or type checks are made.
        if (_spectrum.Length == 0)
        {
          return String.Empty;
        }
        String resolutionInfo = GenerateResolutionInfo();
        if (!String.IsNullOrEmpty(resolutionInfo))
        {
          // The FT and grating parts are joined with no separator between them; the resolution
          // part is preceded by one only when it has text.
          return GenerateFourierTransformSpectrumInfo() + GenerateGratingSpectrumInfo() + _separator + resolutionInfo;
        }
        return GenerateFourierTransformSpectrumInfo() + GenerateGratingSpectrumInfo();
      }
    }

    public String ToolTip
    {
      get
      {
        return GenerateDeviceSetupPanelInfo();
      }
    }

    /// <summary>
    /// Returns "Res. x" for display units with uniform resolution, otherwise "Res. ~x" evaluated at
    /// one point of the spectrum's range; a zero input or a near-zero computed resolution gives an
    /// empty string.
    /// </summary>
    private String GenerateResolutionInfo()
    {
      Double resolution = _spectrum.Resolution;
      // Comparing against Single.Epsilon treats only values that are essentially zero as having no
      // resolution.
      if (Math.Abs(resolution) < Single.Epsilon)
      {
        return String.Empty;
      }

      SpectralResolution spectralRes = new SpectralResolution(_spectrum.ExcitationWavelengthRaman);
      Unit displayUnit = _settings.XAxisUnitIn(DisplayView.Spectrum);
      if (SpectralResolution.HasUniformResolution(displayUnit))
      {
        Double absoluteResolution = spectralRes.CalculateResolution(resolution, displayUnit);
        if (Math.Abs(absoluteResolution) > Single.Epsilon)
        {
          return "Res. " + NumberFormat.FormatValue(absoluteResolution, (Unit) displayUnit.ToInt(), 2);
        }
      }
      else
      {
        Double lowResolutionCalibrationWavelength = displayUnit.ConvertValueTo(_spectrum.XMin, _spectrum.xAxisUnit, _spectrum.ExcitationWavelengthRaman);
        Double highResolutionCalibrationWavelength = displayUnit.ConvertValueTo(_spectrum.XMax, _spectrum.xAxisUnit, _spectrum.ExcitationWavelengthRaman);
        // The resolution is evaluated at the midpoint of the x range converted to the display
        // unit; for example, XMin and XMax converting to 1500 and 1600 give 0.5 * (1500 + 1600) =
        // 1550, which is why the text is prefixed with "~".
        Double displayUnitResolutionCalibrationWavelength = 0.5 * (lowResolutionCalibrationWavelength + highResolutionCalibrationWavelength);
        Double absoluteResolution = spectralRes.CalculateResolution(resolution, displayUnitResolutionCalibrationWavelength, displayUnit);

        if (Math.Abs(absoluteResolution) > Single.Epsilon)
        {
          return "Res. ~" + NumberFormat.FormatValue(absoluteResolution, (Unit) displayUnit.ToInt(), 2);
        }
      }
      return String.Empty;
    }

    private String GenerateFourierTransformSpectrumInfo()
    {
      FTSpectrum fourierSpectrum = _spectrum as FTSpectrum;
      if (fourierSpectrum != null)
      {
        String opdInfo = GenerateOPDInfo(fourierSpectrum);
        String spectrumCalcInfo = GenerateSpectrumCalculationInfo(fourierSpectrum);
        // A new SystemSettings is created on each call; gain is omitted when _channelIndex equals
        // MaxNumberOfChannels().
        SystemSettings systemSettings = new SystemSettings();
        String gainInfo = "";
        if (systemSettings.MaxNumberOfChannels() != _channelIndex)
        {
          gainInfo = GenerateGainInfo(fourierSpectrum);
        }
        String environmentInfo = GenerateEnvironmentInfo(_spectrum);

        // OPD always comes first with no leading separator, followed by calculation, gain and
        // environment, each added with a separator only when it has text; 40 is just the initial
        // capacity.
        System.Text.StringBuilder infoMessage = new System.Text.StringBuilder(40);
        infoMessage.Append(opdInfo);

        if (!String.IsNullOrEmpty(spectrumCalcInfo))
        {
          infoMessage.Append(_separator);
          infoMessage.Append(spectrumCalcInfo);
        }
        if (!String.IsNullOrEmpty(gainInfo))
        {
          infoMessage.Append(_separator);
          infoMessage.Append(gainInfo);
        }
        if (!String.IsNullOrEmpty(environmentInfo))
        {
          infoMessage.Append(_separator);
          infoMessage.Append(environmentInfo);
        }
        return infoMessage.ToString();
      }
      return String.Empty;
    }


    private String GenerateGratingSpectrumInfo()
    {
      IGratingSpectrum gratingSpectrum = _spectrum as IGratingSpectrum;
      if (gratingSpectrum != null)
      {
        return "Integration Time " + NumberFormat.FormatValue(gratingSpectrum.IntegrationTimeInSeconds, new Second());
      }
      return String.Empty;
    }

    /// <summary>
    /// Always produces text; "RH" is appended directly after the humidity percentage, and the three
    /// values are joined by the shared separator.
    /// </summary>
    private static String GenerateEnvironmentInfo(ISpectrum spectrum)
    {
      return NumberFormat.FormatValue(spectrum.Temperature, new DegreesCelsius()) +
                      _separator +
                      NumberFormat.FormatValue(spectrum.Pressure, new HectoPascals()) +
                      _separator +
                      NumberFormat.FormatValue(spectrum.RelativeHumidity, new Percent()) +
                      "RH";
    }

    private static String GenerateOPDInfo(FTSpectrum fourierSpectrum)
    {
      // The range counts as symmetric when |OPDMin| and |OPDMax| differ by less than 10% of
      // |OPDMax|. For example, -1.95 and 2.0 differ by 0.05, which is less than 0.2, so the output
      // is "OPD ±" with the max value. 0 and 2 differ by 2, which gives the min → max form. With
      // OPDMax at 0 the strict test fails, so the range form is used.
      if (Math.Abs(Math.Abs(fourierSpectrum.OPDMin) - Math.Abs(fourierSpectrum.OPDMax)) < 0.1 * Math.Abs(fourierSpectrum.OPDMax))
      {
        return String.Format("OPD ±{0:S}", NumberFormat.FormatValue(fourierSpectrum.OPDMax, new Centimeter(), 2));
      }
      else
      {
        String opdMinString = NumberFormat.FormatValue(fourierSpectrum.OPDMin, new Centimeter(), 2);
        String opdMaxString = NumberFormat.FormatValue(fourierSpectrum.OPDMax, new Centimeter(), 2);
        return String.Format("OPD {0:S} → {1:S}", opdMinString, opdMaxString);
      }
    }

    private static String GenerateSpectrumCalculationInfo(FTSpectrum fourierSpectrum)
    {
      // ZeroFillFactor is cast to int because the "D" format specifier requires an integral type.
      String calculation = String.Format("ZFF: {0:D}", (int)fourierSpectrum.ZeroFillFactor);
      String apodization = "Apod: " + fourierSpectrum.Apodization.ToString();
      return calculation + _separator + apodization;
    }

    private String GenerateGainInfo(FTSpectrum fourierSpectrum)
    {
      OSA osa = _device as OSA;
      if (osa != null)
      {
        // Full scale is 2^bits − 1; for example, 12 ADC bits give 4095, so a peak-to-peak of
        // 2047.5 is shown as 50% PTP.
        Double gainBits = Math.Pow(2, osa.OSAChannels[_channelIndex].ChannelInterface.ChannelDescription.GetAdcBits()) - 1;
        Double gainPTP = osa.OSAChannels[_channelIndex].ChannelInterface.GetLastInterferogramMaxPeakToPeakSignal();

        // Auto or Fixed comes from the channel's current gain setting, while the number shown
        // comes from the spectrum's own GainIndex.
        String gainType = osa.OSAChannels[_channelIndex].Gain.Automatic ? "Auto Gain " : "Fixed Gain ";
        String gainPercentage = NumberFormat.FormatValue((100.0 * gainPTP / gainBits), new Percent()) + " PTP";
        String mainGain = fourierSpectrum.GainIndex.ToString();
        return gainType + mainGain + " (" + gainPercentage + ")";
      }
      else
      {
        // For non-OSA devices, the spectrum's gain at index 0 is shown instead of the channel
        // readout.
        return String.Format("Gain: {0:S}", NumberFormat.FormatGainLevel(fourierSpectrum.GetGain(0)));
      }
    }

    /// <summary>
    /// For FT spectra, resolution and sensitivity modes are formatted according to
    /// InstrumentSeries, and any other series gives empty strings; CCD spectra report whether
    /// amplitude correction is applied.
    /// </summary>
    private String GenerateDeviceSetupPanelInfo()
    {
      FTSpectrum fourierSpectrum = _spectrum as FTSpectrum;
      if (fourierSpectrum != null)
      {
        Int32 resolution = fourierSpectrum.ResolutionMode.value;
        String resolutionStr = "";
        if (fourierSpectrum.InstrumentSeries == "OSA20X")
        {
          // A mode value of 99 is shown as unknown; otherwise the first two characters of the
          // mode's name are kept, which needs a name at least two characters long or Substring
          // throws.
          if (resolution == 99)
          {
            resolutionStr = "Unknown Res";
          }
          else
          {
            String mode = fourierSpectrum.ResolutionMode.ToString();
            resolutionStr = mode.Substring(0, 2) + " Res";
          }
        }
        else if (fourierSpectrum.InstrumentSeries == "OSA30X")
        {
          SingleDeviceMode res = fourierSpectrum.ResolutionMode;
          resolutionStr = res.ToShortString();
        }

        Int32 sensitivity = fourierSpectrum.SensitivityMode.value;
        String sensitivityStr = "";
        if (fourierSpectrum.InstrumentSeries == "OSA20X")
        {
          // Values 0 and 2 take characters 0–2 and 6–8 of the mode name, so those names must be at
          // least nine characters long.
          if (sensitivity == 0 || sensitivity == 2)
          {
            String mode = fourierSpectrum.SensitivityMode.ToString();
            sensitivityStr = mode.Substring(0, 3) + mode.Substring(6, 3) + " Sens";
          }
          else if (sensitivity == 99)
          {
            sensitivityStr = "Unknown Sens";
          }
          else
          {
            String mode = fourierSpectrum.SensitivityMode.ToString();
            sensitivityStr = mode.Substring(0, 2) + " Sens";
          }
        }
        else if (fourierSpectrum.InstrumentSeries == "OSA30X")
        {
          SingleDeviceMode sens = fourierSpectrum.SensitivityMode;
          sensitivityStr = sens.ToShortString();
        }

        System.Text.StringBuilder toolTip = new System.Text.StringBuilder(40);
        if (!String.IsNullOrEmpty(resolutionStr))
        {
          toolTip.Append(resolutionStr);
        }
        // Sensitivity is always preceded by the separator, whether or not resolution text was
        // appended.
        if (!String.IsNullOrEmpty(sensitivityStr))
        {
          toolTip.Append(_separator);
          toolTip.Append(sensitivityStr);
        }
        return toolTip.ToString();
      }

      CCDSpectrum ccdSpectrum = _spectrum as CCDSpectrum;
      if (ccdSpectrum != null)
      {
        System.Text.StringBuilder toolTip = new System.Text.StringBuilder(40);
        toolTip.Append("Amplitude Correction: ");
        // ON means the y-axis unit is a calibrated unit; any other unit reports OFF.
        if (UnitProperties.IsCalibratedUnit(ccdSpectrum.yAxisUnit))
        {
          toolTip.Append("ON");
        }
        else
        {
          toolTip.Append("OFF");
        }
        return toolTip.ToString();
      }
      return String.Empty;
    }

    /// <summary>
    /// The single separator is shared by every join in both properties.
    /// </summary>
    static readonly String _separator = "; ";
  }
}
