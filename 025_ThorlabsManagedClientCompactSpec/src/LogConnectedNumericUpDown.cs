/*
 * A NumericUpDown whose down button cuts the step tenfold when a full step would pass Minimum. For
 * example, value 0.5 with step 1 and minimum 0.1 sets the step to 0.1, so the value moves to 0.4.
 */
using System.Windows.Forms;
namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{

    public class LogConnectedNumericUpDown : NumericUpDown
    {

        public LogConnectedNumericUpDown() : base()
        {

        }

        public override void DownButton()
        {
            var value = this.Value;
            var min = this.Minimum;
            var increment = this.Increment;

            if ((value - increment) < min)
            {
                Increment = Increment / 10;
            }
            base.DownButton();
        }
    }
}
