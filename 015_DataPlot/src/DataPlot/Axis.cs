/*
 * Ties an axis unit to its GraphAxes display control and an optional DynaSlider control, and keeps
 * the visibility and background colour of both in step. When the slider is null, only the display
 * is touched.
 */
using GraphAxes;
using DynaSlider;
using RalleLin;

namespace DataPlot
{
    public class Axis
    {
        public RalleLin.Unit unit;
        public GraphAxesControl display;
        public DynaSliderControl slider;

        private bool m_show;

        public Axis()
        {
            m_show = true;
        }

        public bool show
        {
            get { return (m_show); }
            set 
            {
                // Stores the flag and then applies it to the display and, if there is one, the
                // slider, so hiding the axis also hides its slider.
                m_show = value;
                display.Visible = value;
                if (null != slider)
                {
                    slider.Visible = value;
                }
            }
        }

        public System.Drawing.Color BackColor
     {
         set
         {
             display.BackColor = value;
             if (null != slider)
             {
                 slider.BackColor = value;
             }
         }
     }

        public bool ShowSlider
        {
            get
            {
                // With no slider, this reports false and ignores writes.
                if (null != slider)
                {
                    return (slider.Visible);
                }
                else
                {
                    return (false);
                }
            }
            set
            {
                if (null != slider)
                {
                    slider.Visible = value;
                }
            }
        }
    }
}
