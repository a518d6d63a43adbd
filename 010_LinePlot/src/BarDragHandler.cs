/// <summary>
/// Callback signature taking a bar number, X position, and primary and secondary values.
/// </summary>
public delegate void BarDragHandler(int barNum, double xPos, double primaryValue, double secondaryValue);
