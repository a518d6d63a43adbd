/*
 * Makes Enter commit the current cell edit and consume the key instead of the grid's usual Enter
 * handling. Other dialog keys go to DataGridView.
 */
using System.Windows.Forms;

namespace FTSCalibrationAssistant
{
    public class CustomDataGrid : DataGridView
    {
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                EndEdit();
                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }
    }
}
