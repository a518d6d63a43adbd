/*
 * Parameterless callback signature in the LinePlot namespace for horizontal axis changes.
 */
namespace LinePlot
{
    public delegate void HorizontalAxisChanged();
}
