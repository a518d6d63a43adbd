/*
 * Backs the virtual-device dialog: it fills the device list with known instrument models, a
 * service-mode SPF2 entry and existing virtual spectrum devices, then fills the source list from
 * whichever row is selected. The dialog's code-behind calls PopulateDeviceList before
 * PopulateSourceList, because the latter reads the device list view stored by the former. Each
 * row's Tag carries either a DeviceModel or an ISpectrumDevice, and the Tag's type decides how
 * sources are listed. On confirmation, AddVirtualOSA, AddVirtualRedstoneFromSPF2 or
 * AddVirtualInstrument creates and configures the device through the device manager.
 */
using System;
using System.Collections.Generic;

using RalleLin;
using RalleLin.Plugins;
using RalleLin.Devices;
using System.Windows.Forms;
using SelteTia;
using System.Globalization;

namespace FTSGUI
{
    class VirtualDeviceDialog_Logic
    {
        private IDeviceManagerWithPlugins m_deviceMgr;
        private SoftwareSettings m_settings;
        /// <summary>
        /// Device list view saved by PopulateDeviceList and read by GetSelectedModel; it stays null
        /// until the device list has been populated once.
        /// </summary>
        private ListView m_lvDevices;

        public VirtualDeviceDialog_Logic(IDeviceManagerWithPlugins deviceManager, SoftwareSettings settings)
        {
            m_deviceMgr = deviceManager;
            m_settings = settings;
        }

        /* This method gets called when the virtual device dialog is opened.*/
        public void ShowDialog()
        {
            // The dialog gets this object as its controller so its code-behind can call the
            // Populate and Add methods back; ShowDialog blocks until the modal dialog closes.
            VirtualDeviceDialog m_dialog = new VirtualDeviceDialog();
            m_dialog.m_controller = this;
            m_dialog.ShowDialog();
            // GC.KeepAlive, used throughout, keeps this object reachable at least until that point
            // in each method.
            GC.KeepAlive(this);
        }

        /* This method gets called by the .NET application (code behind) to
         * populate the VirtualDeviceDialog "Device List" */
        public void PopulateDeviceList(ListView listview) 
        {
            if (GlobalData.UserSettings().FirstInstance)
            {
                m_lvDevices = listview;
                listview.Items.Clear();

                // Only models for which GetAvailableSources returns a non-empty array get a row,
                // which limits this loop to the Redstone and OSA20xC names matched there.
                foreach (var model in OSAModelInformation.ListAllOSAModels(false))
                {
                    var itemArray = GetAvailableSources(model);
                    if (itemArray != null && itemArray.Length > 0)
                    {
                        var listViewItem = new ListViewItem(model.ToString());
                        listViewItem.Tag = model;
                        listViewItem.SubItems.Add(GetWavelengthRange(model));
                        listview.Items.Add(listViewItem);
                    }
                }

                if (GlobalData.UserSettings().ServiceModeEnabled)
                {
                    // This row has no Tag, so GetSelectedModel returns null for it and
                    // PopulateSourceList leaves the source list empty and disabled.
                    var item = new ListViewItem("Redstone from SPF2");
                    item.SubItems.Add("");
                    listview.Items.Add(item);
                }
                // Existing virtual devices are listed after the models; their Tag is the device
                // itself, so PopulateSourceList takes the ISpectrumDevice branch for them.
                foreach (var device in m_deviceMgr.GetAllAvailableVirtualSpectrumDevices())
                {
                    ListViewItem listItem = new ListViewItem(device.GetDeviceModel());
                    listItem.Tag = device;
                    listItem.SubItems.Add(GetWavelengthRange(device));
                    listview.Items.Add(listItem);
                }
                listview.MultiSelect = false;
                listview.FullRowSelect = true;
                // select first item
                listview.Items[0].Selected = true;
                listview.Select();
            }
            GC.KeepAlive(this);
        }

        /* This method gets called by the .NET application (code behind) to
         * populate the VirtualDeviceDialog "Source List" */
        public void PopulateSourceList(ListView listview)
        {
            if (GlobalData.UserSettings().FirstInstance)
            {
                listview.Items.Clear();
                ListViewItem[] array = null;
                // The selected row's Tag type picks the overload: DeviceModel rows get the fixed
                // per-model source table, and ISpectrumDevice rows get the other overload, which
                // returns null.
                if (null != GetSelectedModel() as DeviceModel)
                {
                    array = GetAvailableSources(GetSelectedModel() as DeviceModel);
                }
                else if (null != GetSelectedModel() as ISpectrumDevice)
                {
                    var device = GetSelectedModel() as ISpectrumDevice;
                    array = GetAvailableSources(device);
                }
                // array is either null (custom device?), a single item, or an array of items

                listview.Enabled = array != null && array.Length > 0;
                // A null array leaves the list view cleared and disabled, with nothing selected.
                if (array == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // array is array of ListViewItems, update VirtualDeviceDialog list view
                listview.Items.AddRange(array);
                listview.FullRowSelect = true;
                // select first item
                listview.Items[0].Selected = true;
            }
            GC.KeepAlive(this);            
        }

        /* Create and virtual OSA and add it to FTSGUI */
        public bool AddVirtualOSA(string model, string sourceDescription, string sourceWavel)
        {
            // get xml device model information
            DeviceModel modelInfo = GetModelFromTypeName(model);
            // A model name that does not match any listed OSA model's ToString text returns false
            // before any device is created.
            if (null == modelInfo)
            {
                GC.KeepAlive(this);
                return false;
            }
            
            uint serialNumber;
            try
            {
                // create device, with the model name, set source configuration, then setup virtual device
                serialNumber = m_deviceMgr.CreateVirtualOSA(modelInfo.GetInstrumentType(), modelInfo.GetInstrumentSeries());
                // OSA300-series devices take a text description, for example "Laser (1532.8323
                // nm)". Blackbody rows carry an empty wavelength, so they pass just the
                // description. Other series receive a peak configuration built from the same two
                // strings.
                if (modelInfo.GetInstrumentSeries() == Series.OSA300)
                {
                    string sourceConfig = null;
                    if (sourceWavel.Equals("")) sourceConfig = sourceDescription;
                    else sourceConfig = sourceDescription + " (" + sourceWavel+")";
                    m_deviceMgr.ConfigureVirtualOSA300(serialNumber, sourceConfig);
                }
                else
                {
                    m_deviceMgr.ConfigureVirtualOSA(serialNumber, GetSourceConfiguration(sourceDescription, sourceWavel));
                }
            }
            catch (InstrumentGenerationException)
            {
                return false;
            }

            return true;
        }

        /* Create and virtual OSA and add it to FTSGUI */
        public bool AddVirtualRedstoneFromSPF2(string fileFullPath)
        {
            // Validate SPF2
            string model;
            try
            {
                // The model name is read from the SPF2 file itself. The shown code then matches it
                // against the OSA model list exactly as AddVirtualOSA does.
                model = m_deviceMgr.ValidateAndGetModelNameFromRawInterferogramsInSPF2( fileFullPath );
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, "Error Initializing Virtual Redstone", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unexpected Error Initializing Virtual Redstone", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                return false;
            }

            // get xml device model information
            DeviceModel modelInfo = GetModelFromTypeName( model );
            if (null == modelInfo)
            {
                GC.KeepAlive(this);
                return false;
            }

            // create device, with the model name, set source configuration, then setup virtual device
            try
            {
                uint serialNumber = m_deviceMgr.CreateVirtualOSA(modelInfo.GetInstrumentType(), modelInfo.GetInstrumentSeries());
                // A device created here is configured from the same SPF2 file instead of from a
                // source selection.
                m_deviceMgr.ConfigureVirtualOSA300FromSPF2( serialNumber, fileFullPath );
            }
            catch (InstrumentGenerationException)
            {
                return false;
            }
            

            return true;
        }

        /* Add user selected item to the FTSGUI application*/
        public bool AddVirtualInstrument(string model)
        {

            // When the FirstInstance setting is false, nothing is added and the result is false.
            if ( GlobalData.UserSettings().FirstInstance )
            {
                List<ISpectrumDevice> devices = m_deviceMgr.GetAllAvailableVirtualSpectrumDevices();
                foreach (var device in devices)
                {
                    // Devices are matched by model string. If AddVirtualDevice refuses one match,
                    // the loop moves on to the next device with the same model, so true means the
                    // first accepted match was added.
                    if (model.Equals(device.GetDeviceModel())
                        && m_deviceMgr.AddVirtualDevice(device, m_settings.Plugins))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        /* Gets the device model object based on model name string. */
        public static DeviceModel GetModelFromTypeName(string model)
        {
            // Matching compares the whole ToString text with case; the first equal model wins and
            // null means no match.
            foreach (var oModel in OSAModelInformation.ListAllOSAModels(false))
            {
                if (model.Equals(oModel.ToString()))
                {
                    return oModel;
                }
            }
            return null;
        }

        /* Since we don't receive the exact wavelength from drop down selection, we need to get the exact wavelength from the string */
        public static double GetSourceCenterWavelength(string wavelengthString) 
        {
            try
            {
                // Drops the last three characters, the " nm" suffix, and parses with the invariant
                // culture: "1532.8323 nm" gives "1532.8323" and then 1532.8323. Strings shorter
                // than three characters or with non-numeric text throw, which the catch turns into
                // 0.
                return double.Parse(wavelengthString.Substring(0, wavelengthString.Length - 3), System.Globalization.CultureInfo.InvariantCulture );
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return 0;
            }
        }

        /* Get the model object from selected item index.*/
        private object GetSelectedModel()
        {
            if (GlobalData.UserSettings().FirstInstance)
            {
                // With no selection, the first row's Tag is used. This needs PopulateDeviceList to
                // have stored at least one row.
                var collection = m_lvDevices.SelectedItems;
                if (collection.Count == 0)
                {
                    var model = m_lvDevices.Items[0].Tag;
                    GC.KeepAlive(this);
                    return model;
                }

                var item = collection[0];
                var mod = item.Tag;
                GC.KeepAlive(this);
                return mod; 
            }
            return null;
        }

        //Return true if the HITRAN water data file exists.
        private bool IsHITRANDataAvailable()
        {
            bool bOutput;
            // The path is relative, so it is resolved against the process's current directory.
            string pathNameOfEHITRANObject = @".\HITRAN\H2O_hit12.zip";
            bOutput = GlobalData.FileSystem().DoesFileExist(pathNameOfEHITRANObject, false);

            GC.KeepAlive(this);
            return bOutput;
        }

        private ListViewItem[] GetAvailableSources(ISpectrumDevice model) 
        {
            // Virtual spectrum devices get no source list, which disables the source list view for
            // them.
            return null;
        }

        /// <summary>
        /// Returns one row per selectable source: the first column holds the source kind and the
        /// sub-item holds the center wavelength text that GetSourceCenterWavelength later parses.
        /// Any name not matched here returns null, which also keeps the model out of the device
        /// list.
        /// </summary>
        private ListViewItem[] GetAvailableSources(DeviceModel model)
        {

            if (model.ToString().Equals("Redstone302"))
            {
                ListViewItem[] list = new ListViewItem[] {new ListViewItem("Laser"),
                        new ListViewItem("Laser"), new ListViewItem("SLD")};
                list[0].SubItems.Add(string.Format(CultureInfo.InvariantCulture, "632.9918 nm"));
                list[1].SubItems.Add(string.Format(CultureInfo.InvariantCulture, "1532.8323 nm"));
                list[2].SubItems.Add(string.Format(CultureInfo.InvariantCulture, "1550.0 nm"));
                return list;
            }
            else if (model.ToString().Equals("Redstone305"))
            {
                // default for no hitran installed
                ListViewItem[] list = new ListViewItem[] {new ListViewItem("Laser"),
                        new ListViewItem("SLD"), new ListViewItem("Laser"), new ListViewItem("Blackbody (1500K)")};

                list[0].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "1532.8323 nm") );
                list[1].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "1550.0 nm") );
                list[2].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "4600.0 nm") );
                list[3].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "") );
                // When the HITRAN file exists, the four default rows are rebuilt with a fifth H₂O
                // absorption row appended. The blackbody rows keep an empty wavelength text.
                if ( IsHITRANDataAvailable() )
                {
                    list = new ListViewItem[] {new ListViewItem("Laser"),
                            new ListViewItem("SLD"), new ListViewItem("Laser"), new ListViewItem("Blackbody (1500K)"), new ListViewItem("Blackbody (1500K), H₂O Absorption")};

                    list[0].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "1532.8323 nm") );
                    list[1].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "1550.0 nm") );
                    list[2].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "4600.0 nm") );
                    list[3].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "") );
                    list[4].SubItems.Add( string.Format(CultureInfo.InvariantCulture, "") );
                }
                return list;
            }
            else if (model.ToString().Equals("OSA201C"))
            {
                ListViewItem[] list = new ListViewItem[2];
                // AddLaserSource and AddASESource format with one decimal, so 543 becomes "543.0
                // nm", which parses back to 543.0.
                AddLaserSource(list, 0, 543);
                AddASESource(list, 1, 853);
                return list;
            }
            else if (model.ToString().Equals("OSA202C"))
            {
                ListViewItem[] list = new ListViewItem[2];
                AddLaserSource(list, 0, 780);
                AddASESource(list, 1, 1550);
                return list;
            }
            else if (model.ToString().Equals("OSA203C"))
            {
                ListViewItem[] list = new ListViewItem[2];
                AddLaserSource(list, 0, 1550);
                AddASESource(list, 1, 2000);
                return list;
            }
            else if (model.ToString().Equals("OSA205C"))
            {
                ListViewItem[] list = new ListViewItem[2];
                AddLaserSource(list, 0, 2800);
                AddASESource(list, 1, 3390);
                return list;
            }
            // else, custom
            return null;
        }

        private string GetWavelengthRange(ISpectrumDevice model)
        {
            // Rounds both limits to whole nanometres with the invariant culture, for example 600.4
            // and 1700.6 give "600 - 1701 nm".
            var str = string.Format(CultureInfo.InvariantCulture, "{0:F0} - {1:F0} nm", model.MinimumWavelength(), model.MaximumWavelength());
            GC.KeepAlive(this); 
            return str;
        }

        private string GetWavelengthRange(DeviceModel model)
        {
            XAxisRange range = model.WavelengthRange;
            string str = range.ToString();
            GC.KeepAlive(this); return str;
        }

        private void AddLaserSource(ListViewItem[] itemList, uint index, double centerWavelength)
        {
            itemList[index] = new ListViewItem("Laser");
            itemList[index].SubItems.Add(string.Format(CultureInfo.InvariantCulture, "{0:F1} nm", centerWavelength));
            GC.KeepAlive(this);
        }
        private void AddASESource(ListViewItem[] itemList, uint index, double centerWavelength)
        {
            itemList[index] = new ListViewItem("ASE");
            itemList[index].SubItems.Add(string.Format(CultureInfo.InvariantCulture, "{0:F1} nm", centerWavelength));
            GC.KeepAlive(this);
        }
        private void AddFPSource(ListViewItem[] itemList, uint index, double centerWavelength)
        {
            itemList[index] = new ListViewItem("FP");
            itemList[index].SubItems.Add(string.Format(CultureInfo.InvariantCulture, "{0:F1} nm", centerWavelength));
            GC.KeepAlive(this);
        }

        // Refer to documentation to understand the various configuration options for wavelength, FWHM, amplitude
        private VirtualSpectrometerConfiguration GetSourceConfiguration(string sourceDescription, string sourceWavel)
        {
            VirtualSpectrometerConfiguration VSC;
            // The description text is the source kind from the source list's first column, so only
            // "Laser" and "ASE" get their own peaks; every other kind uses the comb below.
            if (sourceDescription.Equals("Laser"))
            {
                VSC = new VirtualSpectrometerConfiguration(4);
                VSC.centerWavelength_nm[0] = GetSourceCenterWavelength(sourceWavel);
                double centerWavelength = VSC.centerWavelength_nm[0];
                // The width grows with the square of the center wavelength: 1550 nm gives 1550 ×
                // 1550 × 1e-10 ≈ 0.00024 nm. The literal is a float, so the factor is only
                // approximately 1e-10.
                VSC.fwhm_nm[0] = centerWavelength*centerWavelength*1e-10f;
                VSC.peakAmplitude[0] = 1;

                VSC.peakNum = 1;
            }
            else if (sourceDescription.Equals("ASE"))
            {
                VSC = new VirtualSpectrometerConfiguration(1);
                VSC.centerWavelength_nm[0] = GetSourceCenterWavelength(sourceWavel);
                // The ASE source is one broad peak 10 nm wide at 0.01 of full amplitude.
                VSC.fwhm_nm[0] = 10;
                VSC.peakAmplitude[0] = 0.01;

                VSC.peakNum = 1;
            }
            else
            {
                // mostly used to simulate OSAs
                VSC = new VirtualSpectrometerConfiguration(50);
                // An unparsable wavelength yields a center of 0, so the comb below is then built
                // around 0 nm.
                VSC.centerWavelength_nm[0] = GetSourceCenterWavelength(sourceWavel);
                VSC.fwhm_nm[0] = 0.01;
                VSC.peakAmplitude[0] = 0.1;

                int peakIndex = 1;
                // Each pass adds one peak above and one below the center, 0.5 nm × i away, with
                // the same width and amplitude scaled by exp(-i²/40). For example, i = 1 gives 0.1
                // × 0.975 at ±0.5 nm, and i = 24 reaches ±12 nm at about 5.6e-7. The loop fills
                // indices 1 through 48.
                for (int i = 1; i < 25; ++i)
                {
                    VSC.fwhm_nm[peakIndex] = VSC.fwhm_nm[0];
                    VSC.peakAmplitude[peakIndex] = Math.Exp(-i * i / 40.0) * VSC.peakAmplitude[0];
                    VSC.centerWavelength_nm[peakIndex] = VSC.centerWavelength_nm[0] + i * 0.5;
                    peakIndex++;

                    VSC.fwhm_nm[peakIndex] = VSC.fwhm_nm[0];
                    VSC.peakAmplitude[peakIndex] = Math.Exp(-i * i / 40.0) * VSC.peakAmplitude[0];
                    VSC.centerWavelength_nm[peakIndex] = VSC.centerWavelength_nm[0] - i * 0.5;
                    peakIndex++;
                }

                // The center peak plus 24 pairs gives 49 peaks.
                VSC.peakNum = (UInt16)peakIndex;
            }
            GC.KeepAlive(this);
            return VSC;
        }
    }
}
