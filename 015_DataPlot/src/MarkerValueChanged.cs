/// <summary>
/// Callback signature carrying the index of the marker whose value changed.
/// </summary>
public delegate void MarkerValueChanged(uint idxOfChangedMarker);
