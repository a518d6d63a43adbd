using System;
using FTSUserInterface.Settings;
using FTSGUI;
using FTSGUIController.AutoSave;

namespace FTSGUIController {
    class ControllerFactory
    {
        /// <summary>
        /// Lazy singleton without locking; it is meant to be first called from the UI thread.
        /// </summary>
        static ControllerFactory _instance = null;
        ISingleValueDeviceOwner m_svDeviceView = null;

        private ControllerFactory() { }

        /// <summary>
        /// Every caller shares one instance, so a registered single-value owner affects all later
        /// device dialogs.
        /// </summary>
        public static ControllerFactory Instance()
        {
            if (_instance == null)
                _instance = new ControllerFactory();
            return _instance;
        }

        /// <summary>
        /// A later call replaces the earlier owner. Only dialogs created after the call receive it.
        /// </summary>
        public void RegisterSingleValueDeviceOwner(ISingleValueDeviceOwner owner)
        {
            m_svDeviceView = owner;
        }

        /// <summary>
        /// A new logic object is made on each call from the current global settings and device
        /// manager.
        /// </summary>
        public DialogLogic GetDeviceDialogLogic() {
            DeviceDialog_Logic device_logic = new DeviceDialog_Logic(FTSGUI.GlobalData.UserSettings(),
                FTSGUI.GlobalData.DeviceManager());
            // If no owner was registered, null is passed on.
            device_logic.RegisterSingleValueDeviceOwner(m_svDeviceView);
            return device_logic;
        }

        /// <summary>
        /// Returns new output trace selector controller for saving and data output
        /// Derived class can return a more specific instance.
        /// </summary>
        public OutputTraceSelector NewOutputTraceSelector(RalleLin.ITraceCollection traceCollection, RalleLin.DisplayView view) {
            return new OutputTraceSelector(traceCollection, view);
        }

        /// <summary>
        /// Returns new PreviewController which manages the dragging and display of the 
        /// PreviewPanel between Auto/Preview mode and FTS Measurement mode
        /// derived classes can provide their own PreviewController.
        /// </summary>
        public PreviewController NewPreviewController(RalleLin.SoftwareSettings settings)
        {
            // The second argument is always null here.
            return new PreviewController(settings, null);
        }

        /// <summary>
        /// Returns new controller for X (spectrum or interferogram) range minimum/maximum values.
        /// This is used in the context of Units + Range dialog.
        /// </summary>
        public TraceXRangeController NewTraceXRangeController(System.Windows.Forms.NumericUpDown nudFrom, System.Windows.Forms.NumericUpDown nudTo, System.Windows.Forms.ComboBox rangeUnit, RalleLin.ITraceCollection traceCollection)
        {
            // The controller is handed the caller's controls; they stay owned by the calling form.
            return new TraceXRangeController(nudFrom, nudTo, rangeUnit, traceCollection);
        }
    }
  
    /// <summary>
    /// base class which represents the device's access interface
    /// by aggregating all properties and methods common to all devices of the specific kind.
    /// </summary>
    public class DialogLogic
    {
        public DialogLogic() { }
    }

    /// <summary>
    /// Plain holder pairing a device with its plugin and its icon index in an image list.
    /// </summary>
    class SpectrumDevice
    {
        public RalleLin.ISpectrumDevice device;
        public RalleLin.Plugins.ISpectrumDevicePlugin type;
        public int iconIndex;
    }

    class SingleValueDevice
    {
        public RalleLin.ISingleValueDevice device;
        public RalleLin.Plugins.ISingleValueDevicePlugin type;
        public int iconIndex;
    }
}
