/*
 * Shows the spectrometer's amplitude correction curve as a zoomable line chart with a mouse
 * crosshair, and lets the user turn the correction on or off, export the active curve, upload a
 * custom one or switch back to the factory curve. UpdateData reads the device state and calls
 * RefreshChart, which copies the wavelengths and coefficients into the fields that the mouse
 * readout and FindClosestIndex later use. Mouse moves store the pointer position and invalidate
 * the chart, and the Paint handler then recomputes the plot's pixel bounds before drawing the
 * crosshair. Device operations go through `_device` and are skipped while it is null.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Thorlabs.SpectraData;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using System.Windows.Forms.DataVisualization.Charting;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedClient.CompactSpectrograph.Data;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    public class AmplitudeCorrectionControl : SpectrometerCommonControl
    {
        #region Fields
        /// <summary>
        /// Wavelength for each index of the current curve, taken from SpectrometerCorrection in
        /// RefreshChart and searched by FindClosestIndex.
        /// </summary>
        private double[] _dispersion;
        private Series _seriesSpectrum;
        private readonly Pen _crosshairPen = new Pen(Color.Blue) { Width = 1 };
        private ChartArea m_ChartArea;
        private Axis _xAxis, _yAxis;
        /// <summary>
        /// Starts null so that the first RefreshChart can place this point at the middle index of
        /// the curve.
        /// </summary>
        private double? PointOnDataseries_X;
        private double? PointOnDataseries_Y;
        /// <summary>
        /// Number of points in the last curve loaded. It bounds the indexing into `_dispersion` and
        /// `m_pAmplitudeData`.
        /// </summary>
        private int NUM_PIXELS;
        /// <summary>
        /// Coefficients from the last refresh, read by index when the mouse readout is updated.
        /// </summary>
        private double[] m_pAmplitudeData;
        private double maxAmplitude = 1;
        private double minAmplitude;
        /// <summary>
        /// Pixel bounds of the visible plot area, refreshed on each paint. They limit where the
        /// mouse is tracked and where the crosshair lines end.
        /// </summary>
        private int _pixelMinX = 0;
        private int _pixelMaxX = 0;
        private int _pixelMinY = 0;
        private int _pixelMaxY = 0;
        /// <summary>
        /// A value of zero in either coordinate means no crosshair, because DrawCrosshair draws
        /// only when both are above zero.
        /// </summary>
        private int _currentMouseX = 0;
        private int _currentMouseY = 0;
        /// <summary>
        /// Toggled by a right click. While set, mouse moves leave the crosshair and readout where
        /// they are.
        /// </summary>
        private bool _freezeCrosshair = false;
        private bool _logScale = false;
        private bool _isZooming = false;
        /// <summary>
        /// Set for the length of an upload. It blocks a second upload, a download or a factory
        /// reset from starting meanwhile.
        /// </summary>
        private bool _busy = false;
        public const string SupportedExportFormats = "CSV dataset|*.csv" + "|" + "XML dataset|*.xml";

        private System.ComponentModel.IContainer components = null;
        private Button Refresh_Button;
        private GroupBox groupBoxPointer;
        private TextBox Wavelength_TextBox;
        private Label Wavelength_Label;
        private TextBox Pixel_TextBox;
        private Label Pixel_Label;
        private Label LeftMouseZoom_Label;
        private Label Status_Label;
        private GroupBox groupBoxMouse;
        private Chart WavelengthCalibration_Chart;
        private CheckBox checkBoxAmplitude;
        private GroupBox groupBoxCustom;
        private Button buttonFactory;
        private Button buttonUpload;
        private Button buttonDownload;
        #endregion

        /// <summary>
        /// The chart area and series are built after InitializeComponent, because InitializeChart
        /// adds them to the chart control it creates.
        /// </summary>
        public AmplitudeCorrectionControl()
        {
            InitializeComponent();
            this.CarefulDispatcherInvoke(() => { InitializeChart(); });
        }

        #region chart functions

        /// <summary>
        /// Builds the single chart area, its two axes and the red line series, then hooks the
        /// chart's paint and mouse events. RefreshChart, ResetZoom and the mouse handlers depend on
        /// `m_ChartArea` and `_seriesSpectrum` existing, so this must run before any data arrives.
        /// </summary>
        private void InitializeChart()
        {
            m_ChartArea = new ChartArea("ChartArea1");

            //Set up X axis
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
            _xAxis.LabelStyle.Format = "{0:#.#}";
            m_ChartArea.AxisX = _xAxis;

            //Set up Y axis
            _yAxis = new Axis(m_ChartArea, AxisName.Y)
            {
                Title = "Intensity"
            };
            _yAxis.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            _yAxis.ScaleView.Zoomable = true;
            _yAxis.ScaleView.MinSize = 0;
            _yAxis.ScrollBar.Enabled = false;
            _yAxis.Maximum = maxAmplitude;
            _yAxis.IntervalOffset = 0;
            _yAxis.IsMarginVisible = false;
            _yAxis.LabelStyle.Format = "{0:0.###}";
            m_ChartArea.AxisY = _yAxis;

            //Configure CrosshairL
            m_ChartArea.CursorX.IsUserSelectionEnabled = true;
            // Cursor selection snaps to steps of 2 on the X axis and 0.01 on the Y axis.
            m_ChartArea.CursorX.Interval = 2;
            m_ChartArea.CursorY.IsUserSelectionEnabled = true;
            m_ChartArea.CursorY.Interval = 0.01;
            // The plot takes 90% of the area's width, starting 10% from the left, and 90% of its
            // height. This leaves room for the Y axis labels and title.
            m_ChartArea.InnerPlotPosition = new ElementPosition(10, 0, 90, 90);
            m_ChartArea.AlignmentStyle = AreaAlignmentStyles.PlotPosition;


            //Config Chart
            WavelengthCalibration_Chart.ChartAreas.Add(m_ChartArea);

            _seriesSpectrum = new Series("_seriesSpectrum")
            {
                ChartArea = "ChartArea1",
                ChartType = SeriesChartType.Line,
                Color = System.Drawing.Color.Red
            };
            WavelengthCalibration_Chart.Series.Add(_seriesSpectrum);

            WavelengthCalibration_Chart.Paint += Chart_Paint;
            WavelengthCalibration_Chart.MouseMove += WavelengthCalibration_Chart_MouseMove;
            // The release handler is attached to MouseUp, so zoom and crosshair-freeze actions
            // happen when a button is let go.
            WavelengthCalibration_Chart.MouseUp += WavelengthCalibration_Chart_MouseDown;
        }

        /// <summary>
        /// Takes the device's active correction source and enable flag, and updates the checkbox,
        /// the factory button and the chart. The factory button is shown only while a custom curve
        /// is active, because reverting has no effect otherwise.
        /// </summary>
        public override void UpdateData()
        {
            base.UpdateData();

            if (_device == null)
                return;

            ParamSpace paramSpace = _device.GetActiveSourceAmplitudeCorrection();
            bool factory = paramSpace == ParamSpace.Factory;
            // For example, a Custom param space gives the label "Enable Custom Amplitude
            // Correction".
            string factoryToken = factory ? "Factory" : "Custom";

            this.CarefulDispatcherInvoke(() =>
            {
                checkBoxAmplitude.Checked = _device.ApplyAmplitudeCorrection;
                checkBoxAmplitude.Text = checkBoxAmplitude.Text = "Enable " + factoryToken + " Amplitude Correction";
                buttonFactory.Visible = !factory;
                RefreshChart();
            });
        }

        /// <summary>
        /// Writes the flag straight to the device. Called from the checkbox, so it also runs when
        /// UpdateData sets Checked and the value actually changes.
        /// </summary>
        public void SwitchAmplitudeCorrectionMode(bool apply)
        {
            if (_device == null)
                return;

            _device.ApplyAmplitudeCorrection = apply;
        }

        /// <summary>
        /// Reloads the series and the cached arrays from the device's correction curve, then resets
        /// the zoom to the full curve. It returns early, leaving the previous state, when there is
        /// no device or curve. If intensities are missing it returns after clearing the points.
        /// </summary>
        private void RefreshChart()
        {
            ISpectrumXY spectrumData = _device?.SpectrometerCorrection;
            if (spectrumData == null)
                return;

            _dispersion = spectrumData.Wavelength;
            _seriesSpectrum.Points.Clear();

            double[] yData = spectrumData.Intensity;
            if (yData == null)
                return;

            NUM_PIXELS = yData.Length;
            m_pAmplitudeData = null;
            m_pAmplitudeData = new double[NUM_PIXELS];

            // The loop indexes `_dispersion` with the intensity count, so the wavelength array
            // must be at least as long as the intensity array.
            for (uint i = 0; i < NUM_PIXELS; i++)
            {
                _seriesSpectrum.Points.AddXY(_dispersion[i], yData[i]);
                m_pAmplitudeData[i] = yData[i];
            }

            // The Y axis runs from 0 to the largest coefficient. For coefficients with a peak of
            // 1.8, for example, the unzoomed range is 0 to 1.8.
            maxAmplitude = yData.Max();
            minAmplitude = 0;
            if (!PointOnDataseries_X.HasValue)
            {
                PointOnDataseries_X = 0;
                // Integer division picks the middle index, e.g. 2048 points gives index 1024.
                PointOnDataseries_X = Convert.ToDouble(NUM_PIXELS / 2);
            }
            if (!PointOnDataseries_Y.HasValue)
            {
                PointOnDataseries_Y = 0;
            }
            // The Y point is re-read on every refresh, so it always follows the current curve at
            // the stored index.
            PointOnDataseries_Y = Convert.ToDouble(m_pAmplitudeData[Convert.ToInt32(PointOnDataseries_X)]);
            ResetZoom();
        }

        /// <summary>
        /// Axis limits are recomputed before drawing, so the crosshair is clipped to the current
        /// zoomed view rather than to a stale one.
        /// </summary>
        private void Chart_Paint_Handler(Graphics g)
        {
            UpdateAxisLimits();
            DrawCrosshair(g);
        }

        /// <summary>
        /// Restores the full wavelength span and the amplitude range, sets the axis title for the
        /// current scale mode and clears the crosshair. It needs a loaded `_dispersion`, so it is
        /// reached only after RefreshChart has succeeded.
        /// </summary>
        private void ResetZoom()
        {
            _isZooming = false;
            m_ChartArea.AxisX.Minimum = _dispersion[0];
            m_ChartArea.AxisX.Maximum = _dispersion[_dispersion.Length - 1];
            m_ChartArea.AxisY.Minimum = minAmplitude;
            // In log mode the Y range is fixed at 0 to 3 rather than the curve maximum.
            m_ChartArea.AxisY.Maximum = _logScale ? 3 : maxAmplitude;
            m_ChartArea.AxisY.Title = _logScale ? "Order of Magnitude vs Wavelength" : "Amplitude Correction Coefficients";
            LeftMouseZoom_Label.Text = _isZooming ? "X-Scale: Zoomed in" : "X-Scale: No Zoom";
            m_ChartArea.AxisX.ScaleView.Zoom(m_ChartArea.AxisX.Minimum, m_ChartArea.AxisX.Maximum);
            m_ChartArea.AxisY.ScaleView.Zoom(m_ChartArea.AxisY.Minimum, m_ChartArea.AxisY.Maximum);
            // Passing (0, 0) clears the stored mouse position, which hides the crosshair until the
            // next mouse move.
            this.UpdateMouseTrack(new Point(0, 0).X, new Point(0, 0).Y);
        }

        /// <summary>
        /// Draws a vertical and a horizontal line through the stored mouse point, spanning the plot
        /// bounds computed in UpdateAxisLimits.
        /// </summary>
        private void DrawCrosshair(Graphics pane)
        {
            if (_currentMouseX > 0 && _currentMouseY > 0)
            {
                pane.DrawLine(_crosshairPen, _currentMouseX, _pixelMinY, _currentMouseX, _pixelMaxY);
                pane.DrawLine(_crosshairPen, _pixelMinX, _currentMouseY, _pixelMaxX, _currentMouseY);
            }
        }

        /// <summary>
        /// Update the mouse tracking information
        /// </summary>
        /// <remarks>Input screen FormsSpace</remarks>
        private void UpdateMouseTrack(int mouseX, int mouseY, bool withText = true)
        {
            //disable updating when mouse is released
            if (mouseX == 0 && mouseY == 0)
            {
                _currentMouseX = mouseX;
                _currentMouseY = mouseY;
                return;
            }

            //ignore outside chart borders
            bool validPoint = mouseX >= _pixelMinX && mouseX <= _pixelMaxX && mouseY >= _pixelMinY && mouseY <= _pixelMaxY;
            if (!validPoint)
                return;

            _currentMouseX = mouseX;
            _currentMouseY = mouseY;

            if (!withText)
                return;

            // The X pixel is turned into a wavelength and rounded to a whole unit before the
            // lookup. For example, 532.4 becomes 532 and then goes to the nearest sampled
            // wavelength.
            double nWavelength = System.Math.Round(m_ChartArea.AxisX.PixelPositionToValue(mouseX));
            // Wavelengths below the first sample, or at or above the last, leave the readout boxes
            // unchanged.
            bool isIncorrectPoint = _dispersion == null || nWavelength < _dispersion[0] || nWavelength >= _dispersion[NUM_PIXELS - 1];
            if (isIncorrectPoint)
            {
                return;
            }
            int nIndex = FindClosestIndex(nWavelength);
            double dMousePositionXValue = _dispersion[nIndex];
            // The nearest sampled wavelength goes to the left box with three decimals, and that
            // sample's coefficient goes to the right box with five decimals. Both use invariant
            // culture, so the decimal separator is always a dot.
            Pixel_TextBox.Text = Convert.ToDouble(dMousePositionXValue).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
            double dMousePositionYValue = m_pAmplitudeData[nIndex];
            Wavelength_TextBox.Text = Convert.ToDouble(dMousePositionYValue).ToString("F5", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the visible axis range into pixel positions. On the Y axis the view maximum
        /// maps to the smaller pixel value, because screen Y grows downward.
        /// </summary>
        private void UpdateAxisLimits()
        {
            _pixelMinX = (int)System.Math.Round(m_ChartArea.AxisX.ValueToPixelPosition(m_ChartArea.AxisX.ScaleView.ViewMinimum));
            _pixelMaxX = (int)System.Math.Round(m_ChartArea.AxisX.ValueToPixelPosition(m_ChartArea.AxisX.ScaleView.ViewMaximum));
            _pixelMinY = (int)System.Math.Round(m_ChartArea.AxisY.ValueToPixelPosition(m_ChartArea.AxisY.ScaleView.ViewMaximum));
            _pixelMaxY = (int)System.Math.Round(m_ChartArea.AxisY.ValueToPixelPosition(m_ChartArea.AxisY.ScaleView.ViewMinimum));
        }

        /// <summary>
        /// Returns the index whose wavelength is nearest to `position`. Out-of-range inputs are
        /// clamped to the ends, and index 0 is returned when the data is missing or has fewer than
        /// two points. The binary search relies on `_dispersion` being in ascending order.
        /// </summary>
        public int FindClosestIndex(double position)
        {
            var dispersion = _dispersion;
            if (dispersion == null || dispersion.Length < NUM_PIXELS || NUM_PIXELS < 2) return 0;

            // Because anything below the second sample returns here, the search below always ends
            // with `left` of at least 1, so reading `left - 1` stays in range.
            if (position < dispersion[1])
            {
                return 0;
            }

            if (position > dispersion[NUM_PIXELS - 2])
            {
                return NUM_PIXELS - 1;
            }

            // Binary search to find the closest index
            int left = 0;
            int right = NUM_PIXELS - 1;
            // Narrows to the first index whose wavelength is not below `position`. For [400, 401,
            // 402, 403] and 401.6 the steps go mid 1 → left 2, then mid 2 → right 2, so the search
            // ends at 2.
            while (left < right)
            {
                int mid = left + (right - left) / 2;

                // If the current value is less than the target position, search in the right half
                if (dispersion[mid] < position)
                {
                    left = mid + 1;
                }
                // If the current value is greater than or equal to the target position, search
                // in the left half
                //  including the mid into account
                else
                {
                    right = mid;
                }
            }

            double currentDif = System.Math.Abs(dispersion[left] - position);
            double leftDif = System.Math.Abs(dispersion[left - 1] - position);
            // Compares the found sample with the one before it and keeps the nearer one. A tie
            // goes to the higher index. For 401.6, 402 is 0.4 away and 401 is 0.6 away, so the
            // result is 2.
            if (leftDif < currentDif)
            {
                return left - 1;
            }
            else
            {
                return left;
            }
        }

        #endregion chart functions

        #region Events

        /// <summary>
        /// Paint runs after every Invalidate issued by the mouse-move handler. This is what redraws
        /// the crosshair.
        /// </summary>
        private void Chart_Paint(object sender, PaintEventArgs e)
        {
            this.CarefulDispatcherInvoke(() =>
            {
                Chart_Paint_Handler(e.Graphics);
            });
        }

        /// <summary>
        /// Only resets the view to the cached curve. It does not reload data from the device.
        /// </summary>
        private void Refresh_Button_Click(object sender, EventArgs e)
        {
            this.CarefulDispatcherInvoke(() => { ResetZoom(); });
        }

        private void buttonDownload_Click(object sender, EventArgs e)
        {
            this.CarefulDispatcherInvoke(() => { DownloadCurvature_Handler(); });
        }

        private void buttonUpload_Click(object sender, EventArgs e)
        {
            this.CarefulDispatcherInvoke(() => { UploadCurvature_Handler(); });
        }

        private void buttonFactory_Click(object sender, EventArgs e)
        {
            this.CarefulDispatcherInvoke(() => { ResetFactory_Handler(); });
        }

        private void checkBoxAmplitude_CheckedChanged(object sender, EventArgs e)
        {
            this.CarefulDispatcherInvoke(() => { SwitchAmplitudeCorrectionMode(checkBoxAmplitude.Checked); });
        }

        #endregion Events

        #region Functions

        /// <summary>
        /// Exports the active correction curve to a CSV or XML file chosen by the user, then tries
        /// to open the written file. Each failure step shows its own dialog and stops. Any
        /// exception is caught and reported together with its inner message. It does not set
        /// `_busy`.
        /// </summary>
        private void DownloadCurvature_Handler()
        {
            if (_busy || _device == null)
                return;

            try
            {
                // The curve comes from Clone on the device's correction and is cast with `as`, so
                // a clone of another type arrives at the serializer as null.
                SpectrumXY curve = (_device.SpectrometerCorrection as ICloneable).Clone() as SpectrumXY;

                string outputUri;
                bool isCsv;
                string message;
                bool pathSelected = SelectExportPath(out outputUri, out isCsv, out message);
                if (!pathSelected)
                {
                    ForkFTSMessageBox.StandardNotificationDialog(message, "Failed to select destination path for the Amplitude Correction data.", false);
                    return;
                }

                bool serializeResult = isCsv ? TextualIO.SerializeCsv(outputUri, curve, out message) : TextualIO.SerializeXml(outputUri, curve, out message);
                if (!serializeResult)
                {
                    ForkFTSMessageBox.StandardNotificationDialog(message, "Failed to save the Amplitude Correction data.", false);
                    return;
                }

                ToolValidation.TryOpenGeneratedExportFile(outputUri);
            }
            catch (Exception ex)
            {
                ForkFTSMessageBox.StandardNotificationDialog("Error occurred:\n" + ex.Message + "\n" + ex.InnerException?.Message, "Failed to download Amplitude Correction curvature.", false);
            }
        }

        /// <summary>
        /// Reads a custom curve from a file, writes it to the device and refreshes the control.
        /// `_busy` and the disabled checkbox keep other actions out until the finally block
        /// restores them. This also happens when the user cancels or loading fails.
        /// </summary>
        private void UploadCurvature_Handler()
        {
            if (_device == null || _busy)
                return;
            _busy = true;
            checkBoxAmplitude.Enabled = false;

            try
            {
                string inputUri;
                bool isCsv;
                string message;
                bool pathSelected = SelectImportPath(out inputUri, out isCsv, out message);
                if (!pathSelected)
                {
                    ForkFTSMessageBox.StandardNotificationDialog(message, "Failed to select import path with Custom Amplitude Correction data.", false);
                    return;
                }

                double[] curve = isCsv ? TextualIO.DeserializeCsv(inputUri, out message) : TextualIO.DeserializeXml(inputUri, out message);
                if (curve == null)
                {
                    ForkFTSMessageBox.StandardNotificationDialog(message, "Failed to load Amplitude Correction data.", false);
                    return;
                }

                // Temporary label text that stays in place while the device write runs. UpdateData
                // then replaces it with the normal label.
                checkBoxAmplitude.Text = "Writing Custom Amplitude Correction into internal Memory...";
                _device.SetCustomAmplitudeCorrection(curve, out message);
                // Refreshes the control before the device message is shown, so the chart already
                // shows the new active curve behind the dialog.
                UpdateData();

                if (!string.IsNullOrEmpty(message))
                {
                    ForkFTSMessageBox.StandardNotificationDialog(message, "Setting Custom Amplitude Correction.", false);
                }
            }
            catch (Exception ex)
            {
                ForkFTSMessageBox.StandardNotificationDialog("Error occurred:\n" + ex.Message, "Failed to set Custom Amplitude Correction.", false);
                // Refreshes after an exception as well, so the checkbox and chart reflect whatever
                // state the device ended in.
                UpdateData();
            }
            finally
            {
                checkBoxAmplitude.Enabled = true;
                _busy = false;
            }
        }

        /// <summary>
        /// Asks the device to make the factory curve active, then refreshes the control. A dialog
        /// appears only when the device returns a non-empty message.
        /// </summary>
        private void ResetFactory_Handler()
        {
            if (_busy || _device == null)
                return;

            string message;
            _device.SetFactoryAmplitudeCorrection(out message);
            UpdateData();

            if (!string.IsNullOrEmpty(message))
            {
                ForkFTSMessageBox.StandardNotificationDialog(message, "Switch to Factory Amplitude Correction.", false);
            }
        }

        /// <summary>
        /// Shows a save dialog starting in the Personal folder and checks the chosen path and file
        /// name. It succeeds only for a .csv or .xml ending. `isCsv` picks the serializer, and
        /// `message` explains any false result.
        /// </summary>
        private bool SelectExportPath(out string outputUri, out bool isCsv, out string message)
        {
            outputUri = string.Empty;
            isCsv = false;
            message = string.Empty;

            const string defaultExt = ".csv";

            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // These are the Microsoft.Win32 dialogs, whose ShowDialog returns a nullable bool.
                // Because AddExtension is false, a name typed without an extension is rejected
                // below as unsupported.
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    CheckPathExists = true,
                    OverwritePrompt = true,
                    InitialDirectory = folderPath,
                    Filter = SupportedExportFormats,
                    DefaultExt = defaultExt,
                    AddExtension = false,
                };

                string fileName;
                bool? userResult = saveFileDialog.ShowDialog();
                if (userResult == true)
                {
                    outputUri = saveFileDialog.FileName;
                    fileName = saveFileDialog.SafeFileName;
                }
                else
                {
                    message = "Export was cancelled.";
                    return false;
                }

                bool validOutputName = !string.IsNullOrEmpty(outputUri) && ToolValidation.CheckInvalidCharsInStringForPath(outputUri);
                bool validFileExtension = !string.IsNullOrEmpty(fileName) && ToolValidation.CheckInvalidCharsInStringForFilename(fileName);
                if (validOutputName && validFileExtension)
                {
                    // The extension is matched case-insensitively, so "curve.CSV" is treated as
                    // CSV and "curve.txt" fails with an unsupported-format message.
                    isCsv = fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase);
                    bool isValidExtension = isCsv || fileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase);
                    if (!isValidExtension)
                    {
                        message = "Unsupported file format: " + fileName;
                    }
                    return isValidExtension;
                }

                message = "Cannot set the output path to:\n" + outputUri;
            }
            catch (Exception ex)
            {
                message = "Cannot select output path:\n" + ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Works like SelectExportPath but with an open dialog. It requires the file to exist and
        /// does not set a starting folder.
        /// </summary>
        private bool SelectImportPath(out string inputUri, out bool isCsv, out string message)
        {
            inputUri = string.Empty;
            isCsv = false;
            message = string.Empty;

            var defaultExt = ".csv";

            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
                {
                    CheckFileExists = true,
                    Filter = SupportedExportFormats,
                    DefaultExt = defaultExt
                };

                string fileName;
                bool? userResult = openFileDialog.ShowDialog();
                if (userResult == true)
                {
                    inputUri = openFileDialog.FileName;
                    fileName = openFileDialog.SafeFileName;
                }
                else
                {
                    message = "Import was cancelled.";
                    return false;
                }

                bool validOutputName = !string.IsNullOrEmpty(inputUri) && ToolValidation.CheckInvalidCharsInStringForPath(inputUri);
                bool validFileExtension = !string.IsNullOrEmpty(fileName) && ToolValidation.CheckInvalidCharsInStringForFilename(fileName);
                if (validOutputName && validFileExtension)
                {
                    isCsv = fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase);
                    bool isValidExtension = isCsv || fileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase);
                    if (!isValidExtension)
                    {
                        message = "Unsupported file format: " + fileName;
                    }
                    return isValidExtension;
                }

                message = "Cannot set the import path to:\n" + inputUri;
            }
            catch (Exception ex)
            {
                message = "Cannot select import path:\n" + ex.Message;
            }

            return false;
        }

        #endregion Functions

        /// <summary>
        /// This routine is called when the mouse is moved in the chart. It will display the coordinates of the
        /// Spectrum(wavlenegth wise).
        /// </summary>
        private void WavelengthCalibration_Chart_MouseMove(object sender, MouseEventArgs e)
        {
            this.CarefulDispatcherInvoke(() =>
            {
                //disable crosshair dragging
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                    return;

                if (_freezeCrosshair)
                    return;

                UpdateMouseTrack(e.X, e.Y);
                // Invalidate triggers Chart_Paint, which recomputes the bounds and redraws the
                // crosshair at the new position.
                WavelengthCalibration_Chart.Invalidate();
            });
        }

        /// <summary>
        /// Toggles log mode and reloads the chart. The mode only changes the Y range and axis title
        /// that ResetZoom applies.
        /// </summary>
        private void ZoomReset_Button_Click(object sender, EventArgs e)
        {
            this.CarefulDispatcherInvoke(() => { _logScale = !_logScale; RefreshChart(); });
        }

        /// <summary>
        /// This routine is called when the mouse button is released on the chart.
        /// </summary>
        public void WavelengthCalibration_Chart_MouseDown(object sender, MouseEventArgs e)
        {
            this.CarefulDispatcherInvoke(() =>
            {
                if (e.Button == MouseButtons.Left)
                {
                    //enable crosshair dragging
                    m_ChartArea.CursorX.IsUserSelectionEnabled = true;
                    m_ChartArea.CursorY.IsUserSelectionEnabled = true;

                    _isZooming = true;
                    LeftMouseZoom_Label.Text = "X-Scale: Zoomed in";

                    UpdateMouseTrack(new Point(0, 0).X, new Point(0, 0).Y);
                }

                if (e.Button == MouseButtons.Right) _freezeCrosshair = !_freezeCrosshair;
            });
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes designer components only when called from Dispose, not from a finalizer.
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
        /// Designer layout: the chart fills the top, with the enable checkbox and the download,
        /// upload and revert buttons below it on the left, the pointer readout boxes in the middle
        /// and the zoom group on the right. The chart's series, area and paint and mouse handlers
        /// are added later by InitializeChart.
        /// </summary>
        private void InitializeComponent()
        {
            this.WavelengthCalibration_Chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.Refresh_Button = new System.Windows.Forms.Button();
            this.groupBoxPointer = new System.Windows.Forms.GroupBox();
            this.Wavelength_TextBox = new System.Windows.Forms.TextBox();
            this.Wavelength_Label = new System.Windows.Forms.Label();
            this.Pixel_TextBox = new System.Windows.Forms.TextBox();
            this.Pixel_Label = new System.Windows.Forms.Label();
            this.LeftMouseZoom_Label = new System.Windows.Forms.Label();
            this.Status_Label = new System.Windows.Forms.Label();
            this.checkBoxAmplitude = new System.Windows.Forms.CheckBox();
            this.groupBoxMouse = new System.Windows.Forms.GroupBox();
            this.groupBoxCustom = new System.Windows.Forms.GroupBox();
            this.buttonFactory = new System.Windows.Forms.Button();
            this.buttonUpload = new System.Windows.Forms.Button();
            this.buttonDownload = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.WavelengthCalibration_Chart)).BeginInit();
            this.groupBoxPointer.SuspendLayout();
            this.groupBoxMouse.SuspendLayout();
            this.groupBoxCustom.SuspendLayout();
            this.SuspendLayout();
            //
            // WavelengthCalibration_Chart
            //
            this.WavelengthCalibration_Chart.Location = new System.Drawing.Point(6, 0);
            this.WavelengthCalibration_Chart.Name = "WavelengthCalibration_Chart";
            this.WavelengthCalibration_Chart.Size = new System.Drawing.Size(618, 246);
            this.WavelengthCalibration_Chart.TabIndex = 18;
            this.WavelengthCalibration_Chart.Text = "Calibration Spectrum";
            //
            // Refresh_Button
            //
            this.Refresh_Button.Location = new System.Drawing.Point(5, 35);
            this.Refresh_Button.Name = "Refresh_Button";
            this.Refresh_Button.Size = new System.Drawing.Size(100, 23);
            this.Refresh_Button.TabIndex = 1;
            this.Refresh_Button.Text = "Refresh Chart";
            this.Refresh_Button.UseVisualStyleBackColor = true;
            this.Refresh_Button.Click += new System.EventHandler(this.Refresh_Button_Click);
            //
            // groupBoxPointer
            //
            this.groupBoxPointer.Controls.Add(this.Wavelength_TextBox);
            this.groupBoxPointer.Controls.Add(this.Wavelength_Label);
            this.groupBoxPointer.Controls.Add(this.Pixel_TextBox);
            this.groupBoxPointer.Controls.Add(this.Pixel_Label);
            this.groupBoxPointer.Location = new System.Drawing.Point(331, 254);
            this.groupBoxPointer.Name = "groupBoxPointer";
            this.groupBoxPointer.Size = new System.Drawing.Size(175, 64);
            this.groupBoxPointer.TabIndex = 6;
            this.groupBoxPointer.TabStop = false;
            this.groupBoxPointer.Text = "Amplitude Correction Coefficient";
            //
            // Wavelength_TextBox
            //
            this.Wavelength_TextBox.Location = new System.Drawing.Point(99, 36);
            this.Wavelength_TextBox.Name = "Wavelength_TextBox";
            this.Wavelength_TextBox.ReadOnly = true;
            this.Wavelength_TextBox.Size = new System.Drawing.Size(70, 20);
            this.Wavelength_TextBox.TabIndex = 11;
            //
            // Wavelength_Label
            //
            this.Wavelength_Label.AutoSize = true;
            this.Wavelength_Label.Location = new System.Drawing.Point(99, 18);
            this.Wavelength_Label.Name = "Wavelength_Label";
            this.Wavelength_Label.Size = new System.Drawing.Size(34, 13);
            this.Wavelength_Label.TabIndex = 10;
            this.Wavelength_Label.Text = "Value";
            //
            // Pixel_TextBox
            //
            this.Pixel_TextBox.Location = new System.Drawing.Point(5, 36);
            this.Pixel_TextBox.Name = "Pixel_TextBox";
            this.Pixel_TextBox.ReadOnly = true;
            this.Pixel_TextBox.Size = new System.Drawing.Size(70, 20);
            this.Pixel_TextBox.TabIndex = 9;
            //
            // Pixel_Label
            //
            this.Pixel_Label.AutoSize = true;
            this.Pixel_Label.Location = new System.Drawing.Point(5, 18);
            this.Pixel_Label.Name = "Pixel_Label";
            this.Pixel_Label.Size = new System.Drawing.Size(85, 13);
            this.Pixel_Label.TabIndex = 8;
            this.Pixel_Label.Text = "Wavelength, nm";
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
            // Status_Label
            //
            this.Status_Label.AutoSize = true;
            this.Status_Label.Location = new System.Drawing.Point(3, 290);
            this.Status_Label.Name = "Status_Label";
            this.Status_Label.Size = new System.Drawing.Size(0, 13);
            this.Status_Label.TabIndex = 12;
            //
            // checkBoxAmplitude
            //
            this.checkBoxAmplitude.AutoSize = true;
            this.checkBoxAmplitude.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBoxAmplitude.Location = new System.Drawing.Point(6, 254);
            this.checkBoxAmplitude.Name = "checkBoxAmplitude";
            this.checkBoxAmplitude.Size = new System.Drawing.Size(159, 17);
            this.checkBoxAmplitude.TabIndex = 0;
            this.checkBoxAmplitude.Text = "Enable Amplitude Correction";
            this.checkBoxAmplitude.UseVisualStyleBackColor = true;
            this.checkBoxAmplitude.CheckedChanged += new System.EventHandler(this.checkBoxAmplitude_CheckedChanged);
            //
            // groupBoxMouse
            //
            this.groupBoxMouse.Controls.Add(this.LeftMouseZoom_Label);
            this.groupBoxMouse.Controls.Add(this.Refresh_Button);
            this.groupBoxMouse.Location = new System.Drawing.Point(512, 254);
            this.groupBoxMouse.Name = "groupBoxMouse";
            this.groupBoxMouse.Size = new System.Drawing.Size(112, 64);
            this.groupBoxMouse.TabIndex = 17;
            this.groupBoxMouse.TabStop = false;
            this.groupBoxMouse.Text = "Zoom by X-Axis";
            //
            // groupBoxCustom
            //
            this.groupBoxCustom.Controls.Add(this.buttonFactory);
            this.groupBoxCustom.Controls.Add(this.buttonUpload);
            this.groupBoxCustom.Controls.Add(this.buttonDownload);
            this.groupBoxCustom.Location = new System.Drawing.Point(3, 272);
            this.groupBoxCustom.Name = "groupBoxCustom";
            this.groupBoxCustom.Size = new System.Drawing.Size(322, 46);
            this.groupBoxCustom.TabIndex = 19;
            this.groupBoxCustom.TabStop = false;
            this.groupBoxCustom.Text = "Configuration of applied Amplitude Correction curvature";
            //
            // buttonFactory
            //
            this.buttonFactory.Location = new System.Drawing.Point(217, 17);
            this.buttonFactory.Name = "buttonFactory";
            this.buttonFactory.Size = new System.Drawing.Size(100, 23);
            this.buttonFactory.TabIndex = 0;
            this.buttonFactory.Text = "Revert Factory";
            this.buttonFactory.UseVisualStyleBackColor = true;
            this.buttonFactory.Click += new System.EventHandler(this.buttonFactory_Click);
            //
            // buttonUpload
            //
            this.buttonUpload.Location = new System.Drawing.Point(111, 17);
            this.buttonUpload.Name = "buttonUpload";
            this.buttonUpload.Size = new System.Drawing.Size(100, 23);
            this.buttonUpload.TabIndex = 0;
            this.buttonUpload.Text = "Upload Custom";
            this.buttonUpload.UseVisualStyleBackColor = true;
            this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
            //
            // buttonDownload
            //
            this.buttonDownload.Location = new System.Drawing.Point(5, 17);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(100, 23);
            this.buttonDownload.TabIndex = 0;
            this.buttonDownload.Text = "Download Current";
            this.buttonDownload.UseVisualStyleBackColor = true;
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            //
            // AmplitudeCorrectionControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxCustom);
            this.Controls.Add(this.checkBoxAmplitude);
            this.Controls.Add(this.WavelengthCalibration_Chart);
            this.Controls.Add(this.groupBoxMouse);
            this.Controls.Add(this.Status_Label);
            this.Controls.Add(this.groupBoxPointer);
            this.DoubleBuffered = true;
            this.Name = "AmplitudeCorrectionControl";
            this.Size = new System.Drawing.Size(627, 318);
            ((System.ComponentModel.ISupportInitialize)(this.WavelengthCalibration_Chart)).EndInit();
            this.groupBoxPointer.ResumeLayout(false);
            this.groupBoxPointer.PerformLayout();
            this.groupBoxMouse.ResumeLayout(false);
            this.groupBoxMouse.PerformLayout();
            this.groupBoxCustom.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
