/*
 * Parameterless callback signature in the LinePlot namespace for vertical axis changes.
 */
namespace LinePlot
{
    public delegate void VerticalAxisChanged();
}
