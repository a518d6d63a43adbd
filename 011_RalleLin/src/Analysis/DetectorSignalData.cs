using System;
using System.Data;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Device-category result listing the detector signal, gain, filter and offset state of one
    /// channel.
    /// </summary>
    [AnalysisOutputClass("Signal Analysis", InputCategory = AnalysisOutputClassAttribute.InputData.DeviceProperty)]
    public class DetectorSignalData : AnalysisResultBase
    {
        [AnalysisResult("ChannelIndex", 0)]
        public uint ChannelIndex;
        [AnalysisResult("Monochromatic source?", 0)]
        public bool IsMonochromatic;
        [AnalysisResult("Broadband source?", 0)]
        public bool IsBroadband;
        [AnalysisResult("Location of maximum interferogram amplitude", Unit.cm)]
        public double MaxPeakToPeakPosition_cm;
        [AnalysisResult("Maximum Interferogram Amplitude in Counts", Unit.counts)]
        public double MaxPeakToPeakSignal_counts;
        [AnalysisResult("Maximum Interferogram Amplitude in Percent", Unit.percent)]
        public double MaxPeakToPeakSignal_percent;

        [AnalysisResult("Last Gain Level Used", 0)]
        public double LastUsedGainLevel;
        [AnalysisResult("Detector has gain in Automatic mode", 0)]
        public bool IsGainAutomatic;
        [AnalysisResult("Last Gain Index Used", 0)]
        public double LastUsedGainIndex;
        [AnalysisResult("Last Signal Offset Used", 0)]
        public uint LastUsedSignalOffset;
        [AnalysisResult("Gain Level For Next Acquisition", 0)]
        public double NextGainLevel;

        [AnalysisResult("Detector Signal Clipped", 0)]
        public bool DetectorSaturated;
        [AnalysisResult("Detector Showing Non-Linear Behavior", 0)]
        public bool DetectorInNonLinearRegime;

        [AnalysisResult("Interferogram Contrast", 0)]
        public double InterferogramContrast;
        [AnalysisResult("DC Offset Signal", 0)]
        public double DCOffset;

        [AnalysisResult("Signal Offset", 0)]
        public double SignalOffset;

        [AnalysisResult("Detector has filter ON", 0)]
        public bool IsFilterOn;
        [AnalysisResult("Detector has filter in Automatic mode", 0)]
        public bool IsFilterAutomatic;
        [AnalysisResult("Detector has an available filter", 0)]
        public bool IsFilterAvailable;
        [AnalysisResult("Detector is reading DC Offset signal", 0)]
        public bool IsDCSignalIsUpToDate;

        public string AnalyzedDevice;

        public DetectorSignalData()
            : base()
        {
            Description = "Detector_Signal_Analysis_Result";
            ResetData();
        }

        /// <summary>
        /// Copy constructor. Every reported field is copied.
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
        /// Device results have no axes, so unit changes are ignored.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
        }

        public override void SetYAxisUnit(Unit newUnit)
        {
        }

        /// <summary>
        /// Builds a one-row table of a subset of the results. The peak position is stored with a
        /// centimeter unit.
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
        /// Resets every field to zero, false or an empty string.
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
