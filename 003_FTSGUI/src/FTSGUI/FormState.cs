using System.Drawing;
using System.Windows.Forms;

namespace FTSGUI
{
    #region FormState Class
    /// <summary>
    /// Saves and restores information about a Windows Form's WindowState, 
    /// FormBorderStyle, TopMost, and Bounds properties.
    /// </summary>
    /// <remarks>
    /// This class is entended to reduce noise in code used to maximize a  
    /// form on one screen and save the restored state of the form for restoration
    /// at a later time.
    /// </remarks>
    public class FormState
    {
        /// <summary>
        /// The saved state of a form's WindowState property.
        /// </summary>
        FormWindowState winState;

        /// <summary>
        /// The saved state of a form's FormBorderStyle property.
        /// </summary>
        FormBorderStyle brdStyle;

        /// <summary>
        /// The saved state of a form's TopMost property.
        /// </summary>
        bool topMost;

        /// <summary>
        /// The saved state of a form's Bounds property.
        /// </summary>
        Rectangle bounds;

        /// <summary>
        /// Whether the form is already maximized.
        /// </summary>
        bool IsMaximized = false;

        /// <summary>
        /// Maximize the form.
        /// </summary>
        public void Maximize(Form targetForm)
        {
            // The guard makes repeated calls a no-op, so a second Maximize cannot overwrite the
            // saved pre-maximize state with the maximized one.
            if (!IsMaximized)
            {
                IsMaximized = true;

                // State must be saved before WindowState and FormBorderStyle are changed,
                // otherwise Restore would bring back the maximized values.
                Save(targetForm);

                targetForm.WindowState = FormWindowState.Maximized;
                targetForm.FormBorderStyle = FormBorderStyle.None;

                NativeMethods.AdjustSystemMenu(targetForm.Handle);
            }
        }

        /// <summary>
        /// Save the FormState.
        /// </summary>
        public void Save(Form targetForm)
        {
            winState = targetForm.WindowState;
            brdStyle = targetForm.FormBorderStyle;
            topMost = targetForm.TopMost;
            bounds = targetForm.Bounds;
        }

        /// <summary>
        /// Restore the saved state to the form.
        /// </summary>
        public void Restore(Form targetForm)
        {
            // The saved WindowState is applied before Bounds; bounds set while the form is still
            // maximized would not become the restored size.
            targetForm.WindowState = winState;
            targetForm.FormBorderStyle = brdStyle;
            targetForm.TopMost = topMost;
            targetForm.Bounds = bounds;
            // Cleared after restoring so the next Maximize saves state afresh. Restore without a
            // prior Save applies default field values.
            IsMaximized = false;
        }
    }
    #endregion
}
