/*
 * Abstraction of a combo box: its item array, its selected index and its selected item, each
 * readable and settable.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;


namespace FTSGUIController
{
    public interface IComboSelector
    {
        object[] Items { get; set; }

        int SelectedIndex { get; set; }

        object SelectedItem { get; set; }
    }
}
