/*
 * Holds a line-marker array whose length is fixed at construction.
 */
namespace DataPlot
{
    public class LineMarkerSetup
    {
        public LineMarkerValue[] values;

        public LineMarkerSetup(int number)
        {
            values = new LineMarkerValue[number];
        }
    }
}
