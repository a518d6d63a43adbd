namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms
{
    /// <summary>
    /// Redraws a hosted control.
    /// </summary>
    public delegate void UpdateCallback();
}
