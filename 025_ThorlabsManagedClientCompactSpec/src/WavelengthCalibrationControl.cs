/*
 * Plots a spectrometer's amplitude spectrum against pixel index and lets the user edit a table of
 * pixel and wavelength calibration points, send them to the device, or switch the device back to
 * its factory dispersion correction. UpdateData and RefreshChart read the dispersion array and
 * amplitude data from _device, rebuild the chart series and reset the zoom. Moving the mouse over
 * the chart draws a crosshair and copies the pixel under the cursor, with its wavelength from the
 * dispersion array, into the two numeric inputs. The Add/Update, Remove, Load and Save handlers
 * edit the BindingList behind the grid and then recompute which buttons are enabled. Most event
 * handlers pass their work to CarefulDispatcherInvoke, and the constructor defers InitializeChart
 * the same way, so the chart fields stay null until that delegate has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph.Data;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    /// <summary>
    /// Inherits _device, UpdateData and CarefulDispatcherInvoke from SpectrometerCommonControl,
    /// because none of them is declared in this class.
    /// </summary>
    public class WavelengthCalibrationControl : SpectrometerCommonControl
    {
        /// <summary>
        /// InitializeChart uses DefaultYScale as the starting Y axis maximum, which matches the 0
        /// to 1 linear range that ResetZoom sets later. DefaultYFloor becomes the Y axis
        /// IntervalOffset.
        /// </summary>
        public const double DefaultYScale = 1.0;
        public const double DefaultYFloor = 0.0;
        /// <summary>
        /// These defaults seed the two public properties below. Save is enabled only while the list
        /// size lies between them, and Add is disabled once the list reaches the maximum.
        /// </summary>
        public const int DefaultMinimumCalibrationPoints = 5;
        public const int DefaultMaximumCalibrationPoints = 12;

        /// <summary>
        /// CalculateInterval adds this shift to a base-10 logarithm so that the value stays
        /// positive for any step down to about 1e-500. Because of that, Math.Truncate acts as a
        /// floor. For example, a step of 0.03 gives log10 -1.523, which shifts to 498.477 and
        /// truncates to 498, so the exponent is -2.
        /// </summary>
        public static readonly double EXPONENT_SHIFTER = 500.0;
        /// <summary>
        /// CalculateInterval picks each axis step as 1, 2, 5 or 10 times a power of ten, and the
        /// three thresholds below separate these choices.
        /// </summary>
        public static readonly double INTERVAL_1 = 1.0;
        public static readonly double INTERVAL_2 = 2.0;
        public static readonly double INTERVAL_5 = 5.0;
        public static readonly double INTERVAL_10 = 10.0;
        public static readonly double INTERVAL_1_2_THRESHOLD =
            INTERVAL_1 * Math.Sqrt(INTERVAL_2 / INTERVAL_1);
        public static readonly double INTERVAL_2_5_THRESHOLD =
            INTERVAL_2 * Math.Sqrt(INTERVAL_5 / INTERVAL_2);
        public static readonly double INTERVAL_5_10_THRESHOLD =
            INTERVAL_5 * Math.Sqrt(INTERVAL_10 / INTERVAL_5);

        // Pen for the rectangle crosshair around the datapoint currently under the mouse.
        private readonly Pen _bluePen = new Pen(Color.Blue) { Width = 2 };
        // Pen for the crosshair lines.
        private readonly Pen _crosshairPen = new Pen(Color.Blue) { Width = 1 };

        /// <summary>
        /// Holds the per-pixel wavelength array copied from the device by RefreshChart.
        /// UpdateMouseTrack indexes it by pixel. It stays null until a refresh finds dispersion
        /// data.
        /// </summary>
        private double[] _dispersion = null;

        // Series for the spectrum values (Intensity vs pixel index).
        private Series _seriesSpectrum;
        // Chart area for the spectrum.
        private ChartArea m_ChartArea;

        // X axis information for the chart.
        private Axis _xAxis;
        // Y axis information for the chart.
        private Axis _yAxis;
        // Currently selected datapoint.
        private double? PointOnDataseries_X = null;
        /// <summary>
        /// Kept equal to the amplitude at PointOnDataseries_X. RefreshChart and CellClick re-read
        /// it whenever the amplitude data or the selected pixel changes.
        /// </summary>
        private double? PointOnDataseries_Y = null;
        // Number of pixel in the data
        private int NUM_PIXELS;

        // Format for the above limits.
        private readonly NumberFormatInfo _NumberFormatInfo = new NumberFormatInfo()
        {
            NumberDecimalSeparator = ".",
            NumberGroupSeparator = ","
        };

        // data to plot
        private double[] m_pAmplitudeData;
        /// <summary>
        /// The grid's data source, so Add, RemoveAt and Clear show up in the table at once. Each
        /// pixel appears at most once, because Add_Update_Button_Handler updates an existing entry
        /// in place instead of adding a second one.
        /// </summary>
        private BindingList<PixelWavelengthData> m_PixelWavelengthData;

        // On every plot update the min and max datapoint for the X axis is recalculated
        // and stored here as the corresponding pixel positions.
        private int _pixelMinX;
        private int _pixelMaxX;
        // On every plot update the min and max datapoint for the Y axis is recalculated
        // and stored here as the corresponding pixel positions.
        private int _pixelMinY;
        private int _pixelMaxY;

        // Current x position of the mouse. 
        private int _currentMouseX;
        // Current y position of the mouse.
        private int _currentMouseY;
        // Mouse position is frozen to the fix position.
        private bool _freezeCrosshair;
        // Changes made not saved
        private bool _changesMade = false;

        // _logScale = false (set default)
        // will render the chart with linear Y scale
        // _logScale = true
        // will render the chart with log Y scale
        private bool _logScale;

        // whether the chart is zooming in.
        private bool _isZooming;

        /// <summary>
        /// Both limits can be changed from outside. Only CheckSaveButtonStatus and
        /// CheckAddUpdateButtonStatus read them.
        /// </summary>
        public int MinimumNumberOfCalibrationPoints { get; set; } = DefaultMinimumCalibrationPoints;
        public int MaximumNumberOfCalibrationPoints { get; set; } = DefaultMaximumCalibrationPoints;

        // Construct the WavelengthCalibrationControl control. Need to call InitializeChart to finish configuring
        // plot. Included here as a delegate to that it is run in the dispatcher thread.
        public WavelengthCalibrationControl()
        {
            // Must run before InitializeChart, which adds areas, series and columns to controls
            // that InitializeComponent creates.
            InitializeComponent();

            CarefulDispatcherInvoke(new Action(() =>
            {
                InitializeChart();
            }), false);
        }
       
        /// <summary>
        /// Builds the chart area, both axes and the spectrum series, hooks the paint and mouse
        /// handlers, creates the two bound grid columns and the empty BindingList, and sets the
        /// starting button states.
        /// </summary>
        private void InitializeChart()
        {
            m_ChartArea = new ChartArea("ChartArea1");

            // The X axis is the pixel index. It can be zoomed down to any width, and it has no
            // scroll bar and no margin, so the plot starts at pixel 0.
            _xAxis = new Axis(m_ChartArea, AxisName.X)
            {
                IntervalAutoMode = IntervalAutoMode.VariableCount,
                IntervalType = DateTimeIntervalType.Number
            };
            _xAxis.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            _xAxis.ScaleView.Zoomable = true;
            _xAxis.ScaleView.MinSize = 0;
            _xAxis.ScrollBar.Enabled = false;
            _xAxis.IsMarginVisible = false;
            m_ChartArea.AxisX = _xAxis;

            _yAxis = new Axis(m_ChartArea, AxisName.Y)
            {
                Title = "Intensity"
            };
            _yAxis.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            _yAxis.ScaleView.Zoomable = true;
            _yAxis.ScaleView.MinSize = 0;
            _yAxis.ScrollBar.Enabled = false;
            // Y starts at 0 to DefaultYScale, which matches the normalized linear range.
            _yAxis.Maximum = DefaultYScale;
            _yAxis.IntervalOffset = DefaultYFloor;
            _yAxis.IsMarginVisible = false;
            m_ChartArea.AxisY = _yAxis;

            // Drag selection on both cursors makes a left-button drag zoom into the chosen
            // rectangle, with selections snapped to steps of 2 pixels on X and 0.01 on Y.
            m_ChartArea.CursorX.IsUserSelectionEnabled = true;
            m_ChartArea.CursorX.Interval = 2;
            m_ChartArea.CursorY.IsUserSelectionEnabled = true;
            m_ChartArea.CursorY.Interval = .01;

            // The inner plot keeps 10 percent of the width on the left and 10 percent of the
            // height at the bottom free for axis labels.
            m_ChartArea.InnerPlotPosition =
                new ElementPosition(10f, 0f, 90f, 90f);
            m_ChartArea.AlignmentStyle = AreaAlignmentStyles.PlotPosition;
            WavelengthCalibration_Chart.ChartAreas.Add(m_ChartArea);

            // setup series
            _seriesSpectrum = new Series("_seriesSpectrum")
            {
                ChartArea = "ChartArea1",
                ChartType = SeriesChartType.Line,
                Color = Color.Red
            };
            WavelengthCalibration_Chart.Series.Add(_seriesSpectrum);

            // Paint draws the crosshair over the chart. The handler named
            // WavelengthCalibration_Chart_MouseDown is attached to MouseUp, so zoom mode and
            // crosshair freezing change when a button is released.
            WavelengthCalibration_Chart.Paint += new PaintEventHandler(Chart_Paint);
            WavelengthCalibration_Chart.MouseMove +=
                new MouseEventHandler(WavelengthCalibration_Chart_MouseMove);
            WavelengthCalibration_Chart.MouseUp +=
                new MouseEventHandler(WavelengthCalibration_Chart_MouseDown);

            // Setup calibration points list
            CalPoints_DataGridView.AutoGenerateColumns = false;
            // AutoGenerateColumns is off, so only these two columns appear, bound by property name
            // to Pixel and Wavelength.
            CalPoints_DataGridView.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = "Pixel",
                HeaderText = "Pixel"
            });
            CalPoints_DataGridView.Columns.Add(new DataGridViewTextBoxColumn()
            {
                DataPropertyName = "Wavelength",
                HeaderText = "Wavelength"
            });
            CalPoints_DataGridView.Columns[0].Width = 40;
            CalPoints_DataGridView.Columns[1].Width = 80;
            // The format n0 shows pixels as whole numbers and n3 shows wavelengths with three
            // decimals.
            CalPoints_DataGridView.Columns[0].DefaultCellStyle.Format = "n0";
            CalPoints_DataGridView.Columns[1].DefaultCellStyle.Format = "n3";

            m_PixelWavelengthData = new BindingList<PixelWavelengthData>();
            CalPoints_DataGridView.DataSource = m_PixelWavelengthData;

            // With an empty list there is nothing to remove or save yet.
            Remove_Button.Enabled = false;
            Save_Button.Enabled = false;
            CheckAddUpdateButtonStatus();

            labelHowTo1.Text = "\u2598 Left Click:";
            labelHowTo3.Text = "\u259D Right Click:";
        }

        /// <summary>
        /// Calls the base update first, then returns if there is no device. On a virtual device it
        /// disables factory, custom, load and save, and in every case it redraws the chart.
        /// </summary>
        public override void UpdateData()
        {
            base.UpdateData();

            if (_device == null)
            {
                return;
            }
            
            CarefulDispatcherInvoke(new Action(() =>
            {
                if(_device.IsVirtual)
                {
                    buttonFactory.Enabled = false;
                    buttonCustom.Enabled = false;
                    Load_Button.Enabled = false;
                    Save_Button.Enabled = false;
                }

                RefreshChart();
            }), false);
        }

        /// <summary>
        /// Replaces the table with the device's stored calibration points. It returns false when
        /// there is no device, when the device returns null or no points, or when the user declines
        /// the confirmation. The confirmation is shown only if askConfirm is set and the table
        /// already has rows.
        /// </summary>
        private bool ReloadPeaks(bool askConfirm = false)
        {
            if (_device == null)
            {
                return false;
            }
            
            List<PixelWavelengthData> pwldata = _device.GetWavelengthCalibrationPoints();

            bool success = pwldata != null && pwldata.Count > 0;
            if (success)
            {
                if (askConfirm && m_PixelWavelengthData.Count > 0)
                {
                    DialogResult dialogResult = ForkFTSMessageBox.StandardNotificationDialog(
                        "Please confirm before all current data will be cleared when loading data from the Spectrometer.",
                        "Loading Wavelength Dispersion data", true);

                    if (dialogResult == DialogResult.No || dialogResult == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
                
                m_PixelWavelengthData.Clear();
                // Copies each point into a new PixelWavelengthData, so the bound list does not
                // share instances with the list the device returned.
                foreach (PixelWavelengthData data in pwldata)
                {
                    m_PixelWavelengthData.Add(new PixelWavelengthData(data.Pixel, data.Wavelength));
                }

                // A freshly loaded table counts as unchanged, so UpdateSwitchingOptions enables
                // buttonCustom only if at least 5 points were loaded.
                _changesMade = false;
                UpdateSwitchingOptions();
            }

            return success;
        }

        /// <summary>
        /// Copies the table into a new list and hands it to the device. The device supplies the
        /// message text on both success and failure. A successful push sets _changesMade, which
        /// keeps buttonCustom enabled whatever the point count.
        /// </summary>
        private bool PushPeaks(out string message)
        {
            if (_device == null)
            {
                message = "Device is disconnected";
                return false;
            }
            
            List<PixelWavelengthData> pwldata = new List<PixelWavelengthData>();
            foreach (PixelWavelengthData data in m_PixelWavelengthData)
            {
                pwldata.Add(new PixelWavelengthData(data.Pixel, data.Wavelength));
            }

            bool success = _device.SetWavelengthCalibrationPoints(pwldata, out message);
            if (success)
            {
                _changesMade = true;
            }

            return success;
        }

        /// <summary>
        /// Changes buttonCustom only for a connected real device. With no device, or a virtual one,
        /// the button keeps its current state.
        /// </summary>
        private void UpdateSwitchingOptions()
        {
            if (_device != null && !_device.IsVirtual)
            {
                if (m_PixelWavelengthData != null)
                {
                    buttonCustom.Enabled = _changesMade || (m_PixelWavelengthData.Count >= 5);
                }
            }
        }
        
        /// <summary>
        /// Reads the active dispersion source to set the group title, and enables buttonFactory
        /// only when a custom correction is active. It then copies the dispersion array, reloads
        /// the amplitude data, rebuilds the series with one point per pixel and resets the zoom, so
        /// every refresh drops any zoom.
        /// </summary>
        private void RefreshChart()
        {
            if (_device == null)
            {
                return;
            }

            bool isFactorySettings = _device.GetActiveSourceDispersionCorrection() == ManagedDevice.CompactSpectrographDriver.Dataset.ParamSpace.Factory;
            groupBoxActiveSettings.Text = "Active Dispersion Correction: " + (isFactorySettings ? "Factory" : "Custom");
            buttonFactory.Enabled = !isFactorySettings;

            if (_device.IsVirtual)
            {
                buttonFactory.Enabled = false;
            }
            
            // Spectrum Data
            double[] dispersion = null;

            // Virtual devices provide the wavelength array through SpectrometerCorrection, and
            // real devices through DispersionAmplitude. Either way the array is cloned before it
            // is kept.
            if (_device.IsVirtual)
            {
                dispersion = _device.SpectrometerCorrection?.Wavelength.Clone() as double[];
            }
            else
            {
                dispersion = _device.DispersionAmplitude?.DispersionCorrection.Clone() as double[];
            }

            // Returns before the series is touched, so a missing dispersion array leaves the
            // previous plot and _dispersion unchanged.
            if (dispersion == null)
            {
                return;
            }

            _dispersion = dispersion;

            // The series is cleared before the amplitude check, so a null amplitude array leaves
            // the chart empty.
            _seriesSpectrum.Points.Clear();
            double[] amplitude = _device.GetAmplitudeData(_logScale);
            if (amplitude == null)
            {
                return;
            }

            NUM_PIXELS = amplitude.Length;
            m_pAmplitudeData = null;
            m_pAmplitudeData = new double[NUM_PIXELS];

            // The X value is the pixel index n, so axis values map one-to-one onto indexes of
            // m_pAmplitudeData and _dispersion.
            for (uint n = 0; n < NUM_PIXELS; ++n)
            {
                _seriesSpectrum.Points.AddXY(n, (amplitude[n]));
                m_pAmplitudeData[n] = (amplitude[n]);
            }

            // The first refresh selects the middle pixel. Integer division happens before the
            // conversion, so 2048 pixels gives 1024 and 2047 pixels gives 1023.
            if (!PointOnDataseries_X.HasValue)
            {
                PointOnDataseries_X = 0;
                PointOnDataseries_X = Convert.ToDouble(NUM_PIXELS / 2);
            }

            if (!PointOnDataseries_Y.HasValue)
            {
                PointOnDataseries_Y = 0;
            }

            // Re-reads the amplitude at the selected pixel from the new data on every refresh.
            // This needs PointOnDataseries_X to be below the new NUM_PIXELS.
            PointOnDataseries_Y = Convert.ToDouble(m_pAmplitudeData[Convert.ToInt32(PointOnDataseries_X)]);

            ResetZoom();

            UpdateSwitchingOptions();
        }

        // Handle redraw of the cursor.
        private void Chart_Paint_Handler(Graphics g)
        {
            // The limits are recomputed on every paint, before drawing, so the crosshair lines
            // match the current zoom and control size.
            UpdateAxisLimits();

            // Draw the crosshair underneath the mouse position.
            DrawCrosshair(g);
        }

        // Reset the zoom of both axes and update the scale labels.
        private void ResetZoom()
        {
            // X spans 0 to NUM_PIXELS - 1. Y spans 0 to 3 on the log scale and 0 to 1 on the
            // linear scale, and the ScaleView.Zoom calls below show exactly these ranges.
            _isZooming = false;
            m_ChartArea.AxisX.Minimum = 0;
            m_ChartArea.AxisX.Maximum = NUM_PIXELS - 1;
            m_ChartArea.AxisY.Minimum = 0;
            m_ChartArea.AxisY.Maximum = _logScale ? 3 : 1;
            
            Refresh_Button.Text = "Refresh Chart";
            m_ChartArea.AxisY.Title = _logScale
                ? "Order of Magnitude vs Pixel"
                : "Normalized Intensity vs Pixel";
            LeftMouseZoom_Label.Text =
                _isZooming ? "X-Scale: Zoomed in" : "X-Scale: No Zoom";
            ScaleSwitch_Label.Text =
                _logScale ? "Y-Scale: Logarithmic" : "Y-Scale: Linear";

            m_ChartArea.AxisX.ScaleView.Zoom(m_ChartArea.AxisX.Minimum, m_ChartArea.AxisX.Maximum);
            m_ChartArea.AxisY.ScaleView.Zoom(m_ChartArea.AxisY.Minimum, m_ChartArea.AxisY.Maximum);

            // Passing (0, 0) hides the crosshair until the mouse moves again.
            UpdateMouseTrack(0, 0);
        }

        // Draw the crosshair on the current mouse point.
        private void DrawCrosshair(Graphics pane)
        {
            // A coordinate of 0 or less means no position is being tracked. The two lines run
            // across the visible plot area between the stored pixel limits.
            if ((_currentMouseX <= 0) || (_currentMouseY <= 0))
            {
                return;
            }
            pane.DrawLine(_crosshairPen, _currentMouseX, _pixelMinY, _currentMouseX, _pixelMaxY);
            pane.DrawLine(_crosshairPen, _pixelMinX, _currentMouseY, _pixelMaxX, _currentMouseY);
        }

        // Update the mouse crosshair positions.
        private void UpdateMouseTrack(int mouseX, int mouseY, bool withText = true)
        {
            // Passing (0, 0) clears the tracked position. A point outside the plot limits is
            // ignored, and the last position stays.
            if (mouseX == 0 && mouseY == 0)
            {
                _currentMouseX = mouseX;
                _currentMouseY = mouseY;

                return;
            }

            // Restrict labels to be within plot region.
            if (mouseX < _pixelMinX
                || mouseX > _pixelMaxX
                || mouseY < _pixelMinY
                || mouseY > _pixelMaxY)
            {
                return;
            }

            _currentMouseX = mouseX;
            _currentMouseY = mouseY;
            if (withText)
            {
                // Turns the mouse x into a pixel index by rounding the axis value; for example,
                // 511.6 becomes 512. Writing numericUpDownPixel raises its ValueChanged, which
                // re-runs CheckAddUpdateButtonStatus.
                int xValue = (int)Math.Round(
                    m_ChartArea.AxisX.PixelPositionToValue(mouseX));
                if (xValue < 0 || xValue >= NUM_PIXELS)
                {
                    return;
                }

                numericUpDownPixel.Value = xValue;

                // The wavelength shown is the dispersion value at that pixel, converted to decimal
                // for the NumericUpDown.
                double dispVal = _dispersion[xValue];
                numericUpDownWavelength.Value = (decimal)dispVal;
            }
        }

        // Update 4 limit variables to store where the max X and Y values are in pixels on the plot.
        // This function should be called everytime the plot is updated.
        private void UpdateAxisLimits()
        {
            // Converts the visible view range into screen pixels, which DrawCrosshair and
            // UpdateMouseTrack use as the plot bounds.
            _pixelMinX = (int)Math.Round(
                m_ChartArea.AxisX.ValueToPixelPosition(
                    m_ChartArea.AxisX.ScaleView.ViewMinimum));
            _pixelMaxX = (int)Math.Round(
                m_ChartArea.AxisX.ValueToPixelPosition(
                    m_ChartArea.AxisX.ScaleView.ViewMaximum));
            // Screen y grows downward, so the top edge (_pixelMinY) comes from the view maximum
            // and the bottom edge from the view minimum.
            _pixelMinY = (int)Math.Round(
                m_ChartArea.AxisY.ValueToPixelPosition(
                    m_ChartArea.AxisY.ScaleView.ViewMaximum));
            _pixelMaxY = (int)Math.Round(
                m_ChartArea.AxisY.ValueToPixelPosition(
                    m_ChartArea.AxisY.ScaleView.ViewMinimum));
        }

        // Makes sure that a mouse coordinate is within the plot.
        private Point ClipToChartArea(Point current)
        {
            if (WavelengthCalibration_Chart == null || m_ChartArea == null)
            {
                return current;
            }

            int xMin = (int)(m_ChartArea.AxisY.ValueToPixelPosition(
                                 m_ChartArea.AxisY.Minimum) + 0.5);
            int xMax = (int)(m_ChartArea.AxisY.ValueToPixelPosition(
                                 m_ChartArea.AxisY.Maximum) + 0.5);
            int yMin = (int)(m_ChartArea.AxisY.ValueToPixelPosition(
                                 m_ChartArea.AxisY.Maximum) + 0.5);
            int yMax = (int)(m_ChartArea.AxisY.ValueToPixelPosition(
                                 m_ChartArea.AxisY.Minimum) + 0.5);

            int x = TypeDataScale.ClampExt(current.X, xMin, xMax);
            int y = TypeDataScale.ClampExt(current.Y, yMin, yMax);
            return new Point(x, y);
        }

        // Clamp a value to the range [min, max].
        private bool ClampRange<T>(T current, T min, T max, out T clamped) where T:IComparable<T>
        {
            if (min.CompareTo(max) >= 0)
            {
                clamped = current;
                return false;
            }

            if (current.CompareTo(min) < 0)
            {
                clamped = min;
                return false;
            }

            if (current.CompareTo(max) > 0)
            {
                clamped = max;
                return false;
            }

            clamped = current;
            return true;
        }

        #region WinForm action

        private void Chart_Paint(object sender, PaintEventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() =>
            {
                Chart_Paint_Handler(e.Graphics);
            }), false);
        }

        /// <summary>
        /// Each button handler below passes its work to CarefulDispatcherInvoke and does nothing
        /// else.
        /// </summary>
        private void Refresh_Button_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { RefreshChart(); }), false);
        }

        private void numericUpDownPixel_ValueChanged(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { CheckAddUpdateButtonStatus(); }), false);
        }

        private void numericUpDownWavelength_ValueChanged(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { CheckAddUpdateButtonStatus(); }), false);
        }

        private void Add_Update_Button_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { Add_Update_Button_Handler(); }), false);
        }

        private void Load_Button_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { Load_Button_Handler(); }), false);
        }

        private void Save_Button_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { Save_Button_Handler(); }), false);
        }

        private void Remove_Button_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { Remove_Button_Handler(); }), false);
        }
        #endregion WinForm action

        private void buttonFactory_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() => { Factory_Button_Handler(); }), false);
        }

        private void buttonCustom_Click(object sender, EventArgs e)
        {
            // "Set current Custom" runs the same handler as Save, so it pushes the current table
            // to the device.
            CarefulDispatcherInvoke(new Action(() => { Save_Button_Handler(); }), false);
        }

        /// <summary>
        /// Shows Update, always enabled, when the pixel is already in the table. Otherwise it shows
        /// Add, disabled once the table holds MaximumNumberOfCalibrationPoints. Any exception is
        /// swallowed and leaves the button unchanged.
        /// </summary>
        public void CheckAddUpdateButtonStatus()
        {
            try
            {
                int pixelValue = (int)numericUpDownPixel.Value;
                if (FindAtPixelInList(pixelValue) >= 0)
                {
                    Add_Update_Button.Text = @"Update";
                    Add_Update_Button.Enabled = true;
                }
                else
                {
                    Add_Update_Button.Text = @"Add";
                    if (m_PixelWavelengthData.Count >= MaximumNumberOfCalibrationPoints)
                    {
                        Add_Update_Button.Enabled = false;
                    }
                    else
                    {
                        Add_Update_Button.Enabled = true;
                    }
                }
            }
            catch { }
        }

        public void CheckSaveButtonStatus()
        {
            // Save needs a point count from the minimum to the maximum inclusive, 5 to 12 by
            // default, and a real connected device.
            if ((m_PixelWavelengthData.Count < MinimumNumberOfCalibrationPoints) ||
                (m_PixelWavelengthData.Count > MaximumNumberOfCalibrationPoints))
            {
                Save_Button.Enabled = false;
            }
            else
            {
                Save_Button.Enabled = _device != null && !_device.IsVirtual;
            }
        }

        public void CheckRemoveButtonStatus()
        {
            Remove_Button.Enabled = m_PixelWavelengthData.Count > 0;
        }

        /// <summary>
        /// Linear search that returns the index of the first entry with this pixel, or -1.
        /// </summary>
        private int FindAtPixelInList(int pixelValue)
        {
            for (int i = 0; i < m_PixelWavelengthData.Count; i++)
            {
                if (m_PixelWavelengthData[i].Pixel == pixelValue)
                {
                    return i;
                }
            }
            return -1;
        }

        private void Load_Button_Handler()
        {
            // When loading fails or is declined, the table and button states stay as they were.
            if ( !ReloadPeaks(true) )
            {
                return;
            }
            
            // Check status.
            CheckAddUpdateButtonStatus();
            CheckSaveButtonStatus();
            CheckRemoveButtonStatus();
        }

        private void Save_Button_Handler()
        {
            if (_device == null)
            {
                return;
            }

            // Save stays disabled during the push and is then enabled again for real devices.
            // RefreshChart then redraws with whatever dispersion the device now reports.
            Save_Button.Enabled = false;

            // Set wavelength calibration peaks in the instrument
            string message;
            bool success = PushPeaks(out message);

            Save_Button.Enabled = _device != null && !_device.IsVirtual; ;
            RefreshChart();

            // A success dialog appears only when the device returned a message, while a failure
            // always shows one, even with an empty message.
            if (success)
            {
                if(!string.IsNullOrEmpty(message))
                {
                    ForkFTSMessageBox.StandardNotificationDialog(message,
                        "Save Calibration Points.", false);
                }
            }
            else
            {
                ForkFTSMessageBox.StandardNotificationDialog(message,
                    "Cannot save calibration points.", false);
            }
        }

        private void Factory_Button_Handler()
        {
            if(_device == null)
            {
                return;
            }

            string message;
            // The return value is not checked. The chart is refreshed and any non-empty message is
            // shown either way.
            _device.SetFactoryDispersionCorrection(out message);
            RefreshChart();

            if(!string.IsNullOrEmpty(message))
            {
                ForkFTSMessageBox.StandardNotificationDialog(message,
                    "Switch to Factory Dispersion Correction.", false);
            }
        }

        // Handle Add or Update button being pressed.
        private void Add_Update_Button_Handler()
        {
            // Clamps the pixel to 0 to NUM_PIXELS - 1 and writes it back to the input. Before the
            // first refresh NUM_PIXELS is 0, so the range is empty and ClampRange returns the
            // pixel unchanged.
            int pixelValue = (int)numericUpDownPixel.Value;
            int pixelValueClamped = pixelValue;
            ClampRange(pixelValue, 0, NUM_PIXELS - 1, out pixelValueClamped);
            numericUpDownPixel.Value = pixelValueClamped;

            double wavelengthValue = (double)numericUpDownWavelength.Value;
            // Negative wavelengths become 0 before they are stored and shown.
            if (wavelengthValue < 0)
            {
                wavelengthValue = 0;
            }
            numericUpDownWavelength.Value = (decimal)wavelengthValue;

            int index = FindAtPixelInList(pixelValueClamped);
            // An existing pixel has its wavelength changed in place and returns early, skipping
            // the re-sort and the button checks.
            if (index >= 0)
            {
                m_PixelWavelengthData[index].Wavelength = wavelengthValue;
                return;
            }

            PixelWavelengthData newData = new PixelWavelengthData(pixelValueClamped, wavelengthValue);
            m_PixelWavelengthData.Add(newData);

            // Rebuilds the table in ascending pixel order. The dictionary keys cannot clash
            // because the pixel was checked above. For example, pixels 100 and 900 plus a new 500
            // become 100, 500, 900.
            var sortedPwldata = m_PixelWavelengthData.ToDictionary(
                pwlData => pwlData.Pixel,
                pwlData => pwlData.Wavelength).OrderBy(pair => pair.Key).ToList();

            m_PixelWavelengthData.Clear();
            foreach (KeyValuePair<int, double> pair in sortedPwldata)
            {
                PixelWavelengthData data = new PixelWavelengthData(pair.Key, pair.Value);
                m_PixelWavelengthData.Add(data);
            }

            CheckAddUpdateButtonStatus();
            CheckSaveButtonStatus();
            CheckRemoveButtonStatus();
        }

        // Handle Remove button being pressed.
        private void Remove_Button_Handler()
        {
            // Grid row indexes match list indexes because the grid is bound, read-only, and has no
            // new-row placeholder.
            if (CalPoints_DataGridView.SelectedRows.Count > 0)
            {
                int selectedIndex = CalPoints_DataGridView.SelectedRows[0].Index;
                m_PixelWavelengthData.RemoveAt(selectedIndex);

                // Check row positions
                int tableRows = CalPoints_DataGridView.Rows.Count;
                // Removing the last row moves the selection to the new last row. For example, with
                // 5 rows, removing index 4 leaves 4 rows, so row 3 is selected.
                if (selectedIndex == tableRows && selectedIndex > 0)
                {
                    CalPoints_DataGridView.Rows[tableRows - 1].Selected = true;
                }

                // Check status
                CheckAddUpdateButtonStatus();
                CheckSaveButtonStatus();
                CheckRemoveButtonStatus();
            }
        }
        #region WinForm action

        /// <summary>
        /// Tracking pauses while a mouse button is held during a drag selection, and while the
        /// crosshair is frozen. Otherwise Invalidate triggers Chart_Paint, which redraws the
        /// crosshair.
        /// </summary>
        private void WavelengthCalibration_Chart_MouseMove(object sender, MouseEventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() =>
            {
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    return;
                }

                if (_freezeCrosshair)
                {
                    return;
                }

                UpdateMouseTrack(e.X, e.Y);
                // Draw crosshair
                WavelengthCalibration_Chart.Invalidate();
            }), false);
        }

        private void ZoomReset_Button_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() =>
            {
                // Toggling _logScale needs a full refresh, because GetAmplitudeData returns
                // different values for each scale and ResetZoom sets different Y ranges.
                _logScale = !_logScale;
                RefreshChart();
            }), false);
        }

        /// <summary>
        /// Respond to left and right clicks on the chart.
        /// </summary>
        public void WavelengthCalibration_Chart_MouseDown(object sender, MouseEventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() =>
            {
                // Left button marks zoom mode in the labels and hides the crosshair, and the
                // chart's own cursor selection does the zooming.
                if (e.Button == MouseButtons.Left)
                {
                    m_ChartArea.CursorX.IsUserSelectionEnabled = true;
                    m_ChartArea.CursorY.IsUserSelectionEnabled = true;
                    // start zoom
                    _isZooming = true;
                    LeftMouseZoom_Label.Text = @"X-Scale: Zoomed in";
                    Refresh_Button.Text = @"Refresh, Zoom out";

                    UpdateMouseTrack(0, 0);
                }

                // Right button toggles whether mouse moves update the crosshair.
                if (e.Button == MouseButtons.Right)
                {
                    _freezeCrosshair = !_freezeCrosshair;
                }
            }), false);
        }

        public void WavelengthCalibration_Chart_MouseUp(object sender, MouseEventArgs e)
        {
        }

        private void CalPoints_DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() =>
            {
                CellClick();
            }), false);
        }

        private void CalPoints_DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            CarefulDispatcherInvoke(new Action(() =>
            {
                CellClick();
            }), false);
        }
        #endregion WinForm action

        /// <summary>
        /// Moves the crosshair to the selected table row's pixel and keeps the current y. It passes
        /// withText false so the inputs show the stored wavelength instead of the dispersion value.
        /// If no y has been tracked yet, the position is rejected as outside the plot and no
        /// crosshair is drawn.
        /// </summary>
        private void CellClick()
        {
            if (CalPoints_DataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            int selectedIndex = CalPoints_DataGridView.SelectedRows[0].Index;
            int pixelValue = m_PixelWavelengthData[selectedIndex].Pixel;
            int mouseX = (int)Math.Round(
                m_ChartArea.AxisX.ValueToPixelPosition(pixelValue));
            UpdateMouseTrack(mouseX, _currentMouseY, false);
            WavelengthCalibration_Chart.Invalidate();

            // Populate values in the add/delete controls
            numericUpDownPixel.Value = pixelValue;
            numericUpDownWavelength.Value = (decimal)m_PixelWavelengthData[selectedIndex].Wavelength;

            // Remember the selected datapoint.
            double valDbl = Convert.ToDouble(m_PixelWavelengthData[selectedIndex].Pixel);
            // Clamps the selected pixel to 0 to NUM_PIXELS - 1 before it indexes m_pAmplitudeData.
            PointOnDataseries_X = Math.Max(0,
                Math.Min(valDbl, NUM_PIXELS - 1));
            if (m_pAmplitudeData != null)
            {
                PointOnDataseries_Y = Convert.ToDouble(m_pAmplitudeData[Convert.ToInt32(PointOnDataseries_X)]);
            }

            // Check status of Add/Update button
            CheckAddUpdateButtonStatus();
        }

        // Set proper interval for chart axis.
        public static void CalculateInterval(Axis axis, int intervalNumber)
        {
            try
            {
                // Zero divisions would mean dividing by zero in the raw step.
                if (intervalNumber == 0)
                {
                    return;
                }

                //Boundaries of series
                double min = axis.ScaleView.ViewMinimum;
                double max = axis.ScaleView.ViewMaximum;
                double rawDelta =
                    Math.Log10((max - min) / (double)intervalNumber)
                    + EXPONENT_SHIFTER;
                // Round interval delta along exponents.
                double roundedExpDelta = Math.Truncate(rawDelta);
                // Round interval delta along mantissas (1,2 or 5)
                double roundedDelta = Math.Pow(10, rawDelta - roundedExpDelta);
                int exponent = (int)(roundedExpDelta - EXPONENT_SHIFTER);
                double scale = Math.Pow(10, exponent);
                // Each threshold is the geometric mean of two neighbouring mantissas (about 1.414,
                // 3.162, 7.071), so the nearest of 1, 2, 5 or 10 is picked on a log scale. The
                // comparison uses roundedDelta, which holds the mantissa of the raw step, a value
                // from 1 up to 10.
                if (roundedDelta < INTERVAL_1_2_THRESHOLD)
                {
                    roundedDelta = INTERVAL_1 * scale;
                }
                else if (roundedDelta < INTERVAL_2_5_THRESHOLD)
                {
                    roundedDelta = INTERVAL_2 * scale;
                }
                else if (roundedDelta < INTERVAL_5_10_THRESHOLD)
                {
                    roundedDelta = INTERVAL_5 * scale;
                }
                else
                {
                    roundedDelta = INTERVAL_10 * scale;
                }

                // Round interval offset according to delta.
                double intervalOffset;
                // The offset moves the first gridline to a multiple of the step. For example, with
                // a minimum of 30 and a step of 200 the remainder is 30, so the offset is 170 and
                // the first line is at 200.
                double remainder = Math.IEEERemainder(min, roundedDelta);
                if (remainder != 0)
                {
                    intervalOffset = roundedDelta - remainder;
                    if (min < 0 && intervalOffset > roundedDelta)
                    {
                        intervalOffset -= roundedDelta;
                    }
                }
                else
                {
                    intervalOffset = 0;
                }

                axis.IntervalOffset = intervalOffset;
                axis.Interval = roundedDelta;
            }
            catch { }
        }

        #region Designer Code

        private IContainer components;

        /// <summary>
        /// Disposes the components container when disposing, then lets the base class release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the chart, the grid and the three groups of controls. The pixel input allows up
        /// to 4096 and the wavelength input allows up to 2000 with three decimals. The grid is
        /// read-only with single full-row selection, which Remove_Button_Handler and CellClick rely
        /// on.
        /// </summary>
        private void InitializeComponent()
        {
            this.WavelengthCalibration_Chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.Refresh_Button = new System.Windows.Forms.Button();
            this.Save_Button = new System.Windows.Forms.Button();
            this.ZoomReset_Button = new System.Windows.Forms.Button();
            this.CalPoints_DataGridView = new System.Windows.Forms.DataGridView();
            this.EditCalPoints_GroupBox = new System.Windows.Forms.GroupBox();
            this.numericUpDownWavelength = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPixel = new System.Windows.Forms.NumericUpDown();
            this.Remove_Button = new System.Windows.Forms.Button();
            this.Add_Update_Button = new System.Windows.Forms.Button();
            this.Wavelength_Label = new System.Windows.Forms.Label();
            this.Load_Button = new System.Windows.Forms.Button();
            this.Pixel_Label = new System.Windows.Forms.Label();
            this.LeftMouseZoom_Label = new System.Windows.Forms.Label();
            this.ScaleSwitch_Label = new System.Windows.Forms.Label();
            this.Status_Label = new System.Windows.Forms.Label();
            this.buttonFactory = new System.Windows.Forms.Button();
            this.buttonCustom = new System.Windows.Forms.Button();
            this.groupBoxActiveSettings = new System.Windows.Forms.GroupBox();
            this.groupBoxMouse = new System.Windows.Forms.GroupBox();
            this.labelHowTo1 = new System.Windows.Forms.Label();
            this.labelHowTo2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelHowTo6 = new System.Windows.Forms.Label();
            this.labelHowTo5 = new System.Windows.Forms.Label();
            this.labelHowTo4 = new System.Windows.Forms.Label();
            this.labelHowTo3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.WavelengthCalibration_Chart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CalPoints_DataGridView)).BeginInit();
            this.EditCalPoints_GroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWavelength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPixel)).BeginInit();
            this.groupBoxActiveSettings.SuspendLayout();
            this.groupBoxMouse.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // WavelengthCalibration_Chart
            // 
            this.WavelengthCalibration_Chart.Location = new System.Drawing.Point(6, 0);
            this.WavelengthCalibration_Chart.Name = "WavelengthCalibration_Chart";
            this.WavelengthCalibration_Chart.Size = new System.Drawing.Size(618, 190);
            this.WavelengthCalibration_Chart.TabIndex = 18;
            this.WavelengthCalibration_Chart.Text = "Calibration Spectrum";
            // 
            // Refresh_Button
            // 
            this.Refresh_Button.Location = new System.Drawing.Point(5, 33);
            this.Refresh_Button.Name = "Refresh_Button";
            this.Refresh_Button.Size = new System.Drawing.Size(110, 23);
            this.Refresh_Button.TabIndex = 1;
            this.Refresh_Button.Text = "Refresh Chart";
            this.Refresh_Button.UseVisualStyleBackColor = true;
            this.Refresh_Button.Click += new System.EventHandler(this.Refresh_Button_Click);
            // 
            // Save_Button
            // 
            this.Save_Button.Location = new System.Drawing.Point(84, 90);
            this.Save_Button.Name = "Save_Button";
            this.Save_Button.Size = new System.Drawing.Size(70, 23);
            this.Save_Button.TabIndex = 3;
            this.Save_Button.Text = "Save";
            this.Save_Button.UseVisualStyleBackColor = true;
            this.Save_Button.Click += new System.EventHandler(this.Save_Button_Click);
            // 
            // ZoomReset_Button
            // 
            this.ZoomReset_Button.Location = new System.Drawing.Point(124, 33);
            this.ZoomReset_Button.Name = "ZoomReset_Button";
            this.ZoomReset_Button.Size = new System.Drawing.Size(110, 23);
            this.ZoomReset_Button.TabIndex = 4;
            this.ZoomReset_Button.Text = "Switch Y-Axis Scale";
            this.ZoomReset_Button.UseVisualStyleBackColor = true;
            this.ZoomReset_Button.Click += new System.EventHandler(this.ZoomReset_Button_Click);
            // 
            // CalPoints_DataGridView
            // 
            this.CalPoints_DataGridView.AllowUserToAddRows = false;
            this.CalPoints_DataGridView.AllowUserToOrderColumns = true;
            this.CalPoints_DataGridView.AllowUserToResizeColumns = false;
            this.CalPoints_DataGridView.AllowUserToResizeRows = false;
            this.CalPoints_DataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.CalPoints_DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.CalPoints_DataGridView.Location = new System.Drawing.Point(5, 198);
            this.CalPoints_DataGridView.Margin = new System.Windows.Forms.Padding(0);
            this.CalPoints_DataGridView.MultiSelect = false;
            this.CalPoints_DataGridView.Name = "CalPoints_DataGridView";
            this.CalPoints_DataGridView.ReadOnly = true;
            this.CalPoints_DataGridView.RowHeadersVisible = false;
            this.CalPoints_DataGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.CalPoints_DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.CalPoints_DataGridView.Size = new System.Drawing.Size(120, 120);
            this.CalPoints_DataGridView.TabIndex = 5;
            this.CalPoints_DataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.CalPoints_DataGridView_CellMouseClick);
            // 
            // EditCalPoints_GroupBox
            // 
            this.EditCalPoints_GroupBox.Controls.Add(this.numericUpDownWavelength);
            this.EditCalPoints_GroupBox.Controls.Add(this.numericUpDownPixel);
            this.EditCalPoints_GroupBox.Controls.Add(this.Remove_Button);
            this.EditCalPoints_GroupBox.Controls.Add(this.Add_Update_Button);
            this.EditCalPoints_GroupBox.Controls.Add(this.Wavelength_Label);
            this.EditCalPoints_GroupBox.Controls.Add(this.Load_Button);
            this.EditCalPoints_GroupBox.Controls.Add(this.Pixel_Label);
            this.EditCalPoints_GroupBox.Controls.Add(this.Save_Button);
            this.EditCalPoints_GroupBox.Location = new System.Drawing.Point(130, 198);
            this.EditCalPoints_GroupBox.Name = "EditCalPoints_GroupBox";
            this.EditCalPoints_GroupBox.Size = new System.Drawing.Size(160, 120);
            this.EditCalPoints_GroupBox.TabIndex = 6;
            this.EditCalPoints_GroupBox.TabStop = false;
            this.EditCalPoints_GroupBox.Text = "Edit Calibration Peaks";
            // 
            // numericUpDownWavelength
            // 
            this.numericUpDownWavelength.DecimalPlaces = 3;
            this.numericUpDownWavelength.Location = new System.Drawing.Point(84, 33);
            this.numericUpDownWavelength.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.numericUpDownWavelength.Name = "numericUpDownWavelength";
            this.numericUpDownWavelength.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownWavelength.TabIndex = 15;
            this.numericUpDownWavelength.ThousandsSeparator = true;
            this.numericUpDownWavelength.ValueChanged += new System.EventHandler(this.numericUpDownWavelength_ValueChanged);
            // 
            // numericUpDownPixel
            // 
            this.numericUpDownPixel.Location = new System.Drawing.Point(5, 33);
            this.numericUpDownPixel.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.numericUpDownPixel.Name = "numericUpDownPixel";
            this.numericUpDownPixel.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownPixel.TabIndex = 14;
            this.numericUpDownPixel.ThousandsSeparator = true;
            this.numericUpDownPixel.ValueChanged += new System.EventHandler(this.numericUpDownPixel_ValueChanged);
            // 
            // Remove_Button
            // 
            this.Remove_Button.Location = new System.Drawing.Point(84, 60);
            this.Remove_Button.Name = "Remove_Button";
            this.Remove_Button.Size = new System.Drawing.Size(70, 23);
            this.Remove_Button.TabIndex = 13;
            this.Remove_Button.Text = "Remove";
            this.Remove_Button.UseVisualStyleBackColor = true;
            this.Remove_Button.Click += new System.EventHandler(this.Remove_Button_Click);
            // 
            // Add_Update_Button
            // 
            this.Add_Update_Button.Location = new System.Drawing.Point(5, 60);
            this.Add_Update_Button.Name = "Add_Update_Button";
            this.Add_Update_Button.Size = new System.Drawing.Size(70, 23);
            this.Add_Update_Button.TabIndex = 12;
            this.Add_Update_Button.Text = "Apply";
            this.Add_Update_Button.UseVisualStyleBackColor = true;
            this.Add_Update_Button.Click += new System.EventHandler(this.Add_Update_Button_Click);
            // 
            // Wavelength_Label
            // 
            this.Wavelength_Label.AutoSize = true;
            this.Wavelength_Label.Location = new System.Drawing.Point(84, 18);
            this.Wavelength_Label.Name = "Wavelength_Label";
            this.Wavelength_Label.Size = new System.Drawing.Size(65, 13);
            this.Wavelength_Label.TabIndex = 10;
            this.Wavelength_Label.Text = "WaveL., nm";
            // 
            // Load_Button
            // 
            this.Load_Button.Location = new System.Drawing.Point(6, 90);
            this.Load_Button.Name = "Load_Button";
            this.Load_Button.Size = new System.Drawing.Size(70, 23);
            this.Load_Button.TabIndex = 9;
            this.Load_Button.Text = "Load";
            this.Load_Button.UseVisualStyleBackColor = true;
            this.Load_Button.Click += new System.EventHandler(this.Load_Button_Click);
            // 
            // Pixel_Label
            // 
            this.Pixel_Label.AutoSize = true;
            this.Pixel_Label.Location = new System.Drawing.Point(5, 18);
            this.Pixel_Label.Name = "Pixel_Label";
            this.Pixel_Label.Size = new System.Drawing.Size(29, 13);
            this.Pixel_Label.TabIndex = 8;
            this.Pixel_Label.Text = "Pixel";
            // 
            // LeftMouseZoom_Label
            // 
            this.LeftMouseZoom_Label.AutoSize = true;
            this.LeftMouseZoom_Label.Location = new System.Drawing.Point(6, 18);
            this.LeftMouseZoom_Label.Name = "LeftMouseZoom_Label";
            this.LeftMouseZoom_Label.Size = new System.Drawing.Size(94, 13);
            this.LeftMouseZoom_Label.TabIndex = 8;
            this.LeftMouseZoom_Label.Text = "X-Scale: No Zoom";
            // 
            // ScaleSwitch_Label
            // 
            this.ScaleSwitch_Label.AutoSize = true;
            this.ScaleSwitch_Label.Location = new System.Drawing.Point(130, 18);
            this.ScaleSwitch_Label.Margin = new System.Windows.Forms.Padding(0);
            this.ScaleSwitch_Label.Name = "ScaleSwitch_Label";
            this.ScaleSwitch_Label.Size = new System.Drawing.Size(79, 13);
            this.ScaleSwitch_Label.TabIndex = 11;
            this.ScaleSwitch_Label.Text = "Y-Scale: Linear";
            // 
            // Status_Label
            // 
            this.Status_Label.AutoSize = true;
            this.Status_Label.Location = new System.Drawing.Point(3, 290);
            this.Status_Label.Name = "Status_Label";
            this.Status_Label.Size = new System.Drawing.Size(0, 13);
            this.Status_Label.TabIndex = 12;
            // 
            // buttonFactory
            // 
            this.buttonFactory.Location = new System.Drawing.Point(5, 18);
            this.buttonFactory.Name = "buttonFactory";
            this.buttonFactory.Size = new System.Drawing.Size(110, 23);
            this.buttonFactory.TabIndex = 14;
            this.buttonFactory.Text = "Reset to Factory";
            this.buttonFactory.UseVisualStyleBackColor = true;
            this.buttonFactory.Click += new System.EventHandler(this.buttonFactory_Click);
            // 
            // buttonCustom
            // 
            this.buttonCustom.Enabled = false;
            this.buttonCustom.Location = new System.Drawing.Point(124, 18);
            this.buttonCustom.Name = "buttonCustom";
            this.buttonCustom.Size = new System.Drawing.Size(110, 23);
            this.buttonCustom.TabIndex = 15;
            this.buttonCustom.Text = "Set current Custom";
            this.buttonCustom.UseVisualStyleBackColor = true;
            this.buttonCustom.Click += new System.EventHandler(this.buttonCustom_Click);
            // 
            // groupBoxActiveSettings
            // 
            this.groupBoxActiveSettings.Controls.Add(this.buttonCustom);
            this.groupBoxActiveSettings.Controls.Add(this.buttonFactory);
            this.groupBoxActiveSettings.Location = new System.Drawing.Point(296, 270);
            this.groupBoxActiveSettings.Name = "groupBoxActiveSettings";
            this.groupBoxActiveSettings.Size = new System.Drawing.Size(240, 48);
            this.groupBoxActiveSettings.TabIndex = 16;
            this.groupBoxActiveSettings.TabStop = false;
            this.groupBoxActiveSettings.Text = "Active Dispersion Correction";
            // 
            // groupBoxMouse
            // 
            this.groupBoxMouse.Controls.Add(this.LeftMouseZoom_Label);
            this.groupBoxMouse.Controls.Add(this.ZoomReset_Button);
            this.groupBoxMouse.Controls.Add(this.ScaleSwitch_Label);
            this.groupBoxMouse.Controls.Add(this.Refresh_Button);
            this.groupBoxMouse.Location = new System.Drawing.Point(296, 198);
            this.groupBoxMouse.Name = "groupBoxMouse";
            this.groupBoxMouse.Size = new System.Drawing.Size(240, 64);
            this.groupBoxMouse.TabIndex = 17;
            this.groupBoxMouse.TabStop = false;
            this.groupBoxMouse.Text = "Zoom by X-Axis and Scale by Y-Axis";
            // 
            // labelHowTo1
            // 
            this.labelHowTo1.AutoSize = true;
            this.labelHowTo1.Location = new System.Drawing.Point(5, 18);
            this.labelHowTo1.Margin = new System.Windows.Forms.Padding(0);
            this.labelHowTo1.Name = "labelHowTo1";
            this.labelHowTo1.Size = new System.Drawing.Size(62, 13);
            this.labelHowTo1.TabIndex = 19;
            this.labelHowTo1.Text = "Left Button:";
            // 
            // labelHowTo2
            // 
            this.labelHowTo2.AutoSize = true;
            this.labelHowTo2.Location = new System.Drawing.Point(5, 33);
            this.labelHowTo2.Margin = new System.Windows.Forms.Padding(0);
            this.labelHowTo2.Name = "labelHowTo2";
            this.labelHowTo2.Size = new System.Drawing.Size(68, 13);
            this.labelHowTo2.TabIndex = 20;
            this.labelHowTo2.Text = "To zoom into";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.labelHowTo6);
            this.groupBox2.Controls.Add(this.labelHowTo5);
            this.groupBox2.Controls.Add(this.labelHowTo4);
            this.groupBox2.Controls.Add(this.labelHowTo3);
            this.groupBox2.Controls.Add(this.labelHowTo1);
            this.groupBox2.Controls.Add(this.labelHowTo2);
            this.groupBox2.Location = new System.Drawing.Point(542, 198);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(82, 120);
            this.groupBox2.TabIndex = 21;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Mouse Help";
            // 
            // labelHowTo6
            // 
            this.labelHowTo6.AutoSize = true;
            this.labelHowTo6.Location = new System.Drawing.Point(5, 46);
            this.labelHowTo6.Margin = new System.Windows.Forms.Padding(0);
            this.labelHowTo6.Name = "labelHowTo6";
            this.labelHowTo6.Size = new System.Drawing.Size(71, 13);
            this.labelHowTo6.TabIndex = 24;
            this.labelHowTo6.Text = "selected area";
            // 
            // labelHowTo5
            // 
            this.labelHowTo5.AutoSize = true;
            this.labelHowTo5.Location = new System.Drawing.Point(5, 98);
            this.labelHowTo5.Margin = new System.Windows.Forms.Padding(0);
            this.labelHowTo5.Name = "labelHowTo5";
            this.labelHowTo5.Size = new System.Drawing.Size(50, 13);
            this.labelHowTo5.TabIndex = 23;
            this.labelHowTo5.Text = "Crosshair";
            // 
            // labelHowTo4
            // 
            this.labelHowTo4.AutoSize = true;
            this.labelHowTo4.Location = new System.Drawing.Point(5, 85);
            this.labelHowTo4.Margin = new System.Windows.Forms.Padding(0);
            this.labelHowTo4.Name = "labelHowTo4";
            this.labelHowTo4.Size = new System.Drawing.Size(70, 13);
            this.labelHowTo4.TabIndex = 22;
            this.labelHowTo4.Text = "Fix / Release";
            // 
            // labelHowTo3
            // 
            this.labelHowTo3.AutoSize = true;
            this.labelHowTo3.Location = new System.Drawing.Point(7, 68);
            this.labelHowTo3.Margin = new System.Windows.Forms.Padding(0);
            this.labelHowTo3.Name = "labelHowTo3";
            this.labelHowTo3.Size = new System.Drawing.Size(69, 13);
            this.labelHowTo3.TabIndex = 21;
            this.labelHowTo3.Text = "Right Button:";
            // 
            // WavelengthCalibrationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.WavelengthCalibration_Chart);
            this.Controls.Add(this.groupBoxMouse);
            this.Controls.Add(this.groupBoxActiveSettings);
            this.Controls.Add(this.Status_Label);
            this.Controls.Add(this.EditCalPoints_GroupBox);
            this.Controls.Add(this.CalPoints_DataGridView);
            this.DoubleBuffered = true;
            this.Name = "WavelengthCalibrationControl";
            this.Size = new System.Drawing.Size(627, 318);
            ((System.ComponentModel.ISupportInitialize)(this.WavelengthCalibration_Chart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CalPoints_DataGridView)).EndInit();
            this.EditCalPoints_GroupBox.ResumeLayout(false);
            this.EditCalPoints_GroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWavelength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPixel)).EndInit();
            this.groupBoxActiveSettings.ResumeLayout(false);
            this.groupBoxMouse.ResumeLayout(false);
            this.groupBoxMouse.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Button Refresh_Button;
        private Button Save_Button;
        private Button ZoomReset_Button;
        private DataGridView CalPoints_DataGridView;
        private GroupBox EditCalPoints_GroupBox;
        private Button Remove_Button;
        private Button Add_Update_Button;
        private Label Wavelength_Label;
        private Label Pixel_Label;
        private Label LeftMouseZoom_Label;
        private Button Load_Button;
        private Label ScaleSwitch_Label;
        private Label Status_Label;
        private Button buttonFactory;
        private Button buttonCustom;
        private GroupBox groupBoxActiveSettings;
        private GroupBox groupBoxMouse;
        private Chart WavelengthCalibration_Chart;
        private Label labelHowTo1;
        private Label labelHowTo2;
        private GroupBox groupBox2;
        private Label labelHowTo5;
        private Label labelHowTo4;
        private Label labelHowTo3;
        private Label labelHowTo6;
        /// <summary>
        /// Both inputs are written by the user, by UpdateMouseTrack and by CellClick, and every
        /// change re-runs CheckAddUpdateButtonStatus.
        /// </summary>
        private NumericUpDown numericUpDownPixel;
        private NumericUpDown numericUpDownWavelength;
        #endregion Designer Code
    }
}
