/*
 * A NumericUpDown that accepts both comma and dot as the decimal mark: on validation, commas
 * become dots and the text is parsed with the invariant culture. The parsed value is clamped to
 * Minimum..Maximum, and text that does not parse, or any text in hexadecimal mode, goes to the
 * base validation instead.
 */
using System;
using System.Drawing;
using System.Globalization;

using System.Windows.Forms;

namespace DataPlot {
	public class CultureInvariantNumericUpDown : NumericUpDown {

		private System.ComponentModel.Container components;

		public CultureInvariantNumericUpDown() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose(
			bool disposing ) {
			if ( disposing ) {
				try {
					if ( components != null ) {
						components.Dispose();
					}
				} finally {
					// Call base class implementation
					base.Dispose ( disposing );
				}
			} else {
				base.Dispose ( disposing );
			}
		}

		private void InitializeComponent() {
			this.AutoScaleMode = AutoScaleMode.Font;
		}

		protected override void ValidateEditText() {
			// The cast assumes the second child control is the edit box.
			string newString = ( (TextBox)Controls[1] ).Text;
			// "12,5" becomes "12.5". A text with a thousands separator such as "1,000.5" becomes
			// "1.000.5", fails TryParse and goes to the base validation.
			newString = newString.Replace( ',', '.' );
			( (TextBox)Controls[1] ).Text = newString;
			
			decimal parsed;
			if ( !Hexadecimal && decimal.TryParse( newString, NumberStyles.Number, CultureInfo.InvariantCulture, out parsed ) ) {
				// Cleared before touching Value, because NumericUpDown revalidates the text in the
				// Value getter while UserEdit is set, which would re-enter this method.
				UserEdit = false;
				// With Minimum 0 and Maximum 10, typing "12,5" gives 12.5, which is clamped to 10.
				Value = Math.Max( Minimum, Math.Min( Maximum, parsed ) );
				UpdateEditText();
				return;
			}
			base.ValidateEditText();
		}
	}
}
