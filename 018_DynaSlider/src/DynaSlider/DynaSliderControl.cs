using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

namespace DynaSlider
{
	#region event handle declaration
	public delegate void PositionChangedHandlerSL();
	#endregion

	/// <summary>
	///  This class handles drawing of the slider in the control and handling
	///  user manipulation of it.
	///  pos fields are semantically correct
	/// </summary>
	public abstract class DynaSliderControl : System.Windows.Forms.UserControl
	{
		#region UserControl Members
		[Category("Layout"),Description("Low range of scrollbar.")]
		public double RangeLow
		{
			get { return m_minAllowedValue; }
			set{SetRange(value, m_maxAllowedValue);}
		}

		[Category("Layout"),Description("High range of scrollbar.")]
		public double RangeHigh
		{
			get { return m_maxAllowedValue; }
			set{SetRange(m_minAllowedValue, value);}
		}

		[Category("Layout"),Description("Low range of thumb position.")]
		public double ThumbLow
		{
			get { return m_valueMin; }
			set{SetNewStartPosition(value);}
		}

		[Category("Layout"),Description("High range of thumb position.")]
		public double ThumbHigh
		{
			get { return m_valueMax; }
			set{SetNewStopPosition(value);}
		}

		[Category("Action")]
		public event PositionChangedHandlerSL PositionChanged;
		protected void raise_PositionChanged() { if (PositionChanged != null) PositionChanged(); }
		#endregion




		#region API Methods
		/// <summary>
		/// Allows the  client to indicate the limits of the sliding thumb position range.
		/// Careful to not change the low range after the PositionChanged event has been set,
		/// otherwise, when during the event, the user try to get the low range, he
		/// will always be equal to the old low range, since the event must be set
		/// up before.
		/// To prevent this, 
		///		1) the update for both property is done before sending
		///		the notification event
		///		2) the pos field are set to semantically correct value
		///		after call the SetThumb. Since its assumed that the event holder will get
		///		back the value set by the event.
		/// </summary>
		/// <param name="start">start of the thumb range</param>
		/// <param name="stop">end of the thumb range</param>
		/// <param name="bNotify">raise PositionChanged when the range changes</param>
		public void SetThumb(double start, double stop, bool bNotify)
		{
			// A value that is not equal to itself is NaN; NaN start or stop is ignored so no NaN
			// ever reaches the stored range or the drawing code.
			if (start != start || stop != stop)  // avoid to set graphic controls with non-canonical format
				return;

			// Reversed bounds leave the range untouched and raise no event.
			if (stop < start) //invalid parameter
				return;

			// ratio is pixels per value unit, so a value length times ratio gives its on-screen
			// width.
			double ratio = RecalculateScaleX();

			// prevents a too small range or a pixel-level thumb
			double rMin = m_minAllowedValue;
			// With the default 0..999 range minRange is 1/999; a zero-width allowed range makes
			// this infinite and a reversed one negative.
			double minRange = 1 / (m_maxAllowedValue - rMin);
			start = Math.Max(start, rMin);
			stop = Math.Min(stop, m_maxAllowedValue);
			// When the clamped selection is narrower than minRange pixels it is widened to width t
			// around its old middle, keeping stop at or below the high limit and moving start down
			// to match.
			if ((stop - start) * ratio < minRange)
			{
				double t = minRange / ratio;
				stop = Math.Min(m_maxAllowedValue, (start + stop)*0.5 - minRange / (ratio * 2) + t);
				start = stop - t;
			}

			// Repeats the clamp so a widened selection that pushed start below the low limit is
			// pulled back in.
			double low  = Math.Max(start, m_minAllowedValue);
			double high = Math.Min(stop, m_maxAllowedValue);
			// Differences no bigger than the smallest float step count as no change, so setting
			// the same range again neither redraws nor notifies.
			if (Math.Abs(low - m_valueMin) > 1.401298464324817e-45 || Math.Abs(high - m_valueMax) > 1.401298464324817e-45)
			{
				// update values
				m_valueMin = low;
				m_valueMax = high;
				m_valueCenter = (high + low) * 0.5;

				// Fields are written before the event is raised so handlers reading
				// ThumbLow/ThumbHigh see the new values.
				UpdateDisplay();  // need to redraw the control since the previous old start/stop's are different
				if (bNotify)
					raise_PositionChanged();  //Notify the subscribed clients about the limits changing
			}
		}

		public void UpdateDisplay()
		{
			// Before the first resize with a nonzero size there is no off-screen bitmap, so
			// nothing can be drawn yet.
			if (graphics == null || bmpDsp == null)
				return;

			//DRAW BUTTONS AND SLIDER
			using (SolidBrush brush = new SolidBrush(SystemColors.ScrollBar))
				graphics.FillRectangle(brush, sliderRect);

			// Redrawing each button with its own current mode keeps a held button drawn pressed.
			DrawButton(0, mdButton[0]);
			DrawButton(1, mdButton[1]);

			DrawThumb();

			Point pos = new Point(0, 0);
			Bitmap bmp = bmpDsp;
			// Everything is drawn to bmpDsp first and then copied to the screen in one step.
			using (Graphics screen = this.CreateGraphics())
				screen.DrawImage(bmp, pos);
		}

		/// <summary>
		/// Returns false and changes nothing unless end exceeds begin by at least one.
		/// </summary>
		public bool SetRange(double begin, double end)
		{
			if (begin > end - 1) //invalid  
				return false;

			// The distances of the thumb from each old limit are kept so the thumb keeps its
			// offsets inside the new range.
			double diffRL = m_valueMin    - m_minAllowedValue;
			double diffRH = m_maxAllowedValue - m_valueMax;

			//reset the ranges
			m_minAllowedValue = begin;
			m_maxAllowedValue = end;

			// Verify if the new range default points are within the bounds
			// if not adjust
			double low = diffRL + begin;
			m_valueMin = low;
			double high = end - diffRH;
			m_valueMax = high;
			// A thumb squeezed to less than ten units is widened to ten from its start, then both
			// ends are clamped to the new limits.
			if (low > high - 10)
				m_valueMax = low + 10;
			if (low < begin)
				m_valueMin = begin;
			if (m_valueMax > end)
				m_valueMax = end;

			// No PositionChanged is raised here even when the thumb moved.
			UpdateDisplay();

			return true;
		}

		public void SetNewStartPosition(double pos)
		{
			// Stopping the timer first keeps a held button or page repeat from moving the thumb
			// right after a value set in code.
			KillTimer();
			SetStartPosition(pos,false);
		}

		public void SetNewStopPosition(double pos)
		{
			KillTimer();
			SetStopPosition(pos,false); 
		}

		/// <summary>
		/// Set a value for a start timeline
		/// Ensure "within limits" and ensure the given value is shifted by one zoom unity
		/// </summary>
		/// <param name="pos">position of the timeline</param>
		/// <param name="bNotify">notifier relevent</param>
		public void SetStartPosition(double pos, bool bNotify)
		{
			// Make sure the start doesn't go off limits
			float scaleX = RecalculateScaleX();
			double imin = m_minAllowedValue;
			if (pos < imin) pos = imin; // not below the limit

			// Make sure the start doesn't get into an non-selectable zone
			// To do this, the position + 1 unit must be less than the max position
			double unit = 10 / scaleX;
			// unit is ten pixels in value units; a start closer than that to the stop pushes the
			// stop right, so the thumb never gets narrower than ten pixels.
			if (pos >= m_valueMax - unit)
			{
				if (pos - unit < imin) // take care of lower limit
					pos = imin;
				// The stop may pass the high limit here; RecalculateZoomRanges clamps it again.
				m_valueMax = unit + pos;
			}
			m_valueMin = pos;
			m_valueCenter = (m_valueMax + pos) * 0.5;

			// check if everything is OK
			RecalculateZoomRanges();

			UpdateDisplay();

			if (bNotify)
				raise_PositionChanged();    //Notify the subscribed clients about the limits changing
		}

		/// <summary>
		/// Set a value for a stop timeline
		/// Ensure "within limits" and ensure the given value is shifted by one zoom unity
		/// </summary>
		/// <param name="pos">position of the timeline</param>
		/// <param name="bNotify">notifier relevent</param>
		public void SetStopPosition(double pos, bool bNotify)
		{
			// Make sure the stop doesn't go off limits
			float scaleX = RecalculateScaleX();
			double imax = m_maxAllowedValue;
			if (pos > imax) pos = imax; // not above the limit

			// Make sure the stop doesn't get into an non-selectable zone
			// To do this, the position - 1 unit must be more than the min position
			double unit = 10 / scaleX;
			// Mirror of SetStartPosition: a stop within ten pixels of the start pulls the start
			// left.
			if (pos <= m_valueMin + unit)
			{
				if (pos + unit > imax) // take care of upper limit
					pos = imax;
				m_valueMin = pos - unit;
			}
			m_valueMax = pos;
			m_valueCenter = (m_valueMin + pos) * 0.5;

			// check if everything is OK
			RecalculateZoomRanges();

			UpdateDisplay();

			if (bNotify)
				raise_PositionChanged();    //Notify the subscribed clients about the limits changing
		}

		public void SetCenterPosition(double pos, bool bNotify)
		{
			RecalculateScaleX();

			// Moves the whole thumb without changing its width; the shift is cut short at either
			// limit.
			double dif = pos - m_valueCenter;  //How much we have moved the position of the bar
			double low = m_valueMin;
			double iMin = m_minAllowedValue;
			if (low + dif < iMin)
				dif = (iMin - (low + dif)) + dif;
			double high = m_valueMax;
			double tmp = high + dif;
			double iMax = m_maxAllowedValue;
			if (tmp > iMax)
				dif -= (tmp - iMax);

			// Move the start and stop times by the difference
			m_valueMin = low + dif;
			m_valueMax = high + dif;

			// check if everything is OK
			RecalculateZoomRanges();

			UpdateDisplay();

			if (bNotify)
				raise_PositionChanged();
		}

		public bool SetPageSize(double sizepage)
		{
			// Zero is accepted, and then paging and arrow steps move nothing.
			if (sizepage < 0)
				return false;
			sizePage = sizepage;

			return true;
		}

		/// <summary>
		/// snap 1 and 2 are the horizontal thumb ends, 4 and 8 the vertical ones; other values set
		/// snapAdj but keep the cursor.
		/// </summary>
		public void SetSnapAdjust(ushort snap)
		{
			snapAdj = snap;
			switch (snapAdj)
			{
			case 0:  	Cursor = Cursors.Arrow;		break;
			case 1:
			case 2: 	Cursor = Cursors.SizeWE;    break;
			case 4:
			case 8: 	Cursor = Cursors.SizeNS;    break;
			default:
				break;
			}
		}

		/// <summary>
		/// pos is a screen pixel; it is clamped to the track and kept ten pixels from the other
		/// end, then turned into a value.
		/// </summary>
		public void SetSnap(ushort snap, double pos)
		{
			int scrPos;
			switch (snap)
			{
			case 1:
			case 4:
				if (pos < scrBegin)
					pos = scrBegin;
				if (pos >= thumbEndPos - 10)
					pos = thumbEndPos - 10;
				scrPos = (int)pos;
				thumbStartPos = scrPos;
				// The cast to uint assumes scrPos is not negative.
				pos = m_graphicLogicConverter.GetValue((uint)scrPos);
				SetStartPosition(pos, true);  // it will recalculate ranges and update, and notify
				break;
			case 2:
			case 8:
				if (pos > scrEnd)
					pos = scrEnd;
				if (pos <= thumbStartPos + 10)
					pos = thumbStartPos + 10;
				scrPos = (int)pos;
				thumbEndPos = scrPos;
				pos = m_graphicLogicConverter.GetValue((uint)scrPos);
				SetStopPosition(pos, true);   // it will recalculate ranges and update, and notify
				break;
			default:
				break;
			}
		}
		#endregion



		#region Initialize Method
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// Only a disposing call frees owned components; base.Dispose runs even when that
			// throws.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
				base.Dispose( false );
		}

		private void DisposeComponents()
		{
			if (components != null)
				components.Dispose();
		}

		public DynaSliderControl()
		{
			mdButton = new uint[2];

			InitializeComponent();
			bmpDsp = null;
			graphics = null;
			bThumbActive = false;
			bButtonDown = false;
			mdButton[0] = 0;
			mdButton[1] = 0;
			// Arrow buttons step by a tenth of this, track clicks by a whole page.
			sizePage = 10;

			LinearConverter conv = new LinearConverter();
			m_graphicLogicConverter = conv;
			// The converter takes the default limits once here; SetRange does not change them.
			conv.MinAllowedValue = m_minAllowedValue;
			m_graphicLogicConverter.MaxAllowedValue = m_maxAllowedValue;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.Name = "DynaSliderControl";
			this.Size = new System.Drawing.Size(520, 40);
			this.Resize += new System.EventHandler(this.DS_Resize);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DS_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.DS_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DS_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DS_MouseDown);
		}
		#endregion




		#region Members
		protected double m_valueMin;
		/// <summary>
		/// The default thumb covers 0..10 of an allowed 0..999.
		/// </summary>
		protected double m_valueMax          = 10;
		protected double m_valueCenter;
		protected double m_minAllowedValue   = 0;
		protected double m_maxAllowedValue   = 999;

		// Center of the thumb when the thumb drag started
		protected double posCenterInit;
		//-------------------------

		// size and value of a page
		protected double sizePage = 10;

		// Screen positions of the thumb's start and end
		protected int thumbStartPos;
		protected int thumbEndPos;

		// Screen width/height of the track between the arrow buttons
		protected int scrWidth;
		protected int scrHeight;
		// Screen begin/end of the track
		protected int scrBegin;
		protected int scrEnd;

		/// <summary>
		/// 0 means no end grab; otherwise the end under the cursor, as in SetSnapAdjust.
		/// </summary>
		protected ushort snapAdj = 0;
		#endregion



		#region Protected Methods
		/// <summary>
		/// Callback
		/// - Re-calculate the arrow button rectangles
		/// - Recalc the track limits scrBegin/scrEnd
		/// </summary>
		protected abstract void ResizeRecalculate();

		/// <summary>
		/// Recalculate the scale between screen pixels and values used in the slider
		/// </summary>
		/// <returns>scale factor (pixels / value unit)</returns>
		protected abstract float RecalculateScaleX();

		/// <summary>
		/// Callback
		/// it is called by MouseDown handler
		/// </summary>
		/// <param name="point">mouse position</param>
		protected abstract void HandleMouseDown(Point point);

		/// <summary>
		/// Callback
		/// It is called by MouseMove handlers
		/// </summary>
		/// <param name="point">mouse position</param>
		/// <param name="button">pressed mouse button</param>
		protected abstract void HandleMouseMove(Point point, MouseButtons button);

		/// <summary>
		/// Return the array of the vertices of the begin button, formed by 3 points
		/// </summary>
		/// <param name="offsetX">left of the button</param>
		/// <param name="offsetY">top of the button</param>
		/// <param name="width">width of the button</param>
		/// <param name="height">height of the button</param>
		/// <param name="tmp">size of the arrow</param>
		/// <returns>triangle vertices</returns>
		protected abstract Point[] CalculateButtonArrowBegin(int offsetX, int offsetY, int width, int height, int tmp);

		/// <summary>
		/// return the array of the vertices of the end button, formed by 3 points
		/// </summary>
		/// <param name="offsetX">left of the button</param>
		/// <param name="offsetY">top of the button</param>
		/// <param name="width">width of the button</param>
		/// <param name="height">height of the button</param>
		/// <param name="tmp">size of the arrow</param>
		/// <returns>triangle vertices</returns>
		protected abstract Point[] CalculateButtonArrowEnd(int offsetX, int offsetY, int width, int height, int tmp);

		/// <summary>
		/// Calculate everyting needed to paint the thumbs
		/// </summary>
		protected abstract void CalculateThumbRectangle();

		/// <summary>
		/// Draw the decoration of the thumb
		/// </summary>
		/// <param name="pen">pen to draw with</param>
		/// <param name="brush">brush to fill with</param>
		protected abstract void DrawTheThumb(Pen pen, SolidBrush brush);

		/// <summary>
		/// Returns the ratio of the whole allowed range to the range selected by the thumb
		/// </summary>
		[Category("Layout"),Description("Return the current zoom factor set by the user in UI.")]
		protected double ZoomFactorUserInput
		{
			// Divides by zero when the thumb has zero width.
			get {
				double diff = m_valueMax - m_valueMin;
				return (RangeHigh - RangeLow) / diff;
			}
		}
		#endregion



		#region Methods
		/// <summary>
		/// Launch the repeat timer
		/// </summary>
		/// <param name="msecs">interval in milliseconds</param>
		protected void SetTimer(int msecs)
		{
			timer1.Interval = msecs;
			timer1.Start();
		}

		private void RecalculateZoomRanges()
		{
			m_valueMin = Math.Max(m_valueMin, m_minAllowedValue);
			m_valueMax = Math.Min(m_valueMax, m_maxAllowedValue);
			m_valueCenter = (m_valueMin + m_valueMax) * 0.5;
		}

		private bool DetectClick(Rectangle rect, Point point)
		{
			// Right and Bottom are counted as inside, so the hit area is one pixel larger than the
			// rectangle on each axis.
			if (point.X >= rect.Left && point.X <= rect.Right && point.Y >= rect.Top && point.Y <= rect.Bottom)
				return true;
			else
				return false;
		}

		private void KillTimer()
		{
			timer1.Stop();
		}

		private void DrawButton(int btn, uint mode)
		{
			int x, y;
			Rectangle b = new Rectangle();
			SolidBrush brush = null;
			Pen pen = null;

			// Records the mode so later redraws keep it.
			mdButton[btn] = mode;
			if (btn == 0)
				b = beginArrowRect;
			else
				b = endArrowRect;

			x = b.Left;
			y = b.Top;

			if (mode == 0)
				OutlineRect(b, 2);
			else
			{
				OutlineRect(b, 4);
				bButtonDown = true;
				++x;
				++y;
			}

			int temp = SystemInformation.HorizontalScrollBarHeight / 5;

			Point[] points;
			if (btn == 0)
				points = CalculateButtonArrowBegin(x, y, b.Width, b.Height, temp);
			else if (btn == 1)
				points = CalculateButtonArrowEnd(x, y, b.Width, b.Height, temp);
			else
			{
				// Only buttons 0 and 1 exist.
				throw new Exception("DynaSliderControl::DrawButton(). WARNING! Unknown button specified!");
			}

			using (brush = new SolidBrush(SystemColors.ControlText))
			using (pen = new Pen(SystemColors.ControlText))
			{
				graphics.FillPolygon(brush, points);
				graphics.DrawPolygon(pen, points);
			}
		}

		private void DrawThumb()
		{
			SolidBrush brush    = null;
			Pen pen             = null;

			CalculateThumbRectangle();

			using(pen = new Pen(SystemColors.ControlLightLight))
			using(brush = new SolidBrush(SystemColors.ControlLight))
			{
				graphics.FillRectangle(brush,thumbRect);
				OutlineRect(thumbRect,2);

				DrawTheThumb(pen,brush);
			}
		}

		private void OutlineRect(Rectangle rect, ushort mode)
		{
			Pen pen         = null;
			SolidBrush brush = null;

			using(pen = new Pen(Color.Black))
			using(brush = new SolidBrush(SystemColors.Control))
			{

				// mode is a set of flags, so 2 and 4 combined draw the raised fill and then the
				// pressed look over it.
				if ((mode & 2) != 0)  // raised rectangle
				{
					graphics.FillRectangle(brush, rect);
					graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
					graphics.DrawLine(pen, rect.Right, rect.Bottom, rect.Right, rect.Top);
				}
				if ((mode & 1) != 0)  // 3D edges
				{
					pen.Color = SystemColors.ControlLight;
					graphics.DrawLine(pen, rect.Left + 1, rect.Bottom - 1, rect.Left + 1, rect.Top + 1);
					graphics.DrawLine(pen, rect.Left + 1, rect.Top + 1, rect.Right - 2, rect.Top + 1);
					pen.Color = SystemColors.ControlDark;
					graphics.DrawLine(pen, rect.Left + 2, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
					graphics.DrawLine(pen, rect.Right - 1, rect.Bottom - 1, rect.Right - 1, rect.Top + 1);
				}

				if ((mode & 4) != 0)  // pressed rectangle
				{
					brush.Color = SystemColors.Control;
					graphics.FillRectangle(brush, rect);
					pen.Color = SystemColors.ControlDark;
					graphics.DrawRectangle(pen, rect);
				}
			}
		}
		#endregion


		#region Event Handlers
		private void DS_Paint(object sender, PaintEventArgs e)
		{
			UpdateDisplay();
		}

		private void DS_MouseMove(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			// Leaving a held arrow button releases it and stops its repeat, as a scroll bar does.
			if (bButtonDown)
			{
				// release a pressed arrow button when the mouse leaves it
				if (mdButton[0] == 1 && !DetectClick(beginArrowRect, point))
				{
					mdButton[0] = 0;
					bButtonDown = false;
					UpdateDisplay();
					KillTimer();
				}
				if (mdButton[1] == 1 && !DetectClick(endArrowRect, point))
				{
					mdButton[1] = 0;
					bButtonDown = false;
					UpdateDisplay();
					KillTimer();
				}
			}
			HandleMouseMove(point, e.Button);
		}

		private void DS_Resize(object sender, EventArgs e)
		{
			// Width or height zero, such as when minimised, would make the Bitmap constructor
			// throw.
			Control ctrl = sender as Control;
			if (ctrl.Width != 0 && ctrl.Height != 0)
			{
				// The old bitmap and Graphics are disposed only after the new ones are in place,
				// so bmpDsp never points at a disposed bitmap.
				Bitmap oldBmp = bmpDsp;
				Graphics oldGraphics = graphics;

				Bitmap bmp = new Bitmap(ctrl.Size.Width, ctrl.Size.Height);
				bmpDsp = bmp;
				graphics = Graphics.FromImage(bmp);
				sliderRect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);

				if (oldBmp != null)
					oldBmp.Dispose();
				if (oldGraphics != null)
					oldGraphics.Dispose();

				ResizeRecalculate();
				// Track size is the gap between the two arrow buttons; RecalculateScaleX uses
				// scrWidth.
				scrWidth = endArrowRect.Left - 1 - beginArrowRect.Right;
				scrHeight = endArrowRect.Top - 1 - beginArrowRect.Bottom;
				UpdateDisplay();
			}
		}

		private void DS_MouseDown(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			// While the cursor is over a thumb end, a press starts resizing from mouse move
			// instead of these actions.
			if (e.Button == MouseButtons.Left && snapAdj == 0)
			{
				if (DetectClick(beginArrowRect, point))
				{
					mdButton[0] = 1;
					// Moves once right away, then the timer repeats it every 100 ms while held.
					SetCenterPosition(m_valueCenter - sizePage * 0.1, true);
					SetTimer(100);
				}
				else if (DetectClick(endArrowRect, point))
				{
					mdButton[1] = 1;
					SetCenterPosition(sizePage * 0.1 + m_valueCenter, true);
					SetTimer(100);
				}
				else if (DetectClick(thumbRect, point))
				{
					// start dragging the thumb
					thumbPointSelected = point;
					// The drag works from the centre at press time plus the total mouse shift, so
					// rounding does not add up between moves.
					posCenterInit = m_valueCenter;
					bThumbActive = true;
				}
				else
					HandleMouseDown(point);
			}
		}

		private void DS_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				KillTimer();
				bAdvance = false;
				bThumbActive = false;
				bButtonDown = false;
				mdButton[0] = 0;
				mdButton[1] = 0;
				UpdateDisplay();
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Without a held arrow button, a timer tick means the track was clicked and keeps
			// paging in the bAdvance direction.
			if (mdButton[0] == 1)
				SetCenterPosition(m_valueCenter - sizePage * 0.1, true);
			else if (mdButton[1] == 1)
				SetCenterPosition(sizePage * 0.1 + m_valueCenter, true);
			else if (bAdvance)
				SetCenterPosition(sizePage + m_valueCenter, true);
			else
				SetCenterPosition(m_valueCenter - sizePage, true);
		}
		#endregion


		#region Members (again)
		// converts between values and screen positions
		protected GraphicLogicConverter m_graphicLogicConverter;

		// should only be used from within *paint* methods

		protected Graphics graphics;
		protected Point thumbPointSelected;
		protected Rectangle sliderRect;    //the whole bar
		protected Rectangle beginArrowRect;  //begin arrow button
		protected Rectangle endArrowRect; //end arrow button
		protected Rectangle thumbRect;  //the thumb

		protected bool bAdvance  = false;  // indicate the paging direction
		protected bool bThumbActive = false;
		private bool bButtonDown = false;
		private uint[] mdButton;

		private System.Windows.Forms.Timer timer1;
		private Bitmap bmpDsp = null;
		private IContainer components;
		#endregion
	}
}
