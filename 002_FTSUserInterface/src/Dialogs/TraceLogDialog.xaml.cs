/*
 * Shows two live trace logs, one fed through a library log worker and one through a GUI log
 * worker, both supplied by the caller. Each worker reports a full text snapshot of its log through
 * ProgressChanged. The handlers split the snapshot into lines, merge only unseen lines into a
 * linked list with the newest line first, and republish the list as a new ObservableCollection for
 * binding. Save buttons write a list to a chosen file. Toggle buttons start or stop continuous
 * saving: for the library log through SystemSettings, for the GUI log by appending each new batch
 * to a numbered file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using RalleLin;

namespace FTSUserInterface.Dialogs
{
    public partial class TraceLogDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The caller creates this worker; the dialog wires its events, starts it and disposes it
        /// when closing.
        /// </summary>
        private BackgroundWorker libWorker;
        private BackgroundWorker guiWorker;
        /// <summary>
        /// Library log lines with the newest at the head; LibMessages is rebuilt from this list on
        /// every update.
        /// </summary>
        private LinkedList<TraceListDialogItem> itemsLib;
        /// <summary>
        /// GUI log lines with the newest at the head and no two equal titles; GuiMessages is
        /// rebuilt from this list.
        /// </summary>
        private LinkedList<TraceListDialogItem> itemsGui;
        /// <summary>
        /// Path of the file the GUI log is appended to. Null, its starting value, or empty means
        /// continuous saving is off.
        /// </summary>
        private string fileNameForContinuouslySavedGUILog;

        /// <summary>
        /// Both workers must be idle, because RunWorkerAsync throws InvalidOperationException on a
        /// busy worker. The handlers and the WorkerReportsProgress and WorkerSupportsCancellation
        /// flags are set before the workers start, because ReportProgress and CancelAsync throw
        /// when their flag is false. Since the workers are started from the UI thread, they raise
        /// ProgressChanged on that thread, which lets the handlers touch the lists and bound
        /// properties directly.
        /// </summary>
        public TraceLogDialog(BackgroundWorker libraryReader, BackgroundWorker guiReader)
        {
            InitializeComponent();

            guiWorker = guiReader;
            itemsGui = new LinkedList<TraceListDialogItem>();

            libWorker = libraryReader;
            itemsLib = new LinkedList<TraceListDialogItem>();

            // Created before DataContext is set, so the first binding pass sees empty collections
            // rather than null.
            _libMessages = new ObservableCollection<TraceListDialogItem>();
            _guiMessages = new ObservableCollection<TraceListDialogItem>();

            libWorker.DoWork += libWorker_DoWork;
            libWorker.RunWorkerCompleted += libWorker_RunWorkerCompleted;
            libWorker.ProgressChanged += libWorker_ProgressChanged;
            libWorker.WorkerReportsProgress = true;
            libWorker.WorkerSupportsCancellation = true;


            guiWorker.DoWork += guiWorker_DoWork;
            guiWorker.RunWorkerCompleted += guiWorker_RunWorkerCompleted;
            guiWorker.ProgressChanged += guiWorker_ProgressChanged;
            guiWorker.WorkerReportsProgress = true;
            guiWorker.WorkerSupportsCancellation = true;

            libWorker.RunWorkerAsync();
            guiWorker.RunWorkerAsync();

            Closing += Window_Closing;

            // The window's bindings resolve against this instance's LibMessages and GuiMessages.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private ObservableCollection<TraceListDialogItem> _libMessages;

        public ObservableCollection<TraceListDialogItem> LibMessages
        {
            get { return _libMessages; }
            // Replacing the whole collection and raising PropertyChanged makes the bound view
            // reload the entire list on every update, instead of receiving item-level changes.
            private set
            {
                _libMessages = value;
                NotifyPropertyChanged("LibMessages");
            }
        }

        private ObservableCollection<TraceListDialogItem> _guiMessages;

        public ObservableCollection<TraceListDialogItem> GuiMessages
        {
            get { return _guiMessages; }
            private set
            {
                _guiMessages = value;
                NotifyPropertyChanged("GuiMessages");
            }
        }


        /// <summary>
        /// Runs on a thread-pool thread. RunThread gets the worker and the event args, through
        /// which it can report snapshots and observe cancellation.
        /// </summary>
        protected void libWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            var reader = new TraceLogRetriever();
            reader.RunThread(worker, e);
        }

        /// <summary>
        /// A null UserState is ignored. This handler treats each snapshot as newest line first: the
        /// first snapshot is copied into the list in order, and later only the text before the
        /// current head line counts as new.
        /// </summary>
        protected void libWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var logData = (string) e.UserState;

            if (logData == null)
            {
                return;
            }

            // Empty lines are skipped, but repeated lines are all kept, because this list has no
            // duplicate check.
            if (itemsLib.Count == 0)
            {
                var lines = logData.Split('\n');
                for (var i = 0; i < lines.Length; i++)
                {
                    if (!String.IsNullOrEmpty(lines[i]))
                    {
                        var item = new TraceListDialogItem {Title = lines[i]};
                        itemsLib.AddLast(item);
                    }
                }

                LibMessages = new ObservableCollection<TraceListDialogItem>(itemsLib);
            }
            else
            {
                // IndexOf finds the first occurrence of the head title. Example: the list holds
                // "beta","gamma" and the snapshot is "alpha\nbeta\ngamma". Then idx is 6, the
                // prefix "alpha\n" splits into "alpha" and "", and "alpha" goes to the front,
                // giving alpha, beta, gamma.
                var idx = logData.IndexOf(itemsLib.First.Value.Title);
                // If the head line is no longer in the snapshot, new lines cannot be placed
                // relative to it, so the whole snapshot is dropped and the list stays as it is.
                if (idx < 0)
                {
                    return;
                }

                var newMessages = logData.Substring(0, idx);
                var splitMessages = newMessages.Split('\n');
                // Walking backwards while adding at the front places the new lines ahead of the
                // old ones in their snapshot order.
                for (var i = splitMessages.Length - 1; i >= 0; i--)
                {
                    if (!String.IsNullOrEmpty(splitMessages[i]))
                    {
                        var item = new TraceListDialogItem {Title = splitMessages[i]};
                        itemsLib.AddFirst(item);
                    }


                }
                LibMessages = new ObservableCollection<TraceListDialogItem>(itemsLib);
            }
        }

        protected void libWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        protected void guiWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            var reader = new GuiCall();
            reader.RunThread(worker, e);
        }

        protected void guiWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var logData = (string) e.UserState;

            if (logData == null)
            {
                return;
            }

            if (itemsGui.Count == 0)
            {
                var lines = logData.Split('\n');
                for (var i = 0; i < lines.Length; i++)
                {
                    // Lines of five characters or fewer, empty ones included, are dropped here and
                    // in every other GUI step, including the writes to the continuous file.
                    if (lines[i].Length > 5)
                    {
                        var item = new TraceListDialogItem {Title = lines[i]};
                        // Contains uses TraceListDialogItem.Equals, which compares titles, so a
                        // repeated line is kept only once. AddFirst leaves the snapshot's last
                        // line at the head: "line one\nline two" gives line two, line one.
                        if (!itemsGui.Contains(item))
                        {
                            itemsGui.AddFirst(item);
                        }
                    }
                }

                // If continuous saving was switched on before any GUI log arrived, this first
                // batch is appended to the file in snapshot order. This write loop has no
                // duplicate check.
                if (IsSavingGUILog)
                {
                    using (var continuousLogSaver = new StreamWriter(fileNameForContinuouslySavedGUILog, true))
                    {
                        for (var i = 0; i < lines.Length; i++)
                        {
                            if (lines[i].Length > 5)
                            {
                                continuousLogSaver.WriteLine(lines[i]);
                            }
                        }
                    }
                }

                GuiMessages = new ObservableCollection<TraceListDialogItem>(itemsGui);
            }
            else
            {
                // The GUI log comes oldest first, so everything after the newest known line is
                // new; read forward, AddFirst keeps the newest line at the head. Duplicate titles
                // are skipped through Contains, which compares by Title.
                var idx = logData.LastIndexOf(itemsGui.First.Value.Title);
                // If the head line is missing from the snapshot, the update is skipped and nothing
                // is written to the continuous file.
                if (idx < 0)
                {
                    return;
                }

                // Example: head "msg two", snapshot "msg one\nmsg two\nmsg three". The text after
                // the last "msg two" is "\nmsg three", which splits into "" (dropped as too short)
                // and "msg three", which becomes the new head.
                var newMessages = logData.Substring(idx + itemsGui.First.Value.Title.Length);

                var splitMessages = newMessages.Split('\n');

                for (var i = 0; i < splitMessages.Length; i++)
                {
                    if (splitMessages[i].Length > 5)
                    {
                        var item = new TraceListDialogItem {Title = splitMessages[i]};
                        if (!itemsGui.Contains(item))
                        {
                            itemsGui.AddFirst(item);
                        }
                    }
                }

                // Only lines after the old head are appended, so the file grows by one batch per
                // update. The Contains check above is not repeated here.
                if (IsSavingGUILog)
                {
                    using (var continuousLogSaver = new StreamWriter(fileNameForContinuouslySavedGUILog, true))
                    {
                        // Written in snapshot order, oldest first, unlike the list.
                        for (var i = 0; i < splitMessages.Length; i++)
                        {
                            if (splitMessages[i].Length > 5)
                            {
                                continuousLogSaver.WriteLine(splitMessages[i]);
                            }
                        }
                    }
                }

                GuiMessages = new ObservableCollection<TraceListDialogItem>(itemsGui);
            }
        }

        protected void guiWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }


        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        
        /// <summary>
        /// Writes the list as shown, newest line first, one title per line, overwriting the chosen
        /// file. If the dialog is cancelled, ShowDialog returns false and nothing is written. The
        /// .csv filter does not change the content: each line is the raw title.
        /// </summary>
        private void LibSave_Click(object sender, RoutedEventArgs e)
        {
            
            var dlg = new SaveFileDialog
            {
                Filter = "Comma Separated Values|*.csv|All files|*.*"
            };
            if (dlg.ShowDialog() == true)
            {
                var file = new StreamWriter(dlg.FileName, false);

                foreach (var item in itemsLib)
                {
                    file.WriteLine(item.Title);
                }

                file.Close();
            }
        }

        /// <summary>
        /// Returns the lowest id, counting up from 0, for which OperatorLibrary + "TraceLog_" + id
        /// + ".txt" does not exist. Example: with TraceLog_0.txt and TraceLog_1.txt present, it
        /// returns 2. The path is joined by plain concatenation, so OperatorLibrary must end with a
        /// directory separator for the file to land inside that folder.
        /// </summary>
        static private uint GetFileIDForContinuousSavingLib()
        {
            var settings = new SystemSettings();
            var path = settings.OperatorLibrary;

            var filename = "TraceLog";
            var extension = ".txt";

            var id = (uint) 0;

            var filepath = string.Format("{0:S}{1:S}_{2:D}{3:S}", path, filename, id, extension);
            while (File.Exists(filepath))
            {
                id = id + 1;
                filepath = string.Format("{0:S}{1:S}_{2:D}{3:S}", path, filename, id, extension);
            }

            return id;
        }

        /// <summary>
        /// Uses the same probe with "TraceLogGui", but returns the full path of the first free file
        /// rather than the id.
        /// </summary>
        static private string GetFileIDForContinuousSavingGui()
        {
            var settings = new SystemSettings();
            var path = settings.OperatorLibrary;

            var filename = "TraceLogGui";
            var extension = ".txt";

            var id = (uint) 0;

            var filepath = string.Format("{0:S}{1:S}_{2:D}{3:S}", path, filename, id, extension);
            while (File.Exists(filepath))
            {
                id = id + 1;
                filepath = string.Format("{0:S}{1:S}_{2:D}{3:S}", path, filename, id, extension);
            }

            return settings.OperatorLibrary + filename + "_" + id.ToString() + extension;
        }

        /// <summary>
        /// Each click reads a new SystemSettings. If LogTraceLogMessages is set, the click clears
        /// it; otherwise it stores the next free TraceLog id in TraceLogFileID.
        /// </summary>
        private void LibSCont_Click(object sender, RoutedEventArgs e)
        {
            var settings = new SystemSettings();

            if (settings.LogTraceLogMessages)
            {
                settings.LogTraceLogMessages = false;
            }
            else
            {
                settings.TraceLogFileID = GetFileIDForContinuousSavingLib();
            }
        }

        
        private void GuiSave_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                Filter = "Comma Separated Values|*.csv|All files|*.*"
            };
            if (dlg.ShowDialog() == true)
            {
                var file = new StreamWriter(dlg.FileName, false);

                foreach (var item in itemsGui)
                {
                    file.WriteLine(item.Title);
                }

                file.Close();
            }
        }

        private bool IsSavingGUILog
        {
            get
            {
                return !string.IsNullOrEmpty(fileNameForContinuouslySavedGUILog);
            }
        }
        /// <summary>
        /// Toggles continuous GUI saving. Switching on picks a new numbered file and first writes
        /// the current list into it, newest first, overwriting. Later batches from
        /// guiWorker_ProgressChanged are appended below in snapshot order, oldest first. Switching
        /// off only clears the path, and the file remains on disk.
        /// </summary>
        private void GuiSCont_Click(object sender, RoutedEventArgs e)
        {
            if (IsSavingGUILog)
            {
                fileNameForContinuouslySavedGUILog = string.Empty;
            }
            else
            {
                fileNameForContinuouslySavedGUILog = GetFileIDForContinuousSavingGui();

                using (var file = new StreamWriter(fileNameForContinuouslySavedGUILog, false))
                {
                    foreach (var item in itemsGui)
                    {
                        file.WriteLine(item.Title);
                    }
                }
            }
        }

        /// <summary>
        /// CancelAsync only requests cancellation by setting CancellationPending. It returns
        /// without waiting for the worker to finish, and the worker stops only when its DoWork code
        /// checks that flag.
        /// </summary>
        private static void CancelWorker(BackgroundWorker worker)
        {
            worker.CancelAsync();
            worker.Dispose();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CancelWorker(libWorker);
            CancelWorker(guiWorker);
        }
    }
}
