using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Asks for a power measurement at one calibration point: the power the OSA reads and the
    /// power a reference meter reads from the same source at the point's wavelength. On OK the
    /// point's coefficient is scaled by reference / OSA reading, so the OSA then shows the
    /// reference power.
    /// </summary>
    public class PowerMeasurementDialogueController
    {
        private WorkSetPoint dataPoint;
        private double maxAllowedCoefficient = double.MaxValue;

        public void SetDataPoint(WorkSetPoint point)
        {
            dataPoint = point;
        }

        public void SetMaxAllowedCoefficient(double maxCoefficient)
        {
            maxAllowedCoefficient = maxCoefficient;
        }

        /// <summary>
        /// A new coefficient above the highest allowed one, or a reading that is not a positive
        /// number, is refused and the dialog stays open.
        /// </summary>
        public DialogResult Show()
        {
            using (var dialog = new Form())
            {
                var osaPower = new TextBox { Location = new Point(200, 42), Width = 100 };
                var referencePower = new TextBox { Location = new Point(200, 72), Width = 100 };
                var okButton = new Button { Text = "OK", Location = new Point(144, 110) };
                var cancelButton = new Button { Text = "Cancel", Location = new Point(225, 110), DialogResult = DialogResult.Cancel };
                dialog.Text = "Power Measurement";
                dialog.ClientSize = new Size(320, 145);
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.AcceptButton = okButton;
                dialog.CancelButton = cancelButton;
                dialog.Controls.Add(new Label { Text = String.Format("Wavelength {0:F0} nm, coefficient {1:F3}", dataPoint.X, dataPoint.Y), Location = new Point(12, 12), AutoSize = true });
                dialog.Controls.Add(new Label { Text = "Power read by the OSA:", Location = new Point(12, 45), AutoSize = true });
                dialog.Controls.Add(new Label { Text = "Power read by the reference:", Location = new Point(12, 75), AutoSize = true });
                dialog.Controls.AddRange(new Control[] { osaPower, referencePower, okButton, cancelButton });

                okButton.Click += delegate
                {
                    double osaReading, referenceReading;
                    if (!DialogCalculateOpticalDensity.TryReadPositivePowers(osaPower, referencePower, out osaReading, out referenceReading))
                    {
                        return;
                    }

                    double newCoefficient = dataPoint.Y * referenceReading / osaReading;
                    if (newCoefficient > maxAllowedCoefficient)
                    {
                        MessageBox.Show(String.Format("The new coefficient {0:F3} is higher than the highest allowed coefficient {1:F3}.", newCoefficient, maxAllowedCoefficient), "Invalid measurement", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    dataPoint.Y = newCoefficient;
                    dialog.DialogResult = DialogResult.OK;
                };

                return dialog.ShowDialog();
            }
        }
    }
}
