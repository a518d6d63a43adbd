/*
 * A base UserControl for spectrometer panels. It holds the SpectrometerCore device, passes it to
 * subclasses through overridable hooks, and runs work on the thread that created it through a
 * Dispatcher captured in the constructor. RegisterCoreDevice stores the device, subscribes to its
 * shutter notification, reports any saved exception, refreshes the display, clears the status bar
 * and then lets subclasses register the device in their own sub-controls. On first control
 * creation it computes a DPI scale and lets subclasses reshape their geometry. It records the
 * result in _dpiCompensated so the work runs only once.
 */
using System.Windows.Threading;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedClient.CompactSpectrograph.Data;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    public class SpectrometerCommonControl : UserControl, IDeviceInteraction
    {
        protected SpectrometerCore _device;

        private bool _readOnly = false;

        private bool _oscilloscopeMasterSwitchEnabled = false;

        /// <summary>
        /// Captured in the constructor, so it belongs to the thread that created the control.
        /// </summary>
        private readonly Dispatcher _dispatcher;


        /// <summary>
        /// When this holds a non-empty message, the next device registration passes it to the
        /// device's error messages.
        /// </summary>
        protected Exception _postponedException;

        protected bool _standardInfo = false;

        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                if (_readOnly != value)
                {
                    _readOnly = value;
                }
            }
        }


        public bool OscilloscopeMasterSwitchEnabled
        {
            get
            {
                return _oscilloscopeMasterSwitchEnabled;
            }
            set
            {
                if (_oscilloscopeMasterSwitchEnabled != value)
                {
                    _oscilloscopeMasterSwitchEnabled = value;
                }
            }
        }


        public const int BaseDisplayDpi = 96;
        public const float BaseFontSize = 9f;

        /// <summary>
        /// Key records whether DPI shaping has finished, and Value holds the scale factor. The pair
        /// starts unshaped at 1.0.
        /// </summary>
        protected KeyValuePair<bool, float> _dpiCompensated = new KeyValuePair<bool, float>(false, 1.0f);

        /// <summary>
        /// Keeps the family and style of the given font and changes only the size. The returned
        /// Font is new, so the caller owns it and must dispose it.
        /// </summary>
        public readonly Func<Font, float, Font> FixedFontFromDpiScale = (Font origFont, float targetSize) =>
        {
            return new Font(origFont.FontFamily, targetSize, origFont.Style);
        };


        public SpectrometerCommonControl()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }


        /// <summary>
        /// Re-registering the same device skips the subscription, so the shutter handler is not
        /// attached twice for it. Any exception from the refresh or the subclass hooks is caught
        /// and shown on the status bar rather than thrown.
        /// </summary>
        public void RegisterCoreDevice(SpectrometerCore compact)
        {

            try
            {
                if (_device != compact)
                {
                    _device = compact;
                    _device.ShutterChanged += Device_InterlockCirquitAllowChanged;
                }

                if (_postponedException != null && !string.IsNullOrEmpty(_postponedException.Message))
                {
                    _device.RegisterErrorMessage($"Cannot initialize {"Compact Spectrometer Settings"} control: {_postponedException.Message}");
                }

                this.UpdateData();

                this.UpdateStatusBar(string.Empty);

                // Runs last, after the base display has been refreshed and the status bar cleared.
                RegisterDeviceInSubControls(compact);
            }
            catch (Exception e)
            {
                this.UpdateStatusBar($"Cannot display device settings: {e.Message}");
            }
        }

        /// <summary>
        /// Only forwards to the subclass hook; _device is left unchanged.
        /// </summary>
        public void RegisterCoreDevice(EthernetConnectivity compact)
        {
            RegisterDeviceInSubControls(compact);
        }


        /// <summary>
        /// An empty header suppresses the message entirely. _device must already be registered.
        /// When the device has an error to display, its last message replaces errorMessage: header
        /// "Save" with a device error "Timeout" shows "Save: Timeout".
        /// </summary>
        protected void UpdateStatusBarWithError(string header, string errorMessage, bool imageTab = false)
        {
            if (string.IsNullOrEmpty(header))
            {
                return;
            }

            ErrorCompactSpectrometer error = _device.ExtractErrorMessagesToDisplay().LastOrDefault();
            if (error != null)
            {
                errorMessage = error.Message;
            }

            string errorText = string.Format("{0}: {1}", header, errorMessage);
            this.UpdateStatusBar(errorText, imageTab);
        }


        /// <summary>
        /// Device controls are shown only once a device has been registered.
        /// </summary>
        public virtual void UpdateData()
        {
            if (_device != null)
            {
                ShowDeviceControls(true);
            }
        }

        public virtual void ApplySettings()
        {

        }

        public void ToggleUserXPLevel()
        {

        }

        protected virtual void RegisterDeviceInSubControls(SpectrometerCore device) { }

        protected virtual void RegisterDeviceInSubControls(EthernetConnectivity device) { }

        private void Device_InterlockCirquitAllowChanged(object sender, bool allows)
        {
            if (_device == null) return;

            // The event argument is replaced by the device's current Shutter value, so the display
            // follows the device state at handling time.
            allows = _device.Shutter;
            DisplayInterlockAllowStart(allows);
        }

        protected virtual void DisplayInterlockAllowStart(bool allows)
        {

        }


        /// <summary>
        /// Runs the callback synchronously on the dispatcher's thread and blocks the caller until
        /// it finishes. Exceptions from the callback are caught. With withReport they go to the
        /// status bar; otherwise they are dropped.
        /// </summary>
        protected void CarefulDispatcherInvoke(Action callback, bool printToAdvancedTab = false, bool withReport = true)
        {
            if (callback == null) return;

            try 
            {
                // On the owning thread the callback runs inline, as Invoke does at Send priority.
                if (_dispatcher.CheckAccess())
                    callback();
                else
                    _dispatcher.Invoke(DispatcherPriority.Send, callback);
            } 
            catch (Exception e)
            {
                if (withReport)
                    UpdateStatusBar($"Error occurred updating display: {e.Message}", printToAdvancedTab);
            }
        }


        protected virtual void UpdateStatusBar(string message, bool printToAdvancedTab = false) { }

        protected virtual void FillStandardInfo_STA() { }

        protected virtual void ShowDeviceControls(bool show) { }


        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // The true Key means shaping already ran, so re-creating the control does not scale
            // the geometry again.
            if (_dpiCompensated.Key) return;

            int dpiSys = this.DeviceDpi;

            // DeviceDpi 144 gives 144 / 96 = 1.5. A DeviceDpi of zero or less falls back to 96,
            // giving 1.0.
            float calcScale = (dpiSys > 0 ? dpiSys : BaseDisplayDpi) / (float)BaseDisplayDpi;

            // The scale is stored before the subclass hook runs, so the hook can read it from
            // _dpiCompensated.Value.
            _dpiCompensated = new KeyValuePair<bool, float>(false, calcScale);

            float shapedOne = ShapeGeometryAtDpiScale_STA();

            // A positive return from the hook replaces the computed scale; otherwise the computed
            // scale stays.
            _dpiCompensated = new KeyValuePair<bool, float>(true, shapedOne > 0f ? shapedOne : _dpiCompensated.Value);
        }

        /// <summary>
        /// Returning 0 keeps the scale computed from DeviceDpi.
        /// </summary>
        protected virtual float ShapeGeometryAtDpiScale_STA()
        {
            return 0f;
        }


    }
}
