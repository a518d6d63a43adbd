/// <summary>
/// Callback signature with the same double scale-factor parameter as LegendIsResized.
/// </summary>
public delegate void LegendResized(double legendSizeScaleFactor);
