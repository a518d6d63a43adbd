/*
 * Holds TEC and laser-driver settings plus a scan table of working points: parallel lists of
 * current-control counts and measured power, an optional list of raw ADC readings, and a
 * dictionary from control value to list position. AddWorkingPointFromScan stores a point through
 * AddWorkingPoint, then checks it against LaserDriverWorkingPointThresholds to return the next
 * control value or a failure code. GetOptimalWorkingPoint picks a control value from the stored
 * pairs. RestoreWorkingDictionary rebuilds the index lazily whenever it is empty and both lists
 * are non-empty and of equal length, and list changes happen under _scanLock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Spectrometer
{
	public class TECDriver: IValidatableObject, ICloneable, IEquatable<TECDriver>
	{
		private string _formatVersion = "TRS1";
		/// <summary>
		/// _currentControl[i] and _powerOutput[i] describe the same point; new points are appended,
		/// so positions follow insertion order.
		/// </summary>
		private List<int> _currentControl;
		private List<double> _powerOutput;
		/// <summary>
		/// Filled only when points arrive with a reading or through the VAC setter.
		/// </summary>
		private List<RawADC> _vac;
		/// <summary>
		/// Maps control value to list position; duplicate control values in assigned lists make the
		/// rebuild throw from Dictionary.Add.
		/// </summary>
		private readonly Dictionary<int, int> _scanIndex = new Dictionary<int, int>();
		private readonly object _scanLock = new object();

		public string FormatVersion
		{
			get { return _formatVersion; }
			set { _formatVersion = value; }
		}

		public Double SetTemperature { get; set; }

		public Double TemperatureWindow { get; set; }

		public Double ShareP { get; set; }

		public Double ShareI { get; set; }

		public Double ShareD { get; set; }

		public Double CycleTime { get; set; }

		public Double CurrentLimit { get; set; }

		public Double ProtectionDelay { get; set; }

		public Double CriticalGain { get; set; }

		public Double CriticalDuration { get; set; }

		public Int32[] CurrentControl
		{
			// Getters return copies, so changing a returned array leaves the stored list
			// unchanged.
			get { return _currentControl?.ToArray(); }
			set
			{
				var data = ToolValidation.ValidateArrayInt(value, nameof(CurrentControl));
				lock (_scanLock)
				{
					_currentControl = data.ToList();
					// Clearing under the lock drops positions that belonged to the replaced list.
					_scanIndex.Clear();
				}

				// Rebuilds the index from the replaced lists when they are non-empty and of
				// equal length.
				RestoreWorkingDictionary();
			}
		}

		public Double[] PowerOutput
		{
			get { return _powerOutput?.ToArray(); }
			set
			{
				var data = ToolValidation.ValidateArray(value, nameof(PowerOutput));
				lock (_scanLock)
				{
					_powerOutput = data.ToList();
					_scanIndex.Clear();
				}

				RestoreWorkingDictionary();
			}
		}

		public RawADC[] VAC
		{
			get { return _vac?.ToArray(); }
			// Does not touch the index or require a length matching the other lists; null is
			// rejected by ValidateArrayADC.
			set { _vac = ValidateArrayADC(value, nameof(VAC)).ToList(); }
		}

		public TECDriver()
		{
		}

		/// <summary>
		/// The point is stored before any check, so a rejected point stays in the table. It returns
		/// the next control value to measure, 0 at or past the current limit, or -1 to -4 for
		/// start, fluorescence, injection and maximum-power failures. powerStep starts at
		/// CurrentStepInitial and switches to CurrentStepDetail once the injection check passes.
		/// </summary>
		public int AddWorkingPointFromScan(bool isLaserA, int currentControl, double measuredPower, out int powerStep, out string message, LaserDriverWorkingPointThresholds settings = null,
			RawADC vac = null)
		{
			message = string.Empty;
			if (settings == null)
			{
				settings = new LaserDriverWorkingPointThresholds();
			}

			// When isLaserA is true the secondary current limit applies, otherwise the primary
			// one.
			var currentLimit = isLaserA ? settings.CurrentLimitSecondary : settings.CurrentLimitPrimary;
			powerStep = settings.CurrentStepInitial;

			AddWorkingPoint(currentControl, measuredPower, vac);

			// The Control value must be valid - the last in the allowed range
			if (currentControl >= currentLimit)
			{
				message = $"The given point at {currentControl} counts exceeds the working limit of {currentLimit} counts";
				return 0;
			}

#pragma warning disable HAA0502 // Explicit new reference type allocation
			// The start check runs only at exactly settings.CurrentStart.
			if (currentControl == settings.CurrentStart && !settings.CheckStartPoint(isLaserA, measuredPower, out var minStart))
			{
				message = $"Excitation of {measuredPower:F2} mW is too high at just starting Current control point of {settings.CurrentStart} counts, should not exceed {minStart:F2} mW";
				return -1;
			}
#pragma warning restore HAA0502 // Explicit new reference type allocation

#pragma warning disable HAA0502 // Explicit new reference type allocation
			// From FluorPoint upward, every point must pass the fluorescence check.
			if (currentControl >= settings.FluorPoint && !settings.CheckFluorPoint(isLaserA, measuredPower, out var minFluor))
			{
				message = $"Excitation of {measuredPower:F2} mW is too weak at fluorescence grade Current control point of {settings.FluorPoint} counts, should exceed {minFluor:F2} mW";
				return -2;
			}
#pragma warning restore HAA0502 // Explicit new reference type allocation

			if (currentControl >= settings.InjectionPoint)
			{
				if (!settings.CheckInjectionPoint(isLaserA, measuredPower, out var minInject))
				{
					message = $"Excitation of {measuredPower:F2} mW is too weak at injection grade Current control point of {settings.InjectionPoint} counts, should exceed {minInject:F2} mW";
					return -3;
				}
				else
				{
					powerStep = settings.CurrentStepDetail;
				}
			}

#pragma warning disable HAA0502 // Explicit new reference type allocation
			// The maximum-power check applies to every point that passed the earlier checks.
			if (!settings.CheckMaximumPower(isLaserA, measuredPower, out var avoidedMax))
			{
				message = $"Excitation of {measuredPower:F2} mW is too high at Current control of {currentControl} counts, maximum limit is set to {avoidedMax:F2} mW";
				return -4;
			}
#pragma warning restore HAA0502 // Explicit new reference type allocation


			// Example: control 400, step 50, limit 430 gives 450, which is clamped to 430 with a
			// last-point message rather than an error; a later call at 430 then returns 0.
			int next = currentControl + powerStep;
			if (next > currentLimit)
			{
				message = "The last point in the scan"; // As a Log command, last update - avoid entry as an error
				next = currentLimit;
			}

			return next;
		}

		/// <summary>
		/// Among powers that pass CheckSufficientPower it takes the smallest; if none pass, it
		/// falls back to the largest stored power and sets a message. Example: powers [1.0, 2.5,
		/// 3.0] with 2.5 and 3.0 sufficient pick 2.5 and return the control value at position 1.
		/// IndexOf finds the first matching power, so the earliest point wins when powers repeat.
		/// </summary>
		public int GetOptimalWorkingPoint(bool isSecondaryLaser, out double power, out string message, LaserDriverWorkingPointThresholds settings = null)
		{
			if (settings == null)
			{
				settings = new LaserDriverWorkingPointThresholds();
			}

			message = string.Empty;
			power = 0.0;
			lock (_scanLock)
			{
				if (_currentControl == null || _currentControl.Count == 0)
				{
					message = "Current values are not populated";
					return  0;
				}
				if (_powerOutput == null || _powerOutput.Count == 0)
				{
					message = "Measured Power values are not populated";
					return  0;
				}

				if (_currentControl.Count != _powerOutput.Count)
				{
					message = "Current and Power values do not match";
					return  0;
				}

#pragma warning disable HAA0401 // Possible allocation of reference type enumerable object
#pragma warning disable HAA0302 // Display class allocation to capture closure
				var inRange = _powerOutput.FindAll(x => settings.CheckSufficientPower(isSecondaryLaser, x, out _));
#pragma warning restore HAA0302 // Display class allocation to capture closure
#pragma warning restore HAA0401 // Possible allocation of reference type enumerable object
				if (inRange == null || inRange.Count == 0)
				{
					message = "Current and Power values do not match";
					power = _powerOutput.Max();
				}
				else
				{
					power = inRange.Min();
				}

				var index = _powerOutput.IndexOf(power);
				if (index < 0 || index >= _currentControl.Count)
				{
					message = "Indexing error occurred";
					return 0;
				}

				return _currentControl[index];
			}
		}

		/// <summary>
		/// Add the point to the internal collection in ascending order of the current control
		/// </summary>
		private int AddWorkingPoint(int currentControl, double measuredPower, RawADC vac)
		{
			// Rebuilds the index first so points loaded through the setters are found by control
			// value. A known control value overwrites its power in place; a new one is appended
			// and indexed. The returned position also places the optional reading.
			RestoreWorkingDictionary();
			int pos;
			// Both lists are created together only in the state of a fresh instance: neither list
			// exists and the index is empty.
			if (_currentControl == null && _powerOutput == null  && _scanIndex.Count == 0)
			{
				lock (_scanLock)
				{
					_currentControl = new List<int>();
					_powerOutput = new List<double>();
				}
			}

			if (_scanIndex.TryGetValue(currentControl, out pos))
			{
				// The position must exist and the sizes must match
				if (pos < _currentControl.Count && pos < _powerOutput.Count)
				{
					lock (_scanLock)
					{
						pos = _scanIndex[currentControl];
						_currentControl[pos] = currentControl;
						_powerOutput[pos] = measuredPower;
					}
				}
				else
				{
					throw new SpectrometerException("Working Points storage does not match, too short");
				}
			}
			else
			{
				if (_currentControl.Count == _powerOutput.Count)
				{
					lock (_scanLock)
					{
						pos = _currentControl.Count; // Stay at the end
						_scanIndex.Add(currentControl, pos);
						_currentControl.Add(currentControl);
						_powerOutput.Add(measuredPower);
					}
				}
				else
				{
					throw new SpectrometerException("Working Points storage does not match, different dimensions");
				}
			}
			
			// Update optional property
			if (vac != null)
			{
				lock (_scanLock)
				{
					if (_vac == null)
					{
						_vac = new List<RawADC>();
					}

					// The reading replaces the one at the point's position when _vac is that long,
					// otherwise it is appended to the end of _vac.
					if (pos < _vac.Count)
					{
						_vac[pos] = vac;
					}
					else
					{
						_vac.Add(vac);
						
					}
				}
			}

			return pos;
		}

		private void RestoreWorkingDictionary()
		{
			if (_scanIndex == null)
			{
				return;
			}

			// A non-empty index is taken as current; only an empty one is rebuilt.
			if (_scanIndex.Count > 0)
			{
				return;
			}

			lock (_scanLock)
			{
				if (_currentControl == null || _powerOutput == null)
				{
					return;
				}

				if (_currentControl.Count == 0 || _powerOutput.Count == 0)
				{
					return;
				}

				if (_currentControl.Count != _powerOutput.Count)
				{
					return;
				}

				// Example: controls [100, 150, 200] give the index {100→0, 150→1, 200→2}.
				for (int pos = 0; pos < _currentControl.Count; pos++)
				{
					_scanIndex.Add(_currentControl[pos], pos);
				}
			}
		}

		/// <summary>
		/// Lists are copied into new lists, so the clone's scan table is independent; array Clone
		/// is shallow, so RawADC elements are shared. The index is rebuilt from the copied lists
		/// rather than copied.
		/// </summary>
		public object Clone()
		{
			TECDriver result = new TECDriver
			{
				_formatVersion = _formatVersion, 
				SetTemperature = SetTemperature,
				TemperatureWindow = TemperatureWindow,
				ShareP = ShareP,
				ShareI = ShareI,
				ShareD = ShareD,
				CycleTime = CycleTime,
				CurrentLimit = CurrentLimit,
				ProtectionDelay = ProtectionDelay,
				CriticalGain = CriticalGain,
				CriticalDuration = CriticalDuration, 
#pragma warning disable HAA0301 // Closure Allocation Source
#pragma warning disable HAA0302 // Display class allocation to capture closure
#pragma warning disable HAA0401 // Possible allocation of reference type enumerable object
				_currentControl = _currentControl != null ? (_currentControl?.ToArray().Clone() as int[])?.ToList() : null,
				_powerOutput = _powerOutput != null ? (_powerOutput?.ToArray().Clone() as double[])?.ToList() : null,
				_vac = _vac != null ? (_vac?.ToArray().Clone() as RawADC[])?.ToList() : null
#pragma warning restore HAA0401 // Possible allocation of reference type enumerable object
#pragma warning restore HAA0302 // Display class allocation to capture closure
#pragma warning restore HAA0301 // Closure Allocation Source
			};

			result.RestoreWorkingDictionary();
			return result;
		}

#pragma warning disable HAA0401 // Possible allocation of reference type enumerable object
#pragma warning disable HAA0301 // Closure Allocation Source
#pragma warning disable HAA0302 // Display class allocation to capture closure
		/// <summary>
		/// Compares the format version, every setting with ==, and the control and power lists
		/// element by element in order; _vac and the index are not compared, and a NaN setting
		/// never matches.
		/// </summary>
		public bool Equals(TECDriver other)
		{
			if (other == null)
			{
				return false;
			}

			bool result = true;

			if (_formatVersion == null)
			{
				result &= other._formatVersion == null;
			}
			else
			{
				result &= _formatVersion.Equals(other._formatVersion);

			}
			result &= SetTemperature == other.SetTemperature;
			result &= TemperatureWindow == other.TemperatureWindow;
			result &= ShareP == other.ShareP;
			result &= ShareI == other.ShareI;
			result &= ShareD == other.ShareD;
			result &= CycleTime == other.CycleTime;
			result &= CurrentLimit == other.CurrentLimit;
			result &= ProtectionDelay == other.ProtectionDelay;
			result &= CriticalGain == other.CriticalGain;
			result &= CriticalDuration == other.CriticalDuration;
			if (_currentControl == null)
			{
				result &= other._currentControl == null;
			}
			else
			{
				// When this list is set but the other one is null, the lists are not equal.
				result &= other._currentControl != null && _currentControl.SequenceEqual(other._currentControl);
			}
			if (_powerOutput == null)
			{
				result &= other._powerOutput == null;
			}
			else
			{
				result &= other._powerOutput != null && _powerOutput.SequenceEqual(other._powerOutput);
			}
			return result;
		}
#pragma warning restore HAA0401 // Possible allocation of reference type enumerable object
#pragma warning restore HAA0301 // Closure Allocation Source
#pragma warning restore HAA0302 // Display class allocation to capture closure

		/// <summary>
		/// Implementation of the <see cref="IValidatableObject"/>
		/// has to be extended in a partial class
		/// </summary>
		/// <param name="validationContext">The select context</param>
		/// <returns>A (Partial) list of validations</returns>
#pragma warning disable HAA0401 // Possible allocation of reference type enumerable object
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			// Returns an empty list, so validation reports no errors for any state.
			return new List<ValidationResult>();
		}
#pragma warning restore HAA0401 // Possible allocation of reference type enumerable object

		/// <summary>
		/// Rejects only null; an empty array passes.
		/// </summary>
		private static RawADC[] ValidateArrayADC(RawADC[] val, string propertyName)
		{
			if (val == null)
			{
				throw new InvalidOperationException("Could not set " + propertyName + " - empty array provided.");
			}

			return val;
		}
	}
}
