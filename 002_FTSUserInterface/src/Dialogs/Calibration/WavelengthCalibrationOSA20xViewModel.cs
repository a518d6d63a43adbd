/*
 * Backs the OSA wavelength calibration dialog by holding a single calibration point, a reference
 * and a measured wavelength. It validates that point against the instrument's range and a 100 pm
 * error limit. The starting calibration is read from the device through the service, or built from
 * fixed arguments when the device is virtual. Each wavelength setter re-runs validation, which
 * refills the error dictionary read by GetErrors, HasErrors and DistinctErrors and raises the
 * matching change events. The calibrate commands stop while validation fails; otherwise they pass
 * the device calibration and the point to the service and write the result to a file or to the
 * device.
 */
using OSACalibrationTool;
using OSACalibrationTool.WavelengthCalibration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FTSUserInterface.Controllers.AutomaticProcedures;
using FTSUserInterface.Controllers.FileIO;
using FTSUserInterface.Services;
using RalleLin.Devices;

namespace FTSUserInterface.Dialogs.Calibration
{
	public class WavelengthCalibrationOSA20xViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
	{
		/// <summary>
		/// Must be assigned by the hosting window before the Close command runs, since the command
		/// invokes it directly.
		/// </summary>
		public Action RequestClose { get; internal set; }
		private RalleLin.OSA activeDevice;
		private readonly IWavelengthCalibrationDialogController _controller;
		private readonly IFileDataController _fileDataController;
		private readonly IWavelengthCalibrationService _calibrationService;
		/// <summary>
		/// The calibration that new points are applied to; it is replaced whenever
		/// ReadDeviceCalibrationAndSaveToFile runs.
		/// </summary>
		private DeviceWavelengthCalibration deviceCallibration;

		private WavelengthCalibrationReading _calibrationPoint;

		/// <summary>
		/// Maps a bound property name to its current error message; each validator removes its keys
		/// before adding them again, so a key holds at most one message.
		/// </summary>
		private readonly Dictionary<string, string> _validationErrors = new Dictionary<string, string>();
		public WavelengthCalibrationOSA20xViewModel(
			RalleLin.OSA activeDevice,
			IWavelengthCalibrationDialogController controller,
			IFileDataController fileDataController,
			IWavelengthCalibrationService calibrationService)
		{
			this.activeDevice = activeDevice;
			_controller = controller;
			_fileDataController = fileDataController;
			_calibrationService = calibrationService;
			// Virtual devices get a calibration built from fixed arguments rather than one read
			// through the service.
			deviceCallibration = activeDevice.IsVirtual ? DeviceWavelengthCalibration.CreateCalibration("1", 1.0, 1.0, 1, 1, 1, 1)
				: _calibrationService.ReadExistingCalibration();
			// Both wavelengths start at the same model-dependent default.
			_calibrationPoint = new WavelengthCalibrationReading() {
				NominalWavelength_nm_vac = GetDefaultValueForActiveDevice(),
				OSAWavelength_nm_vac = GetDefaultValueForActiveDevice()
			};
			// Validation runs at construction so the error dictionary and HasErrors already
			// reflect the default point.
			ValidateNewCalibrationPoint();
		}

		private double GetDefaultValueForActiveDevice()
		{
			if (activeDevice.GetDeviceModel().Contains("201"))
				return 632.9918;
			return 1530.3714;
		}

		public string CalibrationInfoText
		{
			get
			{
				string info = "Calibrating {0} ({1}), {2} - {3} nm";
				string deviceName = activeDevice.GetDeviceModel();
				string deviceSerial = activeDevice.GetSerial();
				// Only the first channel's range is used, and the int cast truncates it to whole
				// nanometres, so 1529.9 becomes 1529.
				int minWavelength = (int)activeDevice.OSAChannels?[0].MinimumWavelength();
				int maxWavelength = (int)activeDevice.OSAChannels?[0].MaximumWavelength();
				return string.Format(info, deviceName, deviceSerial, minWavelength, maxWavelength);
			}
		}

		/// <summary>
		/// This text is inserted into the out-of-range messages built in
		/// ValidateNewCalibrationPoint.
		/// </summary>
		public string WavelengthRangeInfoText
		{
			get
			{
				string info = "{0} - {1}";
				int minWavelength = (int)activeDevice.OSAChannels?[0].MinimumWavelength();
				int maxWavelength = (int)activeDevice.OSAChannels?[0].MaximumWavelength();
				return string.Format(info, minWavelength, maxWavelength);
			}
		}

		public double ReferenceWavelength
		{
			get { return _calibrationPoint.NominalWavelength_nm_vac; }
			set
			{
				_calibrationPoint.NominalWavelength_nm_vac = value;
				NotifyPropertyChanged("ReferenceWavelength");
				// WavelengthError is derived from both wavelengths, so it is announced on a change
				// of either one.
				NotifyPropertyChanged("WavelengthError");
				ValidateNewCalibrationPoint();
			}
		}

		public double MeasuredWavelength
		{
			get { return _calibrationPoint.OSAWavelength_nm_vac; }
			set
			{
				_calibrationPoint.OSAWavelength_nm_vac = value;
				NotifyPropertyChanged("MeasuredWavelength");
				NotifyPropertyChanged("WavelengthError");
				ValidateNewCalibrationPoint();
			}
		}

		public double WavelengthError
		{
			// The sign of the reading error is dropped for display.
			get { return Math.Abs(_calibrationPoint.OSAReadingError_pm_vac); }
			set {}
		}

		/// <summary>
		/// These bounds come from the device itself, not from the first channel used in the info
		/// texts; truncated to int, they serve as the validation limits.
		/// </summary>
		public int MinimumWavelength
		{
			get
			{
				return (int) activeDevice.MinimumWavelength();
			}
		}

		public int MaximumWavelength
		{
			get
			{
				return (int) activeDevice.MaximumWavelength();
			}
		}

		/// <summary>
		/// Each getter returns a new RelayCommand instance.
		/// </summary>
		public ICommand Close
		{
			get { return new RelayCommand(() => RequestClose()); }
		}
		public ICommand LoadConfigurationFromFile
		{
			get { return new RelayCommand(LoadConfigurationFromFileCommand); }
		}
		public ICommand CalibrateAndSaveToDevice
		{
			get { return new RelayCommand(CalibrateAndSaveToDeviceCommand); }
		}
		public ICommand CalibrateAndSaveToFile
		{
			get { return new RelayCommand(CalibrateAndSaveToFileCommand); }
		}
		public ICommand ReadDeviceCalibrationAndSaveToFile
		{
			get { return new RelayCommand(ReadDeviceCalibrationAndSaveToFileCommand); }
		}

		/// <summary>
		/// A null load result returns early and leaves the point unchanged.
		/// </summary>
		private void LoadConfigurationFromFileCommand()
		{
			var xmlcallibration = _fileDataController.LoadXml();
			if (xmlcallibration == null)
				return;
			var callibration = DeviceWavelengthCalibration.CreateCalibration(xmlcallibration);
			// MeasuredWavelength becomes the value the loaded calibration's ActualWavelength
			// returns for the current reference wavelength; going through the setter also re-runs
			// validation.
			MeasuredWavelength = callibration.ActualWavelength(_calibrationPoint.NominalWavelength_nm_vac);
		}

		/// <summary>
		/// Re-reads the device calibration, or rebuilds the fixed one for a virtual device, and
		/// keeps it as the base for later calibrations before saving it serialized.
		/// </summary>
		private void ReadDeviceCalibrationAndSaveToFileCommand()
		{
			deviceCallibration = activeDevice.IsVirtual ? DeviceWavelengthCalibration.CreateCalibration("1", 1.0, 1.0, 1, 1, 1, 1)
				: _calibrationService.ReadExistingCalibration();
			_fileDataController.SaveXml(deviceCallibration.Serialize());
		}

		private void CalibrateAndSaveToFileCommand()
		{
			// Validation is re-run here rather than read from HasErrors, so the check always
			// matches the current point.
			if (!ValidateNewCalibrationPoint())
				return;
			// The point is stamped with local time just before it is inserted.
			_calibrationPoint.TimeStamp = DateTime.Now;
			var fixedPointCalibration = new UserWavlengthCalibrationMeasurement();
			fixedPointCalibration.InsertCalibrationPoint(_calibrationPoint);
			// The service result, built from the current device calibration and this single point,
			// is what gets saved; deviceCallibration itself is not reassigned.
			var calibration = _calibrationService.Calibrate(deviceCallibration, fixedPointCalibration);
			_fileDataController.SaveXml(calibration.Serialize());
		}

		private void CalibrateAndSaveToDeviceCommand()
		{
			if (!ValidateNewCalibrationPoint())
				return;
			_calibrationPoint.TimeStamp = DateTime.Now;
			var fixedPointCalibration = new UserWavlengthCalibrationMeasurement();
			fixedPointCalibration.InsertCalibrationPoint(_calibrationPoint);
			var calibration = _calibrationService.Calibrate(deviceCallibration, fixedPointCalibration);
			// Only the write and the re-read are guarded; exceptions from Calibrate above are not
			// caught here.
			try
			{
				_calibrationService.WriteWavelengthCalibration(calibration);
				(activeDevice as OSADeviceBase).GetDeviceInterface().ReadWavelengthCalibration();
				MessageBox.Show("New Wavelength Calibration successfully saved to device. You can now close the Calibration window.", "Success");
			}
			catch (Exception ex)
			{
				MessageBox.Show($"Failed to save wavelength calibration to device: {ex.Message}", "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private bool IsPointWithinWavelengthRange(double wavelength)
		{
			// Bounds are inclusive: with a range of 600 to 1700, both 600 and 1700 pass.
			return wavelength >= MinimumWavelength && wavelength <= MaximumWavelength;
		}

		private bool ValidateOSAReadingError()
		{
			bool valid = true;
			_validationErrors.Remove("WavelengthError");
			// The limit is strict, so an absolute error of exactly 100 pm passes and 100.1 pm
			// fails.
			if (Math.Abs(_calibrationPoint.OSAReadingError_pm_vac) > 100)
			{
				_validationErrors.Add("WavelengthError", "The absolute wavelength error must be less than 100 pm vac.");
				valid = false;
			}
			// The event is raised whether or not the error changed, so bound controls always
			// refresh.
			NotifyErrorsChanged("WavelengthError");
			return valid;
		}

		private bool ValidateNewCalibrationPoint()
		{
			bool valid = true;
			_validationErrors.Remove("MeasuredWavelength");
			_validationErrors.Remove("ReferenceWavelength");
			if (!IsPointWithinWavelengthRange(_calibrationPoint.OSAWavelength_nm_vac))
			{
				_validationErrors.Add("MeasuredWavelength", "Wavelength is outside the wavelength range of the instrument, " + WavelengthRangeInfoText + " nm.");
				valid = false;
			}
			if (!IsPointWithinWavelengthRange(_calibrationPoint.NominalWavelength_nm_vac))
			{
				_validationErrors.Add("ReferenceWavelength", "Wavelength is outside the wavelength range of the instrument, " + WavelengthRangeInfoText + " nm.");
				valid = false;
			}
			// ValidateOSAReadingError is placed first so it still runs after a failed range check;
			// with valid first, && would skip it.
			valid = ValidateOSAReadingError() && valid;
			NotifyErrorsChanged("MeasuredWavelength");
			NotifyErrorsChanged("ReferenceWavelength");
			// HasErrors and DistinctErrors are computed from the dictionary, so both are announced
			// after every validation.
			NotifyPropertyChanged("HasErrors");
			NotifyPropertyChanged("DistinctErrors");
			return valid;
		}
		#region INotifyPropertyChanged implementation
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion //INotifyPropertyChanged implementation
		#region INotifyDataErrorInfo implementation
		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		private void NotifyErrorsChanged(string propertyName)
		{
			if (ErrorsChanged != null)
				ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
		}

		public System.Collections.IEnumerable GetErrors(string propertyName)
		{
			// A null or empty name, or a name without an error, returns null rather than an empty
			// list.
			if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
				return null;
			return new string[] { _validationErrors[propertyName] };
		}

		/// <summary>
		/// When both wavelengths are out of range, the two messages have identical text, so
		/// Distinct shows that message once.
		/// </summary>
		public System.Collections.IEnumerable DistinctErrors
		{
			get
			{
				return _validationErrors
					.Select((KeyValuePair<string, string> e) => e.Value)
					.Distinct();
			}
		}

		public bool HasErrors
		{
			get
			{
				return _validationErrors.Count > 0;
			}
		}
		#endregion //INotifyDataErrorInfo implementation
	}
}
