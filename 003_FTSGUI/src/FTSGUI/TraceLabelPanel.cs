/*
 * A Windows Forms control that shows one label control per trace, followed by Add Trace, Clear All
 * and Reset buttons, in a grid whose rows and columns come from TraceLabelPanelLayoutManager.
 * ChangeTraceLabelNum grows or shrinks the label array, then SetupTraceLabelPanel fills
 * m_traceControls and the grid and hands the labels to TraceLabelPanelController. Each label's
 * events are handled here, usually by refreshing the display, and re-raised to the panel's
 * subscribers with the label as sender. Dragging a label reorders traces each time the hovered
 * slot changes, and a reference spectrum dragged onto a label is loaded into that trace. Labels
 * are added to the grid before the buttons, so a control's position in the grid's control list
 * equals its trace index.
 */
using FTSGUIController;
using FTSUserInterface.MainWindow;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy;

#nullable enable
namespace FTSGUI;

public partial class TraceLabelPanel : UserControl
{
	/// <summary>
	/// Backing delegate for TraceChange. Each event below has its own backing field, combined and
	/// removed in synchronized accessors.
	/// </summary>
	private EventHandler<TraceChangeEventArgs>? m_traceChangeHandler;

	private EventHandler<TraceChangeEventArgs>? m_traceAxisChangeHandler;

	private EventHandler<TraceChangeEventArgs>? m_traceVisibilityChangeHandler;

	private EventHandler<TraceClearEventArgs>? m_requestClearTraceHandler;

	private EventHandler<TraceChangeEventArgs>? m_traceUpdateOptionChangeHandler;

	private EventHandler<TraceBooleanEventArgs>? m_addRemoveTraceHandler;

	private EventHandler<TraceBooleanEventArgs>? m_resetAllTracesHandler;

	private EventHandler<TraceBooleanEventArgs>? m_clearAllTracesHandler;

	private EventHandler<TraceUpdateEventArgs>? m_changeActiveTraceHandler;

	private EventHandler<TraceChangeEventArgs>? m_tracePropertyChangedHandler;

	private Container components;

	private TraceLabelPanelController m_controller;

	private TableLayoutPanel MainLayoutPanel;

	private AddTraceButton AddTraceBtn;

	private AddTraceButton ClearAllBtn;

	private AddTraceButton ResetBtn;

	private TableLayoutPanel itemLayoutPanel;

	private ToolTip m_tooltip;

	/// <summary>
	/// Margin in pixels on each side of a grid item; SetupColumnsAndRows counts it twice per row,
	/// once above and once below.
	/// </summary>
	private static int ElementMargin = 1;

	private IUserInterface m_ui;

	/// <summary>
	/// Label controls only, indexed by trace number; null until ChangeTraceLabelNum first runs.
	/// </summary>
	private TraceLabelControl[] m_traceLabel;

	/// <summary>
	/// The labels followed by the three buttons, in grid order; the layout manager measures items
	/// by their index in this array.
	/// </summary>
	private ITraceLabelControl[] m_traceControls;

	private TraceLabelPanelLayoutManager m_layoutManager;

	/// <summary>
	/// Label row height in pixels, scaled from 28 at the default DPI in the constructor.
	/// </summary>
	private int m_labelHeight;

	/// <summary>
	/// Width seen by the last Resize, used to skip relayout when the width has not changed.
	/// </summary>
	private int m_currentDisplayWidth;

	/// <summary>
	/// Current index of the trace being dragged, or -1 when no drag is in progress; it moves along
	/// with the trace during a live reorder.
	/// </summary>
	private int m_traceLabelBeingDragged;

	/// <summary>
	/// Last slot the dragged label was moved to, so repeated drag events over the same slot do not
	/// move the trace again.
	/// </summary>
	private int m_traceLabelDraggedTo;

	private short m_traceToWrite;

	public TraceLabelPanelController Controller => m_controller;

	public short TraceToWrite
	{
		get
		{
			return m_traceToWrite;
		}
		set
		{
			m_traceToWrite = value;
		}
	}

	/// <summary>
	/// The add and remove accessors lock on the instance (MethodImplOptions.Synchronized), so
	/// concurrent subscriptions cannot lose a handler while the delegate is rebuilt.
	/// </summary>
	public event EventHandler<TraceChangeEventArgs> TraceChange
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_traceChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Combine(m_traceChangeHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_traceChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Remove(m_traceChangeHandler, value);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Copies the delegate into a local before the null check, so a handler removed on another
	/// thread between the check and the call cannot cause a null invocation.
	/// </summary>
	[SpecialName]
	protected void raise_TraceChange(object sender, TraceChangeEventArgs e)
	{
		EventHandler<TraceChangeEventArgs> eventHandler = m_traceChangeHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceChangeEventArgs> OnTraceAxisChange
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_traceAxisChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Combine(m_traceAxisChangeHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_traceAxisChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Remove(m_traceAxisChangeHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_OnTraceAxisChange(object sender, TraceChangeEventArgs e)
	{
		EventHandler<TraceChangeEventArgs> eventHandler = m_traceAxisChangeHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceChangeEventArgs> OnTraceVisibilityChange
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_traceVisibilityChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Combine(m_traceVisibilityChangeHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_traceVisibilityChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Remove(m_traceVisibilityChangeHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_OnTraceVisibilityChange(object sender, TraceChangeEventArgs e)
	{
		EventHandler<TraceChangeEventArgs> eventHandler = m_traceVisibilityChangeHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceClearEventArgs> OnRequestClearTrace
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_requestClearTraceHandler = (EventHandler<TraceClearEventArgs>)Delegate.Combine(m_requestClearTraceHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_requestClearTraceHandler = (EventHandler<TraceClearEventArgs>)Delegate.Remove(m_requestClearTraceHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_OnRequestClearTrace(object sender, TraceClearEventArgs e)
	{
		EventHandler<TraceClearEventArgs> eventHandler = m_requestClearTraceHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceChangeEventArgs> OnTraceUpdateOptionChange
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_traceUpdateOptionChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Combine(m_traceUpdateOptionChangeHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_traceUpdateOptionChangeHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Remove(m_traceUpdateOptionChangeHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_OnTraceUpdateOptionChange(object sender, TraceChangeEventArgs e)
	{
		EventHandler<TraceChangeEventArgs> eventHandler = m_traceUpdateOptionChangeHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceBooleanEventArgs> AddRemoveTrace
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_addRemoveTraceHandler = (EventHandler<TraceBooleanEventArgs>)Delegate.Combine(m_addRemoveTraceHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_addRemoveTraceHandler = (EventHandler<TraceBooleanEventArgs>)Delegate.Remove(m_addRemoveTraceHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_AddRemoveTrace(object sender, TraceBooleanEventArgs e)
	{
		EventHandler<TraceBooleanEventArgs> eventHandler = m_addRemoveTraceHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceBooleanEventArgs> ResetAllTraces
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_resetAllTracesHandler = (EventHandler<TraceBooleanEventArgs>)Delegate.Combine(m_resetAllTracesHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_resetAllTracesHandler = (EventHandler<TraceBooleanEventArgs>)Delegate.Remove(m_resetAllTracesHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_ResetAllTraces(object sender, TraceBooleanEventArgs e)
	{
		EventHandler<TraceBooleanEventArgs> eventHandler = m_resetAllTracesHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceBooleanEventArgs> ClearAllTraces
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_clearAllTracesHandler = (EventHandler<TraceBooleanEventArgs>)Delegate.Combine(m_clearAllTracesHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_clearAllTracesHandler = (EventHandler<TraceBooleanEventArgs>)Delegate.Remove(m_clearAllTracesHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_ClearAllTraces(object sender, TraceBooleanEventArgs e)
	{
		EventHandler<TraceBooleanEventArgs> eventHandler = m_clearAllTracesHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceUpdateEventArgs> OnChangeActiveTrace
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_changeActiveTraceHandler = (EventHandler<TraceUpdateEventArgs>)Delegate.Combine(m_changeActiveTraceHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_changeActiveTraceHandler = (EventHandler<TraceUpdateEventArgs>)Delegate.Remove(m_changeActiveTraceHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_OnChangeActiveTrace(object sender, TraceUpdateEventArgs e)
	{
		EventHandler<TraceUpdateEventArgs> eventHandler = m_changeActiveTraceHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	public event EventHandler<TraceChangeEventArgs> OnTracePropertyChanged
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_tracePropertyChangedHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Combine(m_tracePropertyChangedHandler, value);
			GC.KeepAlive(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_tracePropertyChangedHandler = (EventHandler<TraceChangeEventArgs>)Delegate.Remove(m_tracePropertyChangedHandler, value);
			GC.KeepAlive(this);
		}
	}

	[SpecialName]
	protected void raise_OnTracePropertyChanged(object sender, TraceChangeEventArgs e)
	{
		EventHandler<TraceChangeEventArgs> eventHandler = m_tracePropertyChangedHandler;
		if (eventHandler != null)
		{
			eventHandler(sender, e);
		}
	}

	/// <summary>
	/// Throws ArgumentNullException for null data; if any step throws, the finally block disposes
	/// the base control so a half-built control is released.
	/// </summary>
	public TraceLabelPanel(IDataCollection data, double screenResolutionDPI)
	{
		bool constructed = false;
		try
		{
			if (null == data)
			{
				throw new ArgumentNullException("data", "Oops, there was an error in the initialization. The trace-label panel was provided with a null data collection.");
			}
			m_controller = new TraceLabelPanelController(data);
			InitializeComponent();
			m_layoutManager = new TraceLabelPanelLayoutManager();
			m_currentDisplayWidth = 0;
			// Scales the label height to the screen: at twice the default DPI, 28 becomes 56
			// pixels.
			m_labelHeight = (int)(screenResolutionDPI * 28.0 / SoftwareSettings.DefaultScreenDPI);
			// Starts at -1; the constructor sets no other value.
			m_traceToWrite = -1;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				base.Dispose(true);
			}
		}
	}

	/// <summary>
	/// Does nothing when the count is unchanged. Growing from 3 to 5 keeps labels 0 to 2 and
	/// creates 3 and 4; shrinking from 5 to 2 keeps 0 and 1 and closes 2 to 4, unsubscribing their
	/// events. Either way the grid is then rebuilt for the new count.
	/// </summary>
	public void ChangeTraceLabelNum(uint labelNum)
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		int oldCount;
		if (traceLabel == null || traceLabel.Length != (int)labelNum)
		{
			if (null == traceLabel)
			{
				oldCount = 0;
			}
			else
			{
				traceLabel = m_traceLabel;
				oldCount = traceLabel.Length;
			}
			TraceLabelControl[] newLabels = new TraceLabelControl[labelNum];
			if (labelNum > (uint)oldCount)
			{
				int keptIndex = 0;
				if (0 < oldCount)
				{
					do
					{
						newLabels[keptIndex] = m_traceLabel[keptIndex];
						keptIndex++;
					}
					while (keptIndex < oldCount);
				}
				for (uint newIndex = (uint)oldCount; newIndex < labelNum; newIndex++)
				{
					newLabels[newIndex] = CreateNewTraceLabelControl();
				}
			}
			else
			{
				uint keptIndex = 0u;
				if (0u < labelNum)
				{
					do
					{
						newLabels[keptIndex] = m_traceLabel[keptIndex];
						keptIndex++;
					}
					while (keptIndex < labelNum);
				}
				for (int surplusIndex = (int)labelNum; surplusIndex < oldCount; surplusIndex++)
				{
					CloseTraceLabelControl(m_traceLabel[surplusIndex]);
				}
			}
			m_traceLabel = newLabels;
			SetupTraceLabelPanel(labelNum);
		}
	}

	/// <summary>
	/// Needs m_traceLabel to already hold labelNum controls. With labelNum 4, m_traceControls gets
	/// length 7 and the buttons sit at 4, 5 and 6; that order must match the order controls are
	/// added to itemLayoutPanel, which the drag hit-tests depend on.
	/// </summary>
	public void SetupTraceLabelPanel(uint labelNum)
	{
		m_traceControls = new ITraceLabelControl[labelNum + 3];
		TraceLabelControl[] traceLabel = m_traceLabel;
		traceLabel.CopyTo(m_traceControls, 0);
		m_traceControls[labelNum] = AddTraceBtn;
		m_traceControls[labelNum + 1] = ClearAllBtn;
		m_traceControls[labelNum + 2] = ResetBtn;
		m_controller.SetTraceLabelControls(m_traceLabel);
		m_controller.SetDataOfTraceLabels();
		// Clears the grid first so labels and buttons are re-added in index order with no
		// leftovers from an earlier count.
		itemLayoutPanel.Controls.Clear();
		// Runs after m_traceControls is set, because the layout manager computes columns from it
		// and WidthOfItem below reads that result.
		SetupColumnsAndRows();
		for (uint labelIndex = 0u; labelIndex < labelNum; labelIndex++)
		{
			m_traceLabel[labelIndex].BackColor = SystemColors.Control;
			m_traceLabel[labelIndex].Location = new Point(0, 0);
			m_traceLabel[labelIndex].Name = "traceCtrl_k";
			m_traceLabel[labelIndex].Size = new Size((int)m_layoutManager.WidthOfItem((int)labelIndex), m_labelHeight);
			m_traceLabel[labelIndex].TabIndex = 14;
			m_traceLabel[labelIndex].Visible = true;
		}
		itemLayoutPanel.Controls.AddRange(m_traceLabel);
		// Each button is 5 pixels narrower and 7 pixels shorter than its grid cell.
		AddTraceBtn.Size = new Size((int)m_layoutManager.WidthOfItem((int)labelNum) - 5, m_labelHeight - 7);
		itemLayoutPanel.Controls.Add(AddTraceBtn);
		// Add Trace is enabled only while the controller allows a further trace at this count.
		AddTraceBtn.Enabled = m_controller.CanAddMoreTraces(labelNum);
		ClearAllBtn.Size = new Size((int)m_layoutManager.WidthOfItem((int)labelNum + 1) - 5, m_labelHeight - 7);
		itemLayoutPanel.Controls.Add(ClearAllBtn);
		ClearAllBtn.Enabled = true;
		ResetBtn.Size = new Size((int)m_layoutManager.WidthOfItem((int)labelNum + 2) - 5, m_labelHeight - 7);
		itemLayoutPanel.Controls.Add(ResetBtn);
		ResetBtn.Enabled = true;
		GC.KeepAlive(this);
	}

	public void SetFileIOInterface(ITraceFileIOInterface ioGUI)
	{
		m_controller.FileIOInterface = ioGUI;
		GC.KeepAlive(this);
	}

	public void SetUserInterface(IUserInterface ui)
	{
		m_ui = ui;
	}

	/// <summary>
	/// A trace number outside the label array is ignored. The whole grid is rebuilt only when the
	/// layout manager reports that this label no longer fits its cell; otherwise just this label
	/// repaints.
	/// </summary>
	public void UpdateDisplay(uint traceNumber)
	{
		if (traceNumber < (uint)m_traceLabel.Length)
		{
			if (m_layoutManager.NeedsToResizeLabel(m_traceControls, (int)traceNumber))
			{
				SetupColumnsAndRows();
			}
			m_traceLabel[(int)traceNumber].UpdateDisplay();
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Skipped until labels exist and the first one is set. Relayouts the grid, then refreshes
	/// every label.
	/// </summary>
	public void UpdateDisplay()
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		if (null != traceLabel && null != traceLabel[0])
		{
			SetupColumnsAndRows();
			TraceLabelControl[] labels = m_traceLabel;
			int i = 0;
			for (int count = labels.Length; i < count; i++)
			{
				TraceLabelControl traceLabelControl = labels[i];
				traceLabelControl.UpdateDisplay();
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Changing the view changes which traces the controller reports, so Add Trace is re-evaluated
	/// before the refresh.
	/// </summary>
	public void SetDisplayView(DisplayView view)
	{
		m_controller.CurrentDisplayView = view;
		AddTraceBtn.Enabled = m_controller.CanAddMoreTraces();
		UpdateDisplay();
	}

	/// <summary>
	/// Out-of-range trace numbers are ignored here and in the three methods below.
	/// </summary>
	public void ShowTraceInfo(uint traceNumber)
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		if (traceNumber < (uint)traceLabel.Length)
		{
			traceLabel[traceNumber].ShowInfoWindow();
		}
		GC.KeepAlive(this);
	}

	public void ShowTraceMenu(uint traceNumber)
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		if (traceNumber < (uint)traceLabel.Length)
		{
			traceLabel[traceNumber].ShowTraceMenu();
		}
		GC.KeepAlive(this);
	}

	public void ShowUpdateDialog(uint traceNumber)
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		if (traceNumber < (uint)traceLabel.Length)
		{
			traceLabel[traceNumber].ShowCustomUpdateDialog();
		}
		GC.KeepAlive(this);
	}

	public void SetToCustomAverage(uint traceNumber)
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		if (traceNumber < (uint)traceLabel.Length)
		{
			traceLabel[traceNumber].SetToCustomAverage();
		}
		GC.KeepAlive(this);
	}

	public void SetToCustomAverage(uint traceNumber, [MarshalAs(UnmanagedType.U1)] bool fix)
	{
		TraceLabelControl[] traceLabel = m_traceLabel;
		if (traceNumber < (uint)traceLabel.Length)
		{
			traceLabel[traceNumber].SetToCustomAverage(fix);
		}
		GC.KeepAlive(this);
	}

	public TraceLabelControl[] GetTraceLabels()
	{
		return m_traceLabel;
	}

	/// <summary>
	/// With disposing false only the base class is released; otherwise the component container is
	/// disposed first, and the base is released even if that throws.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (!disposing)
		{
			base.Dispose(false);
			return;
		}
		try
		{
			DisposeComponents();
		}
		finally
		{
			base.Dispose(true);
		}
	}

	private void DisposeComponents()
	{
		// The container owns m_tooltip, which InitializeComponent created with it, so disposing
		// the container also releases the tooltip.
		Container container = components;
		container?.Dispose();
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Builds MainLayoutPanel holding itemLayoutPanel, where labels and buttons are placed, and the
	/// three buttons, which share the AddTraceButton type and differ only in text, tooltip and
	/// click handler. AllowDrop lets the panel receive drags, and the panel's load, resize and drag
	/// events are wired here.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		MainLayoutPanel = new TableLayoutPanel();
		itemLayoutPanel = new TableLayoutPanel();
		AddTraceBtn = new AddTraceButton();
		ClearAllBtn = new AddTraceButton();
		ResetBtn = new AddTraceButton();
		m_tooltip = new ToolTip(components);
		MainLayoutPanel.SuspendLayout();
		SuspendLayout();
		MainLayoutPanel.ColumnCount = 1;
		MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		MainLayoutPanel.Controls.Add(itemLayoutPanel, 0, 0);
		MainLayoutPanel.Dock = DockStyle.Fill;
		MainLayoutPanel.Location = new Point(0, 0);
		MainLayoutPanel.Name = "MainLayoutPanel";
		MainLayoutPanel.RowCount = 1;
		MainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
		MainLayoutPanel.Size = new Size(814, 37);
		MainLayoutPanel.TabIndex = 1;
		itemLayoutPanel.BackColor = SystemColors.Control;
		itemLayoutPanel.ColumnCount = 1;
		itemLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		itemLayoutPanel.Dock = DockStyle.Fill;
		itemLayoutPanel.Location = new Point(3, 3);
		itemLayoutPanel.Name = "itemLayoutPanel";
		itemLayoutPanel.RowCount = 1;
		itemLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
		itemLayoutPanel.Size = new Size(105, 31);
		itemLayoutPanel.TabIndex = 2;
		AddTraceBtn.ForeColor = SystemColors.ControlText;
		AddTraceBtn.Location = new Point(0, 0);
		AddTraceBtn.Name = "AddTraceBtn";
		AddTraceBtn.Size = new Size(0, 0);
		AddTraceBtn.TabIndex = 3;
		AddTraceBtn.AutoSize = false;
		AddTraceBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		AddTraceBtn.Margin = new Padding(1, 1, 1, 1);
		AddTraceBtn.TextAlign = ContentAlignment.TopCenter;
		AddTraceBtn.Text = "Add Trace";
		m_tooltip.SetToolTip(AddTraceBtn, "Add one more trace after the last one");
		AddTraceBtn.Click += AddTraceBtn_Click;
		ClearAllBtn.ForeColor = SystemColors.ControlText;
		ClearAllBtn.Location = new Point(0, 0);
		ClearAllBtn.Name = "ClearAllBtn";
		ClearAllBtn.Size = new Size(0, 0);
		ClearAllBtn.TabIndex = 4;
		ClearAllBtn.AutoSize = false;
		ClearAllBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		ClearAllBtn.Margin = new Padding(1, 1, 1, 1);
		ClearAllBtn.TextAlign = ContentAlignment.TopCenter;
		ClearAllBtn.Text = "Clear All";
		m_tooltip.SetToolTip(ClearAllBtn, "Clears the contents of all Traces in the Current view (Spectrum OR Interferogram)");
		ClearAllBtn.Click += ClearAllBtn_Click;
		ResetBtn.ForeColor = SystemColors.ControlText;
		ResetBtn.Location = new Point(0, 0);
		ResetBtn.Name = "ResetBtn";
		ResetBtn.Size = new Size(0, 0);
		ResetBtn.TabIndex = 5;
		ResetBtn.AutoSize = false;
		ResetBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		ResetBtn.Margin = new Padding(1, 1, 1, 1);
		ResetBtn.TextAlign = ContentAlignment.TopCenter;
		ResetBtn.Text = "Reset";
		m_tooltip.SetToolTip(ResetBtn, "Reset traces to default");
		ResetBtn.Click += ResetBtn_Click;
		AllowDrop = true;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(MainLayoutPanel);
		Name = "TraceLabelPanel";
		Size = new Size(814, 37);
		Load += TraceLabelPanel_Load;
		DragDrop += TraceLabelPanel_DragDrop;
		DragEnter += TraceLabelPanel_DragEnter;
		DragOver += TraceLabelPanel_DragOver;
		DragLeave += TraceLabelPanel_DragLeave;
		Resize += TraceLabelPanel_Resize;
		MainLayoutPanel.ResumeLayout(performLayout: false);
		ResumeLayout(performLayout: false);
	}

	/// <summary>
	/// Refreshes the panel, then forwards the label's event unchanged; the other On_ handlers below
	/// follow the same pattern, some without the refresh.
	/// </summary>
	private void On_TraceChange(object sender, TraceChangeEventArgs e)
	{
		UpdateDisplay();
		raise_TraceChange(sender, e);
	}

	private void On_TraceAxisChanged(object sender, TraceChangeEventArgs e)
	{
		UpdateDisplay();
		raise_OnTraceAxisChange(sender, e);
	}

	private void On_TraceVisibilityChange(object sender, TraceChangeEventArgs e)
	{
		UpdateDisplay();
		raise_OnTraceVisibilityChange(sender, e);
	}

	private void On_RequestClearTrace(object sender, TraceClearEventArgs e)
	{
		raise_OnRequestClearTrace(sender, e);
	}

	/// <summary>
	/// Rebuilds the grid before refreshing the labels, then forwards the event.
	/// </summary>
	private void On_TraceUpdateOptionChange(object sender, TraceChangeEventArgs e)
	{
		SetupColumnsAndRows();
		UpdateDisplay();
		raise_OnTraceUpdateOptionChange(sender, e);
	}

	private void On_TracePropertyChange(object sender, TraceChangeEventArgs e)
	{
		raise_OnTracePropertyChanged(sender, e);
	}

	private void On_ChangeActiveTrace(object sender, TraceUpdateEventArgs e)
	{
		UpdateDisplay();
		raise_OnChangeActiveTrace(sender, e);
	}

	private void On_RemoveTrace(object sender, TraceBooleanEventArgs e)
	{
		raise_AddRemoveTrace(sender, e);
	}

	private void TraceLabelPanel_Load(object sender, EventArgs e)
	{
		// Marks that no label is being dragged.
		m_traceLabelBeingDragged = -1;
	}

	/// <summary>
	/// Relayouts only when the width is non-zero, differs from the last one and labels exist; going
	/// from 814 to 600 relayouts, 600 to 600 does not. The width is recorded in both branches.
	/// </summary>
	private void TraceLabelPanel_Resize(object sender, EventArgs e)
	{
		if (Width != 0 && m_currentDisplayWidth != Width && m_traceLabel != null)
		{
			m_currentDisplayWidth = Width;
			SetupColumnsAndRows();
			UpdateDisplay();
		}
		else
		{
			m_currentDisplayWidth = Width;
		}
	}

	/// <summary>
	/// Returns early when there are no labels or when RecalculateLayout reports that nothing needs
	/// to change for the current width.
	/// </summary>
	private void SetupColumnsAndRows()
	{
		if (m_traceLabel == null)
		{
			return;
		}
		ITraceLabelControl[] traceControls = m_traceControls;
		if (!m_layoutManager.RecalculateLayout(traceControls, Width))
		{
			GC.KeepAlive(this);
			return;
		}
		itemLayoutPanel.SuspendLayout();
		// With a label height of 28 and two rows, each row takes 30 pixels and the panel becomes
		// 60 pixels high.
		int rowHeight = m_labelHeight + TraceLabelPanel.ElementMargin + TraceLabelPanel.ElementMargin;
		Height = m_layoutManager.NumberOfRows * rowHeight;
		itemLayoutPanel.RowCount = m_layoutManager.NumberOfRows;
		itemLayoutPanel.RowStyles.Clear();
		int row = 0;
		if (0 < m_layoutManager.NumberOfRows)
		{
			do
			{
				RowStyle rowStyle = new RowStyle();
				rowStyle.SizeType = SizeType.Absolute;
				rowStyle.Height = m_labelHeight;
				itemLayoutPanel.RowStyles.Add(rowStyle);
				row++;
			}
			while (row < m_layoutManager.NumberOfRows);
		}
		itemLayoutPanel.ColumnCount = m_layoutManager.NumberOfColumns;
		itemLayoutPanel.ColumnStyles.Clear();
		int column = 0;
		if (0 < m_layoutManager.NumberOfColumns)
		{
			do
			{
				ColumnStyle columnStyle = new ColumnStyle();
				columnStyle.SizeType = SizeType.Absolute;
				columnStyle.Width = (float)m_layoutManager.WidthOfColumn(column);
				itemLayoutPanel.ColumnStyles.Add(columnStyle);
				column++;
			}
			while (column < m_layoutManager.NumberOfColumns);
		}
		// Layout was suspended while the row and column styles were replaced, so they are applied
		// together in one pass.
		itemLayoutPanel.ResumeLayout(performLayout: true);
		GC.KeepAlive(this);
	}

	private void AddTraceBtn_Click(object sender, EventArgs e)
	{
		// At TraceCollection.MAX_CAPACITY labels the click disables the button instead of asking
		// for another trace.
		if (m_traceLabel.Length == (int)TraceCollection.MAX_CAPACITY)
		{
			AddTraceBtn.Enabled = false;
			GC.KeepAlive(this);
		}
		else
		{
			raise_AddRemoveTrace(this, new TraceBooleanEventArgs(0u, true));
		}
	}

	private void ClearAllBtn_Click(object sender, EventArgs e)
	{
		raise_ClearAllTraces(this, new TraceBooleanEventArgs(0u, true));
	}

	private void ResetBtn_Click(object sender, EventArgs e)
	{
		raise_ResetAllTraces(this, new TraceBooleanEventArgs(0u, true));
	}

	private void BeginDragAndDropReorder(object sender, TraceChangeEventArgs e)
	{
		// Source and last destination both start at the dragged index, so OnDraggedTraceLabel
		// moves nothing until the pointer reaches a different slot.
		m_traceLabelBeingDragged = (int)e.TraceIndex;
		m_traceLabelDraggedTo = (int)e.TraceIndex;
		// The drag payload is the trace index as a decimal string. DoDragDrop returns only when
		// the drag operation ends.
		DoDragDrop(string.Format("{0:D}", e.TraceIndex), DragDropEffects.Move);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Reorders while the drag is under way. Dragging trace 3 into slot 1 calls MoveTrace(1, 3),
	/// destination first, then treats the trace as being at 1, so the next slot change moves it
	/// from there.
	/// </summary>
	private void OnDraggedTraceLabel(DragEventArgs e)
	{
		int dragDestinationLabel = GetDragDestinationLabel(e.X, e.Y);
		if (dragDestinationLabel < 0)
		{
			GC.KeepAlive(this);
		}
		else if (dragDestinationLabel != m_traceLabelDraggedTo)
		{
			m_traceLabelDraggedTo = dragDestinationLabel;
			if (dragDestinationLabel != m_traceLabelBeingDragged)
			{
				m_controller.GetTraces().MoveTrace((uint)dragDestinationLabel, (uint)m_traceLabelBeingDragged);
				m_traceLabelBeingDragged = m_traceLabelDraggedTo;
				UpdateDisplay();
				On_TraceChange(this, new TraceChangeEventArgs((uint)m_traceLabelBeingDragged));
			}
		}
	}

	/// <summary>
	/// Points outside a label are ignored. A recognized reference spectrum becomes a trace that
	/// replaces the data of the label under the pointer in the current view, and that trace is made
	/// visible.
	/// </summary>
	private void OnDraggedReferenceSpectrum(DragEventArgs e)
	{
		int labelAtPosition = GetLabelAtPosition(e.X, e.Y);
		if (labelAtPosition < 0)
		{
			GC.KeepAlive(this);
		}
		else
		{
			ReferenceSpectrum draggedSpectrum = GetDraggedSpectrum(e);
			if (null != draggedSpectrum)
			{
				TraceData_Spectrum traceData_Spectrum = draggedSpectrum.CreateTrace();
				// A spectrum that yields no trace leaves everything unchanged.
				if (null == traceData_Spectrum)
				{
					GC.KeepAlive(this);
					return;
				}
				TraceLabelPanelController controller = m_controller;
				ITraceCollection tracesInView = ((ITraceDataOwner)m_controller.Data).GetTracesInView(controller.CurrentDisplayView);
				tracesInView.SetData((uint)labelAtPosition, traceData_Spectrum);
				tracesInView[labelAtPosition].Show = true;
				UpdateDisplay();
				On_TraceChange(this, new TraceChangeEventArgs((uint)labelAtPosition));
			}
		}
	}

	/// <summary>
	/// Checks the three reference types in order and returns the first one present in the drag
	/// data, or null when none is.
	/// </summary>
	private ReferenceSpectrum GetDraggedSpectrum(DragEventArgs e)
	{
		object crossSection = e.Data.GetData(typeof(CrossSection));
		if (null != crossSection)
		{
			GC.KeepAlive(this);
			return crossSection as CrossSection;
		}
		object transmittance = e.Data.GetData(typeof(TransmittanceReference));
		if (null != transmittance)
		{
			GC.KeepAlive(this);
			return transmittance as TransmittanceReference;
		}
		object absorbance = e.Data.GetData(typeof(AbsorbanceReference));
		if (null != absorbance)
		{
			GC.KeepAlive(this);
			return absorbance as AbsorbanceReference;
		}
		return null;
	}

	private void TraceLabelPanel_DragLeave(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Maps a screen point to the slot the dragged trace should move into. Controls are walked in
	/// the order they were added, so labels come first, by trace index. A hit in the left half of a
	/// control points to the slot before it. When dragging toward lower indices
	/// (m_traceLabelBeingDragged &gt; slot), the result is shifted up by one. For example, dragging
	/// trace 3 onto the right half of label 1 gives 1, then 2. Results outside 0..Length-1, such as
	/// a drop on the buttons, return -1.
	/// </summary>
	private int GetDragDestinationLabel(int x, int y)
	{
		int slot = 0;
		Point point = new Point(x, y);
		// Converts the screen point into the client coordinates of the labels' parent, which is
		// itemLayoutPanel; this needs at least one label.
		Point c = m_traceLabel[0].Parent.PointToClient(point);
		IEnumerator enumerator = itemLayoutPanel.Controls.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Control control = (Control)enumerator.Current;
				Point location = control.Location;
				if (c.Y >= location.Y)
				{
					int bottom = control.Height + control.Location.Y;
					if (c.Y <= bottom)
					{
						// The point is on this control's row but left of it, in the gap between
						// cells, so it counts as the slot before this control.
						if (c.X < control.Location.X)
						{
							slot--;
							break;
						}
						int right = control.Width + control.Location.X;
						if (c.X <= right)
						{
							// Doubling both sides avoids rounding the center: a control at X 200
							// with width 100 gives 500, so a point at X 240 (480) is in the left
							// half.
							int doubledCenter = control.Width + control.Location.X * 2;
							if (c.X * 2 < doubledCenter)
							{
								slot--;
							}
							break;
						}
					}
				}
				slot++;
			}
		}
		finally
		{
			if (enumerator is IDisposable disposable)
			{
				disposable.Dispose();
			}
		}
		if (m_traceLabelBeingDragged > slot)
		{
			slot++;
		}
		if (slot < 0 || slot > m_traceLabel.Length - 1)
		{
			return -1;
		}
		return slot;
	}

	/// <summary>
	/// Returns the index of the control whose bounds contain the point. Because labels are added
	/// first, indices 0..Length-1 are labels, and hits beyond them, on the buttons, return -1.
	/// </summary>
	private int GetLabelAtPosition(int x, int y)
	{
		int index = -1;
		Point point = new Point(x, y);
		Point p = m_traceLabel[0].Parent.PointToClient(point);
		IEnumerator enumerator = itemLayoutPanel.Controls.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Control control = (Control)enumerator.Current;
				Size size = control.Size;
				Point location = control.Location;
				Rectangle rectangle = new Rectangle(location, size);
				if (rectangle.Contains(p))
				{
					GC.KeepAlive(this);
					return (index + 1 < m_traceLabel.Length) ? (index + 1) : (-1);
				}
				index++;
			}
		}
		finally
		{
			if (enumerator is IDisposable disposable)
			{
				disposable.Dispose();
			}
		}
		if (index < 0 || index > m_traceLabel.Length - 1)
		{
			return -1;
		}
		return index;
	}

	/// <summary>
	/// Subscribes the new label to nine events; CloseTraceLabelControl unsubscribes the same nine,
	/// so the two lists must stay in step.
	/// </summary>
	private TraceLabelControl CreateNewTraceLabelControl()
	{
		TraceLabelControl traceLabelControl = new TraceLabelControl(m_ui);
		traceLabelControl.OnChangeActiveTrace += On_ChangeActiveTrace;
		traceLabelControl.TraceChange += On_TraceChange;
		traceLabelControl.OnTraceVisibilityChange += On_TraceVisibilityChange;
		traceLabelControl.OnTraceAxisChange += On_TraceAxisChanged;
		traceLabelControl.OnRequestClearTrace += On_RequestClearTrace;
		traceLabelControl.OnTraceUpdateOptionChange += On_TraceUpdateOptionChange;
		traceLabelControl.OnDragBegin += BeginDragAndDropReorder;
		traceLabelControl.OnTracePropertyChanged += On_TracePropertyChange;
		traceLabelControl.OnRemoveTrace += On_RemoveTrace;
		traceLabelControl.Dock = DockStyle.Fill;
		// The 1-pixel margin matches ElementMargin, which SetupColumnsAndRows counts into each
		// row's height.
		Padding margin = new Padding(1, 1, 1, 1);
		traceLabelControl.Margin = margin;
		GC.KeepAlive(this);
		return traceLabelControl;
	}

	private void CloseTraceLabelControl(TraceLabelControl control)
	{
		// Closes the label before detaching the panel's handlers.
		control.Close();
		control.OnChangeActiveTrace -= On_ChangeActiveTrace;
		control.TraceChange -= On_TraceChange;
		control.OnTraceVisibilityChange -= On_TraceVisibilityChange;
		control.OnTraceAxisChange -= On_TraceAxisChanged;
		control.OnRequestClearTrace -= On_RequestClearTrace;
		control.OnTraceUpdateOptionChange -= On_TraceUpdateOptionChange;
		control.OnDragBegin -= BeginDragAndDropReorder;
		control.OnTracePropertyChanged -= On_TracePropertyChange;
		control.OnRemoveTrace -= On_RemoveTrace;
		GC.KeepAlive(this);
	}
}
