/*
 * Base class for running statistics on a stream of measured values. Subclasses implement Update
 * and call UpdateWithValue with a value in BaseUnit. That value is converted to the display unit
 * and fed to an IncrementalMeanAndVariance, and min, max, mean and standard deviation are then
 * rebuilt as four ItemProperty rows. Switching the display unit starts the statistics over,
 * because the accumulated values were in the old unit. Clear, digit changes and every update each
 * replace Properties with a new collection and notify it.
 */
using System;
using System.Collections.ObjectModel;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Components;
using DortaTo;
using RalleLin;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis
{
    internal abstract class AnalysisStatistics : NotifyPropertyChangeBase
    {
        /// <summary>
        /// Replaced rather than reset, both by Clear and on a unit change.
        /// </summary>
        private IncrementalMeanAndVariance _statCalculator;
        /// <summary>
        /// Number of decimals shown in each row. It starts at 5 and is capped at 12.
        /// </summary>
        private uint _digitsInRange;

        /// <summary>
        /// Snapshots refreshed on each UpdatePropertiesList call.
        /// </summary>
        private double _min;
        private double _max;
        private double _mean;
        private double _stdev;

        public abstract void Update(PhysicalValue newValue, double excitationWavelength);

        protected AnalysisStatistics(Unit baseUnit)
        {
            UnitToDisplay = baseUnit;
            BaseUnit = baseUnit;

            _digitsInRange = 5;

            _statCalculator = new IncrementalMeanAndVariance();

            // Building the list here means Properties is not null before the first update.
            UpdatePropertiesList(UnitToDisplay);
        }

        public void Clear()
        {
            _statCalculator = new IncrementalMeanAndVariance();
            UpdatePropertiesList(UnitToDisplay);
        }

        public Unit BaseUnit
        {
            get;
            private set;
        }

        public Unit UnitToDisplay
        {
            get; 
            private set;
        }

        public uint NumberOfUpdates
        {
            get
            {
                return _statCalculator.UpdateNum();
            }
        }

        public ObservableCollection<ItemProperty> Properties
        {
            get; 
            private set;
        }

        #region Digits
        public static uint CoerceNewValue(uint newValue)
        {
            // A request for 20 decimals becomes 12.
            newValue = Math.Min(12, newValue);
            newValue = Math.Max(0, newValue);
            return newValue;
        }

        /// <summary>
        /// The unit passed in is used only to format the rebuilt rows; UnitToDisplay is left
        /// unchanged.
        /// </summary>
        public void UpdateNumberOfDigits(uint newValue, Unit unitToDisplay)
        {
            newValue = CoerceNewValue(newValue);

            _digitsInRange = newValue;
            
            UpdatePropertiesList(unitToDisplay);
        }

        public uint DigitsInRange
        {
            get
            {
                return _digitsInRange;
            }
            
            set
            {
                UpdateNumberOfDigits(value, UnitToDisplay);
                NotifyPropertyChanged("DigitsInRange");
            }
        }
        #endregion

        protected void UpdateWithValue(double newValueInBaseUnit, Unit unitToDisplay, double excitationWavelength)
        {
            // A new display unit discards all earlier samples, so the incoming value becomes the
            // first sample in that unit.
            if (unitToDisplay != UnitToDisplay)
            {
                UnitToDisplay = unitToDisplay;
                _statCalculator = new IncrementalMeanAndVariance();
            }

            // Converts from BaseUnit into the display unit using the excitation wavelength before
            // accumulating.
            _statCalculator.UpdateMeanAndVariance(unitToDisplay.ConvertValueTo(newValueInBaseUnit, BaseUnit, excitationWavelength));

            UpdatePropertiesList(unitToDisplay);
        }

        private void UpdatePropertiesList(Unit unitToDisplay)
        {
            var newProperties = new ObservableCollection<ItemProperty>();

            _min = _statCalculator.GetMin();
            _max = _statCalculator.GetMax();
            _mean = _statCalculator.GetMean();
            // Taking the absolute value before the square root means a negative variance can't
            // produce NaN.
            _stdev = Math.Sqrt(Math.Abs(_statCalculator.GetVariance()));

            var minValueToDisplay = new PhysicalValue(_min, unitToDisplay);
            var maxValueToDisplay = new PhysicalValue(_max, unitToDisplay);
            var meanValueToDisplay = new PhysicalValue(_mean, unitToDisplay);
            var stdevValueToDisplay = new PhysicalValue(_stdev, unitToDisplay);

            // All four rows share the same decimal count.
            int nDecimalsToShow = GetNumberOfDecimalsNecessary();

            // Each row carries text with nDecimals decimals and a second text from FormatValue
            // with 9.
            newProperties.Add(CreatePropertyDecimals("Min", minValueToDisplay, nDecimalsToShow));
            newProperties.Add(CreatePropertyDecimals("Max", maxValueToDisplay, nDecimalsToShow));
            newProperties.Add(CreatePropertyDecimals("Mean", meanValueToDisplay, nDecimalsToShow));
            newProperties.Add(CreatePropertyDecimals("Stdev", stdevValueToDisplay, nDecimalsToShow));

            // The whole collection is swapped, so bindings see the change through the Properties
            // notification and not through collection events.
            Properties = newProperties;

            NotifyPropertyChanged("Properties");
        }

        /// <summary>
        /// Returns the value rescaled from its unit's prefix order to a suitable one, multiplying
        /// by 10^-(suitable - old). If the suitable order is 3 and the old one is 0, 4500 becomes
        /// 4.5. Units without SI prefixes and invalid values keep a factor of 1.
        /// </summary>
        private static double UpdateValuePrefix(PhysicalValue valueToDisplay)
        {
            // Update prefix if it uses SI scaling

            double oldPrefix;
            double suitablePrefix;
            
            if (!valueToDisplay.unit.CanUseSIPrefix())
            {
                oldPrefix = 0;
                suitablePrefix = 0;
            }
            else if (!IsValidValue(valueToDisplay.value))
            {
                oldPrefix = valueToDisplay.unit.PrefixOrder();
                suitablePrefix = valueToDisplay.unit.PrefixOrder();
            }
            else
            {
                oldPrefix = valueToDisplay.unit.PrefixOrder();
                suitablePrefix = RalleLin.Formatting.NumberFormat.GetSuitablePrefixOrder(valueToDisplay.value, oldPrefix);
            }

            return valueToDisplay.value * Math.Pow(10, -(suitablePrefix - oldPrefix));
        }

        private static bool IsValidValue(double value)
        {
            // Negative values count as invalid as well as infinities and NaN, so they keep their
            // current prefix.
            if (value < 0.0 || double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value) || double.IsNaN(value))
            {
                return false;
            }

            return true;
        }

        private int GetNumberOfDecimalsNecessary()
        {
            return (int)_digitsInRange;
        }
        
        private static ItemProperty CreateProperty(string name, PhysicalValue value)
        {
            return new ItemProperty(name, 
                NumberFormat.FormatValue(value),
                NumberFormat.FormatValue(value, 9)
                );
        }

        private static ItemProperty CreateProperty(string name, PhysicalValue value, int nSignificantFigures)
        {
            return new ItemProperty(name,
                NumberFormat.FormatValue(value, nSignificantFigures),
                NumberFormat.FormatValue(value, 9)
                );
        }
        
        private static ItemProperty CreatePropertyDecimals(string name, PhysicalValue value, int nDecimals)
        {
            return new ItemProperty(name,
                NumberFormat.FormatValueDecimals(value, nDecimals),
                NumberFormat.FormatValue(value, 9)
                );
        }
    }
}
