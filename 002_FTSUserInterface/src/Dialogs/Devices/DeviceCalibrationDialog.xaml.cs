using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using RalleLin;

using FTSUserInterface.Controls;

namespace  FTSUserInterface.Dialogs.Devices
{
  /// <summary>
  /// Interaction logic for DeviceCalibrationDialog.xaml
  /// </summary>
  public partial class DeviceCalibrationDialog : Window
  {
    private readonly DeviceCalibrationViewModel _viewModel;

    public DeviceCalibrationDialog(DeviceCalibrationViewModel view) {
      if (view == null) {
        throw new ArgumentNullException("view", "Cannot display the calibration of a null device.");
      }

      _viewModel = view;

      InitializeComponent();

      this.Loaded += On_Loaded;
    }

    /// <summary>
    /// Update the contents of the window when it is loaded
    /// </summary>
    private void On_Loaded(object sender, EventArgs e) {
      DrawCalibrationData(_viewModel.CalibrationData());

      Plot.Title = _viewModel.Title;
    }

    /// <summary>
    /// Draw the calibration curve for a particular device
    /// </summary>
    /// <param name="dataToDraw"></param>
    private void DrawCalibrationData(CalibrationData dataToDraw) {
      var calibration = dataToDraw;

      Plot.XAxisLabel = calibration.xAxisUnit.ToString();
      Plot.YAxisLabel = calibration.yAxisUnit.ToString();

      double[,] points = calibration.Curve();

      List<BasicPoint> dataToShow = new List<BasicPoint>();
      // Curve() returns an n-by-2 array, so Length / 2 is the row count. For example, 100 points
      // give Length 200.
      for (int i = 0; i < points.Length / 2; ++i) {
        double xValue = points[i, 0];
        double yValue = points[i, 1];

        dataToShow.Add(new BasicPoint(xValue, yValue));
      }

      // draw the data as a line
      Plot.AddLine(dataToShow, Brushes.Black.Color, 1.0, "Calibration");
    }
  }

  public class DeviceCalibrationViewModel {
    private readonly object _device;

    private readonly bool _isPowerCalibratedDevice;
    private readonly bool _isWavelengthCalibratedDevice;

    public DeviceCalibrationViewModel(object device) {
      if (device == null) {
        throw new ArgumentNullException("device", "Cannot display the calibration of a null device.");
      }

      _device = device;

      // When a device implements both calibration interfaces, the power calibration takes
      // precedence in both the title and the data.
      _isPowerCalibratedDevice = _device is IPowerCalibratedChannel;
      _isWavelengthCalibratedDevice = _device is IWavelengthCalibratedDevice;

      if (!_isPowerCalibratedDevice && !_isWavelengthCalibratedDevice) {
        throw new ArgumentException("The device is not a calibrated device. Cannot view the calibration.");
      }
    }
 
    public string Title {
      get {
        if (_isPowerCalibratedDevice) {
          return "Power Calibration of " + Serial;
        } else if (_isWavelengthCalibratedDevice) {
          return "Wavelength Calibration of " + Serial;
        }

        return "Calibration";
      }
    }

    /// <summary>
    /// Helper function
    /// </summary>
    public string Serial {
      get {
        var d = _device as IDevice;
        if (d != null) {
          return d.GetSerial();
        } else { 
          // Devices that do not implement IDevice have an empty serial, so the title ends with "of
          // ".
          return string.Empty;
        }
      }
    }

    /// <summary>
    /// Returns the calibration of the device, with the x-axis in nanometers where the unit allows it.
    /// </summary>
    public CalibrationData CalibrationData() {
      // Get the calibration data as x-axis unit fo nanometers
      var data = GetCalibrationFromDevice();

      // The x axis is converted to vacuum nanometres only when its unit is a legal spectrum x-axis
      // unit; otherwise the data is returned as the device supplied it.
      if (UnitProperties.IsLegalSpectrumXaxisUnit(data.xAxisUnit)) {
        return RalleLin.CalibrationData.ConvertXAxisUnit(new NanometersVacuum(), data, double.MaxValue);
      } else { 
        return data;
      }
    }

    /// <summary>
    /// Fetch calibration data from the device
    /// </summary>
    /// <returns>Returns a calibration for the device. If the device is not calibrated, an empty calibration 
    /// might be returned.</returns>
    private CalibrationData GetCalibrationFromDevice() {
      if (_isPowerCalibratedDevice) {
        return (_device as IPowerCalibratedChannel).GetPowerCalibration();
      } else if (_isWavelengthCalibratedDevice) {
        return (_device as IWavelengthCalibratedDevice).GetWavelengthCalibration();
      }

      // error handling...
      throw new InvalidOperationException("Attempted to draw the calibration of a non-calibrated device");
    }
  }
}
