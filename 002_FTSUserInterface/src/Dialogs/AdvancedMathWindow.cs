using FTSUserInterface.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace FTSUserInterface.Dialogs
{
    public partial class AdvancedMathWindow : Form, IAdvancedMathWindow  
    {
        WatermarkRichTextbox textBox_UserEquation;      
        IWin32Window _parentWindow;
        String setExpression;
        String explanationForUser;       
      
        public AdvancedMathWindow(IWin32Window parentWindow)
        {            
            InitializeComponent();
            _parentWindow = parentWindow;
            // Defaults to letting the user toggle resampling. The caller can turn this off before
            // SetupAndShow.
            EnableUserToggleSpectrumResampling = true;            

            // The box is created in code and added to panel_EntryForm.
            textBox_UserEquation = new WatermarkRichTextbox();
            // Dock Fill takes over from Anchor, so the Width and Height below only set the size
            // before the first layout.
            textBox_UserEquation.Dock = DockStyle.Fill;
            textBox_UserEquation.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBox_UserEquation.Height = button_Clear.Height;
            textBox_UserEquation.Width = panel_EntryForm.Width;
            textBox_UserEquation.AllowDrop = true;
            textBox_UserEquation.DragDrop += new DragEventHandler(textBox_UserEquation_DragDrop);
            textBox_UserEquation.DragEnter += new DragEventHandler(textBox_UserEquation_DragEnter);
            // Uses the history font so recalled or dragged entries look the same in both places.
            textBox_UserEquation.Font = listView_history.Font;
            textBox_UserEquation.Watermark = "Here you can type the expression you want to calculate";
            textBox_UserEquation.WatermarkColor = Color.LightGray;
            textBox_UserEquation.KeyDown += new KeyEventHandler(textBox_UserEquation_KeyDown);
            panel_EntryForm.Controls.Add(textBox_UserEquation);
            
            // Clears the designer's placeholder "Error Messages" text and hides the label from the
            // start.
            ErrorMessage = String.Empty;
            setExpression = String.Empty;
        }

        /// <summary>
        /// The first key pressed while an error is shown only clears the error and returns, so an
        /// Up or Down press at that moment does not browse history. The key is not marked handled,
        /// so a typed character still reaches the box.
        /// </summary>
        private void textBox_UserEquation_KeyDown(object sender, KeyEventArgs e)
        {
            // If and Error message exists, pressing any key should clear them.
            if (!String.IsNullOrWhiteSpace(label_ErrorMessages.Text))
            {
                ErrorMessage = String.Empty;
                return;
            }
            
            if (e.KeyCode == Keys.Up)
            {
                OnGetPreviousHistoryItem(this, System.EventArgs.Empty);
                e.Handled = true; // Prevents extra characters.
            }
            else if (e.KeyCode == Keys.Down)
            {
                OnGetNextHistoryItem(this, System.EventArgs.Empty);
                e.Handled = true; // Prevents extra characters.
            }
            else if (e.KeyCode == Keys.Escape && !String.IsNullOrWhiteSpace(textBox_UserEquation.Text))
            {
                OnCancelHistoryBrowsing(this, System.EventArgs.Empty);
                e.Handled = true; // Prevents extra characters.
            }
        }

        /// <summary> Occurs when the user clicks the Calculate button. </summary>
        public virtual event EventHandler OnUserClickedCalculate;
        /// <summary> Occurs when the dialog is closing. </summary>
        public virtual event EventHandler OnDialogClosing;
        /// <summary> Invoked when the usr hits the up arrow on the expression textbox. </summary>
        public virtual event EventHandler OnGetPreviousHistoryItem;
        /// <summary> Invoked when the usr hits the down arrow on the expression textbox. </summary>
        public virtual event EventHandler OnGetNextHistoryItem;
        /// <summary> Invoked when the usr hits the escape key on the expression textbox. </summary>
        public virtual event EventHandler OnCancelHistoryBrowsing;
        /// <summary> Invoked when the usr hits the 'Function Help' button. </summary>
        public virtual event EventHandler OnRequestFunctionHelp;
        /// <summary> Invoked when the usr clicks the link to view different data. </summary>
        public virtual event EventHandler OnUserSwitchDisplayView;

        /// <summary>
        /// Sets up the window visual aspects to only allow output to a single trace.
        /// </summary>
        public void SetAvailableOutputTraces(string output)
        {
            // The fixed label replaces the combo, so the user sees the single output trace but
            // cannot change it.
            EnableMultipleInputTraces(false);
            lbl_OutputTrace.Text = output;
        }

        /// <summary>
        /// Sets the available output traces to the given traces. Requires knowing what the currently selected trace is.
        /// </summary>
        /// <param name="output">The list of output traces.</param>
        /// <param name="indexOfSelected">The index of the selected trace.</param>
        public void SetAvailableOutputTraces(string[] output, int indexOfSelected)
        {
            // The combo is shown together with the " = " label and the fixed label is hidden. The
            // three are always toggled together in EnableMultipleInputTraces.
            EnableMultipleInputTraces(true);
            cb_OutputTrace.Items.Clear();
            cb_OutputTrace.Items.AddRange(output);
            // indexOfSelected must be -1 or a valid index into output, otherwise the combo throws
            // ArgumentOutOfRangeException.
            cb_OutputTrace.SelectedIndex = indexOfSelected;
        }

        /// <summary>
        /// Sets the listview history to the given history.
        /// </summary>
        /// <param name="lines">The history to set.</param>
        public void SetUserInputHistory(IEnumerable<string> lines)
        {
            // A null sequence leaves the history empty instead of failing.
            listView_history.Items.Clear();
            if (lines != null)
            {
                foreach (string line in lines)
                {
                    listView_history.Items.Add(line);
                }
            }
        }

        /// <summary>
        /// Returns the history as a linked list with the oldest entry at the back. 
        /// </summary>
        public IEnumerable<string> UserInputHistory()
        {
            // The order follows the list view: item 0 comes first and the last added line is at
            // the back.
            LinkedList<string> list = new LinkedList<string>();
            foreach (ListViewItem line in listView_history.Items)
            {
                list.AddLast(line.Text);
            }
            return list;
        }

        /// <summary>
        /// Adds the given line to the history.
        /// </summary>
        /// <param name="newLine">The line to add.</param>
        public void AddToHistory(string newLine)
        {
            listView_history.Items.Add(newLine);
            // The index is Count - 1, which is at least 0 because an item was just added.
            listView_history.EnsureVisible(listView_history.Items.Count - 1); // Ensure the user sees the history in case it has been scrolled
        }

        /// <summary>
        /// Adds the given line and result to the history.
        /// </summary>
        /// <param name="newLine">The expression to add.</param>
        /// <param name="newResult">The result to add.</param>
        public void AddToHistory(string newLine, string newResult)
        {
            // The expression goes in the first column and the result in the second, matching the
            // designer columns.
            ListViewItem resultItem = new ListViewItem(newLine);
            resultItem.SubItems.Add(newResult);
            listView_history.Items.Add(resultItem);
            listView_history.EnsureVisible(listView_history.Items.Count - 1); // Ensure the user sees the history in case it has been scrolled
        }

        /// <summary>
        /// Gets or sets the error message to show the user. When set to empty or null, the error message control is hidden.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return label_ErrorMessages.Text;
            }

            set
            {
                // Visibility is set on every call, even when the text is unchanged. A null, empty
                // or whitespace value hides the label.
                label_ErrorMessages.Visible = !String.IsNullOrWhiteSpace(value); // Only be visible when there is an error message
                // Comparing before assigning skips resetting the tooltip when the same message is
                // set again.
                if (!label_ErrorMessages.Text.Equals(value))
                {
                    label_ErrorMessages.Text = value;
                    toolTip.SetToolTip(label_ErrorMessages, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the title of the window. This appears in the window title bar.
        /// </summary>
        public string WindowTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Displays the current view for the calculation. This is of the form "(Viewname)" where it will show what the equation you are calculating operates on.
        /// </summary>
        public virtual void DisplayCurrentView(string viewName)
        {
            // For example, "Spectrum View" is shown as "(Spectrum View)", as in the designer
            // default.
            linkLabel_ToggleView.Text = "(" + viewName + ")";
        }

        /// <summary>
        /// Enables the user to switch the equation view manually.
        /// </summary>
        public virtual bool EnableDisplayViewSwitching
        {
            get
            {
                return linkLabel_ToggleView.Visible;
            }

            set
            {
                linkLabel_ToggleView.Visible = value;
            }
        }
        #region Public Methods

        /// <summary>
        /// Shows the dialog with focus toggling to the advanced math window.
        /// </summary>
        public void SetupAndShow()
        {            
            // The checkbox is filled from the properties on every show, so values set by the
            // caller between shows take effect.
            checkBox_AllowDifferentRanges.Visible = EnableUserToggleSpectrumResampling;
            checkBox_AllowDifferentRanges.Checked = UserAllowSpectrumResampling;
            if (_parentWindow != null)
            {                
                Show(_parentWindow);
            }
            else
            {                
                Show();
            }
            // The expression is applied only after Show, because giving focus and selecting text
            // needs a visible window. A whitespace-only remembered expression is not restored.
            if (!String.IsNullOrWhiteSpace(setExpression))
            {
                ExpressionToCalculate = setExpression;
                SetFocusOnTextBox();                
            }
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        public void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Brings the AdvancedMathWindow to the foreground.
        /// </summary>
        public void BringWindowToFront()
        {
            this.BringToFront();
        }
        #endregion

        #region Public Properties

        public virtual int SelectedOutputTrace { get; set; }
        public virtual bool EnableUserToggleSpectrumResampling { get; set; }
        public virtual bool UserAllowSpectrumResampling { get; set; }

        public virtual string ExpressionToCalculate
        {
            get
            {
                    return textBox_UserEquation.Text;
            }
            set
            {
                // Focus is given before the text is replaced, in the same order as
                // SetTextInFormulaBox.
                textBox_UserEquation.Focus();               
                textBox_UserEquation.Text = value;
                
                // The value is remembered so the next SetupAndShow can put it back into the box.
                setExpression = value;
            }
        }

        public virtual string ExplanationStringForUser
        {
            get
            {               
                // Never returns null, even before the property has been set.
                if(explanationForUser == null)
                {
                    return String.Empty;
                }
                return explanationForUser;
            }
            set
            {
                explanationForUser = value;
                lbl_Help.Text = explanationForUser;
            }
        }

        #endregion

        #region Private Methods
        private void EnableMultipleInputTraces(bool enable)
        {
            // Exactly one of the fixed label and the combo is visible at a time.
            lbl_OutputTrace.Visible = !enable;
            cb_OutputTrace.Visible = enable;
            lbl_Equal.Visible = enable;
        }


        #endregion

        #region Event Handlers
        private void button_Calculate_Click(object sender, EventArgs e)
        {
            // This is -1 when the combo has no selection.
            SelectedOutputTrace = cb_OutputTrace.SelectedIndex;
            // When the user may not toggle resampling, the checkbox is not read back and
            // UserAllowSpectrumResampling keeps the value the caller set.
            if (EnableUserToggleSpectrumResampling)
            {
                UserAllowSpectrumResampling = checkBox_AllowDifferentRanges.Checked;
            }
            OnUserClickedCalculate(this, System.EventArgs.Empty);
        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            FireOnDialogClosing();
            Close();
        }

        private void AdvancedMathWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            FireOnDialogClosing();
        }

        private void FireOnDialogClosing()
        {
            if (OnDialogClosing != null)
            {
                OnDialogClosing(this, System.EventArgs.Empty);
            }
        }

        private void SetFocusOnTextBox()
        {
            // Selecting all lets the next keystroke replace the whole expression.
            textBox_UserEquation.Focus();
            textBox_UserEquation.SelectAll();
        }

        private void AdvancedMathWindow_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, so coming back to the window selects the expression again.
            SetFocusOnTextBox();
        }

        private void AdvancedMathWindow_Enter(object sender, EventArgs e)
        {
            SetFocusOnTextBox();
        }
      
        private void textBox_UserEquation_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                string s = (string)e.Data.GetData(DataFormats.StringFormat);
                // The dropped text replaces the whole expression rather than inserting at the
                // caret.
                SetTextInFormulaBox(s);
            }
        }

        private void textBox_UserEquation_DragEnter(object sender, DragEventArgs e)
        {
            // Only string data is accepted. Anything else shows the no-drop cursor, and DragDrop
            // then ignores it.
            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void listView_history_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListViewItem allItems = e.Item as ListViewItem;
            {
                if (allItems != null)
                {
                    // Only the first column is dragged, so a drop inserts the expression and never
                    // its result.
                    string expression = allItems.SubItems[0].Text;
                    DoDragDrop(expression, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }
        }

        private void listView_history_MouseDoubleClick(object sender, MouseEventArgs e)
        {            
            if (listView_history.Items.Count == 0)
            {
                return;
            }
            // MultiSelect is off in the designer, so at most one item is selected and only the
            // first one is read.
            ListView.SelectedListViewItemCollection code = listView_history.SelectedItems;
            if (code == null || code.Count == 0)
            {                
                return;
            }

            string equation = code[0].SubItems[0].Text;

            // Rows with an empty expression leave the current entry untouched.
            if (!String.IsNullOrEmpty(equation))
            {
                SetTextInFormulaBox(equation);                
            }
        }

        private void SetTextInFormulaBox(string newText)
        {
            textBox_UserEquation.Focus();         
            textBox_UserEquation.Text = newText;
        }

        private void buttonFunctions_Click(object sender, EventArgs e)
        {
            OnRequestFunctionHelp(this, System.EventArgs.Empty);
        }

        private void button_Clear_Click(object sender, EventArgs e)
        {
            // Focus moves to the button, then the text is cleared, then focus returns to the box
            // so typing can continue.
            button_Clear.Focus();
            this.textBox_UserEquation.Text = String.Empty;
            this.textBox_UserEquation.Focus();
        }
        #endregion

        /// <summary>
        /// Processes a command key.
        /// </summary>
        /// <param name="msg">A System.Windows.Forms.Message, passed by reference, that represents the window message to process.</param>
        /// <param name="keyData">One of the System.Windows.Forms.Keys values that represents the key to process.</param>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // ProcessCmdKey sees Escape before the focused control does, so Escape closes the
            // dialog from any control.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void linkLabel_ToggleView_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (OnUserSwitchDisplayView != null)
            {
                OnUserSwitchDisplayView(this, EventArgs.Empty);
            }
        }

        private void listView_history_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}
