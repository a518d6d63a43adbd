/// <summary>
/// Callback signature that passes a single legend size scale factor as a double.
/// </summary>
public delegate void LegendIsResized(double legendSizeScaleFactor);
