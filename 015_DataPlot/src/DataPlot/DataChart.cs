/*
 * Two plain holders: DisplayRange keeps a numeric min and max that can be reset to 0 through 10,
 * and TickMarks keeps an on flag and a count.
 */
#region Using directives

using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using GraphAxes;
using LinePlot;
using DynaSlider;
using RalleLin;
using SelteTia;

#endregion Using directives

namespace DataPlot
{
    public class DisplayRange
    {
        public double min;
        public double max;
        public DisplayRange()  {  }
        /// <summary>
        /// A new instance has both bounds at 0 until this is called.
        /// </summary>
        public void SetToDefault()
        {
            min = 0;
            max = 10;
        }
    }

    public class TickMarks
    {
        public bool on;
        public int number;
        public TickMarks() {  }
    }

}
