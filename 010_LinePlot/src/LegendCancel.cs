/// <summary>
/// Parameterless callback signature for cancelling the legend; handlers receive no data with it.
/// </summary>
public delegate void LegendCancel();
