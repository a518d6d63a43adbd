/// <summary>
/// Parameterless callback signature named for horizontal drags; it passes no values to handlers.
/// </summary>
public delegate void HorizontalDragHandler();
