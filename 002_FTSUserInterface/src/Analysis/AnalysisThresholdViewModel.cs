/*
 * Presents an analysis threshold to the user and turns the user's value back into a physical
 * value. SetThreshold reads the Threshold option and, when its unit allows SI prefixes, picks a
 * display prefix. It stores the unit and the prefix order it chose and sets Title and Threshold to
 * match. ThresholdValue reverses that scaling to return a PhysicalValue in the stored unit. NaN
 * and infinite values become 0 both when Threshold is set and when it is read back. The auto-setup
 * command raises RunAutoSetup only while it has subscribers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using FTSUserInterface.Dialogs;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis
{
    internal sealed class AnalysisThresholdViewModel : NotifyPropertyChangeBase, IAnalysisThreshold
    {
        private double _threshold;
        /// <summary>
        /// _unit and _prefixUnit are set only by SetThreshold when the parameter has a unit.
        /// ThresholdValue reads _unit, so it expects such a call to have happened first.
        /// </summary>
        private Unit _unit;
        private int _prefixUnit;

        private Visibility _autoButtonVisible;

        private string _title;

        public AnalysisThresholdViewModel()
        {
            _autoButtonVisible = Visibility.Visible;
        }

        #region Events

        [SuppressMessage("Microsoft.Design", "CA1003", Justification = "Must raise events")]
        public event EventHandler RunAutoSetup;

        #endregion

        #region Properties

        public Visibility VisibilityOfAutoButton
        {
            get
            {
                return _autoButtonVisible;
            }

            set
            {
                if (value != _autoButtonVisible)
                {
                    _autoButtonVisible = value;

                    NotifyPropertyChanged("VisibilityOfAutoButton");
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                // The setter wraps its input, so setting "-" makes Title read "Threshold [-]".
                _title = "Threshold [" + value + "]";

                NotifyPropertyChanged("Title");
            }
        }
        #endregion

        #region Commands

        public System.Windows.Input.ICommand AutoSetupThreshold
        {
            get
            {
                return new RelayCommand(GetCurrentRangeFromAutoSetup, CanAutoSetupRange);
            }
        }
        #endregion

        public double Threshold
        {
            get { return _threshold; }

            set
            {
                _threshold = CheckIfValueIsNullOrInfinity(value);

                NotifyPropertyChanged("Threshold");
            }
        }

        public void SetThreshold(IAnalysisOptions options)
        {
            PhysicalValue parameterValue;

            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.Threshold, out parameterValue))
            {
                // When the parameter is missing, the stored unit and prefix keep their values from
                // any earlier call.
                Threshold = 0.0;

                Title = "-";

                return;
            }

            if (parameterValue.unit != null && parameterValue.unit.CanUseSIPrefix())
            {
                var valueWithUnit = NumberFormat.FormatValueSeparateUnit(parameterValue);
                // Title uses the second element of the split formatting, and the value is rescaled
                // to the chosen prefix order for display.
                var bestPrefix = NumberFormat.GetSuitablePrefixOrder(parameterValue.value, parameterValue.unit.PrefixOrder());

                _unit = parameterValue.unit;
                _prefixUnit = bestPrefix;

                Title = valueWithUnit[1];
                Threshold = NumberFormat.ScaleValueToNewPrefixOrder(parameterValue, bestPrefix);
            }
            else
            {
                if (parameterValue.unit != null)
                {
                    _unit = parameterValue.unit;
                    // With no SI prefix, the stored prefix equals the unit's own prefix, so
                    // ThresholdValue applies no scaling.
                    _prefixUnit = _unit.PrefixOrder();

                    Title = parameterValue.unit.ToString();
                }
                else
                {
                    Title = "-";
                }

                Threshold = parameterValue.value;
            }
        }

        private static double CheckIfValueIsNullOrInfinity(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0.0;
            }

            return value;
        }

        public PhysicalValue ThresholdValue()
        {
            double valueInBaseUnit;
            // Reverses the display scaling by 10^(_prefixUnit - unit prefix order). With orders 3
            // and 0, a Threshold of 2.5 gives 2500.
            if (!_unit.CanUseSIPrefix() || (_prefixUnit == _unit.PrefixOrder()))
            {
                // Some units don't allow prefixes (e.g. dBm) so no need to scale up/down the value
                valueInBaseUnit = CheckIfValueIsNullOrInfinity(Threshold);
            }
            else
            {
                valueInBaseUnit = CheckIfValueIsNullOrInfinity(Threshold * Math.Pow(10, _prefixUnit - _unit.PrefixOrder()));
            }

            return new PhysicalValue(valueInBaseUnit, _unit);
        }

        public string GetThresholdTitleAndValue
        {
            get
            {
                // The value is shown with four decimals after the title.
                return Title + ": " + Threshold.ToString("F4");
            }
        }

        #region Control Commands
        private void GetCurrentRangeFromAutoSetup()
        {
            // Fires only when someone is subscribed; CanAutoSetupRange keeps the command disabled
            // otherwise.
            if (RunAutoSetup != null)
            {
                RunAutoSetup(this, EventArgs.Empty);
            }
        }

        private bool CanAutoSetupRange()
        {
            return RunAutoSetup != null;
        }
        
        #endregion
    }
}
