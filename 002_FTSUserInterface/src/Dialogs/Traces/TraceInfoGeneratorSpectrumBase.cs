using System.Collections.Generic;
using System.Globalization;

using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Formatting;
using RalleLin.Plugins;
using RalleLin.Settings;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Traces
{
  /// <summary>
  /// Generates, updates a list of TraceInfo which display informations 
  /// about the currently selected trace in FTSUserInterface (General, Instrument, Data, 
  /// Validation, Acquistion, Set up, Service, Environemnt).
  /// </summary>
  internal class TraceInfoGeneratorSpectrumBase : TraceInfoGeneratorBase
  {
    #region Constructor

    /// <summary>
    /// Creates a new instance of the TraceInfoGenerator.
    /// </summary>
    public TraceInfoGeneratorSpectrumBase(IDeviceManagerWithPlugins deviceManagerWithPlugins)
      : base(deviceManagerWithPlugins)
    {
    }

    #endregion

    #region Methods
    /// <summary>
    /// Claims only array-backed traces whose spectrum is not a CCDSpectrum, FTSpectrum or
    /// CrossSection; those types are left to other generators.
    /// </summary>
    public override bool IsGeneratorFor(ITrace trace)
    {
      // Returning early here means GetSpectrum is only reached for TraceDataWithArray data.
      if (!(trace.data is TraceDataWithArray))
      {
        return false;
      }

      ISpectrum spectrum = GetSpectrum(trace);
      // Exact type comparison, not "is": a subclass of these types is still claimed by this
      // generator, so keep the checks in this form unless that is intended.
      if (typeof(CCDSpectrum) == spectrum.GetType())
      {
        return false;
      }

      if (typeof(FTSpectrum) == spectrum.GetType())
      {
        return false;
      }

      if (typeof(CrossSection) == spectrum.GetType())
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Updates the TraceInfo for a given trace.
    /// </summary>
    /// <param name="trace">The new trace to be displayed in the TraceInfo.</param>
    public override IList<TraceInfoPropertyEntry> ListProperties(ITrace trace, UserExperienceLevel userExperienceLevel)
    {
      if (trace == null)
      {
        throw new System.ArgumentNullException("trace", "Cannot list the properties of a null trace.");
      }

      // Every entry goes through the collection, which drops identified fields that the device
      // plugin's configuration does not list, so the section order below is the display order of
      // what survives.
      ISpectrum spectrum = GetSpectrum(trace);
      var propertyList = new TraceInfoPropertyCollection(spectrum, deviceManagerWithPlugins);
      propertyList.AddRange(UpdateInstrumentInfo(spectrum, userExperienceLevel));
      propertyList.AddRange(UpdateDataInfo(spectrum));
      propertyList.AddRange(UpdateValidityInfo(spectrum));
      propertyList.AddRange(UpdateAcquisitionSettingsInfo(spectrum, userExperienceLevel));
      propertyList.AddRange(UpdateEnvironmentInfo(spectrum));
      propertyList.AddRange(UpdateGeneralPropertiesInfo(spectrum, userExperienceLevel));
      // Service entries are appended last and only for ServiceMode; other levels never see them
      // even if the plugin configuration lists them.
      if (IsServiceModeUser(userExperienceLevel))
      {
        propertyList.AddRange(UpdateServiceModeInfo(spectrum, userExperienceLevel));
      }

      return propertyList.ToList();
    }

    /// <summary>
    /// Update the trace information about the instrument.
    /// </summary>
    /// <param name="spectrum">The new spectrum used to update the TraceInfo.</param>
    protected virtual IList<TraceInfoPropertyEntry> UpdateInstrumentInfo(ISpectrum spectrum, UserExperienceLevel userExpLevel)
    {
      var entryList = new List<TraceInfoPropertyEntry>();

      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InstrumentModel, spectrum.InstrumentModel, PropertyGroupType.Instrument)
      );

      if (!string.IsNullOrEmpty(spectrum.InstrumentSerial))
      {
        entryList.Add(
          new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InstrumentSerial, spectrum.InstrumentSerial, PropertyGroupType.Instrument)
        );
      }

      // Firmware version is shown only to service users, regardless of the plugin configuration.
      if (IsServiceModeUser(userExpLevel))
      {
        entryList.Add(
          new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.FirmwareVersion, spectrum.FirmwareVersion, PropertyGroupType.Instrument)
        );
      }

      // The port is shown only for OSA300 instruments and only in service mode; both conditions
      // must hold.
      if (IsOSA300(spectrum) && IsServiceModeUser(userExpLevel))
      {
        entryList.Add(
          new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.ChannelIndex, GetChannelIndexString(spectrum.ChannelIndex), PropertyGroupType.Instrument)
        );
      }

      if (!string.IsNullOrEmpty(spectrum.InstrumentOperator))
      {
        entryList.Add(
          new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Operator, spectrum.InstrumentOperator, PropertyGroupType.Instrument)
        );
      }
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Date, FormatDate(spectrum.TimeStamp), PropertyGroupType.Instrument)
      );
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.Time, FormatTime(spectrum.TimeStamp), PropertyGroupType.Instrument)
      );
      return entryList;
    }

    /// <summary>
    /// Channel index 6 is the stitched channel (see IsStitched); any other index is shown as its
    /// plain number, e.g. 2 gives "2".
    /// </summary>
    private string GetChannelIndexString(ushort ChannelIndex) => ChannelIndex == 6 ? "Stitched" : ChannelIndex.ToString();

    protected static IList<TraceInfoPropertyEntry> UpdateDataInfo(ISpectrum spectrum)
    {
      var entryList = new List<TraceInfoPropertyEntry>();

      // The data type is omitted when the model string contains "CCS"; InstrumentModel must not be
      // null here or Contains throws.
      if (!spectrum.InstrumentModel.Contains("CCS"))
      {
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SpectrumType, spectrum.Type.ToString(), PropertyGroupType.Data)
      );
      }

      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.XAxisUnit, spectrum.xAxisUnit.ToString(), PropertyGroupType.Data)
      );
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.YAxisUnit, spectrum.yAxisUnit.ToString(), PropertyGroupType.Data)
      );

      return entryList;
    }

    /// <summary>
    /// Update the trace acquisition settings.
    /// </summary>
    /// <param name="spectrum">The given spectrum.</param>
    protected virtual IList<TraceInfoPropertyEntry> UpdateAcquisitionSettingsInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
    {
      var the_entryList = new List<TraceInfoPropertyEntry>();

      // Zero and double.MaxValue both mean no excitation wavelength, so the entry is skipped for
      // either; e.g. 785.0 is shown as "785.000 nm" with invariant formatting.
      if ((spectrum.ExcitationWavelengthRaman != 0.0) &&
          (spectrum.ExcitationWavelengthRaman != double.MaxValue))
      {
        string excitationWavelengthRamanString = spectrum.ExcitationWavelengthRaman.ToString
          ("0.000 nm", NumberFormatInfo.InvariantInfo);
        the_entryList.Add(
          new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.RamanExcitationLaserWavelength,
              excitationWavelengthRamanString,
              PropertyGroupType.Acquisition)
        );
      }

      // Rolling averages get the " (rolling average)" suffix, e.g. 16 becomes "16 (rolling
      // average)"; otherwise just "16".
      if (spectrum.RollingAverage)
      {
        // In interferogram views the interferogram average count is shown, and only for OSA300;
        // other series get no averages entry in these views at all.
        if (IsDisplayedAsInterferogram(spectrum) || IsDisplayedAsRawInterferogram(spectrum))
        {
          if (IsOSA300(spectrum))
            the_entryList.Add(
              new TraceInfoPropertyEntry(
                TraceInfoFieldIdentifier.InterferogramAverages,
                string.Format("{0:D} (rolling average)", spectrum.InterferogramAverageNum),
                PropertyGroupType.Acquisition)
              );
        }
        else
        {
          the_entryList.Add(
            new TraceInfoPropertyEntry(
              TraceInfoFieldIdentifier.SpectrumAverages,
              string.Format("{0:D} (rolling average)", spectrum.AverageNum),
              PropertyGroupType.Acquisition)
            );
        }
      }
      else
      {
        if (IsDisplayedAsInterferogram(spectrum) || IsDisplayedAsRawInterferogram(spectrum))
        {
          if (IsOSA300(spectrum))
            the_entryList.Add(
              new TraceInfoPropertyEntry(
                TraceInfoFieldIdentifier.InterferogramAverages,
                string.Format("{0:D}", spectrum.InterferogramAverageNum),
                PropertyGroupType.Acquisition)
              );
        }
        else
        {
          the_entryList.Add(
            new TraceInfoPropertyEntry(
              TraceInfoFieldIdentifier.SpectrumAverages,
              string.Format("{0:D}", spectrum.AverageNum),
              PropertyGroupType.Acquisition)
            );
        }
      }

      return the_entryList;
    }

    /// <summary>
    /// Update the trace environmental properties.
    /// </summary>
    /// <param name="spectrum">The given spectrum.</param>
    protected virtual IList<TraceInfoPropertyEntry> UpdateEnvironmentInfo(ISpectrum spectrum)
    {
      return new List<TraceInfoPropertyEntry>();
    }

    /// <summary>
    /// Update the trace validity information.
    /// </summary>
    /// <param name="spectrum">The given spectrum.</param>
    protected virtual IList<TraceInfoPropertyEntry> UpdateValidityInfo(ISpectrum spectrum)
    {
      return new List<TraceInfoPropertyEntry>();
    }

    /// <summary>
    /// Update the trace general properties.
    /// </summary>
    /// <param name="spectrum">The given spectrum.</param>
    protected virtual IList<TraceInfoPropertyEntry> UpdateGeneralPropertiesInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
    {
      var entryList = new List<TraceInfoPropertyEntry>();

      // The sample count is labelled by the current view: interferogram samples for either
      // interferogram view, spectrum samples for every other view.
      if (IsDisplayedAsInterferogram(spectrum) || IsDisplayedAsRawInterferogram(spectrum))
      {
        entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InterferogramLength,
          spectrum.Length.ToString("D", NumberFormatInfo.InvariantInfo), PropertyGroupType.Properties)
        );
      }
      else
      {
        entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SpectrumLength,
          spectrum.Length.ToString("D", NumberFormatInfo.InvariantInfo), PropertyGroupType.Properties)
        );
      }

      // X and Y limits are formatted in the spectrum's current axis units, so switching the y unit
      // changes the YMin and YMax text.
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.XMin, NumberFormat.FormatValue(spectrum.XMin, spectrum.xAxisUnit), PropertyGroupType.Properties)
      );
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.XMax, NumberFormat.FormatValue(spectrum.XMax, spectrum.xAxisUnit), PropertyGroupType.Properties)
      );
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.YMin, NumberFormat.FormatValue(spectrum.YMin, spectrum.yAxisUnit), PropertyGroupType.Properties)
      );
      entryList.Add(
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.YMax, NumberFormat.FormatValue(spectrum.YMax, spectrum.yAxisUnit), PropertyGroupType.Properties)
      );

      return entryList;
    }

    /// <summary>
    /// Update the information displayed in the TraceInfo dialog that are only for the service mode users.
    /// </summary>
    /// <param name="spectrum">The spectrum generating the information.</param>
    /// <param name="userExperienceLevel">The user mode defined in the settings.</param>
    protected virtual IList<TraceInfoPropertyEntry> UpdateServiceModeInfo(ISpectrum spectrum, UserExperienceLevel userExperienceLevel)
    {
      return new List<TraceInfoPropertyEntry>()
      {
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SoftwareVersion, spectrum.SoftwareVersion, PropertyGroupType.Service),
        new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.InstrumentSeriesIdentifier, spectrum.SeriesIdentifier, PropertyGroupType.Service),
      };
    }

    /// <summary>
    /// True if spectrum is for an OSA200 series instrument, false if it is not.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsOSA200(ISpectrum spectrum)
    {
      return OSAModelInformation.GetSeriesStringAsSeries(spectrum.InstrumentSeries) == Series.OSA200;
    }

    /// <summary>
    /// True if spectrum is for an OSA300 series instrument, false if it is not.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsOSA300(ISpectrum spectrum)
    {
      return OSAModelInformation.GetSeriesStringAsSeries(spectrum.InstrumentSeries) == Series.OSA300;
    }

    /// <summary>
    /// True if spectrum is Stitched, false if it is not.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsStitched(ISpectrum spectrum)
    {
      // Channel index 6 marks a stitched spectrum, matching the "Stitched" label used for the port
      // entry.
      return spectrum.ChannelIndex == 0x06;
    }


    /// <summary>
    /// Determines whether the given spectrum is displayed as spectrum.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsDisplayedAsSpectrum(ISpectrum spectrum)
    {
      return spectrum.DisplayedInView == DisplayView.Spectrum;
    }

    /// <summary>
    /// Determines whether the given spectrum is displayed in raw mode as spectrum.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsDisplayedAsRawSpectrum(ISpectrum spectrum)
    {
      return spectrum.DisplayedInView == DisplayView.RawSpectrum;
    }

    /// <summary>
    /// Determines whether the given spectrum is displayed as interferogram.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsDisplayedAsInterferogram(ISpectrum spectrum)
    {
      return spectrum.DisplayedInView == DisplayView.Interferogram;
    }

    /// <summary>
    /// Determines whether the given spectrum is displayed in raw mode as interferogram.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public bool IsDisplayedAsRawInterferogram(ISpectrum spectrum)
    {
      return spectrum.DisplayedInView == DisplayView.RawInterferogram;
    }

    /// <summary>
    /// Determines whether the user is in service mode. 
    /// </summary>
    /// <param name="userExperienceLevel">The user mode defined in the settings.</param>
    /// <returns>True if the user is in the service mode, false otherwise.</returns>
    public bool IsServiceModeUser(UserExperienceLevel userExperienceLevel)
    {
      return userExperienceLevel == UserExperienceLevel.Service;
    }

    /// <summary>
    /// Determines whether the user is in the basic mode.
    /// </summary>
    /// <param name="userExperienceLevel">The user mode defined in the settings.</param>
    public bool IsBasicUser(UserExperienceLevel userExperienceLevel)
    {
      return userExperienceLevel == UserExperienceLevel.Basic;
    }
    #endregion
  }
}
