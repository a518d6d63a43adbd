/*
 * Presents the baseline-correction form and hands its work to a
 * BaselineCorrectionDialogController. The constructor builds two output selectors, one for the
 * corrected trace and one for the baseline. RegisterController must run before the form loads,
 * because the Load handler calls the controller straight away. On load, the controller receives
 * the tooltip, preview area, trace list, the dialog itself and the settings panel. After that,
 * method changes and the OK button go back to the controller, which decides whether the dialog may
 * close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTSGUIController.Spectroscopy;
using RalleLin.Spectroscopy.Baseline;

namespace FTSGUI
{
    internal partial class BaselineCorrectionDialog : Form, IBaselineCorrectionDialog
    {
        /// <summary>
        /// Set only through RegisterController; every handler below dereferences it without a null
        /// check.
        /// </summary>
        protected BaselineCorrectionDialogController m_controller;

        /// <summary>
        /// Adds the corrected-trace selector first and the baseline selector second, so they fill
        /// the one-column, two-row output table in that order, each with its name text prefilled.
        /// </summary>
        public BaselineCorrectionDialog()
        {
            try
            {
                InitializeComponent();

                SelectOutputPanel correctedTracePanel = new SelectOutputPanel();
                correctedOutputPanel = correctedTracePanel;
                correctedTracePanel.SetNameOrComment = "Baseline Corrected";
                SelectOutputPanel baselineTracePanel = new SelectOutputPanel();
                baselineOutputPanel = baselineTracePanel;
                baselineTracePanel.SetNameOrComment = "Baseline";

                tableLayoutPanel_OutputControls.Controls.Add(correctedTracePanel);
                tableLayoutPanel_OutputControls.Controls.Add(baselineTracePanel);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stores the controller for the Load and click handlers. GC.KeepAlive in the finally only
        /// keeps this instance reachable until the member returns.
        /// </summary>
        public void RegisterController(BaselineCorrectionDialogController c)
        {
            try
            {
                m_controller = c;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Passes the dialog's controls to the controller in a fixed sequence, ending with the
        /// settings panel that method options are drawn into.
        /// </summary>
        private void BaselineCorrectionDialog_Load(object sender, EventArgs e)
        {
            m_controller.RegisterTooltips(m_toolTip);
            m_controller.SetupPreview(gb_Preview);
            m_controller.SetupTraceList(comboBox_Traces);
            m_controller.RegisterDialog(this);
            m_controller.RegisterOptionsPanel(panel_Settings);

            // The handler is attached only after the controller setup, so selection changes made
            // during that setup do not reach OnMethodChange.
            combo_Methods.SelectedIndexChanged += OnMethodChange;
        }



        public virtual ISelectOutputPanel SaveCorrectedTraceSelector()
        {
            try
            {
                return correctedOutputPanel;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        public virtual ISelectOutputPanel SaveBaselineTraceSelector()
        {
            try
            {
                return baselineOutputPanel;
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        public virtual void SetupMethodSelector(IBaselineCorrection[] items)
        {
            try
            {
                combo_Methods.Items.Clear();
                combo_Methods.Items.AddRange(items);
            }
            finally
            {
                GC.KeepAlive(this);
            }
        }

        public virtual IBaselineCorrection SelectedMethod
        {
            get
            {
                try
                {
                    // Yields null when nothing is selected or the selected item is not an
                    // IBaselineCorrection.
                    return (combo_Methods.SelectedItem as IBaselineCorrection);
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    combo_Methods.SelectedItem = value;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// The dialog closes with OK only when Apply returns true; otherwise it stays open and in
        /// front, so the user can change the settings.
        /// </summary>
        private void button_ok_Click(object sender, EventArgs e)
        {
            if (m_controller.Apply())
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            else
            {
                BringToFront();
                return;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Asks the controller to refresh the dialog for the new method, then reads the tooltip
        /// text from it afterwards.
        /// </summary>
        private void OnMethodChange(object sender, EventArgs e)
        {
            m_controller.UpdateDialogOnMethodChange();
            m_toolTip.SetToolTip(combo_Methods, m_controller.ToolTipForMethodSelector);
        }
    

        private void radioButton_IterativeLeastPolynomial_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
