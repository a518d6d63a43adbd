using RalleLin;
using Resources = FTSUserInterface.Properties.Resources;
using System;
using System.Windows.Threading;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Shows one measured value, splitting digits covered by the measurement error from the extra
    /// digits the user asked for.
    /// </summary>
    internal abstract class InterferogramSingleValueAnalysisViewModel : DisplayedAnalysisWithStatisticsViewModelBase
    {
        #region Private members
        /// <summary>
        /// Prefix orders are powers of ten: the input order is the unit's own prefix, the current
        /// order is the one chosen for display.
        /// </summary>
        private double _currentPrefixOrder;
        private double _inputPrefixOrder;
        private string _resultValidDigits;
        private string _resultNotSignitificanDigits;
        private string _resultAllDigits;
        private string _resultUnit;
        #endregion Private members

        #region Protected members

        /// <summary>
        /// Extra decimals requested by the user, always kept within 0 to 12 by CoerceNewValue.
        /// </summary>
        protected int _numberOfDigits;

        /// <summary>
        /// Gets or sets teh value to display.
        /// </summary>
        protected PhysicalValue ValueToDisplay
        {
            get;
            set;
        }

        /// <summary>
        /// Updates the value object that is used to display the correct data
        /// </summary>
        protected abstract void UpdateValueToDisplay();

        /// <summary>
        /// A method to check if the calculated value is valid
        /// </summary>
        /// <returns>True if the value is valid</returns>
        protected abstract bool IsValidValue();
        #endregion Protected members

        #region Constructors and destructors
        internal InterferogramSingleValueAnalysisViewModel(IAnalysisTitleBar titleBar, SoftwareSettings settings)
            : base(titleBar, settings, true, false)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings", "Cannot setup an interferogram analysis view with a null settings object.");
            }

            _currentPrefixOrder = 0;
            _inputPrefixOrder = 0;
            FloatingWindowPrintScreenWidth = 1300;
        }
        #endregion
        #region Abstract class overrides
        #region Abstract properties
        protected override DisplayView DefaultView
        {
            get
            {
                return DisplayView.Interferogram;
            }
        }

        public override RalleLin.Analysis.IAnalysisOptions Options
        {
            get;
            set;
        }

        public override DisplayView AnalyzedView
        {
            get { return DisplayView.Interferogram; }
        }
        #endregion Abstract properties
        #region Abstract Methods

        public override void UpdateResult()
        {
            UpdateValueToDisplay();
            UpdateValuePrefix();
            // Must run after UpdateValuePrefix, since the string is scaled by the chosen prefix.
            ResultAllDigits = GetLongValueString();//The conversion of double to string then depends on the user's culture itself (non-present overload gets CurrentCulture)
            var textAndUnit = NumberFormat.FormatValueSeparateUnit(ValueToDisplay);
            ResultUnit = textAndUnit[1];//Save the unit 
            // An invalid value skips digit splitting and shows the invalid text with no unit.
            if (IsValidValue())
            {
                UpdateValidDigits();
                // Must follow UpdateValidDigits, since it cuts the significant part off the front
                // of ResultAllDigits.
                UpdateNonSignificantDigits();
            }
            else
            {
                DisplayInvalidValue(); 
            }
            
            UpdateOptions();
            UpdateTitleBar();
        }
        #endregion Abstract Methods
        #endregion Abstract class overrides
        #region Public methods and properties
        /// <summary>
        /// The number of significant digits to display in the analysis.
        /// </summary>
        public string ResultSignificantDigits
        {
            get
            {
                return _resultValidDigits;
            }
            protected set
            {
                _resultValidDigits = value;
                NotifyPropertyChanged("ResultSignificantDigits");
            }
        }

        /// <summary>
        /// The number of additional insignificant digits to display in the result.
        /// </summary>
        public int NumberOfDigits
        {
            get
            {
                return _numberOfDigits;
            }
            set
            {
                UpdateNumberOfDigits(value);
                NotifyPropertyChanged("NumberOfDigits");
                // The cast is safe only because UpdateNumberOfDigits has already coerced the value
                // to 0 to 12; the statistics take the stored value, not the raw one.
                Statistics.DigitsInRange = (uint)_numberOfDigits;
            }
        }

        public static int CoerceNewValue(int newValue)
        {
            // Limits the count to 0 to 12. Example: 20 becomes 12 and -3 becomes 0.
            newValue = Math.Min(12, newValue);
            newValue = Math.Max(0, newValue); ;
            return newValue;
        }

        /// <summary>
        /// Updates the number of digits to show in the result object
        /// </summary>
        /// <param name="newValue"></param>
        public void UpdateNumberOfDigits(int newValue)
        {
            newValue = CoerceNewValue(newValue);
            _numberOfDigits = newValue;
            // Every change of the digit count recomputes and redisplays the whole result.
            UpdateResult();
        }


        public string ResultNotSignitificanDigits
        {
            get
            {
                return _resultNotSignitificanDigits;
            }
            protected set
            {
                _resultNotSignitificanDigits = value;
                NotifyPropertyChanged("ResultNotSignitificanDigits");
            }
        }

        public string ResultAllDigits
        {
            get
            {
                return _resultAllDigits;
            }
            protected set
            {
                _resultAllDigits = value;
                NotifyPropertyChanged("ResultAllDigits");
            }
        }

        public string ResultUnit
        {
            get
            {
                return _resultUnit;
            }
            protected set
            {
                _resultUnit = value;
                NotifyPropertyChanged("ResultUnit");
            }
        }

        #endregion Public methods and properties
        #region Protected methods and properties

        /// <summary>
        /// Inherited from the AnalysisViewModelBase class. This event is fired if the currently selected spectrum trace visibility changes.
        /// </summary>
        protected override void OnSpectrumTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Inherited from the AnalysisViewModelBase class. This event is fired if the currently selected interferogram trace visibility changes. This methods activates the title bar containing the current visiblity status of the traces
        /// </summary>
        protected override void OnInterferogramTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        /// <summary>
        /// Inherited from the AnalysisViewModelBase class. This event is fired if the currently selected oscsampling trace visibility changes.
        /// </summary>
        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Inherited from the AnalysisViewModelBase class. This event is fired if the currently selected raw interferogram trace visibility changes.
        /// </summary>
        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Inherited from the AnalysisViewModelBase class. This event is fired if the currently selected raw spectrum trace visibility changes.
        /// </summary>
        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }
        #endregion Protected methods and properties

        #region Private methods and members

        protected virtual bool IsLowerLimitValue
        {
            get
            {
                return false;
            }
        }
        #region PrefixManagment

        /// <summary>
        /// Calculate the suitabe prefix order to display the value
        /// </summary>
        private void UpdateValuePrefix()
        {
            // Units that cannot take an SI prefix are shown unscaled.
            if (!ValueToDisplay.unit.CanUseSIPrefix())
            {
                _inputPrefixOrder = 0;
                _currentPrefixOrder = 0;
                return;
            }

            // An invalid value keeps its own prefix, so no scaling is attempted on NaN, infinity
            // or negatives.
            if (!IsValidValue())
            {
                _inputPrefixOrder = ValueToDisplay.unit.PrefixOrder();
                _currentPrefixOrder = ValueToDisplay.unit.PrefixOrder();
                return;
            }
            _inputPrefixOrder = ValueToDisplay.unit.PrefixOrder();
            _currentPrefixOrder = NumberFormat.GetSuitablePrefixOrder(ValueToDisplay.value, _inputPrefixOrder);
        }
        #endregion PrefixManagment

        /// <summary>
        ///  Check if a value is "valid", i.e. positive and a valid double value (no NaN or +/-Infinity)
        /// </summary>
        /// <param name="value">The value to check</param>
        protected static bool IsValidValue(double value)
        {
            // Zero counts as valid; only negatives, infinities and NaN are rejected.
            if (value < 0 || double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value) || double.IsNaN(value))
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Obtains the long string representing the whole value.
        /// </summary>
        /// <returns></returns>
        private string GetLongValueString()
        {
            string textBefore = string.Empty;
            if (IsLowerLimitValue)
            {
                textBefore = "> ";
            }
            // Fixed-point format with the requested number of decimals. Example: 2 digits gives
            // "F2", so 12.3456 shows as 12.35.
            string formatString = string.Format("F{0:D0}", _numberOfDigits);
            // The trailing space stays in the full string; it is excluded from the significant
            // part because that part is cut by length.
            return textBefore + GetValueToShow().ToString(formatString) + " ";
        }

        /// <summary>
        /// Get the value which is on the right order of magnitude to display.
        /// </summary>
        /// <returns></returns>
        private double GetValueToShow()
        {
            // Rescales from the input prefix to the display prefix. Example: input order 0 and
            // display order 3 turns 1500 into 1.5.
            return ValueToDisplay.value * Math.Pow(10, -(_currentPrefixOrder - _inputPrefixOrder));
        }

        /// <summary>
        /// Get the error associated to the value to show
        /// </summary>
        /// <returns></returns>
        private double GetValueErrorToShow()
        {
            return ValueToDisplay.error * Math.Pow(10, -(_currentPrefixOrder - _inputPrefixOrder));
        }

        /// <summary>
        /// Displays an invalid value.
        /// </summary>
        private void DisplayInvalidValue()
        {
            ResultSignificantDigits = Resources.InvalidValue;
            ResultNotSignitificanDigits = string.Empty;
            ResultUnit = string.Empty;
        }

        /// <summary>
        /// Updates the valid digits and non significant digits by checking the result
        /// </summary>
        private void UpdateValidDigits()
        {
            //Naming:
            //length == Scale == number of digits/order of magnitude of the non-zero Whole Mumbers of measurement
            //precision == minimum required number of digits to get the desired uncertainty
            double valueToShow = GetValueToShow();
            // Digits before the decimal point. Example: 123.4 gives ceil(log10(124.4)) = 3; any
            // value below 1 gives 1 or 0.
            double lengthOfWholeNumbers = Math.Ceiling(Math.Log10(valueToShow + 1)); //+1 to shift log10 to rounding up
            double errorToShow = GetValueErrorToShow();
            // Decimal exponent of the error, with zero error treated as exponent 0. Example: error
            // 0.05 gives floor(-1.3) = -2.
            double precisionOfWholeNumbers = Math.Abs(errorToShow) < Single.Epsilon ? 0 : Math.Floor(Math.Log10(errorToShow));
            // Digits needed to reach the error. Example: length 3 and exponent -2 give 5, meaning
            // two decimals.
            int precisionInWholeNumbers = (int)Math.Max(0,lengthOfWholeNumbers - precisionOfWholeNumbers);

            //Corner cases to avoid exessive zeroes when value is close to 0 or bigger precision than measurement
            int compareLengthWholeNumbers = (int)lengthOfWholeNumbers;
            // The error is larger than the units place, so the value is cut down to its reliable
            // leading digits and shown without decimals.
            if (precisionInWholeNumbers < compareLengthWholeNumbers)
            {
                // Example: 12345 with error 100 gives length 5 and precision 3, so 12345 / 100 =
                // 123.45 and the display shows 123.
                double valueRoundedToWholeNumbers = valueToShow / Math.Pow(10, compareLengthWholeNumbers - precisionInWholeNumbers);
                string lowerSign0 = IsLowerLimitValue ? "> " : string.Empty;
                ResultSignificantDigits = lowerSign0 + Math.Floor(valueRoundedToWholeNumbers).ToString("F0");
                return;
            }
            string formatString;
            // The significant decimals are precision minus whole-number length, but never more
            // than the digit count the user requested.
            if (precisionInWholeNumbers <= (_numberOfDigits + compareLengthWholeNumbers))
            {
                //Some of the precison is in the number of decimals required to show
                int numberOfDecimalsToShow = precisionInWholeNumbers - compareLengthWholeNumbers;
                formatString = string.Format("F{0:D0}", numberOfDecimalsToShow);
            }
            else
            {
                //Corner case when the precision required is more than the number of decimals set to show
                formatString = string.Format("F{0:D0}", _numberOfDigits);
            }
            string lowerSign1 = IsLowerLimitValue ? "> " : string.Empty;
            ResultSignificantDigits = lowerSign1 + valueToShow.ToString(formatString);
        }

        /// <summary>
        /// Updates the non significant digits.
        /// </summary>
        private void UpdateNonSignificantDigits()
        {
            int diffInDigits = GetNumberOfDigitsAdded(ResultAllDigits, ResultSignificantDigits);
            if (diffInDigits != 0)
            {
                // Takes the extra characters after the significant part; this relies on both
                // strings sharing the same prefix, sign marker and rounding up to that point.
                ResultNotSignitificanDigits = ResultAllDigits.Substring(ResultSignificantDigits.Length, diffInDigits);
            }
            else
            {
                // A single space instead of an empty string, which the label shows as blank.
                ResultNotSignitificanDigits = " ";
            }
        }

        /// <summary>
        /// Compares two strings and returns the number of digits that are added (positive)/missing (negative).
        /// </summary>
        /// <param name="longValueString">The value with more significant digits to compare.</param>
        /// <param name="significantValueString">The value with less significant digits to compare.</param>
        private static int GetNumberOfDigitsAdded(string longValueString, string significantValueString)
        {
            // Only length is compared; when the full string is not longer, no insignificant digits
            // are added.
            if (longValueString.Length > significantValueString.Length)
            {
                return longValueString.Length - significantValueString.Length;
            }

            return 0;
        }

        #endregion
    }
}
