/*
 * Holds one coherence-length result for a single analyzed trace. Alongside the length it keeps a
 * flag for when the length exceeds what the interferometer can measure, and a count of averaged
 * values. The ITimeAveragedValue members let a time-averaging caller read and write the value, the
 * average count and a value history. SetToDefault sets the starting state for the default
 * constructor and for Clear, and Clone goes through the copy constructor. GenerateTable flattens
 * the current fields into a one-row DataTable.
 */
using System;
using System.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Marks the class as the output of the coherence length analysis, taking TraceX input.
    /// </summary>
    [AnalysisOutputClass("Coherence Length Analysis", InputCategory = AnalysisOutputClassAttribute.InputData.TraceX)]
    public class CoherenceLengthData : AnalysisDataOfSingleTrace, ITimeAveragedValue
    {
        #region Public Data Members

        [AnalysisResult("Coherence Length", Unit.cm)]
        public PhysicalValue coherenceLength;
        [AnalysisResult("Coherence Length Longer than Maximum Measurable Value", Unit.noUnit)]
        public bool limitedByInterferometer;
        [AnalysisResult("Number of Averaged Values", Unit.noUnit)]
        public uint averageNum;

        #endregion

        #region Private Data Members

        /// <summary>
        /// Backs HistoryOfValues; SetToDefault and ClearHistory each install a new empty instance.
        /// </summary>
        public ValueHistory history_length_cm;

        public string AnalyzedDevice;

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Sets a zero length with zero error in centimeters, averageNum 1, no analyzed device, not
        /// limited, and a fresh history. It also fixes the base axis units to centimeters for x and
        /// no unit for y; the empty SetXAxisUnit and SetYAxisUnit never change them.
        /// </summary>
        private void SetToDefault()
        {
            coherenceLength = new PhysicalValue(0.0, 0.0, new Centimeter());
            averageNum = 1;
            AnalyzedDevice = string.Empty;
            limitedByInterferometer = false;
            history_length_cm = new ValueHistory();
            base._xAxisUnit = new Centimeter();
            base._yAxisUnit = new NoUnit();
        }

        public CoherenceLengthData()
        {
            SetToDefault();

            Description = "Coherence_Length_Result";

            // The default result belongs to the interferogram view, while the copy constructor
            // takes the view from the source instead.
            analyzedView = DisplayView.Interferogram;
        }

        public CoherenceLengthData(CoherenceLengthData other) : base(other)
        {
            // The copy shares coherenceLength and the history instance with the source, so
            // UpdateValue on either object also affects the other. limitedByInterferometer is
            // copied from the source.
            coherenceLength = other.coherenceLength;
            limitedByInterferometer = other.limitedByInterferometer;

            averageNum = other.averageNum;
            AnalyzedDevice = other.AnalyzedDevice;
            analyzedView = other.analyzedView;
            this.history_length_cm = other.history_length_cm;
        }

        /// <summary>
        /// Clear runs SetToDefault, which sets averageNum to 1, and then overrides it with 0. A
        /// cleared result therefore reports no averaged values, while a newly constructed one
        /// reports 1.
        /// </summary>
        public override void Clear()
        {
            SetToDefault();

            averageNum = 0;
        }

        #endregion

        public override IAnalysisResult Clone()
        {
            return new CoherenceLengthData(this);
        }

        #region IAnalysisOutput Members

        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            // empty. nothing.
        }

        #endregion

        #region IAnalysisOutput Members

        public override void SetYAxisUnit(Unit newUnit)
        {
            // empty. nothing.
        }

        #endregion

        public override DataTable GenerateTable()
        {
            DataTable resultTable = new DataTable();

            // Columns are added in the same order as the values passed to Rows.Add, so the table
            // always holds exactly one row built from the current fields.
            resultTable.Columns.Add("coherenceLength", typeof(PhysicalValue));
            resultTable.Columns.Add("limitedByInterferometer", typeof(bool));
            resultTable.Columns.Add("averageNum", typeof(int));            
            resultTable.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            resultTable.Columns.Add("TimeStamp", typeof(DateTime));

            resultTable.Rows.Add(this.coherenceLength, this.limitedByInterferometer, averageNum, analyzedTrace.index,TimeStamp);

            return resultTable;
        }

        #region ITimeAveragedValue Members

        public PhysicalValue Value
        {
            get
            {
                return this.coherenceLength;
            }
            set
            {
                coherenceLength = value;
            }
        }

        public uint AverageNum
        {
            get
            {
                return averageNum;
            }
            set
            {
                averageNum = value;
            }
        }

        public ValueHistory HistoryOfValues
        {
            get
            {
                return history_length_cm;
            }
        }

        /// <summary>
        /// Changes only value and error of coherenceLength; its unit, averageNum and the history
        /// are left untouched, and no history entry is added here.
        /// </summary>
        public virtual void UpdateValue(double newValue, double newError)
        {
            coherenceLength.value = newValue;
            coherenceLength.error = newError;
        }

        /// <summary>
        /// Replaces the field instead of emptying the old history, so a reference obtained earlier
        /// from HistoryOfValues still holds the old entries.
        /// </summary>
        public virtual void ClearHistory()
        {
            history_length_cm = new ValueHistory();
        }

        #endregion
    }
}
