using System;

using System.Windows.Forms;

using RalleLin.Settings;
using System.Runtime.InteropServices;

using FTSGUI;
using RalleLin;

namespace FTSGUIController
{
    /// <summary>
    /// Logic for the saved acquisition settings dialog. Row indices in the list view match library
    /// element indices, because both come from the same ordering.
    /// </summary>
    internal class LoadAcquisitionSettingsDialog_Logic : DialogLogic
    {
        private AcquisitionSettingsLibrary m_settingsLibrary; //!< Reference to the global AcquisitionSettingsLibrary
        private MainViewController m_guiController;           //!< Reference to the MainViewController controlling the GUI
        private ListViewController m_listViewManager;         //!< Controller to setup the parameter list view

        public LoadAcquisitionSettingsDialog_Logic(AcquisitionSettingsLibrary library)
            : base()
        {
            m_settingsLibrary = library;
            m_listViewManager = new ListViewController();
            // Loads the library up front so that Count and GetItem reflect the files on disk.
            m_settingsLibrary.LoadFromDisk();

            GC.KeepAlive(this);
        }

        /*! Set GUIController (to change user settings from the ACQ dialog directly)
         *  Because of the construction order, the MainViewController pointer is
         *  not available on construction.
         */
        public void SetGUIController(MainViewController controller)
        {
            // Must be called before LoadSettings. Otherwise m_guiController is null and loading
            // throws.
            m_guiController = controller;
        }

        /*! Provide the data in the library in a format which can be easily processed by the .NET GUI
         * without any knowledge about the underlying API architecture.*/
        public string[,] GetSettingsLibrary()
        {
            UInt32 count = m_settingsLibrary.Count();

            // empty library
            if (count == 0)
            {
                GC.KeepAlive(this);
                // Returns null rather than an empty array, so callers must check for null.
                return null;
            }

            // Map library to string array (row, column)
            string[,] output = new string[count, 2];

            // Row i corresponds to library element i. The index methods below rely on this order.
            for (UInt32 i = 0; i < count; ++i)
            {
                AcquisitionSettingsLibraryItem item = m_settingsLibrary.GetItem(i);
                output[i, 0] = item.Description();
                output[i, 1] = item.GetSavedTimeStr();
            }

            GC.KeepAlive(this);
            return output;
        }

        /*! Setup the gui for describing the saved settings (more user friendly)
         * */
        public void SetupParameterList(ListView listview)
        {
            // May have have loaded a settings file since the library was loaded
            // while the Load Settings Dialog was represent, synchronize library with disk.
            m_settingsLibrary.LoadFromDisk();

            // Clears the list view
            listview.Clear();

            // Sets up the structure and header names of the list view.
            // Does not show units column.
            m_listViewManager.m_showUnitColumn = false;
            // InitializePropertiesList reads m_showUnitColumn, so it must be set before this call.
            // Columns 0 and 1 are relabelled afterwards.
            m_listViewManager.InitializePropertiesList(listview);

            // Rename first column label to Description
            listview.Columns[0].Text = "Description";

            // Rename second column label to Saved On
            listview.Columns[1].Text = "Saved On";

            // get the saved setting library's pairs of descriptions and saved times
            string[,] librarySettings = GetSettingsLibrary();

            // Updates the list view
            if (null != librarySettings)
            {
                // Length counts every cell of the two-column array, so Length / 2 is the number of
                // rows.
                for (Int32 i = 0; i < librarySettings.Length/2; ++i)
                {
                    string description = librarySettings[i, 0];
                    string savedFileHeader = librarySettings[i, 1];

                    // Creates the listView object that holds the saved settings entry
                    string[] itemNames = {description, savedFileHeader};
                    ListViewItem item = new ListViewItem(itemNames);
                    listview.Items.Add(item);
                }

                // Auto select first setting: triggers rename and deleting
                listview.Items[0].Selected = true;
                GC.KeepAlive(this);
            }
        }

        //! Called by .NET gui: loads the data at the specified element in the library to the current analysis settings
        public void LoadSettings(UInt32 element)
        {
            UInt32 size = m_settingsLibrary.Count();
            // Indices outside the range of the current library throw instead of being passed
            // through, for example a stale selection after a delete.
            if ( 0 != size && element < size )
            {
                m_guiController.LoadAcquisitionSettingsFromLibrary(element);
            }
            else throw new ArgumentException("Illegal index used in LoadAcquisitionSettingsDialog_Logic::LoadSettings");
            GC.KeepAlive(this);
        }

        //! Called by .NET gui: deletes the selected element in the acquisition settings library
        public void DeleteSettings(UInt32 element)
        {
            UInt32 size = m_settingsLibrary.Count();
            if (0 != size && element < size)
            {
                // Deleting shifts the indices of later elements, so callers should rebuild the
                // list view afterwards.
                m_settingsLibrary.DeleteElement(element);
            }
            else throw new ArgumentException("Illegal index used in LoadAcquisitionSettingsDialog_Logic::DeleteSettings");
            GC.KeepAlive(this);
        }

        //! Called by .NET gui: renames the selected element in the acquisition settings library to the input string
        public void RenameSettings(UInt32 element, string newDescription)
        {
            UInt32 size = m_settingsLibrary.Count();
            if (0 != size && element < size)
            {
                m_settingsLibrary.RenameElement( element, newDescription );
            }
            else throw new ArgumentException("Illegal index used in LoadAcquisitionSettingsDialog_Logic::RenameSettings");
            GC.KeepAlive(this);
        }

        //! Called by .NET gui: Sets up a treeview for selecting devices to upload.
        public void SetupTreeView(UInt32 element, TreeView treeview, [MarshalAs(UnmanagedType.U1)] bool bDoShowNotConnectedDevices)
        {
            AcquisitionSettingsHelper.SetupTreeView(treeview, m_settingsLibrary.GetUserSettings(element), bDoShowNotConnectedDevices,  null);
            GC.KeepAlive(this);
        }

        //! Called by .NET gui: Copies the selected SML file to AppData and assigns the upload time
        public void CopySettingsFileToLocalAppdataFolder(string sourceFilePath)
        {
            RalleLin.FileIO.UserSettingsFileHandler handler =
                new RalleLin.FileIO.UserSettingsFileHandler(new SoftwareSettings(), sourceFilePath);
            handler.ReadSettings();

            // The destination name is taken from the settings' saved time, not the source file
            // name. The copy then overwrites any existing file with the same name.
            string tempFilename = AcquisitionSettingsHelper.GenerateSmlFilename(handler.GetDateTimeOfLastReadSettings());
            string destinationFile = string.Format("{0}\\{1}", ApplicationData.GetApplicationDataFolder(), tempFilename);

            // The read above fails before this line for a file that cannot be read as settings, so
            // no copy is made in that case.
            System.IO.File.Copy(sourceFilePath, destinationFile, true);

            GC.KeepAlive(this);
        }
    }
}
