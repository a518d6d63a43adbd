/*
 * Connects a power-calibration screen to an instrument and to a calibration service. Channel data
 * comes from the device or a file through the service, and BindData puts it into the channel combo
 * box. ShowSelectedDetector then loads the selected channel's full-power and attenuated worksets
 * into the plots, which are kept in arrays indexed by tab (0 full power, 1 attenuated). Graph
 * events and grid double-clicks edit those worksets, and RefreshTabGridView copies them back into
 * each tab's DataTable. Before writing to a device or file, the power offset control is copied
 * into the workset and the whole bound list goes to the service. Call the constructor with an
 * instrument first, then the Setup* methods, because BindData and ShowSelectedDetector use the
 * combo box, text box and plots those methods attach.
 */
namespace FTSCalibrationAssistant
{
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Devices;


////////////////////////////////////////////////////////////////////////////////////
public partial class CalibrationAssistantController
{
	/// <summary>
	/// Channel list last passed to BindData; it feeds the combo box, file and device writes, and
	/// the modification check in AreCalibrationsModified.
	/// </summary>
	private List<ChannelCalibrationAndWorkset> m_datasource;
	/// <summary>
	/// Decides HasAttenuator, the model name shown in messages, and the spec index used to open a
	/// connection.
	/// </summary>
	private OSA activeDevice;
	private IPowerCalibrationService powerCalibrationService;
	private RalleLin.Settings.UserExperienceLevel userLevel;
	private ComboBox comboBoxForm;
	private bool isSingleChannel = true;
	/// <summary>
	/// The plot, table, grid and workset arrays all have one slot per tab, sized 1 or 2 by
	/// CreateDataTablesAndWorkSets, so HasAttenuator fixes which tab indexes are valid.
	/// </summary>
	private CalibrationDataPlot[] m_dataPlots;
	/// <summary>
	/// Tab whose plot and grid respond to events; ShowSelectedDetector also moves it, leaving it on
	/// the last tab it refreshed.
	/// </summary>
	private int currentTabIndex;
	private DataTable[] m_dataTables;
	private WorkSet[] currentWorksets;
	/// <summary>
	/// These three are set together only by SetActiveTab, except ActiveWorkSet, which
	/// ShowSelectedDetector also reassigns.
	/// </summary>
	private DataGridView ActiveGridView;
	private WorkSet ActiveWorkSet;
	private DataTable ActiveDataTable;
	private DataGridView[] m_dataGridViews;
	private NumericUpDown m_nud_PowerOffset;
	private NumericUpDown m_nud_MinWavelength;
	private NumericUpDown m_nud_MaxWavelength;
	private TextBox valueFilterOpticalDensity;
	/// <summary>
	/// Null until OpenConnection creates it; set back to null on an instrument change so the next
	/// OpenConnection builds one for the new device.
	/// </summary>
	private OSACommunicator m_osaController;

	private const string s_CoefficientHeader = "Coefficient";
	private const string s_FixedHeader = "Fixed";
	private const string s_WavelengthHeader = "Wavelength (nm)";
	/// <summary>
	/// Ordinals follow the order in which CreateDataTablesAndWorkSets adds the columns: Fixed, then
	/// Wavelength, then Coefficient.
	/// </summary>
	private const int s_FixedColumn = 0;
	private const int s_WavelengthColumn = 1;
	private const int s_CoefficientColumn = 2;

	/// <summary>
	/// Index into every per-tab array; the attenuated index is only valid when HasAttenuator
	/// created two slots.
	/// </summary>
	private int TabIndexFullPower = 0;
	private int TabIndexAttenuatedPower = 1;

	////////////////////////////////////////////////////////////////////////////////////
	public CalibrationAssistantController(OSA instrument, RalleLin.Settings.UserExperienceLevel userLevel, IPowerCalibrationService calibrationService)
	{
		// activeDevice must be set before CreateDataTablesAndWorkSets, because HasAttenuator reads
		// its series to size the arrays.
		m_osaController = null;
		activeDevice = instrument;
		CreateDataTablesAndWorkSets();
		this.userLevel = userLevel;
		powerCalibrationService = calibrationService;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public CalibrationAssistantController()
	{
		// Do nothing.
	}

	////////////////////////////////////////////////////////////////////////////////////
	public event InstrumentCalibrationChangeHandle InstrumentCalibrationChanged;

	////////////////////////////////////////////////////////////////////////////////////
	public void UpdateInstrument(OSA newInstrument)
	{
		// The same instrument returns early, keeping the current connection; any other instrument
		// clears it.
		if(newInstrument.Equals(activeDevice))
			return;

		// The per-tab arrays are not rebuilt here; only the connection is dropped, and the next
		// OpenConnection builds a new one for the new device.
		m_osaController = null;
		activeDevice = newInstrument;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void CreateDataTablesAndWorkSets()
	{
		// OSA300 devices get a second, attenuated tab; all others get only the full-power tab.
		if(HasAttenuator)
		{
			// Fully populate the tab pages.
			currentWorksets = new WorkSet[2];
			currentWorksets[0] = new WorkSet();
			currentWorksets[1] = new WorkSet();

			m_dataPlots = new CalibrationDataPlot[2];
			m_dataPlots[0] = new CalibrationDataPlot();
			m_dataPlots[1] = new CalibrationDataPlot();

			// Grid view slots stay null until SetupDataGridView fills them for each tab.
			m_dataGridViews = new DataGridView[2];

			m_dataTables = new DataTable[2];
			m_dataTables[0] = new DataTable("0");
			m_dataTables[1] = new DataTable("1");
		}
		else
		{
			// Populate only the 1st tab.
			currentWorksets = new WorkSet[1];
			currentWorksets[0] = new WorkSet();

			m_dataPlots = new CalibrationDataPlot[1];
			m_dataPlots[0] = new CalibrationDataPlot();

			m_dataGridViews = new DataGridView[1];

			m_dataTables = new DataTable[1];
			m_dataTables[0] = new DataTable("0");
		}

		// Enumerate the datatables as they exist after the above initialization.
		foreach(DataTable table in m_dataTables)
		{
			// Column types must match what RefreshTabGridView stores: the point's fixed flag, X
			// and Y.
			table.Columns.Add(s_FixedHeader, Type.GetType("System.Boolean"));
			table.Columns.Add(s_WavelengthHeader, Type.GetType("System.Single"));
			table.Columns.Add(s_CoefficientHeader, Type.GetType("System.Single"));
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetupDataGridView(int tabIndex, DataGridView view)
	{
		// The view shows the tab's DataTable directly, so row i of the grid is row i of the table
		// and point i of the workset.
		m_dataGridViews[tabIndex] = view;
		view.DataSource = m_dataTables[tabIndex];
		view.RowHeadersVisible = false;

		const string xFormatF0 = "F0";
		const string xFormatF3 = "F3";
		// Wavelength is shown with no decimals and the coefficient with three; for example, 1550.4
		// displays as "1550" and 0.12345 as "0.123".
		view.Columns[1].DefaultCellStyle.Format = xFormatF0;
		view.Columns[2].DefaultCellStyle.Format = xFormatF3;

		// The Fixed column is looked up by header name and the other two by ordinal; both refer to
		// columns added in CreateDataTablesAndWorkSets.
		view.Columns[s_FixedHeader].Width = 80;
		view.Columns[s_FixedHeader].SortMode = DataGridViewColumnSortMode.NotSortable;

		view.Columns[s_WavelengthColumn].Width = 120;
		view.Columns[s_WavelengthColumn].SortMode = DataGridViewColumnSortMode.NotSortable;

		view.Columns[s_CoefficientColumn].Width = 100;
		view.Columns[s_CoefficientColumn].SortMode = DataGridViewColumnSortMode.NotSortable;

		// Add the callbacks for the program that are managed by the controller.
		view.CellEndEdit += dataGridView_CellEndEdit;
		view.CellMouseUp += dataGridView_CellMouseUp;
		view.CellDoubleClick += dataGridView_CellContentDoubleClick;
		view.RowHeaderMouseDoubleClick += dataGridView_RowHeaderMouseDoubleClick;
		// Rejects coefficient text that does not parse as a number before it reaches the table.
		view.CellValidating += OnCellValidating;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetupGraphAtStartup(GroupBox[] boxesForGraphs)
	{
		// Each plot goes into the group box at the same index, so boxesForGraphs needs at least as
		// many entries as there are tabs.
		for(var plotIndex = 0; plotIndex < m_dataPlots.Length; ++plotIndex)
		{
			var dataPlot = m_dataPlots[plotIndex];
			dataPlot.Location = new System.Drawing.Point(13, 28);
			dataPlot.Name = "graph";
			dataPlot.Size = new System.Drawing.Size(792, 399);
			dataPlot.TabIndex = 2;
			dataPlot.TabStop = false;
			dataPlot.Dock = DockStyle.Fill;
			dataPlot.ShowSecondaryY = false;
			boxesForGraphs[plotIndex].Controls.Add(dataPlot);
			// Moving or selecting a point in the graph redraws the grid of currentTabIndex from
			// ActiveWorkSet.
			dataPlot.Graph().OnUserChangedWorkingSet += OnUserMovePoint;
			dataPlot.Graph().OnUserActiveWorkingSetPoint += OnUserSelectPointInGraph;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetupPowerOffsetController(NumericUpDown nudPowerController)
	{
		m_nud_PowerOffset = nudPowerController;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetupWavelengthRangeControllers(NumericUpDown nudMinWavelength, NumericUpDown nudMaxWavelength)
	{
		m_nud_MinWavelength = nudMinWavelength;
		m_nud_MaxWavelength = nudMaxWavelength;

		// Both range controls are disabled, so the user cannot edit them from the form.
		nudMinWavelength.Enabled = false;
		m_nud_MaxWavelength.Enabled = false;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetActiveTab(int tabIndex)
	{
		// Clears the selection in the tab being left, so currentTabIndex must already name a grid
		// set by SetupDataGridView.
		m_dataGridViews[currentTabIndex].ClearSelection();

		ActiveGridView = m_dataGridViews[tabIndex];
		ActiveDataTable = m_dataTables[tabIndex];
		ActiveWorkSet = currentWorksets[tabIndex];

		currentTabIndex = tabIndex;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetupChannelOpticalDensity(TextBox valueFilterOpticalDensity)
	{
		this.valueFilterOpticalDensity = valueFilterOpticalDensity;
		// The white background keeps the read-only box looking like an ordinary field.
		this.valueFilterOpticalDensity.ReadOnly = true;
		this.valueFilterOpticalDensity.BackColor = System.Drawing.Color.White;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void WriteDataToInstrument()
	{
		// Establish a connection. But, if one exists, reset it for good measure, then reset it again at the end.
		// This ensures that there is a connection now and that any lingering old connections do not interfere during this
		// function when the OSA is pinged.
		OpenConnection();

		// OpenConnection runs outside this try, so its exceptions reach the caller; everything
		// below that fails ends in the error box.
		try
		{
			// Copies the power offset control into the workset so the written data matches the
			// screen.
			SyncWorkSetAndControls();

			var channelSettings = m_datasource;
			powerCalibrationService.WritePowerCalibrationToDevice(m_osaController, channelSettings);

			// The event is raised only when a handler is attached.
			if(InstrumentCalibrationChanged != null)
				InstrumentCalibrationChanged();

			// Reading back rebinds the combo box, so the screen shows what the device now holds
			// rather than what was sent.
			ReadDataFromInstrument();
			ShowSelectedDetector();

			string successString = "Success";
			MessageBox.Show(String.Format("Successfully wrote the power calibration coefficients in {0}.", activeDevice.GetDeviceModel()), successString, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		catch(Exception ex)
		{
			string errorString = "Error";
			// The exception is shown and not rethrown, so callers cannot tell a failed write from
			// a successful one.
			MessageBox.Show("Failed to write on instrument. Error given was: " + ex.Message, errorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void ReadDataFromInstrument()
	{
		// Establish a connection. But, if one exists, reset it for good measure, then reset it again at the end.
		// This ensures that there is a connection now and that any lingering old connections do not interfere during this
		// function when the OSA is pinged.
		OpenConnection();

		// Zero channels throws; WriteDataToInstrument catches this, but a direct caller receives
		// the ArgumentException.
		var numOfChannels = m_osaController.GetChannelsIndices().Length;
		if(0 == numOfChannels)
			throw new ArgumentException(" Function FTS_EnumerateChannels() returned number of channels equal to 0.");

		var channelConfigurations = powerCalibrationService.ReadPowerCalibrationFromDevice(m_osaController);
		// Replaces the bound list, keeping the selected combo slot when it is still in range.
		BindData(channelConfigurations);
	}

	////////////////////////////////////////////////////////////////////////////////////
	public bool WriteUnsignedChannelProperty(ushort propertyIndex, ushort propertyValue)
	{
		// The channel comes from the combo box's selected item, so a channel must be selected.
		var detectorChannel = (ushort)CurrentDataSet.Channel;
		short status = (short)m_osaController.WriteUnsignedChannelProperty(detectorChannel, propertyIndex, propertyValue);

		// Only a status of -1 counts as failure and throws; any other value continues.
		if(status == -1)
			throw new Exception(String.Format("Failed to write the detector property index {0} of detector {1:D} in the {2}.", propertyIndex, detectorChannel, activeDevice.GetDeviceModel()));

		// The optical density property is sent in thousandths; for example, 1500 becomes 1.5f and
		// is shown as "1.50".
		if(propertyIndex == (byte)TLOSA_DetectorProperties.UnsignedChannelProperty_DetectorOpticalDensity)
		{
			CurrentDataSet.OpticalDensity = (propertyValue / 1000.0f);
			valueFilterOpticalDensity.Text = CurrentDataSet.OpticalDensity.ToString("F2");
		}

		if(InstrumentCalibrationChanged != null)
			InstrumentCalibrationChanged();

		// Returns false for status 0 and true for any other value other than -1.
		return (status == 0) ? false : true;
	}
	////////////////////////////////////////////////////////////////////////////////////
	public void ReadDataFromFile(String fileName)
	{
		// A file goes through the same BindData path as a device read.
		var channelConfigurations = powerCalibrationService.ReadPowerCalibration(fileName);
		BindData(channelConfigurations);
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void WriteDataToFile(String fileName)
	{
		// Stores the power offset control in the workset before comparing and saving.
		SyncWorkSetAndControls();

		// The question is asked only when some channel's worksets differ from the calibration they
		// were loaded with.
		if(AreCalibrationsModified())
		{
			var userChoice = MessageBox.Show("The calibration currently saved in the OSA differs from the calibration on screen. Do you want to save the calibration in the OSA?\n" +
				" \t\t\t\n Yes, save the calibration in the OSA.\n No, save the calibration on screen." +
				"\t\t\t\n Cancel, don't save anything and return to the program.",
				"Ambiguous save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

			// Yes saves the instrument calibration (flag true), No saves the on-screen worksets
			// (flag false), and Cancel saves nothing.
			if(userChoice == DialogResult.Cancel)
				return;
			else if(userChoice == DialogResult.Yes)
				WriteInstrumentCalibrationDataToFile(fileName);
			else
				WriteNewCalibrationDataToFile(fileName);

			return;
		}

		// With no differences, both choices would hold the same data, so the instrument variant is
		// written without asking.
		WriteInstrumentCalibrationDataToFile(fileName);
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void WriteInstrumentCalibrationDataToFile(String fileName)
	{
		String successString = System.String.Format("Successfully wrote the power calibration coefficients to file:\n{0}", fileName);

		// Passes the whole bound list with the flag true; the prompt in WriteDataToFile links true
		// to the calibration stored in the OSA.
		powerCalibrationService.WritePowerCalibration(fileName, m_datasource, true);
		MessageBox.Show(successString, "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void WriteNewCalibrationDataToFile(string fileName)
	{
		String successString = String.Format("Successfully wrote the power calibration coefficients to file:\n{0}", fileName);
		// Syncs again because this method is public and can be called without WriteDataToFile.
		SyncWorkSetAndControls();

		powerCalibrationService.WritePowerCalibration(fileName, m_datasource, false);
		MessageBox.Show(successString, "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void SetupChannelComboBox(ComboBox channelComboBoxForm)
	{
		comboBoxForm = channelComboBoxForm;
		// Items bound later must expose PrettyLabel and Channel properties for display and value.
		channelComboBoxForm.DisplayMember = "PrettyLabel";
		comboBoxForm.ValueMember = "Channel";
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void BindData(List<ChannelCalibrationAndWorkset> database)
	{
		m_datasource = database;
		// Keeps the previous slot only if the combo box already had data; a SelectedIndex of -1 is
		// raised to 0.
		int previousSlot = (comboBoxForm.DataSource != null) ? Math.Max(comboBoxForm.SelectedIndex, 0) : 0;
		comboBoxForm.DataSource = database;

		if(m_datasource != null)
		{
			int selectedSlot = previousSlot;
			// Clamps the old slot to the new list; for example, slot 3 with a two-item list
			// selects index 1.
			int maxSlot = database.Count - 1; // Will equal 0 if there are no detectors.
			comboBoxForm.SelectedIndex = Math.Min(selectedSlot, maxSlot);
			comboBoxForm.Update();

			// Refreshes the plots and fields only when a list was bound.
			ShowSelectedDetector();
		}
	}


	////////////////////////////////////////////////////////////////////////////////////
	public void UpdateFormsForAttenuation()
	{
		// Handle changes per user changes in attenuation level of the device - there's nothing to do since there is no gui.
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void CopyFullPowerWorksetToAttenuated(float attenuationToMultiply)
	{
		// currentWorksets[0] is the selected channel's full-power workset, placed there by
		// ShowSelectedDetector.
		var keepWorkset = new WorkSet(currentWorksets[0]);

		for(var i = 0; i < keepWorkset.m_data.Count; ++i)
		{
			// Only Y is scaled, while X and the fixed flags stay as they are; for example, Y 2.0
			// times 0.5 gives 1.0.
			double newY = keepWorkset.m_data[i].Y * attenuationToMultiply;
			keepWorkset.m_data[i].Y = newY;
		}

		// Stored as the selected channel's attenuated workset so ShowSelectedDetector registers it
		// with the attenuated plot.
		CurrentDataSet.WorksetAtten = new WorkSet(keepWorkset);

		ShowSelectedDetector();
		// AttenuatedPowerDataPlot uses index 1, which exists only on devices with an attenuator.
		AttenuatedPowerDataPlot.UpdateDisplay(true, true);
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Show all tabs based on the selected detector.
	public void ShowSelectedDetector()
	{
		// Clear up and setup some stuff...
		SetPowerOffsetFromDatabase();
		// The offset and range controls are refilled from the selected channel before the plots
		// change.
		SetWavelengthRangeFromDatabase();

		valueFilterOpticalDensity.Text = CurrentDataSet.OpticalDensity.ToString("F2");

		// Refresh the full power graph display.
		int tabIndex = TabIndexFullPower;
		// Leaves ActiveWorkSet and currentTabIndex on the last tab refreshed: the attenuated one
		// when HasAttenuator, otherwise the full one. ActiveGridView and ActiveDataTable are not
		// touched.
		currentWorksets[tabIndex] = CurrentDataSet.WorksetFull;
		ActiveWorkSet = CurrentDataSet.WorksetFull;
		currentTabIndex = TabIndexFullPower;

		m_dataPlots[TabIndexFullPower].RegisterWorkSet(CurrentDataSet.WorksetFull);
		m_dataPlots[TabIndexFullPower].UpdateDisplay(true, true);

		if(HasAttenuator)
		{
			// Refresh the attenuated power graph display.
			tabIndex = TabIndexAttenuatedPower;
			currentWorksets[tabIndex] = CurrentDataSet.WorksetAtten;
			ActiveWorkSet = CurrentDataSet.WorksetAtten;
			currentTabIndex = TabIndexAttenuatedPower;

			// Registering the channel's own workset means graph edits change the channel data
			// bound in m_datasource.
			m_dataPlots[TabIndexAttenuatedPower].RegisterWorkSet(CurrentDataSet.WorksetAtten);
			m_dataPlots[TabIndexAttenuatedPower].UpdateDisplay(true, true);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void OpenConnection()
	{
		// An existing communicator is reused; only a null one leads to a new connection.
		if(null != m_osaController)
			return;

		// If serial port emulation is active, don't do anything.
		const string virtualIndicator = "virtual";
		// A model name containing "virtual" in any letter case leaves m_osaController null.
		var IsEmulationModelInUse = activeDevice.GetDeviceModel().ToLower().Contains(virtualIndicator);
		var device = activeDevice;

		if(null != device && !IsEmulationModelInUse)
		{
			var specIndex = device.SpecIndex;
			m_osaController = new OSACommunicator(specIndex);
		}
	}

	public bool CheckIfMultiChannelOsa()
	{
		// True when the device reports more than three channel indices; a connection must already
		// be open.
		return 3 < m_osaController.GetChannelsIndices().Length;
	}
	////////////////////////////////////////////////////////////////////////////////////
	public void ToggleShowOriginalData()
	{
		// Acts on the plot of currentTabIndex, which ShowSelectedDetector may have moved.
		var invertedState = CurrentDataPlot.ShowOriginalData == false;
		CurrentDataPlot.ShowOriginalData = invertedState;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void ToggleShowDerivative()
	{
		var invertedState = CurrentDataPlot.ShowDerivative == false;
		CurrentDataPlot.ShowDerivative = invertedState;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void DataGridAreaClick(Object sender, MouseEventArgs e, TabControl tabControl)
	{
		const string firstTableName = "dataGridViewFull";
		const string secondTableName = "dataGridViewAttenuator";
		// The sender must be a DataGridView named one of the two constants; any other name shows
		// an error and throws.
		string targetTableName = (sender as DataGridView).Name;
		if((targetTableName != firstTableName) && (targetTableName != secondTableName))
		{
			MessageBox.Show("Failed to edit cell. Wrong table loading.", "Error reading file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			throw new Exception();
		}

		// Maps the grid name to a tab and changes the tab control only if it is not already on
		// that tab.
		int tabIndex = (firstTableName == targetTableName) ? TabIndexFullPower : TabIndexAttenuatedPower;
		if(currentTabIndex != tabIndex)
			tabControl.SelectedIndex = tabIndex;
	}

	////////////////////////////////////////////////////////////////////////////////////
	public void OpenOpticalDensityCalculation(int channelIndex)
	{
		// The modal dialog is given this controller.
		new DialogCalculateOpticalDensity(this).ShowDialog();
	}


	////////////////////////////////////////////////////////////////////////////////////
	public ChannelCalibrationAndWorkset CurrentDataSet
	{
		get
		{
			// Null when nothing is selected; many members here dereference this without checking.
			return comboBoxForm.SelectedItem as ChannelCalibrationAndWorkset;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	public bool HasAttenuator
	{
		get
		{
			// Only OSA300 devices have the attenuator tab.
			return activeDevice.DeviceSerie == Series.OSA300;
		}
	}


	////////////////////////////////////////////////////////////////////////////////////
	private CalibrationDataPlot CurrentDataPlot
	{
		get
		{
			// Follows currentTabIndex, so the toggles and redraws act on whichever tab that index
			// names.
			return m_dataPlots[currentTabIndex];
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private CalibrationDataPlot AttenuatedPowerDataPlot
	{
		get
		{
			return m_dataPlots[TabIndexAttenuatedPower];
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private List<ChannelCalibrationAndWorkset> ChannelConfigurations
	{
		get
		{
			return m_datasource;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private Series ActiveDeviceSerie
	{
		get
		{
			return activeDevice.DeviceSerie;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private double HighestAllowedCalibrationCoefficient
	{
		get
		{
			// For OSA200 the limit is 65535 / powerOffset × 65535, floored; for example, an offset
			// of 65535 gives 65535. It syncs first so the offset reflects the control.
			if(activeDevice.DeviceSerie == Series.OSA200)
			{
				SyncWorkSetAndControls();
				return Math.Floor((double)ushort.MaxValue / (Single) ActiveWorkSet.powerOffset * ushort.MaxValue);
			}

			if(activeDevice.DeviceSerie == Series.OSA300)
			{
				// the max coefficient in MSOSA is UINT32_MAX, so max allowed coefficient is UINT32_MAX / 10000
				return Math.Floor((Math.Pow(2,32) - 1) / 10000);
			}
				
			// Other series get no practical limit.
			return double.MaxValue;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void OnUserMovePoint()
	{
		// Keeps the grid in step after the user drags a point in the graph.
		RefreshTabGridView(currentTabIndex, ActiveWorkSet);
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void OnUserSelectPointInGraph()
	{
		RefreshTabGridView(currentTabIndex, ActiveWorkSet);
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void RefreshTabGridView(int tabIndex, WorkSet workset)
	{
		// A null workset leaves the grid unchanged.
		if(null == workset)
			return;

		var table = m_dataTables[tabIndex];
		var table_view = m_dataGridViews[tabIndex];

		// Rows are rebuilt when the point count changed, and updated in place otherwise, keeping
		// row i matched to point i.
		if(table.Rows.Count != workset.PointNum)
		{
			// The datatable will not sync properly automatically when inserting or removing points
			// because the overall number of points differs, so reset the table.
			table.Rows.Clear();
			for(int i = 0; i < workset.PointNum; i++)
			{
				DataRow row = table.NewRow();
				row[s_WavelengthHeader] = workset[i].X;
				row[s_CoefficientHeader] = workset[i].Y;
				row[s_FixedHeader] = workset[i].isFixed;
				table.Rows.Add(row);
			}
		}
		else
		{
			// The datatable will sync with changing values. No number of rows to monitor has changed.
			for(int i = 0; i < workset.PointNum; i++)
			{
				DataRow row = table.Rows[i];
				row[s_WavelengthHeader] = workset[i].X;
				row[s_CoefficientHeader] = workset[i].Y;
				row[s_FixedHeader] = workset[i].isFixed;
			}
		}
		


		// Highlight/unblock things relative to the point status, and highlight any points that are selected in the graph.
		for(int rowIndex = 0; rowIndex < workset.PointNum; ++rowIndex)
		{
			// Fixed points lock the wavelength and coefficient cells and grey the row; a row is
			// selected only if its point equals the workset's active point.
			table_view.Rows[rowIndex].Cells[s_WavelengthColumn].ReadOnly = workset[rowIndex].isFixed;
			table_view.Rows[rowIndex].Cells[s_CoefficientColumn].ReadOnly = workset[rowIndex].isFixed;
			table_view.Rows[rowIndex].DefaultCellStyle.BackColor = (workset[rowIndex].isFixed) ? System.Drawing.Color.LightGray : System.Drawing.Color.White;

			var currentActivePoint = workset.m_curActivePoint;
			var wsetPoints = workset.m_data;
			table_view.Rows[rowIndex].Selected = wsetPoints[rowIndex].Equals(currentActivePoint) ;
		}

		table_view.Refresh();
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void SyncWorkSetAndControls()
	{
		// With no control attached the offset is 0; otherwise the decimal value is cast to uint,
		// dropping any fraction (12.7 becomes 12).
		uint powerCalibration = (m_nud_PowerOffset == null) ? 0 : (uint)m_nud_PowerOffset.Value;
		// Only the full-power workset receives the offset.
		CurrentDataSet.WorksetFull.powerOffset = powerCalibration;
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void ShowFullOrAttenuatedDetector(WorkSet workset, bool hasAtt)
	{
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void SelectedGridViewChanged(DataGridView gridView)
	{
		const String fullPower = "dataGridViewFull";
		const String attenuated = "dataGridViewAttenuator";
		String tableName = gridView.Name;
		// Any grid name other than the two constants shows an error and throws before
		// ActiveGridView changes.
		if((tableName != fullPower) && (tableName != attenuated))
		{
			MessageBox.Show("Failed to edit cell. Wrong table loading.", "Error reading file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			throw new Exception();
		}

		ActiveGridView = gridView;
	}

	////////////////////////////////////////////////////////////////////////////////////
	private bool AreCalibrationsModified() // Checks to see if any of the channels currently in m_database differ from the UI view.
	{
		// Stops at the first channel that differs.
		foreach(var channel in m_datasource)
		{
			var wasChannelModified = CheckIfChannelWorkSetEqualToCalibration(channel) == false;									
			if(wasChannelModified)
				return true;
		}

		return false;
	}

	////////////////////////////////////////////////////////////////////////////////////
	private bool CheckIfChannelWorkSetEqualToCalibration(ChannelCalibrationAndWorkset channel)
	{
		// The attenuated pair is checked only when the full-power pair matches.
		if(CheckIfWorksetAndCalibrationAreEqual(channel.PowerCalibrationFull, channel.WorksetFull) == false)
			return false;

		var areAttenuationCalibrationsEqual = CheckIfWorksetAndCalibrationAreEqual(channel.PowerCalibrationAtten, channel.WorksetAtten);
		return areAttenuationCalibrationsEqual;
	}

	////////////////////////////////////////////////////////////////////////////////////
	private bool CheckIfWorksetAndCalibrationAreEqual(Calibration calib, WorkSet workset)
	{
		// If either the calibration or the workset is null, the pair counts as equal.
		if(null != calib && null != workset)
		{
			// Different counts mean modified, which also keeps the index loop below inside the
			// calibration arrays.
			if(calib.numberOfCoefficients != workset.PointNum)
				return false; // The number of coefficients/wavelngths differs.

			var coefficientIdx = 0;
			foreach(var point in workset.m_data)
			{
				// Uses exact equality, so any rounding difference in wavelength or coefficient
				// counts as a change.
				var isWaveMatching = calib.wavelengths[coefficientIdx] == point.X;
				var isCoeffMatching = calib.coefficients[coefficientIdx] == point.Y;
				if((isWaveMatching && isCoeffMatching) == false)
					return false; // The coefficients or wavelengths are different.

				++coefficientIdx;
			}
		}

		// The CalibrationDataTableAndWorkset does not have valid data for either calibration or workset combinations.
		return true; // All channels are equal, so return true.
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void InsertPowerMeasurement(WorkSetPoint selectedPoint)
	{
		var dialog = new PowerMeasurementDialogueController();
		dialog.SetDataPoint(selectedPoint);
		// The dialog's upper bound depends on the device series (see
		// HighestAllowedCalibrationCoefficient).
		dialog.SetMaxAllowedCoefficient(HighestAllowedCalibrationCoefficient);

		// On OK the point is fixed, interpolation recomputed, and the plot and grid redrawn, in
		// that order, so the grid shows the new interpolated values.
		if(DialogResult.OK == dialog.Show())
		{
			selectedPoint.isFixed = true;
			ActiveWorkSet.UpdateInterpolation();
			CurrentDataPlot.UpdateDisplay(false, false);
			CurrentDataPlot.RedrawDisplay(false);
			RefreshTabGridView(currentTabIndex, ActiveWorkSet);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
	{
		// If we click on the fixed checkbox, it will not activate until edit is ended.
		const int fixedIndex = 0;
		const int invalidIndex = -1;
		// Clicking a Fixed checkbox in a data row commits the edit at once; RowIndex -1 is the
		// header row.
		if(e.ColumnIndex == fixedIndex && e.RowIndex != invalidIndex)
			m_dataGridViews[currentTabIndex].EndEdit();
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
	{
		const int wavelengthIndex = 1;
		const int coeffIndex = 2;
		// Only wavelength or coefficient cells in data rows open the dialog; the row index is used
		// directly as the workset point index.
		if((e.RowIndex >= 0) && (e.ColumnIndex >= wavelengthIndex))
		{
			if((e.ColumnIndex == wavelengthIndex) || (e.ColumnIndex == coeffIndex))
			{
				var currentWorkset = currentWorksets[currentTabIndex];
				var currentWorksetPoints = currentWorkset.m_data;
				var targetPoint = currentWorksetPoints[e.RowIndex];
				InsertPowerMeasurement(targetPoint);
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void dataGridView_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
	{
		// Header clicks (row -1) are ignored.
		if(e.RowIndex < 0)
			return;

		var currentWorkset = currentWorksets[currentTabIndex];
		var currentWorksetPoints = currentWorkset.m_data;
		var targetPoint = currentWorksetPoints[e.RowIndex];
		InsertPowerMeasurement(targetPoint);
	}

	////////////////////////////////////////////////////////////////////////////////////
	private void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
	{
		const int wavelengthIndex = 1;

		decimal testValue = 0;
		// Only columns after the wavelength column, that is the coefficient, are checked; text
		// such as "abc" or an empty cell fails decimal.TryParse and cancels, keeping the cell in
		// edit.
		if(e.ColumnIndex > wavelengthIndex &&  decimal.TryParse(e.FormattedValue.ToString(), out testValue) == false)
			e.Cancel = true;
	}
}
}
