namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    /// <summary>
    /// Icon of a <see cref="ForkFTSMessageBox"/>, in the order of the images in its icon list.
    /// </summary>
    public enum ForkFTSMessageBoxIcon
    {
        Warning = 0,

        Error = 1
    }
}
