/*
 * Contract for an owner that shows a dialog for a given single-value device.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::RalleLin;


namespace FTSGUIController
{
    internal interface ISingleValueDeviceOwner
    {
        void ShowSingleValueDeviceDialog(ISingleValueDevice device);
    }
}
