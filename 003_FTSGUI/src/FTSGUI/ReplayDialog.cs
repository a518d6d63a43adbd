/*
 * Replays files from a chosen directory into one trace of the shared trace collection, one file at
 * a time, either by hand or on a timer. The caller must set the public fields m_traces and m_gui
 * before the form loads, because the Load handler reads m_traces and a failed load reports through
 * m_gui. Choosing a directory builds a file loader, which becomes the cursor for the Next and
 * Previous buttons and the timer. Each of those goes through ShowFile into LoadFile, which fills
 * the trace, can refresh traces that depend on it, and raises TraceLoaded. Playback state lives in
 * isPaused and playTimer.Enabled, and the button states are recomputed from both.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;

using RalleLin;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.XML;

namespace FTSGUI
{
    public partial class ReplayDialog : Form
    {
        public ReplayDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Round-trips the remembered directory as XML, so a later session can start from the
        /// directory used last.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                // The Directory entry is written only when a loader exists and has a non-blank
                // directory; otherwise the XML carries just the configuration name.
                DialogConfiguration dialogConfiguration = new DialogConfiguration("ReplayDialogConfiguration");
                var localFileLoader = fileLoader;
                if ((localFileLoader != null) && (string.IsNullOrWhiteSpace(localFileLoader.Directory) == false))
                {
                    dialogConfiguration.Add("Directory", fileLoader.Directory);
                }
                var result = dialogConfiguration.ToXML();
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // An invalid configuration is ignored and leaves the current state unchanged. A
                // valid one only primes initiallySelectedDirectory, which the browse button later
                // uses without showing the folder browser.
                DialogConfiguration dialogConfiguration = new DialogConfiguration(value);
                if (dialogConfiguration.IsValid == false)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (dialogConfiguration.ContainsValue("Directory"))
                {
                    initiallySelectedDirectory = dialogConfiguration.GetValue("Directory");
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The event starts with an empty delegate, so LoadFile can raise it without a null check
        /// even when nothing has subscribed.
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event EventHandler<TraceChangeEventArgs> TraceLoaded = delegate { };

        #region event handlers

        /// <summary>
        /// Each tick while paused does nothing. Pause leaves the timer running, and only Stop
        /// disables it.
        /// </summary>
        private void playTimer_Tick(object sender, EventArgs e)
        {
            if (isPaused == false)
            {
                // go to the next file 
                btn_Next_Click(null, null);

                // The check runs after the step, so the end is detected when the last file is
                // shown, not one tick later.
                if (fileLoader.ExistsNextFile() == false)
                {
                    if (chk_Loop.Checked == true)
                    {
                        // Looping only rewinds the loader, and the next tick continues from there.
                        fileLoader.GotoFileIndex(0);
                    }
                    else
                    //stop when we reach to the end of the file list
                    {
                        Stop();
                        isPaused = true;
                    }
                }
            }
        }

        private void ReplayDialog_Load(object sender, EventArgs e)
        {
            // Navigation stays disabled until a directory yields at least one matching file.
            btn_playPause.Enabled = false;
            btn_Next.Enabled = false;
            btn_Previous.Enabled = false;
            btn_Stop.Enabled = false;

            // hide controls on form load
            trackBar_Speed.Visible = false;
            label_speed.Visible = false;
            lbl_Filesfound.Visible = false;
            lbl_Progress.Visible = false;

            isPaused = true;
            totalFileNum = 0;

            // Adds one item per trace in index order, so the combo index equals the trace index
            // that LoadFile casts from SelectedIndex.
            for (uint i = 0; i < m_traces.Number; ++i)
            {       // then populate the combo box with the traces
                cb_Traces.Items.Add("Load to trace " + Trace.GetLetterStringFromIndex(i, DisplayView.Spectrum));
            }
            // If no trace is empty, nothing is selected, and LoadFile refuses to load until the
            // user picks a trace.
            for (uint i = 0; i < m_traces.Number; ++i) // Select the first empty trace
            {
                if (m_traces[i].Empty)
                {
                    cb_Traces.SelectedIndex = (int)i;
                    break;
                }
            }
        }
        
        private void btn_BrowseDirectory_Click(object sender, EventArgs e)
        {
            if(null == m_folderBrowserDlg)
            {
                m_folderBrowserDlg = new FolderBrowserDialog();
            }

            // A remembered directory, from the configuration or the path textbox, is used directly
            // without showing the browser unless it is the one already taken. Otherwise the
            // browser is shown, starting at the directory taken last.
            if (!string.IsNullOrWhiteSpace(initiallySelectedDirectory) && initiallySelectedDirectory != m_folderBrowserDlg.SelectedPath)
            {
                m_folderBrowserDlg.SelectedPath = initiallySelectedDirectory;
            }
            else if (m_folderBrowserDlg.ShowDialog() != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // An existing loader with no directory yet is reused, which keeps any prefix or suffix
            // already entered. If the loader already has a directory, a fresh one is tried
            // instead, so the working loader survives a failed attempt.
            if (null == fileLoader)
            {
                fileLoader = new AutoFileLoader_TimeSeries();
            }
            var loader = fileLoader;
            if (!string.IsNullOrWhiteSpace(fileLoader.Directory))
            {
                loader = new AutoFileLoader_TimeSeries();
            }

            // The time-series loader is tried first, and the file-list loader is the fallback for
            // the same path.
            if(!loader.Initialize(m_folderBrowserDlg.SelectedPath))
            {
                loader = new AutoFileLoader_FileList();
                if(!loader.Initialize(m_folderBrowserDlg.SelectedPath))
                {
                    System.Windows.Forms.MessageBox.Show("Cannot find any autosaved files in the given directory. Please select another directory", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    GC.KeepAlive(this);
                    return;
                }
            }

            var numFilesFound = loader.TotalNumberOfMatchingFiles;
            // A loader can initialize yet match no files. That case also leaves fileLoader,
            // totalFileNum and the remembered directory unchanged.
            if (numFilesFound == 0)
            {
                System.Windows.Forms.MessageBox.Show("Cannot find any autosaved files in the given directory. Please select another directory", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                GC.KeepAlive(this);
                return;
            }
            // Only from this point on is the new loader committed.
            fileLoader = loader;
            totalFileNum = numFilesFound;
            initiallySelectedDirectory = m_folderBrowserDlg.SelectedPath;
            lbl_Filesfound.Visible = true;
            lbl_Filesfound.Text = string.Format("{0:D} files found", totalFileNum);
            // enable remaining controls
            btn_playPause.Enabled = true;
            btn_Next.Enabled = true;
            // A freshly initialized loader starts at the beginning, so there is no previous file
            // yet.
            btn_Previous.Enabled = false;
            btn_Stop.Enabled = false;
            // hide controls
            trackBar_Speed.Visible = false;
            label_speed.Visible = false;
            lbl_Progress.Visible = false;

            // change text to 'Change Directory'
            btn_BrowseDirectory.Text = "Change Directory";

            // show the information in the textboxes
            tb_prefixInput.Text = fileLoader.GetFilePrefix();
            tb_suffixInput.Text = fileLoader.GetFileSuffix();
            // Setting this text raises tb_pathInput_TextChanged, which stores the same path back
            // into initiallySelectedDirectory.
            tb_pathInput.Text = initiallySelectedDirectory;
            GC.KeepAlive(this);
        }

        private void cb_Traces_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void btn_playPause_Click(object sender, EventArgs e)
        {
            if (isPaused)
            {
                // Pressing play at the end of the list rewinds to index 0 instead of doing
                // nothing.
                if (!fileLoader.ExistsNextFile())
                {
                    // if at the end of the list, go to the beginning and start the next replay
                    fileLoader.GotoFileIndex(0);
                }
                Play();
            }
            else
            {
                // Pause keeps playTimer enabled, so UpdateStatusOfButtons keeps Next and Previous
                // disabled until Stop.
                Pause();
            }
        }

        private void btn_Stop_Click(object sender, EventArgs e)
        {
            Stop();
        }

        private void btn_Next_Click(object sender, EventArgs e)
        {
            ShowFile(true);
        }

        private void btn_Previous_Click(object sender, EventArgs e)
        {
            ShowFile(false);
        }

        /// <summary>
        /// Loads the next or the previous file; an empty name means there is no such file. A
        /// failure stops the playback, LoadFile has already told the user why.
        /// </summary>
        private void ShowFile(bool next)
        {
            try
            {
                // An empty or null name means there is no file in that direction. Then nothing is
                // loaded and only the button states are refreshed.
                string fileName = next ? fileLoader.GetNextFileName() : fileLoader.GetPreviousFileName();
                if (!string.IsNullOrEmpty(fileName))
                {
                    LoadFile(fileName);
                    UpdateProgress();
                }
            }
            catch (Exception)
            {
                // Any failure in LoadFile, including no selected trace, ends playback. Stop itself
                // refreshes the buttons, which is why the method returns early.
                Stop();
                return;
            }
            UpdateStatusOfButtons();
        }

        /// <summary>
        /// Runs on a click in the box, not on a text change, so a typed prefix takes effect when
        /// the box is clicked again.
        /// </summary>
        private void tb_prefixInput_Click(object sender, EventArgs e)
        {
            var test = sender as TextBox;
            if (test != null)
            {
                var prefix = test.Text;
                if (null == fileLoader)
                {
                    fileLoader = new AutoFileLoader_TimeSeries();
                }

                fileLoader.SetFilePrefix(prefix);
                // The count is recomputed before the directory check, so totalFileNum changes even
                // when the warning is shown afterwards.
                totalFileNum = fileLoader.TotalNumberOfMatchingFiles;

                if (initiallySelectedDirectory != null && !initiallySelectedDirectory.Equals(string.Empty))
                {
                    // Zero matches disables playback and forces a paused state, but leaves
                    // lbl_Filesfound hidden if it was never shown.
                    if (totalFileNum == 0)
                    {
                        lbl_Filesfound.Text = string.Format("{0:D} files found", 0);
                        btn_playPause.Enabled = false;
                        btn_Next.Enabled = false;
                        btn_Previous.Enabled = false;
                        btn_Stop.Enabled = false;
                        // hide controls
                        trackBar_Speed.Visible = false;
                        label_speed.Visible = false;
                        lbl_Progress.Visible = false;
                        isPaused = true;
                    }
                    else
                    {
                        lbl_Filesfound.Visible = true;
                        lbl_Filesfound.Text = string.Format("{0:D} files found", totalFileNum);
                        // enable remaining controls
                        btn_playPause.Enabled = true;
                        btn_Next.Enabled = true;
                        btn_Previous.Enabled = false;
                        btn_Stop.Enabled = false;
                        // hide controls
                        trackBar_Speed.Visible = false;
                        label_speed.Visible = false;
                        lbl_Progress.Visible = false;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Select a directory before you enter the prefix", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same flow as the prefix handler, applied to the file suffix.
        /// </summary>
        private void tb_suffixInput_Click(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                var suffix = textBox.Text;
                if (null == fileLoader)
                {
                    fileLoader = new AutoFileLoader_TimeSeries();
                }

                fileLoader.SetFileSuffix(suffix);
                totalFileNum = fileLoader.TotalNumberOfMatchingFiles;

                if (initiallySelectedDirectory != null && !initiallySelectedDirectory.Equals(string.Empty))
                {
                    if (totalFileNum == 0)
                    {
                        lbl_Filesfound.Text = string.Format("{0:D} files found", 0);
                        btn_playPause.Enabled = false;
                        btn_Next.Enabled = false;
                        btn_Previous.Enabled = false;
                        btn_Stop.Enabled = false;
                        // hide controls
                        trackBar_Speed.Visible = false;
                        label_speed.Visible = false;
                        lbl_Progress.Visible = false;
                        isPaused = true;
                    }
                    else
                    {
                        lbl_Filesfound.Visible = true;
                        lbl_Filesfound.Text = string.Format("{0:D} files found", totalFileNum);
                        // enable remaining controls
                        btn_playPause.Enabled = true;
                        btn_Next.Enabled = true;
                        btn_Previous.Enabled = false;
                        btn_Stop.Enabled = false;
                        // hide controls
                        trackBar_Speed.Visible = false;
                        label_speed.Visible = false;
                        lbl_Progress.Visible = false;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Select a directory before you enter the suffix", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Every edit, including each keystroke, replaces the remembered directory. The browse
        /// button then uses that path directly when it differs from the last one taken.
        /// </summary>
        private void tb_pathInput_TextChanged(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                var selectedPath = textBox.Text;
                if (null == fileLoader)
                {
                    fileLoader = new AutoFileLoader_TimeSeries();
                }

                initiallySelectedDirectory = selectedPath;
            }
        }

        #endregion event handlers

        private void LoadFile(string fileName)
        {
            // This check is outside the try block below, so a missing trace shows only this
            // message box and no status message. ShowFile catches the exception and stops
            // playback.
            if (cb_Traces.SelectedIndex < 0)
            {
                System.Windows.Forms.MessageBox.Show("Failed to read file, please select a trace to store the data in first", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new ArgumentException("No output trace selected");
            }
            var traceIndex = (uint)cb_Traces.SelectedIndex;
            var checkForCalculatedTraces = checkBox_CalculateTraces.Checked;
            try
            {
                m_traces.LoadFromFile(traceIndex, fileName);
                if (!m_traces[traceIndex].IsFix())
                {
                    // The loaded trace is set to fixed whether or not it was fixed before.
                    m_traces[traceIndex].SetToFix();
                }
                if (checkForCalculatedTraces)
                {
                    // Refreshes only traces that are not fixed, are not directly updated, and
                    // depend on the loaded trace. For example, after loading into trace 0, a
                    // calculated trace that depends on trace 0 is updated, and an unrelated or
                    // fixed trace is left as it is.
                    for (uint i = 0; i < m_traces.Number; ++i)
                    {
                        if (i == traceIndex) continue;
                        var otherTrace = m_traces[i] as Trace;
                        if (otherTrace.IsFix() ||
                            otherTrace.GetUpdateOption().IsDirectlyUpdated() ||
                            !otherTrace.GetUpdateOption().DependsOn(traceIndex))
                        {
                            continue;
                        }
                        m_traces.Update(i);
                    }
                }
            }
            catch (Exception)
            {
                m_gui.ShowStatusMessage(string.Format("Failed to read {0:S}, please make sure that the file exists and try again", fileName));
                // The rethrow lets ShowFile stop playback. TraceLoaded is raised only after a load
                // succeeds.
                throw;
            }
            TraceLoaded(this, new TraceChangeEventArgs(traceIndex));
        }

        private void UpdateProgress()
        {
            if (!lbl_Progress.Visible)
            {
                lbl_Progress.Visible = true;
            }
            uint fileNum = totalFileNum;
            // CurrentFileIndex counts from zero. An index of 2 out of 10 files is shown as
            // "Showing file 3 out of 10".
            uint index = fileLoader.CurrentFileIndex + 1;
            lbl_Progress.Text = string.Format("Showing file {0:D} out of {1:D}", index, fileNum);
            GC.KeepAlive(this);
        }
        
        private void UpdateStatusOfButtons()
        {
            // While the timer is enabled, including while paused, both step buttons stay disabled.
            // Otherwise each is enabled only if the loader has a file in that direction.
            btn_Previous.Enabled = !playTimer.Enabled && fileLoader.ExistsPreviousFile();
            btn_Next.Enabled = !playTimer.Enabled && fileLoader.ExistsNextFile();
            GC.KeepAlive(this);
        }

        #region status of play bar

        private void Play()
        {
            isPaused = false;
            // The interval is set before the timer is enabled, so the first tick already uses the
            // current speed.
            UpdateTimerInterval();
            playTimer.Enabled = true;
            btn_Stop.Enabled = true;
            trackBar_Speed.Visible = true;
            label_speed.Visible = true;
            SetPlayButtonToShowPauseIcon();
            UpdateStatusOfButtons();
        }

        private void Pause()
        {
            isPaused = true;
            SetPlayButtonToShowPlayIcon();
            UpdateStatusOfButtons();
        }

        /// <summary>
        /// Stop does not rewind the loader. A later Play continues from the current file unless the
        /// list has reached its end.
        /// </summary>
        private void Stop()
        {
            // stop autoloading
            playTimer.Enabled = false;
            isPaused = true;
            // disable/enable/hide controls when stopping
            btn_Stop.Enabled = false;
            trackBar_Speed.Visible = false;
            label_speed.Visible = false;
            SetPlayButtonToShowPlayIcon();
            UpdateStatusOfButtons();
        }

        private void UpdateTimerInterval()
        {
            // make sure that the interval value is at least one;
            // a higher player speed gives a shorter interval
            int maxInterval, playerSpeed = trackBar_Speed.Value;
            // The designer sets Maximum to 5 and Value to 3. The default value gives (5 - 3) * 500
            // = 1000 ms, a value of 0 gives 2500 ms, and a value of 5 gives 0, which is raised to
            // the 1 ms minimum.
            maxInterval = (trackBar_Speed.Maximum - playerSpeed);
            playTimer.Interval = Math.Max(1, maxInterval * 500);
        }

        private void SetPlayButtonToShowPlayIcon()
        {
            // The form's resources are reloaded on each call to restore the image the designer
            // first gave the play button.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplayDialog));
            btn_playPause.Image = ((System.Drawing.Image)(resources.GetObject("btn_playPause.Image")));
        }

        private void SetPlayButtonToShowPauseIcon()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplayDialog));
            // The pause image is taken from the resource of the hidden Btn_Pause button.
            btn_playPause.Image = ((System.Drawing.Image)(resources.GetObject("Btn_Pause.Image")));
        }

        /// <summary>
        /// Scrolling while the timer runs changes the interval of the running playback at once.
        /// </summary>
        private void trackBar_Speed_Scroll(object sender, EventArgs e)
        {
            // update playback interval
            UpdateTimerInterval();
        }

        #endregion
    }
}
