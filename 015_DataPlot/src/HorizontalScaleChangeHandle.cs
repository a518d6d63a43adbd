/// <summary>
/// Parameterless callback signature used for horizontal scale change notifications.
/// </summary>
public delegate void HorizontalScaleChangeHandle();
