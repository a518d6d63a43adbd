/// <summary>
/// Parameterless callback with no return value, carrying no data about the change.
/// </summary>
public delegate void PositionChangedHandlerSL();
