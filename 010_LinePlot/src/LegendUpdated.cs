/// <summary>
/// Callback signature that passes a trace index and that trace's new name as a string.
/// </summary>
public delegate void LegendUpdated(int traceIndex, string newName);
