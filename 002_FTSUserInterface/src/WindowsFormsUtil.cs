/*
 * Makes a Windows Forms control's window handle the owner of a WPF window and enables keyboard
 * input for it when it is shown modeless.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Forms.Integration;


namespace FTSUserInterface
{
  public static class WindowsFormsUtil
  {
    public static void SetOwnerOfWindow(Control ownerForm, Window child)
    {
      WindowInteropHelper helper = new WindowInteropHelper(child);
      helper.Owner = ownerForm.Handle;
      ElementHost.EnableModelessKeyboardInterop(child);
    }
  }
}
