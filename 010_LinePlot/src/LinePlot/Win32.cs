namespace LinePlot
{
    /// <summary>
    /// Window message numbers that the legend's message filter looks for.
    /// </summary>
    internal static class Win32
    {
        public const uint WM_LBUTTONDOWN = 0x0201;
    }
}
