/*
 * Holds one wavelength meter result: a value with its error and unit, an averaging count, a value
 * history and the serial of the analyzed device. It exposes these through ITimeAveragedValue,
 * converts the value when the x unit changes, ignores y unit changes and exports a one-row table.
 * A new or cleared instance holds zero in wavenumbers, an average count of 1, an empty message and
 * device, and a fresh history.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace RalleLin.Analysis
{
    [AnalysisOutputClass("Wavelength Meter Analysis", InputCategory = 2)]
    public class WavelengthMeterData : AnalysisDataOfSingleTrace, ITimeAveragedValue
    {
        public WavelengthMeterData()
        {
            Description = "Wavelength_Meter_Analysis_Results";
            analyzedView = DisplayView.Interferogram;
            ResetData();
        }

        // copy constructor;
        public WavelengthMeterData(WavelengthMeterData other) : base(other)
        {
            this.history_wavenumberValues = other.history_wavenumberValues;
            wavelengthMeterValue = other.wavelengthMeterValue;
            averageNum = other.averageNum;
            AnalyzedDevice = other.AnalyzedDevice;
            analyzedView = other.analyzedView;
        }

        #region Properties

        [AnalysisResult("Wavelength Meter Value", Unit.unknownX)]
        public PhysicalValue wavelengthMeterValue;

        [AnalysisResult("Number of Averaged Values", Unit.noUnit)]
        public uint averageNum;

        public ValueHistory history_wavenumberValues;

        public string AnalyzedDevice;

        #endregion

        #region Methods

        public override void Clear()
        {
            ResetData();
        }


        public override IAnalysisResult Clone()
        {
            return new WavelengthMeterData(this);
        }

        /// <summary>
        /// The excitation wavelength is always stored, but the value and _xAxisUnit change only
        /// when the value is a number and the new unit is a legal spectrum x unit. A NaN result
        /// therefore keeps its previous unit.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            analyzedTrace.excitationWavelength = excitationWavelength;
            if (!double.IsNaN(wavelengthMeterValue.value) && UnitProperties.IsLegalSpectrumXaxisUnit(newUnit))
            {
                _xAxisUnit = newUnit;
                wavelengthMeterValue = newUnit.ConvertValueTo(wavelengthMeterValue, analyzedTrace.excitationWavelength);
            }
        }

        public override void SetYAxisUnit(Unit newUnit)
        {
           // Do nothing
        }

        /// <summary>
        /// Builds a table with a single row holding the value, the averaging count, the analyzed
        /// trace index and the time stamp.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("wavelengthMeterValue", typeof(PhysicalValue));
            table.Columns.Add("averageNum", typeof(int));
            table.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            table.Columns.Add("TimeStamp", typeof(DateTime));

            table.Rows.Add(new Object[] {
                wavelengthMeterValue,
                averageNum,
                analyzedTrace.index,TimeStamp
                });

            return table;
        }
        #endregion

        #region ITimeAveragedValue:
        public PhysicalValue Value
        {
            get { return wavelengthMeterValue; }
            set { wavelengthMeterValue = value; }
        }

        public uint AverageNum
        {
            get { return averageNum; }
            set { averageNum = value; }
        }

        public ValueHistory HistoryOfValues
        {
            get { return history_wavenumberValues; }
        }
        #endregion

        #region ITraceAnalysisData
        /// <summary>
        /// Set by WavelengthMeterAnalyzer.Run to the interferograms that were analyzed.
        /// </summary>
        public List<ISpectrum> AnalyzedIgramSpectrums { get; internal set; }
        #endregion
        #region functions of ITimeAveragedValue for adding new Value to history for calculating average

        /// <summary>
        /// Replaces the value and error in place; the history and averageNum stay unchanged.
        /// </summary>
        public virtual void UpdateValue(double newValue, double newError)
        {
            wavelengthMeterValue.value = newValue;
            wavelengthMeterValue.error = newError;
        }

        /// <summary>
        /// Starts a new, empty history.
        /// </summary>
        public virtual void ClearHistory()
        {
            history_wavenumberValues = new ValueHistory();
        }

        #endregion
        #region privates

        /// <summary>
        /// Shared by the constructor and Clear, so both leave the instance in the same state.
        /// </summary>
        private void ResetData()
        {
            wavelengthMeterValue = new PhysicalValue(0, 0, new Wavenumbers());
            averageNum = 1;
            ErrorMessage = string.Empty;
            AnalyzedDevice = string.Empty;
            _xAxisUnit = new Wavenumbers();
            _yAxisUnit = new NoUnit();
            history_wavenumberValues = new ValueHistory();
        }
        #endregion
    }
}
