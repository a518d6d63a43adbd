/// <summary>
/// Parameterless callback signature declared in the global namespace rather than inside LinePlot.
/// </summary>
public delegate void VerticalChangedHandler();
