/*
 * Minimal contract for anything that can display a status message string. FTSGUIMainUserInterface
 * inherits it.
 */
using global::System;
using global::System.Collections;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Drawing;
using global::System.Data;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::System.Windows.Forms;
using global::RalleLin;


namespace FTSGUI
{
    public interface StatusUpdateInterface
    {
        void ShowStatusMessage(string message);
    }
}
