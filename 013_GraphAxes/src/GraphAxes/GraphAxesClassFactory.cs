/*
 * Picks the axis renderer: horizontal when asked, vertical otherwise, both built on the caller's
 * properties object.
 */
namespace GraphAxes
{
    class GraphAxesClassFactory
    {
        public static DisplayRenderer CreateRenderer(AxesProperties properties, bool horizontal)
        {
            if(horizontal)
            {
                return new DisplayRenderer_Horizontal(properties);
            }
            return new DisplayRenderer_Vertical(properties);
        }
    }
}
