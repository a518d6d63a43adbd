/// <summary>
/// Parameterless callback signature for saving the legend; it passes no values to handlers.
/// </summary>
public delegate void LegendSave();
