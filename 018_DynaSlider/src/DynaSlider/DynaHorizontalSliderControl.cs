using System;
using System.Drawing;
using System.Windows.Forms;

namespace DynaSlider
{
	/// <summary>
	/// Horizontal flavor of the slider: the begin arrow button is on the left,
	/// the end arrow button on the right, and the thumb moves along the x axis
	/// </summary>
	public class DynaHorizontalSliderControl : DynaSliderControl
	{
		public DynaHorizontalSliderControl() 
		{ 
		}

		/// <summary>
		/// Sets the track limits scrBegin/scrEnd and gives the arrow buttons their rectangles,
		/// square width taken from the system scroll bar height and the full height of the bar
		/// </summary>
		protected override void ResizeRecalculate()
		{
			// The track starts right after the left button, which is as wide as a system scroll
			// bar is high.
			scrBegin = SystemInformation.HorizontalScrollBarHeight;
			scrEnd = sliderRect.Width - scrBegin - 1;

			Rectangle rectBegin = new Rectangle(1, 1, SystemInformation.HorizontalScrollBarHeight, sliderRect.Height - 2); 
			beginArrowRect = rectBegin;
			int tmp = sliderRect.Width - SystemInformation.HorizontalScrollBarHeight;
			Rectangle rectEnd = new Rectangle(tmp, 1, SystemInformation.HorizontalScrollBarHeight, sliderRect.Height - 2);
			endArrowRect = rectEnd;
		}

		protected override float RecalculateScaleX()
		{
			// Pixels per value unit; with scrWidth 480 and a 0..999 range this is about 0.48.
			return (float)((double)(float)scrWidth / (double)(float)(m_maxAllowedValue - m_minAllowedValue));
		}

		/// <summary>
		/// Determines which side of the thumb the user clicked on, then unless they are inside the thumb, they either
		/// increment or decrement by a page
		/// bAdvance is set to indicate the direction
		/// Calls SetTimer, since button is pressed and held down
		/// </summary>
		/// <param name="point">mouse position</param>
		protected override void HandleMouseDown(Point point)
		{
			// A click inside the thumb neither pages nor starts the timer.
			if (point.X < thumbRect.Left)  // back
			{
				SetCenterPosition(m_valueCenter - sizePage, true); // notify
				bAdvance = false;
				SetTimer(100);
			}
			else if (point.X > thumbRect.Right) // forward
			{
				SetCenterPosition(sizePage + m_valueCenter, true); // notify
				bAdvance = true;
				SetTimer(100);
			}
		}

		/// <summary>
		/// Map the mousemove event to the graphic situation
		/// It snaps the thumb range within the bounds of the slider
		/// </summary>
		/// <param name="point">mouse position</param>
		/// <param name="button">pressed mouse button</param>
		protected override void HandleMouseMove(Point point, MouseButtons button)
		{
			// Without the left button the cursor only shows whether it is within four pixels
			// (about two inside) of a thumb end; during a drag the grab is left as it was.
			if (button != MouseButtons.Left)  // in case of dragging, dont change the cursors to let the user
			{                                 // know it will be the same non resizble thumb

				int tmp  = 2 - point.X;
				if (Math.Abs(thumbStartPos + tmp) < 4)
					SetSnapAdjust(1);
				else
				{
					tmp = -2 - point.X;
					if (Math.Abs(thumbEndPos + tmp) < 4)
						SetSnapAdjust(2);
					else
						SetSnapAdjust(0);
				}
			}
			else
			{
				if (bThumbActive)  //if we dragging the thumb...then move it
				{
					int dX = point.X - thumbPointSelected.X;
					// The mouse shift in pixels becomes a value shift: 48 px on a 480 px track
					// over 0..999 is about 99.9.
					double dif = (m_maxAllowedValue - m_minAllowedValue) * dX / scrWidth;
					SetCenterPosition(posCenterInit + dif, true);
				}
				else switch (snapAdj)
					{
						case 0:    break;
						case 1:
						case 2: 
							{ double pos = (double)point.X;
							SetSnap(snapAdj, pos);
							break;
							}
						default:
							break;
					}
			}
		}

		/// <summary>
		/// Return the triangle for the left/top button
		/// Warning. It needs offX and offY as parameters, to ensure compatibility between
		/// horizontal and vertical sliders
		/// </summary>
		protected override Point[] CalculateButtonArrowBegin(int offX, int offY, int bw, int bh, int tmp)
		{
			Point[] points = new Point[3];

			int height = bh / 2 + offY;
			// The point is on the left and the base tmp pixels to its right, so the triangle
			// points left.
			int width  = bw/2 - tmp/2 + offX - 1 ;
			points[0] = new Point(width, height);
			width = width + tmp;
			points[1] = new Point(width, (height - tmp));
			points[2] = new Point(width, (height + tmp));

			return points;
		}

		/// <summary>
		/// Return the triangle for the right/bottom button
		/// offX and offY, see CalculateButtonArrowBegin() comment above
		/// </summary>
		protected override Point[] CalculateButtonArrowEnd(int offX, int offY, int bw, int bh, int tmp)
		{
			Point[] points = new Point[3];

			int height = bh / 2 + offY;
			// The point is on the right, so the triangle points right.
			int width  = bw / 2 + tmp / 2 + offX + 1;
			points[0] = new Point(width, height);
			width = width - tmp;
			points[1] = new Point(width, height - tmp);
			points[2] = new Point(width, height + tmp);

			return points;
		}


		/// <summary>
		/// Calculate the thumb's screen start/end through m_graphicLogicConverter
		/// and put the thumb into thumbRect
		/// </summary>
		protected override void CalculateThumbRectangle()
		{
			// Screen start is taken as the begin button's width, which is the scroll bar height
			// for any control height.
			m_graphicLogicConverter.ScreenBegin = beginArrowRect.Width;
			m_graphicLogicConverter.ScreenEnd = scrEnd;
			m_graphicLogicConverter.ZoomFactorByUser = ZoomFactorUserInput;
			thumbStartPos = (int)m_graphicLogicConverter.GetScreenPosition(m_valueMin);
			thumbEndPos = (int)m_graphicLogicConverter.GetScreenPosition(m_valueMax);

			int tmp = sliderRect.Height - 2;
			// Width gets +1 so the thumb covers both its start and end pixels.
			Rectangle rect = new Rectangle(thumbStartPos, 1, thumbEndPos - thumbStartPos + 1, tmp);
			thumbRect = rect;
		}


		/// <summary>
		/// Callback
		/// Draws the decoration of the thumb
		/// </summary>
		/// <param name="pen">pen to draw with</param>
		/// <param name="brush">brush to fill with</param>
		protected override void DrawTheThumb(Pen pen, SolidBrush brush)
		{
			brush.Color = SystemColors.ControlDark;
			int tmp = thumbRect.Height - 6;
			// Two ridges of four pixels near each thumb end, each with light lines, mark the grab
			// areas.
			graphics.FillRectangle(brush, thumbRect.Left + 3, thumbRect.Top + 3, 4, tmp);
			pen.Color = SystemColors.ControlLightLight;
			Point p1 = new Point(thumbRect.Left + 3, thumbRect.Bottom - 3);
			Point p2 = new Point(thumbRect.Left + 3, thumbRect.Top + 3);
			graphics.DrawLine(pen, p2, p1);
			Point p3 = new Point(thumbRect.Left + 5, thumbRect.Bottom - 3);
			Point p4 = new Point(thumbRect.Left + 5, thumbRect.Top + 3);
			graphics.DrawLine(pen, p4, p3);
			tmp = thumbRect.Height - 6;
			graphics.FillRectangle(brush, thumbRect.Right - 6, thumbRect.Top + 3, 4,  tmp);
			Point p5 = new Point(thumbRect.Right - 4, thumbRect.Bottom - 3);
			Point p6 = new Point(thumbRect.Right - 4, thumbRect.Top + 3);
			graphics.DrawLine(pen, p6, p5);
			Point p7 = new Point(thumbRect.Right - 6, thumbRect.Bottom - 3);
			Point p8 = new Point(thumbRect.Right - 6, thumbRect.Top + 3);
			graphics.DrawLine(pen, p8, p7);
		}
	}
}
