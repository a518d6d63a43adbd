/*
 * Delegate receiving a Windows Forms message by reference, together with the pressed keys.
 */
using System.Windows.Forms;

public delegate void KeyPressedEventHandler(ref Message msg, Keys keyData);
