/*
 * Vertical form of the slider control: it maps the base control's layout, hit testing and drawing
 * onto the Y axis. ResizeRecalculate sets the track limits and arrow-button rectangles from the
 * system scroll-bar width. CalculateThumbRectangle then reads those limits and passes them to the
 * converter, which turns the minimum and maximum values into the thumb's top and bottom rows, so
 * it must run after ResizeRecalculate. The mouse handlers compare Y coordinates with the resulting
 * thumb rectangle and edges to page, drag or resize the thumb.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DynaSlider
{
	public class DynaVerticalSliderControl : DynaSliderControl
	{
		public DynaVerticalSliderControl()
		{

		}
		protected override void ResizeRecalculate()
		{

			// The track lies between the two arrow buttons, each one scroll-bar-width tall; with
			// width 17 and height 200, scrBegin is 17 and scrEnd is 182.
			scrBegin = SystemInformation.VerticalScrollBarWidth;
			scrEnd = sliderRect.Height - scrBegin - 1;

			//calculations for begin arrow
			beginArrowRect = new Rectangle(1, 1, sliderRect.Width - 2,
									SystemInformation.VerticalScrollBarWidth);

			//calculations for end arrow
			endArrowRect = new Rectangle(1, sliderRect.Height
											- SystemInformation.VerticalScrollBarWidth,
										sliderRect.Width - 2,
										SystemInformation.VerticalScrollBarWidth);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Pixels per value unit; scrHeight 160 over a range of 0 to 80 gives 2.0, and an empty
		/// range divides by float zero.
		/// </summary>
		protected override float RecalculateScaleX()
		{
			return (float)scrHeight / (float)(m_maxAllowedValue -
										  m_minAllowedValue);
		}

		/// <summary>
		/// A click above the thumb pages back by sizePage and a click below pages forward; bAdvance
		/// records the direction for the timer repeat, and a click on the thumb itself does nothing
		/// here.
		/// </summary>
		protected override void HandleMouseDown(Point point)
		{
			if (point.Y < thumbRect.Top)
			{
				SetCenterPosition(m_valueCenter - sizePage, true);
				bAdvance = false;
				SetTimer(100);
			}
			else
				if (point.Y > thumbRect.Bottom)
			{
				SetCenterPosition(sizePage + m_valueCenter, true);
				bAdvance = true;
				SetTimer(100);
			}
		}
		protected override void HandleMouseMove(Point point, MouseButtons button)
		{
			double value;
			if (button == MouseButtons.Left)
			{
				if (bThumbActive)
				{
					// Measured from the press point and added to posCenterInit, so the drag is
					// absolute, not cumulative; a range of 100 over scrHeight 200 with delta 10
					// moves the center by 5.
					int delta = point.Y - thumbPointSelected.Y;
					double valraw = (double)(m_maxAllowedValue - m_minAllowedValue) * (double)delta / scrHeight;
					SetCenterPosition(posCenterInit + valraw, true);
				}
				else
				{
					// Snap modes 4 and 8 are the top and bottom edge grips set by hover below, and
					// they receive the raw Y.
					switch (snapAdj)
					{
						case 4:
						case 8:
							value = (double)point.Y;
							SetSnap(snapAdj, value);
							break;
						default:
							break;
					}
				}
				GC.KeepAlive(this);
				return;
			}

			// Without the left button this only tracks hover: Y from thumbStartPos to
			// thumbStartPos+4 selects 4, and Y from thumbEndPos-4 to thumbEndPos selects 8; on a
			// short thumb the top grip wins.
			if (Math.Abs(thumbStartPos - point.Y + 2) < 3)
				SetSnapAdjust(4);
			else
				if (Math.Abs(thumbEndPos + -2 - point.Y) < 3)
				SetSnapAdjust(8);
			else
				SetSnapAdjust(0);


		}
		/// <summary>
		/// Upward triangle with the apex centered and the base tmp rows lower; bw=bh=16 and tmp=4
		/// give (8,5), (4,9) and (12,9).
		/// </summary>
		protected override Point[] CalculateButtonArrowBegin(int offX, int offY, int bw, int bh,
															int tmp)
		{
			Point[] arrowVertex = new Point[3];
			int hbh = bh / 2 - tmp / 2 + offY;
			int hbw = bw / 2;

			arrowVertex[0] = new Point(hbw + offX, hbh - 1);
			int seconHeight;
			seconHeight = hbh + tmp - 1;
			arrowVertex[1] = new Point(hbw - tmp + offX, seconHeight);
			arrowVertex[2] = new Point(hbw + offX + tmp, seconHeight);
			GC.KeepAlive(this);
			return arrowVertex;

		}

		/// <summary>
		/// Downward mirror; the same inputs give the apex (8,11) and the base at row 7.
		/// </summary>
		protected override Point[] CalculateButtonArrowEnd(int offX, int offY, int bw, int bh,
														  int tmp)
		{
			Point[] arrowVertex = new Point[3];
			int hbh = bh / 2 + tmp / 2;
			int hbw = bw / 2;

			arrowVertex[0] = new Point(hbw + offX, hbh + offY + 1);
			int seconHeight;

			seconHeight = hbh - tmp + offY + 1;
			arrowVertex[1] = new Point(hbw - tmp + offX, seconHeight);
			arrowVertex[2] = new Point(hbw + offX + tmp, seconHeight);
			GC.KeepAlive(this);
			return arrowVertex;
		}
		protected override void CalculateThumbRectangle()
		{
			// The converter maps values onto the rows between the top arrow and scrEnd.
			m_graphicLogicConverter.ScreenBegin = beginArrowRect.Height;
			m_graphicLogicConverter.ScreenEnd = scrEnd;
			thumbStartPos = (int)m_graphicLogicConverter.GetScreenPosition((double)m_valueMin);
			int thumbTail = (int)m_graphicLogicConverter.GetScreenPosition((double)m_valueMax);
			thumbEndPos = thumbTail;
			// Inclusive row count, hence the +1.
			int thumbHeight = (int)thumbTail - thumbStartPos + 1;
			thumbRect = new Rectangle(1,
									  thumbStartPos,
									  sliderRect.Width - 2,
									  thumbHeight);
			GC.KeepAlive(this);
		}
		protected override void DrawTheThumb(Pen pen, SolidBrush brush)
		{ // draw a 'negative highlight' rectangle
			Color myColour = SystemColors.ControlDark;
			// The shared pen and brush keep the colours set here after the call.
			brush.Color = myColour;
			graphics.FillRectangle(brush,
								thumbRect.Left + 3,
								thumbRect.Top + 3,
								thumbRect.Width - 6 ,
								4);
			myColour = SystemColors.ControlLightLight;
			pen.Color = myColour;
			graphics.DrawLine(pen,
						 thumbRect.Left + 3,
						 thumbRect.Top + 3,
						 thumbRect.Right - 3,
						 thumbRect.Top + 3);
			graphics.DrawLine(pen,
				thumbRect.Left + 3,
				thumbRect.Top + 5,
				thumbRect.Right - 3,
				thumbRect.Top + 5);
			// draw a 'positive highlight' rectangle
			graphics.FillRectangle(brush,
						 thumbRect.Left + 3,
						 thumbRect.Bottom - 5,
						 thumbRect.Width - 6,
						 3);
			graphics.DrawLine(pen,
						 thumbRect.Left + 3,
						 thumbRect.Bottom - 4,
						 thumbRect.Right - 3,
						 thumbRect.Bottom - 4);
			graphics.DrawLine(pen,
						 thumbRect.Left + 3,
						 thumbRect.Bottom - 6,
						 thumbRect.Right - 3,
						 thumbRect.Bottom - 6);
			GC.KeepAlive(this);
		}
	}

}
