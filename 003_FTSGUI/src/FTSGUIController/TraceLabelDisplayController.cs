/*
 * Draws and sizes the small coloured tag that labels a trace, and binds a row of such labels to
 * the traces of a data collection. TraceLabelDisplayController holds one label's name, colour,
 * visibility, active and error state. From these it derives the text colour, fill, edge colours
 * and a font sized to the control height and screen DPI. The font is built lazily and shrunk until
 * the name fits. TraceLabelPanelController hands each label control its data, its trace index and
 * the current view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;

namespace FTSGUIController;

internal class TraceLabelDisplayController
{
	private int m_dpi;

	private double m_traceSectionMargin;

	private int m_controlHeight;

	private Font m_traceSectionFont;

	private readonly StringFormat m_traceSectionStringFormat;

	private static Color s_backgroundColorOfActiveTrace;

	private static Color s_edgeColorOfActiveTrace;

	private static Color s_backgroundColorOfTraceWithError;

	private static Color s_edgeColorOfTraceWithError;

	private string m_lastErrorMessage;

	private Color m_traceColor;

	private bool m_traceIsShown;

	private string m_traceName;

	private bool m_isActiveTrace;

	/// <summary>
	/// The font size is the control height minus the DPI margin, but never below 3. Example: height
	/// 18 and margin 8 give 10 pt. The font is replaced only when that size changes.
	/// </summary>
	private void UpdateFontSize()
	{
		double fontSize = Math.Max(3.0, (float)m_controlHeight - m_traceSectionMargin);
		Font traceSectionFont = m_traceSectionFont;
		if (null == traceSectionFont || (double)traceSectionFont.Size != fontSize)
		{
			m_traceSectionFont = new Font(FontFamily.GenericSansSerif, (float)fontSize);
		}
	}

	/// <summary>
	/// Shrinks the font one point at a time until the name fits. The shrunk font stays in use until
	/// the height changes, and a name that never fits would drive the size down to zero, where the
	/// Font constructor throws.
	/// </summary>
	private void ResizeFontToFit(Graphics imageBuffer, RectangleF boundingRectangle)
	{
		if (null == m_traceSectionFont)
		{
			UpdateFontSize();
		}
		SizeF sizeF = imageBuffer.MeasureString(m_traceName, m_traceSectionFont);
		while (sizeF.Width > boundingRectangle.Width || sizeF.Height > boundingRectangle.Height)
		{
			m_traceSectionFont = new Font(FontFamily.GenericSansSerif, m_traceSectionFont.Size - 1f);
			sizeF = imageBuffer.MeasureString(m_traceName, m_traceSectionFont);
		}
	}

	/// <summary>
	/// Each construction resets the shared static colours to these defaults, so values set through
	/// the static properties last only until the next instance is created.
	/// </summary>
	public TraceLabelDisplayController()
	{
		s_backgroundColorOfActiveTrace = Color.CornflowerBlue;
		s_edgeColorOfActiveTrace = Color.SlateBlue;
		s_backgroundColorOfTraceWithError = Color.Red;
		s_edgeColorOfTraceWithError = Color.DarkRed;
		ScreenDPI = 96;
		m_controlHeight = 18;
		m_traceSectionStringFormat = new StringFormat();
		m_traceSectionStringFormat.Alignment = StringAlignment.Near;
		m_traceSectionStringFormat.LineAlignment = StringAlignment.Center;
	}

	public static Color BackgroundColorOfActiveTrace
	{
		get
		{
			return s_backgroundColorOfActiveTrace;
		}
		set
		{
			s_backgroundColorOfActiveTrace = value;
		}
	}

	public static Color EdgeColorOfActiveTrace
	{
		get
		{
			return s_edgeColorOfActiveTrace;
		}
		set
		{
			s_edgeColorOfActiveTrace = value;
		}
	}

	public static Color BackgroundColorOfTraceWithError
	{
		get
		{
			return s_backgroundColorOfTraceWithError;
		}
		set
		{
			s_backgroundColorOfTraceWithError = value;
		}
	}

	public static Color EdgeColorOfTraceWithError
	{
		get
		{
			return s_edgeColorOfTraceWithError;
		}
		set
		{
			s_edgeColorOfTraceWithError = value;
		}
	}

	public string LastErrorMessage
	{
		get
		{
			return m_lastErrorMessage;
		}
		set
		{
			m_lastErrorMessage = value;
		}
	}

	public Color TraceColor
	{
		get
		{
			return m_traceColor;
		}
		set
		{
			m_traceColor = value;
		}
	}

	public bool TraceIsShown
	{
		get
		{
			return m_traceIsShown;
		}
		set
		{
			m_traceIsShown = value;
		}
	}

	public int ScreenDPI
	{
		get
		{
			return m_dpi;
		}
		set
		{
			m_dpi = value;
			// The margin grows with the square of the DPI ratio. Example: at DefaultScreenDPI the
			// margin is 8, and at twice that DPI it is 32.
			m_traceSectionMargin = Math.Pow(value / SoftwareSettings.DefaultScreenDPI, 2.0) * 8.0;
		}
	}

	public int TraceTransparency
	{
		get
		{
			// Hidden traces are drawn half transparent (alpha 128), and shown traces fully opaque.
			int result = ((!m_traceIsShown) ? 128 : 255);
			return result;
		}
	}

	public int ControlHeight
	{
		get
		{
			return m_controlHeight;
		}
		set
		{
			m_controlHeight = value;
			UpdateFontSize();
		}
	}

	public string TraceName
	{
		get
		{
			return m_traceName;
		}
		set
		{
			m_traceName = value;
		}
	}

	public bool IsActiveTrace
	{
		get
		{
			return m_isActiveTrace;
		}
		set
		{
			m_isActiveTrace = value;
		}
	}

	/// <summary>
	/// Draws the label at location and returns its rectangle. The padding is half of the spare
	/// height, but at least 1, and the width is never less than the height. Example: height 18 and
	/// a 30×14 text give padding 2 and width 34.
	/// </summary>
	public RectangleF DrawTraceLetter(Graphics imageBuffer, Point location)
	{
		if (null == imageBuffer)
		{
			throw new ArgumentNullException("imageBuffer", "Cannot draw onto a null Graphics.");
		}
		Font traceSectionFont = GetTraceSectionFont(imageBuffer);
		SizeF sizeF = imageBuffer.MeasureString(m_traceName, traceSectionFont);
		float padding = Math.Max(1f, (float)((float)m_controlHeight - sizeF.Height) * 0.5f);
		double paddedTextWidth = sizeF.Width + (double)(padding * 2f);
		float width = Math.Max(m_controlHeight, (float)paddedTextWidth);
		SizeF size = new SizeF(width, m_controlHeight);
		RectangleF result = new RectangleF(location, size);
		using SolidBrush brush = new SolidBrush(TraceSectionBackgroundColor());
		imageBuffer.FillRectangle(brush, result);
		using (SolidBrush textBrush = new SolidBrush(TraceSectionForegroundColor()))
		{
			imageBuffer.DrawString(m_traceName, traceSectionFont, textBrush, result, m_traceSectionStringFormat);
			GC.KeepAlive(this);
		}
		return result;
	}

	/// <summary>
	/// One-character names get a square section, and longer names get one 1.4 times the height
	/// wide. TraceName must be set before this is called.
	/// </summary>
	public SizeF TraceSectionSizeF()
	{
		float widthFactor;
		float height;
		if (m_traceName.Length == 1)
		{
			widthFactor = 1f;
			height = m_controlHeight;
		}
		else
		{
			widthFactor = 1.4f;
			height = m_controlHeight;
		}
		SizeF result = new SizeF((float)((double)height * (double)widthFactor), height);
		GC.KeepAlive(this);
		return result;
	}

	public Size TraceSectionSize()
	{
		float widthFactor;
		int height;
		if (m_traceName.Length == 1)
		{
			widthFactor = 1f;
			height = m_controlHeight;
		}
		else
		{
			widthFactor = 1.4f;
			height = m_controlHeight;
		}
		// Example: height 18 gives width (int)25.2 = 25.
		Size result = new Size((int)((float)height * (double)widthFactor), height);
		GC.KeepAlive(this);
		return result;
	}

	public Font TraceSectionFont()
	{
		if (null == m_traceSectionFont)
		{
			UpdateFontSize();
		}
		return m_traceSectionFont;
	}

	public Font GetTraceSectionFont(Graphics imageBuffer)
	{
		if (null == imageBuffer)
		{
			throw new ArgumentNullException("imageBuffer", "Cannot draw onto a null Graphics.");
		}
		if (null == m_traceSectionFont)
		{
			UpdateFontSize();
		}
		// The 1000-unit width leaves the control height as the practical limit on how large the
		// font can be.
		SizeF boundingSize = new SizeF(1000f, m_controlHeight);
		PointF boundingLocation = new PointF(0f, 0f);
		RectangleF boundingRectangle = new RectangleF(boundingLocation, boundingSize);
		if (null == m_traceSectionFont)
		{
			UpdateFontSize();
		}
		SizeF sizeF = imageBuffer.MeasureString(m_traceName, m_traceSectionFont);
		if (sizeF.Width > boundingRectangle.Width || sizeF.Height > boundingRectangle.Height)
		{
			ResizeFontToFit(imageBuffer, boundingRectangle);
		}
		return m_traceSectionFont;
	}

	public StringFormat TraceSectionStringFormat()
	{
		return m_traceSectionStringFormat;
	}

	public Color TraceSectionForegroundColor()
	{
		Color result;
		// White text is used when both red and green are below 150, black text otherwise. Either
		// colour takes the same transparency as the background.
		if (m_traceColor.R < 150 && m_traceColor.G < 150)
		{
			Color color = Color.White;
			int alpha = ((!m_traceIsShown) ? 128 : 255);
			result = Color.FromArgb(alpha, color);
			GC.KeepAlive(this);
		}
		else
		{
			Color color = Color.Black;
			int alpha = ((!m_traceIsShown) ? 128 : 255);
			result = Color.FromArgb(alpha, color);
			GC.KeepAlive(this);
		}
		return result;
	}

	public Color TraceSectionBackgroundColor()
	{
		Color result = m_traceColor;
		int alpha = ((!m_traceIsShown) ? 128 : 255);
		result = Color.FromArgb(alpha, result);
		GC.KeepAlive(this);
		return result;
	}

	public Color UpdateSectionFillColor()
	{
		// An error message longer than three characters overrides the active state, so "Err" does
		// not count as an error. Without error or active state the label uses the system control
		// colour.
		if (m_lastErrorMessage != null && m_lastErrorMessage.Length > 3)
		{
			Color result = s_backgroundColorOfTraceWithError;
			GC.KeepAlive(this);
			return result;
		}
		if (m_isActiveTrace)
		{
			Color activeColor = s_backgroundColorOfActiveTrace;
			GC.KeepAlive(this);
			return activeColor;
		}
		Color normalColor = SystemColors.Control;
		GC.KeepAlive(this);
		return normalColor;
	}

	public Color UpdateSectionEdgeColor()
	{
		if (m_lastErrorMessage != null && m_lastErrorMessage.Length > 3)
		{
			Color result = s_edgeColorOfTraceWithError;
			GC.KeepAlive(this);
			return result;
		}
		if (m_isActiveTrace)
		{
			Color activeColor = s_edgeColorOfActiveTrace;
			GC.KeepAlive(this);
			return activeColor;
		}
		Color normalColor = SystemColors.Control;
		GC.KeepAlive(this);
		return normalColor;
	}
}
/// <summary>
/// Keeps label controls in step with the traces of one data collection in the current display view.
/// </summary>
public class TraceLabelPanelController
{
	private FTSUserInterface.MainWindow.ITraceFileIOInterface m_fileIOInterface;

	private IDataCollection data;

	private DisplayView displayView;

	private IEnumerable<FTSUserInterface.MainWindow.ITraceLabelControl> controls;

	public DisplayView CurrentDisplayView
	{
		get
		{
			return displayView;
		}
		set
		{
			displayView = value;
			// Changing the view rebinds every label at once.
			SetDataOfTraceLabels();
		}
	}

	public FTSUserInterface.MainWindow.ITraceFileIOInterface FileIOInterface
	{
		get
		{
			return m_fileIOInterface;
		}
		set
		{
			m_fileIOInterface = value;
		}
	}

	public IDataCollection Data => data;

	public TraceLabelPanelController(IDataCollection data)
	{
		if (null == data)
		{
			throw new ArgumentNullException("data", "Cannot construct a Trace label panel with no data.");
		}
		this.data = data;
		displayView = DisplayView.Spectrum;
	}

	public ITraceCollection GetTraces()
	{
		DisplayView displayView = this.displayView;
		// The data must also implement ITraceDataOwner; otherwise this cast throws
		// InvalidCastException.
		ITraceCollection tracesInView = ((ITraceDataOwner)data).GetTracesInView(displayView);
		GC.KeepAlive(this);
		return tracesInView;
	}

	public bool CanAddMoreTraces()
	{
		uint number = ((ITraceDataOwner)data).GetTracesInView(displayView).Number;
		GC.KeepAlive(this);
		return number < TraceCollection.MAX_CAPACITY;
	}

	/// <summary>
	/// Checks a caller-supplied label count against the capacity without consulting the data.
	/// </summary>
	public bool CanAddMoreTraces(uint labelNum)
	{
		return labelNum < TraceCollection.MAX_CAPACITY;
	}

	public void SetTraceLabelControls(IEnumerable<FTSUserInterface.MainWindow.ITraceLabelControl> controls)
	{
		if (null == controls)
		{
			throw new ArgumentNullException("controls", "The trace label controls must not be null.");
		}
		this.controls = controls;
	}

	/// <summary>
	/// Does nothing until SetTraceLabelControls has been called. Labels get trace indices 0, 1, 2
	/// and so on in enumeration order. The file IO interface is copied onto each label's view
	/// model, so a new FileIOInterface reaches the labels only on the next rebind.
	/// </summary>
	public void SetDataOfTraceLabels()
	{
		if (controls == null)
		{
			return;
		}
		uint traceIndex = 0u;
		foreach (FTSUserInterface.MainWindow.ITraceLabelControl control in controls)
		{
			control.SetData(data, traceIndex, displayView);
			FTSUserInterface.MainWindow.TraceLabelControlViewModel controller = control.Controller;
			if (null != controller)
			{
				controller.FileIOInterface = m_fileIOInterface;
			}
			traceIndex++;
		}
		GC.KeepAlive(this);
	}
}
