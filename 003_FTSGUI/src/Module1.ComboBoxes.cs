/*
 * Selects a combo box entry by a stored index, clamped to the last item; a value of 7 with three
 * items selects index 2, and an empty box is left unchanged.
 */
using System;
using System.Windows.Forms;

internal partial class Module1 {
    internal static void UpdateCombo(ComboBox selector, ref ushort val) {
        if (selector.Items.Count > 0) {
            ushort max = (ushort)(selector.Items.Count - 1);
            selector.SelectedIndex = Math.Max((ushort)0, Math.Min(val, max));
        }
    }

    internal static void UpdateCombo(ComboBox selector, ref uint val) {
        if (selector.Items.Count > 0) {
            uint max = (uint)(selector.Items.Count - 1);
            selector.SelectedIndex = (int)Math.Max(0u, Math.Min(val, max));
        }
    }
}
