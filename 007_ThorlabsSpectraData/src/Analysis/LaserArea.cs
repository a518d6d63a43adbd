/*
 * Holds a single laser signal value with a format tag, supporting copying and value equality;
 * Validate has no cross-field rules and always returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Analysis
{
	public class LaserArea : IValidatableObject, ICloneable, IEquatable<LaserArea>
	{
		#region Format Version 1
		
		private string _formatVersion = "TRS1";

		public string FormatVersion { get { return _formatVersion; } set { _formatVersion = value; } }

		private double _signal;

		public double Signal { get { return _signal; } set { _signal = ToolValidation.ValidateDouble(value, "Signal"); } }
		#endregion Format Version 1

		public LaserArea()
		{
		}
		
		#region IClonable

		/// <summary>
		/// Copies both fields directly, bypassing the Signal setter check.
		/// </summary>
		public object Clone()
		{
			return new LaserArea { _signal = _signal, _formatVersion = _formatVersion };
		}

		#endregion IClonable
		
		#region IEquatable
		
		/// <summary>
		/// Equal when the format tags match, with null matching only null, and the signals are
		/// equal by double.Equals.
		/// </summary>
		public bool Equals(LaserArea other)
		{
			if (other == null)
				return false;

			bool e = true;

			if (_formatVersion == null)
			{
				e &= other._formatVersion == null;
			}
			else
			{
				e &= _formatVersion.Equals(other._formatVersion);
			}
			
			e &= _signal.Equals(other._signal);
			
			return e;
		}

		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var results = new List<ValidationResult>();

			return results;
		}

		#endregion IEquatable
	}
}
