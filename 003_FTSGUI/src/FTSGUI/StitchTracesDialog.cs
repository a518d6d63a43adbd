/*
 * Dialog that picks two input traces, an output trace and an overlap option, and stores each
 * choice as a combo index. On load it fills the combos from the controller's lists and then shows
 * the stored indices. OK copies the selections back into the public fields. Configuration reads
 * and writes the same fields as XML.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using RalleLin.XML;

namespace FTSGUI
{
    internal partial class StitchTracesDialog : Form, IOptionDialog
    {
        /// <summary>
        /// Zero-based indices into combo_output, combo_input1, combo_input2 and combo_option. They
        /// are public so the caller can read the choice after OK.
        /// </summary>
        public uint SelectedOutputTrace;
        public uint SelectedInputTrace_1;
        public uint SelectedInputTrace_2;
        public ushort SelectedOption;
        protected StitchTracesController m_controller;

        /// <summary>
        /// The defaults pick the first and second input entries and the third output entry. The
        /// load step applies them once the combos are filled.
        /// </summary>
        public StitchTracesDialog(StitchTracesController controller)
        {
            InitializeComponent();
            SelectedInputTrace_1 = 0u;
            SelectedInputTrace_2 = 1u;
            SelectedOutputTrace = 2u;
            m_controller = controller;
        }

        public virtual XElement Configuration
        {
            get
            {
                // Syncs from the combos first, so the XML matches what is on screen. For example,
                // output 3, inputs 0 and 1 and option 1 give OutputTrace 3, InputTrace_1 0,
                // InputTrace_2 1 and Option 1.
                ExtractValuesFromDialog();
                return new XElement("StitchTracesDialog",
                    new XElement("OutputTrace", SelectedOutputTrace),
                    new XElement("InputTrace_1", SelectedInputTrace_1),
                    new XElement("InputTrace_2", SelectedInputTrace_2),
                    new XElement("Option", SelectedOption));
            }
            set
            {
                if (value != null)
                {
                    XElementParser parser = new XElementParser(value);
                    // The callee always assigns an out argument, so an absent element still
                    // overwrites its field with whatever the parser yields on failure.
                    parser.TryGetUInt32Element("OutputTrace", out SelectedOutputTrace);
                    parser.TryGetUInt32Element("InputTrace_1", out SelectedInputTrace_1);
                    parser.TryGetUInt32Element("InputTrace_2", out SelectedInputTrace_2);
                    parser.TryGetUInt16Element("Option", out SelectedOption);
                }
                // Runs even when the value is null, pushing the current fields into the combos.
                UpdateValuesInDialog();
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        protected virtual void ExtractValuesFromDialog()
        {
            // SelectedIndex is -1 when nothing is selected; such a combo leaves its field at the
            // previous value.
            if (combo_output.SelectedIndex >= 0) SelectedOutputTrace = (uint)combo_output.SelectedIndex;
            if (combo_input1.SelectedIndex >= 0) SelectedInputTrace_1 = (uint)combo_input1.SelectedIndex;
            if (combo_input2.SelectedIndex >= 0) SelectedInputTrace_2 = (uint)combo_input2.SelectedIndex;
            if (combo_option.SelectedIndex >= 0) SelectedOption = (ushort)combo_option.SelectedIndex;
        }

        protected virtual void UpdateValuesInDialog()
        {
            // Any exception from Module1.UpdateCombo is dropped, and the combos after the failing
            // one are left unchanged.
            try
            {
                Module1.UpdateCombo(combo_output, ref SelectedOutputTrace);
                Module1.UpdateCombo(combo_input1, ref SelectedInputTrace_1);
                Module1.UpdateCombo(combo_input2, ref SelectedInputTrace_2);
                Module1.UpdateCombo(combo_option, ref SelectedOption);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The items must be filled before UpdateValuesInDialog runs, because the stored indices
        /// are positions in these lists. Both input combos share the same trace list.
        /// </summary>
        private void StitchTracesDialog_Load(object sender, EventArgs e)
        {
            string[] traces = m_controller.ListStitchableTraces();
            combo_input1.Items.Clear();
            combo_input1.Items.AddRange(traces);
            combo_input2.Items.Clear();
            combo_input2.Items.AddRange(traces);
            combo_output.Items.Clear();
            combo_output.Items.AddRange(m_controller.GetPossibleOutputTraces());
            combo_option.Items.Clear();
            combo_option.Items.AddRange(m_controller.ListOptions());
            UpdateValuesInDialog();
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal form, so the fields are refreshed first. Cancel
            // skips this step and leaves the fields as they were last stored.
            ExtractValuesFromDialog();
            DialogResult = DialogResult.OK;
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
