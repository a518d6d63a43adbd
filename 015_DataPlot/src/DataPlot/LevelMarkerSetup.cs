/*
 * Holds a level-marker array whose length is fixed at construction.
 */
namespace DataPlot
{
    public class LevelMarkerSetup
    {
        public LevelMarkerValue[] values;

        public LevelMarkerSetup(int number)
        {
            values = new LevelMarkerValue[number];
        }
    }
}
