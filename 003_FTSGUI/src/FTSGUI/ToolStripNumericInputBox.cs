/*
 * A tool-strip text box that rejects letter keystrokes, turns a typed comma into a dot, and
 * records whether the user has typed since the last successful read. The constructor hooks the
 * KeyPress handler, and that handler sets or clears the shared flag. TryGetValue parses the text
 * only while the flag is set and clears it on success. Losing focus also clears it, so callers
 * stop treating the box as being edited. Dispose releases the component container before the base
 * control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Globalization;

namespace FTSGUI
{
    /// <summary>
    /// This class will display only numeric input to the user
    /// </summary>
    public class ToolStripNumericInputBox : ToolStripTextBox
    {
        /// <summary>
        /// Gets if the user changed the value displayed in the textbox
        /// </summary>
        public bool HasUserChangedValue
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get => m_fUserchanged;
        }

        /// <summary>
        /// Stores passed in double and if succeeded sets HasChanged to false
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool TryGetValue(ref double value)
        {
            // With no pending user edit, the method returns false and leaves the caller's value
            // unchanged.
            if (!m_fUserchanged)
                return false;

            //culture specific parsing should work in any language
            bool success = double.TryParse(this.Text, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out value);
            // The invariant parse excludes thousands separators, so pasted text such as "1,5"
            // fails there. The Swedish culture parse then reads the comma as the decimal mark and
            // gives 1.5.
            if (!success)
            {
                String cultureIdentfier = "sv-SE";
                success = double.TryParse(this.Text, NumberStyles.Any, new CultureInfo(cultureIdentfier), out value);
            }
            if (success)
            {
                // After a successful read, later calls return false until another keystroke sets
                // the flag again.
                m_fUserchanged = false;
            }
            return success;
        }

        public ToolStripNumericInputBox()
            : base()
        {

            // If InitializeComponent throws, fDone stays false and the base is disposed before the
            // exception propagates.
            bool fDone = false;
            try
            {
                InitializeComponent();
                m_fUserchanged = false;
                fDone = true;
            }
            finally
            {
                if (!fDone)
                {
                    base.Dispose(true);
                }
            }
        }
        #region private methods

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components", Justification = "not of this class")]
        private void DisposeComponents()
        {
            IContainer iCont = components;
            if (iCont != null)
            {
                iCont.Dispose();
            }
        }

        /// <summary>
        /// Desable update when the user left the field
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            // Clearing the flag here lets controllers that check HasUserChangedValue rewrite the
            // box text after editing ends.
            m_fUserchanged = false;
        }

        private void On_KeyPressed(object sender, KeyPressEventArgs e)
        {
            // Letters are swallowed and the flag is cleared. Any other key, including digits,
            // signs and control keys such as backspace, counts as a user edit.
            if (char.IsLetter(e.KeyChar))
            {
                e.Handled = true;
                m_fUserchanged = false;
            }
            else
            {

                if (0 == e.KeyChar.CompareTo(','))
                { // comma to dot
                    e.KeyChar = '.';
                }
                m_fUserchanged = true;
            }

        }
        private void InitializeComponent()
        {

            this.KeyPress += new KeyPressEventHandler(On_KeyPressed);
        }

        #endregion private methods

        #region IDisposable
        /// <summary>
        /// When disposing, the finally block still disposes the base even if disposing the
        /// container throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }

        }
        #endregion IDisposable



        /// <summary>
        /// Protected, so derived boxes can read or reset the edit state.
        /// </summary>
        protected bool m_fUserchanged;
        private System.ComponentModel.Container components;
    }
}
