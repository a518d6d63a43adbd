/*
 * Holds one snapshot of a detector channel's signal state, filled by the detector signal analyzer.
 * Each public field carries an AnalysisResult attribute with its caption and unit, and the class
 * attribute marks the input as a device property. The default constructor and Clear reset all
 * values to zero, false or an empty device name. The copy constructor copies each field one by
 * one, and GenerateTable puts a subset into one table row.
 */
using System;
using System.Data;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    [AnalysisOutputClass("Signal Analysis", InputCategory = AnalysisOutputClassAttribute.InputData.DeviceProperty)]
    public class DetectorSignalData : AnalysisResultBase
    {
        [AnalysisResult("ChannelIndex", Unit.noUnit)]
        public uint ChannelIndex;
        [AnalysisResult("Monochromatic source?", Unit.noUnit)]
        public bool IsMonochromatic;
        [AnalysisResult("Broadband source?", Unit.noUnit)]
        public bool IsBroadband;
        /// <summary>
        /// Stored in centimetres; GenerateTable wraps it in a PhysicalValue with a Centimeter unit.
        /// </summary>
        [AnalysisResult("Location of maximum interferogram amplitude", Unit.cm)]
        public double MaxPeakToPeakPosition_cm;
        [AnalysisResult("Maximum Interferogram Amplitude in Counts", Unit.counts)]
        public double MaxPeakToPeakSignal_counts;
        /// <summary>
        /// Taken directly from the channel's percentage reading, not computed here from the counts
        /// value.
        /// </summary>
        [AnalysisResult("Maximum Interferogram Amplitude in Percent", Unit.percent)]
        public double MaxPeakToPeakSignal_percent;

        [AnalysisResult("Last Gain Level Used", Unit.noUnit)]
        public double LastUsedGainLevel;
        [AnalysisResult("Detector has gain in Automatic mode", Unit.noUnit)]
        public bool IsGainAutomatic;
        [AnalysisResult("Last Gain Index Used", Unit.noUnit)]
        public double LastUsedGainIndex;
        [AnalysisResult("Last Signal Offset Used", Unit.noUnit)]
        public uint LastUsedSignalOffset;
        /// <summary>
        /// Gain the channel was set to at analysis time, unlike LastUsedGainLevel, which comes from
        /// the last measurement.
        /// </summary>
        [AnalysisResult("Gain Level For Next Acquisition", Unit.noUnit)]
        public double NextGainLevel;

        [AnalysisResult("Detector Signal Clipped", Unit.noUnit)]
        public bool DetectorSaturated;
        [AnalysisResult("Detector Showing Non-Linear Behavior", Unit.noUnit)]
        public bool DetectorInNonLinearRegime;

        [AnalysisResult("Interferogram Contrast", Unit.noUnit)]
        public double InterferogramContrast;
        /// <summary>
        /// Stays 0 unless the analyzed channel provides a signal offset.
        /// </summary>
        [AnalysisResult("DC Offset Signal", Unit.noUnit)]
        public double DCOffset;

        [AnalysisResult("Signal Offset", Unit.noUnit)]
        public double SignalOffset;

        [AnalysisResult("Detector has filter ON", Unit.noUnit)]
        public bool IsFilterOn;
        [AnalysisResult("Detector has filter in Automatic mode", Unit.noUnit)]
        public bool IsFilterAutomatic;
        [AnalysisResult("Detector has an available filter", Unit.noUnit)]
        public bool IsFilterAvailable;
        /// <summary>
        /// True only when the channel's signal offset reports its DC signal as up to date.
        /// </summary>
        [AnalysisResult("Detector is reading DC Offset signal", Unit.noUnit)]
        public bool IsDCSignalIsUpToDate;

        /// <summary>
        /// Device model followed by its serial in parentheses; empty after a reset.
        /// </summary>
        public string AnalyzedDevice;

        public DetectorSignalData()
            : base()
        {
            Description = "Detector_Signal_Analysis_Result";
            ResetData();
        }

        /// <summary>
        /// Copies every field, including those GenerateTable leaves out, so that Clone returns a
        /// full duplicate.
        /// </summary>
        public DetectorSignalData(DetectorSignalData other)
            : base(other)
        {
            ChannelIndex = other.ChannelIndex;
            IsBroadband = other.IsBroadband;
            IsMonochromatic = other.IsMonochromatic;
            MaxPeakToPeakPosition_cm = other.MaxPeakToPeakPosition_cm;
            MaxPeakToPeakSignal_counts = other.MaxPeakToPeakSignal_counts;
            MaxPeakToPeakSignal_percent = other.MaxPeakToPeakSignal_percent;
            LastUsedGainLevel = other.LastUsedGainLevel;
            NextGainLevel = other.NextGainLevel;
            LastUsedGainIndex = other.LastUsedGainIndex;
            LastUsedSignalOffset = other.LastUsedSignalOffset;
            InterferogramContrast = other.InterferogramContrast;
            DetectorSaturated = other.DetectorSaturated;
            DetectorInNonLinearRegime = other.DetectorInNonLinearRegime;
            AnalyzedDevice = other.AnalyzedDevice;
            IsFilterAutomatic = other.IsFilterAutomatic;
            IsFilterOn = other.IsFilterOn;
            IsFilterAvailable = other.IsFilterAvailable;
            IsGainAutomatic = other.IsGainAutomatic;
            DCOffset = other.DCOffset;
            IsDCSignalIsUpToDate = other.IsDCSignalIsUpToDate;
            SignalOffset = other.SignalOffset;
        }

        public override void Clear()
        {
            ResetData();
        }

            public override IAnalysisResult Clone()
        {
            return new DetectorSignalData(this);
        }

        /// <summary>
        /// Unit changes are ignored; each field keeps the unit given in its attribute.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
        }

        /// <summary>
        /// Ignored for the same reason as SetXAxisUnit.
        /// </summary>
        public override void SetYAxisUnit(Unit newUnit)
        {
        }

        /// <summary>
        /// Produces exactly one row with eight columns: channel index, peak position as a
        /// PhysicalValue in centimetres, both amplitude values, last gain level, contrast, time
        /// stamp and filter state; the other fields are not tabulated.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ChannelIndex", typeof(uint));
            table.Columns.Add("MaxPeakToPeakPosition", typeof(PhysicalValue));
            table.Columns.Add("MaxPeakToPeakSignal_counts", typeof(double));
            table.Columns.Add("MaxPeakToPeakSignal_percent", typeof(double));
            table.Columns.Add("LastUsedGainLevel", typeof(double));
            table.Columns.Add("InterferogramContrast", typeof(double));
            table.Columns.Add("TimeStamp", typeof(DateTime));
            table.Columns.Add("IsFilterOn", typeof(bool));

            table.Rows.Add(ChannelIndex, new PhysicalValue(MaxPeakToPeakPosition_cm, new Centimeter()), MaxPeakToPeakSignal_counts, MaxPeakToPeakSignal_percent, LastUsedGainLevel, InterferogramContrast, TimeStamp, IsFilterOn);
            return table;
        }

        /// <summary>
        /// Defaults shared by the default constructor and Clear.
        /// </summary>
        private void ResetData()
        {
            ChannelIndex = 0;
            IsBroadband = false;
            IsMonochromatic = false;
            MaxPeakToPeakPosition_cm = 0;
            MaxPeakToPeakSignal_counts = 0;
            MaxPeakToPeakSignal_percent = 0;
            LastUsedGainLevel = 0;
            NextGainLevel = 0;
            LastUsedGainIndex = 0;
            LastUsedSignalOffset = 0;
            InterferogramContrast = 0;
            DetectorSaturated = false;
            DetectorInNonLinearRegime = false;
            AnalyzedDevice = String.Empty;
            IsFilterAutomatic = false;
            IsFilterOn = false;
            IsFilterAvailable = false;
            IsGainAutomatic = false;
            DCOffset = 0;
            IsDCSignalIsUpToDate = false;
            SignalOffset = 0;
        }
    }
}
