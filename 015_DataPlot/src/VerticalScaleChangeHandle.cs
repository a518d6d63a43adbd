/// <summary>
/// Callback signature carrying the PlotAxis whose vertical scale changed.
/// </summary>
public delegate void VerticalScaleChangeHandle(RalleLin.PlotAxis axis);
