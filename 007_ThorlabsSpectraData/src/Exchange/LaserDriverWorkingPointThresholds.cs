/*
 * Holds the current and power thresholds used to judge a laser driver's working points, with a
 * primary and a secondary value for each power threshold and defaults set in the field
 * initializers. Each numeric setter passes the new value through ToolValidation before storing it.
 * The Check methods pick the primary or secondary threshold by a flag, hand it back through an out
 * parameter and compare a measured power against it. Validation through IValidatableObject adds a
 * bound on the three current values, reported as a ValidationResult rather than thrown.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Exchange
{
    public class LaserDriverWorkingPointThresholds: IValidatableObject
    {
        #region Public Constructors

        /// <summary>
        /// Leaves every property at its field default, for example CurrentStart 800,
        /// CurrentLimitPrimary 2800 and CurrentLimitSecondary 2500.
        /// </summary>
        public LaserDriverWorkingPointThresholds()
        {
        }
        #endregion Public Constructors

        #region Public Properties



        /// <summary>
        /// FormatVersion is the only property stored without a ToolValidation call, so any string,
        /// including null, is accepted.
        /// </summary>
        private string _formatVersion = "TRS1"; // must be a constant
        public string FormatVersion
        {
            get { return _formatVersion; }
            set { _formatVersion = value;}
        }

        /// <summary>
        /// CurrentStart and both CurrentLimit values are also checked against 4095 in Validate, but
        /// the step and point currents are not.
        /// </summary>
        private int _currentStart = 800;
        public int CurrentStart
        {
            get { return _currentStart; }
            set { _currentStart = ToolValidation.ValidateInt(value, nameof(CurrentStart)); }
        }

        private double _startPointPowerPrimary = 2;
        public double StartPointPowerPrimary
        {
            get { return _startPointPowerPrimary; }
            set { _startPointPowerPrimary = ToolValidation.ValidateDouble(value, nameof(StartPointPowerPrimary)); }
        }

        private double _startPointPowerSecondary = 2;
        public double StartPointPowerSecondary
        {
            get { return _startPointPowerSecondary; }
            set { _startPointPowerSecondary = ToolValidation.ValidateDouble(value, nameof(StartPointPowerSecondary)); }
        }

        private int _currentLimitPrimary = 2800;
        public int CurrentLimitPrimary
        {
            get { return _currentLimitPrimary; }
            set { _currentLimitPrimary = ToolValidation.ValidateInt(value, nameof(CurrentLimitPrimary)); }
        }

        private int _currentLimitSecondary = 2500;
        public int CurrentLimitSecondary
        {
            get { return _currentLimitSecondary; }
            set { _currentLimitSecondary = ToolValidation.ValidateInt(value, nameof(CurrentLimitSecondary)); }
        }

        private int _currentStepInitial = 100;
        public int CurrentStepInitial
        {
            get { return _currentStepInitial; }
            set { _currentStepInitial = ToolValidation.ValidateInt(value, nameof(CurrentStepInitial)); }
        }

        private int _currentStepDetail = 50;
        public int CurrentStepDetail
        {
            get { return _currentStepDetail; }
            set { _currentStepDetail = ToolValidation.ValidateInt(value, nameof(CurrentStepDetail)); }
        }

        private int _fluorPoint = 1000;
        public int FluorPoint
        {
            get { return _fluorPoint; }
            set { _fluorPoint = ToolValidation.ValidateInt(value, nameof(FluorPoint)); }
        }

        private double _fluorPointPowerPrimary = 3;
        public double FluorPointPowerPrimary
        {
            get { return _fluorPointPowerPrimary; }
            set { _fluorPointPowerPrimary = ToolValidation.ValidateDouble(value, nameof(FluorPointPowerPrimary)); }
        }

        /// <summary>
        /// Has no initializer, so this threshold starts at 0, and CheckFluorPoint for the secondary
        /// laser returns true for any positive reading until it is set.
        /// </summary>
        private double _fluorPointPowerSecondary;
        public double FluorPointPowerSecondary
        {
            get { return _fluorPointPowerSecondary; }
            set { _fluorPointPowerSecondary = ToolValidation.ValidateDouble(value, nameof(FluorPointPowerSecondary)); }
        }

        private int _injectionPoint = 1500;
        public int InjectionPoint
        {
            get { return _injectionPoint; }
            set { _injectionPoint = ToolValidation.ValidateInt(value, nameof(InjectionPoint)); }
        }

        private double _injectionPointPowerPrimary = 25;
        public double InjectionPointPowerPrimary
        {
            get { return _injectionPointPowerPrimary; }
            set { _injectionPointPowerPrimary = ToolValidation.ValidateDouble(value, nameof(InjectionPointPowerPrimary)); }
        }

        private double _injectionPointPowerSecondary = 3;
        public double InjectionPointPowerSecondary
        {
            get { return _injectionPointPowerSecondary; }
            set
            {
                _injectionPointPowerSecondary = ToolValidation.ValidateDouble(value, nameof(InjectionPointPowerSecondary));
            }
        }

        private double _maxPointPowerPrimary = 400;
        public double MaxPointPowerPrimary
        {
            get { return _maxPointPowerPrimary; }
            set { _maxPointPowerPrimary = ToolValidation.ValidateDouble(value, nameof(MaxPointPowerPrimary)); }
        }

        private double _maxPointPowerSecondary = 200;
        public double MaxPointPowerSecondary
        {
            get { return _maxPointPowerSecondary; }
            set { _maxPointPowerSecondary = ToolValidation.ValidateDouble(value, nameof(MaxPointPowerSecondary)); }
        }

        private double _optimalPointPowerPrimary = 300;
        public double OptimalPointPowerPrimary
        {
            get { return _optimalPointPowerPrimary; }
            set { _optimalPointPowerPrimary = ToolValidation.ValidateDouble(value, nameof(OptimalPointPowerPrimary)); }
        }

        private double _optimalPointPowerSecondary = 150;
        public double OptimalPointPowerSecondary
        {
            get { return _optimalPointPowerSecondary; }
            set
            {
                _optimalPointPowerSecondary = ToolValidation.ValidateDouble(value, nameof(OptimalPointPowerSecondary));
            }
        }

        public bool ExpertMode { get; set; }

        #endregion Public Properties

        #region Validation Methods
        /// <summary>
        /// Passes when the reading stays strictly below the start threshold. With defaults, a
        /// primary reading of 1.5 returns true with threshold 2, and a reading of exactly 2 returns
        /// false. The threshold is set on both outcomes.
        /// </summary>
        public bool CheckStartPoint(bool isSecondaryLaser, double measuredPower, out double threshold)
        {
            threshold = isSecondaryLaser ? StartPointPowerSecondary : StartPointPowerPrimary;
            return measuredPower < threshold;
        }

        /// <summary>
        /// Unlike the start check, this passes only when the reading is strictly above the
        /// threshold, so a reading equal to it fails.
        /// </summary>
        public bool CheckFluorPoint(bool isSecondaryLaser, double measuredPower, out double threshold)
        {
            threshold = isSecondaryLaser ? FluorPointPowerSecondary : FluorPointPowerPrimary;
            return measuredPower > threshold;
        }

        /// <summary>
        /// Strictly-above check. With defaults the primary laser needs more than 25 and the
        /// secondary more than 3.
        /// </summary>
        public bool CheckInjectionPoint(bool isSecondaryLaser, double measuredPower, out double threshold)
        {
            threshold = isSecondaryLaser ? InjectionPointPowerSecondary : InjectionPointPowerPrimary;
            return measuredPower > threshold;
        }

        /// <summary>
        /// Upper-bound check that passes while the reading is strictly below the maximum. For the
        /// primary default of 400, a reading of 399.9 returns true and a reading of 400 returns
        /// false.
        /// </summary>
        public bool CheckMaximumPower(bool isSecondaryLaser, double measuredPower, out double threshold)
        {
            threshold = isSecondaryLaser ? MaxPointPowerSecondary : MaxPointPowerPrimary;
            return measuredPower < threshold;
        }

        /// <summary>
        /// Compares against the optimal-point thresholds, 300 for the primary and 150 for the
        /// secondary by default, and passes only when the reading exceeds them.
        /// </summary>
        public bool CheckSufficientPower(bool isSecondaryLaser, double measuredPower, out double threshold)
        {
            threshold = isSecondaryLaser ? OptimalPointPowerSecondary : OptimalPointPowerPrimary;
            return measuredPower > threshold;
        }

        /// <summary>
        /// Explicit interface implementation, so it is reached only through IValidatableObject, as
        /// by Validator.TryValidateObject, and not through a class reference. If any one of the
        /// three currents is above 4095, a single shared error is returned. An empty list means the
        /// object is valid. Power thresholds and step sizes are not checked here.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            var ret = new List<ValidationResult>();
            if (CurrentStart > 4095 || CurrentLimitPrimary > 4095 || CurrentLimitSecondary > 4095)
                ret.Add(new ValidationResult("Too high value for Current working point"));
            return ret;
        }
        #endregion Validation MethodS
    }
}
