/*
 * Backs the reference database tree. It wraps an IReferenceDatabase together with a
 * ReferenceListViewModel built from it, and its commands act on whatever item TreeView has
 * selected. References are imported in one of two ways: HITRAN .par files are copied into the user
 * reference directory, and other files go through LoadTraceFromFileController, which hands the
 * parsed trace back through this object's LoadTrace. Spectra calculated from HITRAN models come
 * back through an event and are inserted the same way. After changes, and on every PropertyChanged
 * raised by the database, the whole database is written out again. The window set with SetWindow
 * owns the confirmation dialogs and the calculator.
 */
using FTSUserInterface.Controllers.FileIO;
using FTSUserInterface.Controllers.Spectroscopy;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Spectroscopy;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using RalleLin;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.Formatting;
using RalleLin.Spectroscopy;
using RalleLin.Spectroscopy.Database;
using RalleLin.Threading;
using Windows = System.Windows.Forms;

namespace FTSUserInterface.ViewModel
{
    /// <summary>
    /// View model for the <see cref="ReferenceDatabaseControl"/> control.
    /// </summary>
    public class ReferenceDatabaseViewModel : NotifyPropertyChangeBase, ITraceLoadInterface, IUserInteractionInterface, IStatusDisplay
    {
        /// <summary>
        /// Assigned once in the constructor and checked there for null.
        /// </summary>
        private IReferenceDatabase database;

        /// <summary>
        /// Stays null until SetWindow is called, and is passed as owner to dialogs and to the
        /// spectrum calculator.
        /// </summary>
        private Window _window;

        public ReferenceDatabaseViewModel( IReferenceDatabase referenceDatabase )
        {
            if ( referenceDatabase == null )
            {
                throw new ArgumentNullException( "referenceDatabase", "The database must not be null." );
            }

            database = referenceDatabase;
            referenceDatabase.PropertyChanged += referenceDatabase_PropertyChanged;
            TreeView = new ReferenceListViewModel( referenceDatabase );
        }

        /// <summary>
        /// When the sender is a reference backed by an existing file, the reference is loaded if
        /// needed and written back in the format implied by its file-name extension. An IOException
        /// is only written to the console. The database itself is saved whether or not the sender
        /// was such a reference.
        /// </summary>
        private void referenceDatabase_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Update / Save the reference file (if it is physically saved).
            ReferenceSpectrum reference = sender as ReferenceSpectrum;

            if ( reference != null && File.Exists( reference.FileName ) )
            {
                try
                {
                    if ( !reference.IsLoaded )
                    {
                        reference.Load();
                    }

                    reference.Save( reference.FileName, SpectrumFileFormatUtil.GetFileFormatFromFileName( reference.FileName ) );
                }
                catch ( IOException ex )
                {
                    Console.WriteLine( ex );
                }
            }

            SaveDatabase();
        }

        public void SetWindow( Window window )
        {
            _window = window;
        }

        /// <summary>
        /// Destination for "load as trace". While it is null, both loading and saving the selected
        /// reference are disabled.
        /// </summary>
        public ITraceLoadInterface TraceLoadInterface { get; set; }

        public ReferenceListViewModel TreeView { get; set; }

        #region Commands

        /// <summary>
        /// Each get returns a new RelayCommand that pairs an action with its can-execute check.
        /// </summary>
        public ICommand ImportReference
        {
            get
            {
                return new RelayCommand( ImportNewReference, CanImportReference );
            }
        }

        public ICommand SaveReference
        {
            get
            {
                return new RelayCommand( SaveSelectedReference, CanSaveSelectedReference );
            }
        }

        public ICommand RemoveReference
        {
            get
            {
                return new RelayCommand( RemoveSelectedReference, CanRemoveSelectedReference );
            }
        }

        public ICommand LoadReferenceAsTrace
        {
            get
            {
                return new RelayCommand( LoadSelectedReferenceAsTrace, CanLoadSelectedReferenceAsTrace );
            }
        }

        public ICommand NewFolder
        {
            get
            {
                return new RelayCommand( CreateNewFolder, CanCreateNewFolder );
            }
        }

        public ICommand CalculateSpectrum
        {
            get
            {
                return new RelayCommand( CalculateSpectrumFromSelectedReference, CanCalculateSpectrumFromSelectedReference );
            }
        }

        #endregion Commands

        /// <summary>
        /// The ".par" test ignores case, so "LINES.PAR" also takes the HITRAN path. Every other
        /// file is parsed by LoadTraceFromFileController, which gets this object as both trace-load
        /// and user-interaction interface, so a successful parse ends in LoadTrace, where the trace
        /// becomes a reference.
        /// </summary>
        private void ImportNewReference()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = "Reference Files|*.par;*.spf2;*.spf2x;*.spc;*.csv;*.jdx|All files|*.*" };
            if ( openFileDialog.ShowDialog().GetValueOrDefault() )
            {
                string fileName = openFileDialog.FileName;
                if ( fileName.EndsWith( ".par", true, CultureInfo.InvariantCulture ) )
                {
                    IReference reference = ImportHITRANReference( fileName );
                    if ( reference != null )
                    {
                        TreeView.SelectReference( reference );
                    }
                }
                else
                {
                    var spectrumLoader = new LoadTraceFromFileController( fileName, this, this, SynchronizationContext.Current );
                    bool success = spectrumLoader.Run( false );

                    if ( !success )
                    {
                        MessageBox.Show( "Unknown format, cannot import reference file.", "Failed to read reference", MessageBoxButton.OK, MessageBoxImage.Error );
                    }
                }
            }
        }

        /// <summary>
        /// Returns null after showing an error when the trace is not a Trace with array data, or
        /// its spectrum is not a SpectrumBase. Otherwise the spectrum type picks the class:
        /// transmission gives TransmittanceReference, cross section gives CrossSection, absorbance
        /// gives AbsorbanceReference, and emission gives GeneralReference. Any other type is
        /// rejected with a message naming it.
        /// </summary>
        private static ReferenceSpectrum CreateReference( ITrace trace )
        {
            var referenceTrace = trace as Trace;
            if ( referenceTrace == null || !( referenceTrace.data is TraceDataWithArray ) )
            {
                MessageBox.Show( "Read in reference spectrum does not contain any data. Import failed.", "Import failed", MessageBoxButton.OK, MessageBoxImage.Error );
                return null;
            }

            var spectrum = trace.Spectrum as SpectrumBase;
            if ( spectrum == null )
            {
                MessageBox.Show( "Read in reference spectrum does not contain any data. Import failed.", "Import failed", MessageBoxButton.OK, MessageBoxImage.Error );
                return null;
            }

            if ( spectrum.Type == SpectrumType.TransmissionSpectrum )
            {
                return new TransmittanceReference( spectrum );
            }

            if ( spectrum.Type == SpectrumType.CrossSection )
            {
                return new CrossSection( spectrum );
            }

            if ( spectrum.Type == SpectrumType.AbsorbanceSpectrum )
            {
                return new AbsorbanceReference( spectrum );
            }

            if ( spectrum.Type == SpectrumType.EmissionSpectrum )
            {
                return new GeneralReference( spectrum );
            }

            MessageBox.Show( string.Format( "Read in reference spectrum contains spectrum of type: {0} which cannot be used as a reference. Import failed.", spectrum.Type ), "Import failed", MessageBoxButton.OK, MessageBoxImage.Error );
            return null;
        }


        /// <summary>
        /// Returns -1 in every case, because the trace becomes a database entry instead of a
        /// displayed trace with an index. A successful conversion is flagged as user-added,
        /// inserted, saved, and announced as an "Items" change.
        /// </summary>
        public int LoadTrace( ITrace trace )
        {
            ReferenceSpectrum newReference = CreateReference( trace );

            if ( newReference != null )
            {
                newReference.IsUserAdded = true;
                database.InsertReference( newReference );

                OnReferenceListChanged();
            }

            return -1;
        }

        /// <summary>
        /// The requested index is ignored.
        /// </summary>
        public int LoadTrace( ITrace trace, uint index )
        {
            return LoadTrace( trace );
        }

        public void OnRawTraceLoaded( uint traceIndex )
        {
            // Do nothing...
        }

        public void RefreshGraph( bool rescaleX, bool rescaleY )
        {
            // Do nothing...
        }

        #region IUserInteractionInterface
        /// <summary>
        /// Forwards to the Windows Forms message box for callers such as the file-load controller.
        /// </summary>
        public Windows.DialogResult ShowMessageBox_WF( string message, string title, Windows.MessageBoxButtons buttons, Windows.MessageBoxIcon icon )
        {
            return Windows.MessageBox.Show( message, title, buttons, icon );
        }

        /// <summary>
        /// Show a status messages in a panel below the main action.
        /// </summary>
        public void ShowStatusMessage( string message )
        {
            // Do nothing...
        }

        /// <summary>
        /// Show a message as an error message to the user.
        /// </summary>
        public void ShowErrorMessage( string message )
        {
            // Do nothing...
        }

        #endregion

        /// <summary>
        /// Parses the .par file and then asks the user for a name. A cancelled dialog returns null
        /// before anything is copied or inserted. The original file is copied into the user
        /// reference directory under a random name with ".par" appended, so "k3jq0x2a.5tb" becomes
        /// that directory's path followed by "k3jq0x2a.5tb.par".
        /// </summary>
        private IReference ImportHITRANReference( string fileName )
        {
            using ( var inputFile = new StreamReader( fileName ) )
            {
                var metadata = new HITRANMetadata();
                HITRANReferenceSpectrum newReference = HITRANReferenceSpectrum.LoadFromFile( inputFile, metadata );

                if ( !QueryUserForNameOfReference( newReference ) )
                {
                    return null;
                }

                newReference.IsUserAdded = true;

                var referenceIO = new UserReferenceDatabaseIO();
                if ( !referenceIO.ReferenceDirectoryExists() )
                {
                    referenceIO.CreateReferenceDirectory();
                }

                // Get a random filename and make sure the reference properly refers to the saved spectrum.
                string filename = Path.GetRandomFileName();
                string fileExtension = ".par";
                string pathToReferences = referenceIO.ReferenceDirectory;
                string newFileName = pathToReferences + filename + fileExtension;

                // FileName is set before the copy, so the reference points at the private copy
                // instead of the file the user picked.
                newReference.FileName = newFileName;
                File.Copy( fileName, newReference.FileName, overwrite: true );

                // Insert the reference in the database.
                database.InsertReference( newReference );
                OnReferenceListChanged();
                return newReference;
            }
        }

        /// <summary>
        /// Saves first and then raises "Items", so anything reacting to the change sees a database
        /// that is already stored.
        /// </summary>
        private void OnReferenceListChanged()
        {
            SaveDatabase();
            NotifyPropertyChanged( "Items" );
        }

        /// <summary>
        /// The name and molecular weight are pre-filled only when the file supplied a name. The
        /// entered name is converted by TexParser to a Unicode string before being stored. Closing
        /// the dialog without a result counts as cancel and returns false.
        /// </summary>
        private static bool QueryUserForNameOfReference( HITRANReferenceSpectrum newReference )
        {
            var lineByLineDialog = new QueryLineByLinePropertiesDialog();

            if ( !string.IsNullOrEmpty( newReference.Name ) )
            {
                lineByLineDialog.SetName = newReference.Name;
                lineByLineDialog.SetMolecularWeight = newReference.MolecularWeight;
            }

            if ( lineByLineDialog.ShowDialog().GetValueOrDefault() )
            {
                newReference.Name = new TexParser().ToUnicodeString( lineByLineDialog.SetName );
                newReference.MolecularWeight = lineByLineDialog.SetMolecularWeight;

                return true;
            }

            return false;
        }

        private bool CanImportReference()
        {
            return true;
        }

        /// <summary>
        /// Gives the title of the selected folder. It gives an empty string when nothing or a
        /// reference is selected, or when the selection is one of the two top-level HITRAN and
        /// spectrum categories.
        /// </summary>
        private string CurrentFolderName
        {
            get
            {
                var currentFolder = TreeView.SelectedItem as ReferenceViewCategoryItem;

                if ( currentFolder != null && currentFolder.Title != ReferenceListViewModel.TitleOfHITRANCategory && currentFolder.Title != ReferenceListViewModel.TitleOfSpectrumCategory )
                {
                    return currentFolder.Title;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Adds a counter until the path is unused. If "New Folder" and "New Folder (1)" already
        /// exist under the current folder, the loop tries "(1)" and then returns "New Folder (2)".
        /// The suffix is added to the whole built path.
        /// </summary>
        private string GetNameForNewFolder()
        {
            string defaultName = DatabasePath.BuildPath( CurrentFolderName, "New Folder" );
            string nameToReturn = defaultName;

            int suffixNumber = 0;
            while ( database.ExistsCategory( nameToReturn ) )
            {
                nameToReturn = string.Format( "{0:S} ({1:D})", defaultName, ++suffixNumber );
            }

            return nameToReturn;
        }

        public void CreateNewFolder()
        {
            string nameOfNewFolder = GetNameForNewFolder();

            database.CreateCategory( nameOfNewFolder );
        }

        /// <summary>
        /// Enabled only while TreeView reports no selected category, that is null or empty.
        /// </summary>
        public bool CanCreateNewFolder()
        {
            return string.IsNullOrEmpty( TreeView.SelectedCategory );
        }

        public void MoveReferenceIntoCategory( string categoryName, IReference reference )
        {
            database.UpdateCategory( reference, categoryName );
        }

        /// <summary>
        /// Both arguments are required; a null one throws ArgumentNullException.
        /// </summary>
        public void MoveReferenceToAfter( IReference movedReference, IReference afterReference )
        {
            if ( movedReference == null )
            {
                throw new ArgumentNullException( "movedReference", "Cannot move a null reference." );
            }

            if ( afterReference == null )
            {
                throw new ArgumentNullException( "afterReference", "Cannot move a reference to after a null reference." );
            }

            if ( ReferenceEquals( movedReference, afterReference ) )
            {
                return;
            }

            // Reordering is done by removal followed by reinsertion after the target. A reference
            // dropped onto itself keeps its place.
            database.RemoveReference( movedReference );
            database.InsertReferenceAfter( movedReference, afterReference );
        }

        /// <summary>
        /// Runs only when CanRemoveSelectedReference allows it, and asks for confirmation first.
        /// For a reference, its file is deleted before the database entry is removed. For a folder,
        /// the category named by CurrentFolderName is deleted together with its contents. Both
        /// cases save the database and clear the selection.
        /// </summary>
        private void RemoveSelectedReference()
        {
            if ( !CanRemoveSelectedReference() )
            {
                return;
            }

            var referenceViewItem = TreeView.SelectedItem as ReferenceSpectrumViewItem;

            if ( referenceViewItem != null )
            {
                IReference referenceToRemove = referenceViewItem.ReferenceSpectrum;

                string message = string.Format( "Do you want to remove the reference {0:S} from your database? This action cannot be undone. ", referenceToRemove.Name );
                var dialog = new OSAMessageBox( _window, message, "Remove Reference", "Delete", "Cancel" );
                if ( dialog.ShowDialog() == false )
                {
                    return;
                }

                DeleteReferenceFile( referenceToRemove );

                database.RemoveReference( referenceToRemove );
                SaveDatabase();
                TreeView.SelectedItem = null;
            }
            else
            {
                var categoryViewItem = TreeView.SelectedItem as ReferenceViewCategoryItem;

                if ( categoryViewItem != null )
                {
                    string message = string.Format( "Do you want to remove the folder '{0:S}' and all of its contents? This action cannot be undone. ", categoryViewItem.Title );
                    var dialog = new OSAMessageBox( _window, message, "Remove References", "Delete", "Cancel" );
                    if ( dialog.ShowDialog() == false )
                    {
                        return;
                    }

                    database.DeleteCategory( CurrentFolderName, removeOrphans: true );
                    SaveDatabase();
                    TreeView.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Deletes the file only when it exists and its path contains the user reference directory,
        /// so files stored anywhere else stay on disk. This is a substring test on the path.
        /// </summary>
        private static void DeleteReferenceFile( IReference currentReference )
        {
            var referenceIO = new UserReferenceDatabaseIO();
            if ( referenceIO.FileExists( currentReference.FileName ) && currentReference.FileName.Contains( referenceIO.ReferenceDirectory ) )
            {
                File.Delete( currentReference.FileName );
            }
        }

        /// <summary>
        /// Folders can be removed only when editable, references only when not built in, and any
        /// other selection not at all.
        /// </summary>
        public bool CanRemoveSelectedReference()
        {
            var categoryViewItem = TreeView.SelectedItem as ReferenceViewCategoryItem;

            if ( categoryViewItem != null )
            {
                return categoryViewItem.IsEditable;
            }

            var referenceViewItem = TreeView.SelectedItem as ReferenceSpectrumViewItem;
            return referenceViewItem != null && !referenceViewItem.IsBuiltIn;
        }

        /// <summary>
        /// Builds a trace from the selected reference, loads it through TraceLoadInterface, and
        /// rescales both axes. If that interface also handles user interaction, it reports the
        /// trace letter derived from the returned index. Read errors of the two caught kinds are
        /// shown together with the reference's file name.
        /// </summary>
        private void LoadSelectedReferenceAsTrace()
        {
            var referenceViewItem = TreeView.SelectedItem as ReferenceSpectrumViewItem;

            if ( referenceViewItem != null )
            {
                var referenceToLoad = referenceViewItem.ReferenceSpectrum as ReferenceSpectrum;

                if ( referenceToLoad == null || TraceLoadInterface == null )
                {
                    return;
                }

                try
                {
                    TraceData_Spectrum traceData = referenceToLoad.CreateTrace();
                    int traceIndex = TraceLoadInterface.LoadTrace( new Trace( traceData ) );
                    TraceLoadInterface.RefreshGraph( rescaleX: true, rescaleY: true );

                    var userInterface = TraceLoadInterface as IUserInteractionInterface;
                    if ( userInterface != null )
                    {
                        // 50 is only the starting capacity; the builder grows for longer names.
                        var message = new StringBuilder( 50 );

                        message.Append( "Loaded reference '" );
                        message.Append( traceData.Name );
                        message.Append( "' into trace " );
                        message.Append( Trace.GetLetterStringFromIndex( (uint)traceIndex, DisplayView.Spectrum ) );

                        userInterface.ShowStatusMessage( message.ToString() );
                    }
                }
                catch ( FileLoadException ex )
                {
                    MessageBox.Show( string.Format( "The file associated with the selected reference could not be read, {0:S}. FileName: {1:S}", ex.Message, referenceToLoad.FileName ), "Failed to load reference", MessageBoxButton.OK, MessageBoxImage.Error );
                }
                catch ( InvalidOperationException ex )
                {
                    MessageBox.Show( string.Format( "The file associated with the selected reference could not be read, {0:S}. FileName: {1:S}", ex.Message, referenceToLoad.FileName ), "Failed to load reference", MessageBoxButton.OK, MessageBoxImage.Error );
                }
            }
        }

        private bool CanLoadSelectedReferenceAsTrace()
        {
            return EnableLoadSelectedReferenceAsTrace;
        }

        /// <summary>
        /// Gets a value indicating whether the selected reference can be loaded as a trace.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the selected reference can be loaded as a trace; otherwise, <c>false</c>.
        /// </value>
        public bool EnableLoadSelectedReferenceAsTrace
        {
            // HITRAN model entries are excluded because they hold line data to calculate from, not
            // a spectrum to display.
            get
            {
                if ( TraceLoadInterface == null )
                {
                    return false;
                }

                var spectrumViewItem = TreeView.SelectedItem as ReferenceSpectrumViewItem;
                return spectrumViewItem != null && !spectrumViewItem.IsHITRANModel;
            }
        }

        /// <summary>
        /// Depends on the command being enabled only for HITRAN selections, since the selection and
        /// the cast are not checked here. The calculation runs on a background worker, and its
        /// result arrives through OnReferenceCalculated.
        /// </summary>
        private void CalculateSpectrumFromSelectedReference()
        {
            var referenceViewModel = TreeView.SelectedItem as ReferenceSpectrumViewItem;
            var reference = referenceViewModel.ReferenceSpectrum as HITRANReferenceSpectrum;

            var calculationWorker = new ReferenceSpectrumCalculator();
            calculationWorker.OnReferenceCalculated += calculator_OnReferenceCalculated;
            calculationWorker.OwningWindow = _window;
            calculationWorker.Start( reference, new RalleLin.Threading.BackgroundWorker() );
        }

        /// <summary>
        /// The handler unsubscribes itself first, so each calculator reports to this view model
        /// once. A null result adds nothing. Otherwise the reference is inserted, saved, and
        /// selected in the tree.
        /// </summary>
        private void calculator_OnReferenceCalculated( object sender, EventArgs e )
        {
            var calculator = sender as ReferenceSpectrumCalculator;
            calculator.OnReferenceCalculated -= calculator_OnReferenceCalculated;
            if ( calculator.GetReference() != null )
            {
                database.InsertReference( calculator.GetReference() );

                OnReferenceListChanged();
                TreeView.SelectReference( calculator.GetReference() );
            }
        }

        private bool CanCalculateSpectrumFromSelectedReference()
        {
            return EnableCalculateSpectrumFromSelectedReference;
        }

        /// <summary>
        /// Gets a value indicating whether the selected reference can be used to calculate a spectrum.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the selected reference can be used to calculate a spectrum; otherwise, <c>false</c>.
        /// </value>
        public bool EnableCalculateSpectrumFromSelectedReference
        {
            // The counterpart of loading as a trace: only HITRAN model references can be
            // calculated from.
            get
            {
                var referenceViewModel = TreeView.SelectedItem as ReferenceSpectrumViewItem;
                return referenceViewModel != null && referenceViewModel.IsHITRANModel;
            }
        }

        private void SaveSelectedReference()
        {
            if ( !CanSaveSelectedReference() )
            {
                return;
            }

            var spectrumViewItem = TreeView.SelectedItem as ReferenceSpectrumViewItem;
            if ( spectrumViewItem != null )
            {
                var controller = new SaveSingleReferenceController( spectrumViewItem.ReferenceSpectrum as ReferenceSpectrum );
                controller.Save();
            }
        }

        /// <summary>
        /// Saving is allowed in exactly the cases where loading as a trace is.
        /// </summary>
        private bool CanSaveSelectedReference()
        {
            return CanLoadSelectedReferenceAsTrace();
        }

        /// <summary>
        /// Writes the whole database through a new writer on each call, including every
        /// PropertyChanged the database raises.
        /// </summary>
        private void SaveDatabase()
        {
            var writer = new UserReferenceDatabaseWriter();
            writer.Write( database );
        }
    }
}
