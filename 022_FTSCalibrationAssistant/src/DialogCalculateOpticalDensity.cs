using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Calculates the optical density of the selected detector's attenuation filter from the power
    /// of one source measured without and with the filter, OD = log10(without / with), and writes
    /// it to the instrument through the controller.
    /// </summary>
    public class DialogCalculateOpticalDensity : Form
    {
        private CalibrationAssistantController controller;
        private TextBox powerWithoutFilter;
        private TextBox powerWithFilter;
        private Button okButton;
        private Button cancelButton;

        public DialogCalculateOpticalDensity(CalibrationAssistantController controller)
        {
            this.controller = controller;
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            double without, with;
            if (!TryReadPositivePowers(powerWithoutFilter, powerWithFilter, out without, out with))
            {
                return;
            }

            // The instrument keeps the optical density in thousandths.
            double opticalDensity = Math.Log10(without / with);
            try
            {
                controller.WriteUnsignedChannelProperty((ushort)TLOSA_DetectorProperties.UnsignedChannelProperty_DetectorOpticalDensity, (ushort)Math.Round(opticalDensity * 1000));
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to write the optical density: " + ex.Message, "Communication failure", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Reads two powers entered in invariant notation; unless both are positive numbers, the
        /// user is told so and false is returned.
        /// </summary>
        internal static bool TryReadPositivePowers(TextBox first, TextBox second, out double firstPower, out double secondPower)
        {
            secondPower = 0;
            if (!double.TryParse(first.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out firstPower) || firstPower <= 0
                || !double.TryParse(second.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out secondPower) || secondPower <= 0)
            {
                MessageBox.Show("Both powers must be positive numbers.", "Invalid format", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        private void InitializeComponent()
        {
            powerWithoutFilter = new TextBox { Location = new Point(200, 42), Width = 100 };
            powerWithFilter = new TextBox { Location = new Point(200, 72), Width = 100 };
            okButton = new Button { Text = "OK", Location = new Point(144, 110) };
            cancelButton = new Button { Text = "Cancel", Location = new Point(225, 110), DialogResult = DialogResult.Cancel };
            okButton.Click += new EventHandler(okButton_Click);

            Controls.Add(new Label { Text = String.Format("Current optical density: {0:F2}", controller.CurrentDataSet.OpticalDensity), Location = new Point(12, 12), AutoSize = true });
            Controls.Add(new Label { Text = "Power without the filter:", Location = new Point(12, 45), AutoSize = true });
            Controls.Add(new Label { Text = "Power with the filter:", Location = new Point(12, 75), AutoSize = true });
            Controls.AddRange(new Control[] { powerWithoutFilter, powerWithFilter, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(320, 145);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Text = "Calculate Optical Density";
        }
    }
}
