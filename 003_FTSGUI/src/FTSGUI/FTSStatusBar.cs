/*
 * A WinForms status strip that shows status text, an auto-save or update notification icon, an
 * acquisition progress bar, the instrument's warning and error counts, and a gain indicator. A
 * data source must be attached with SetDataSource; until then the methods that read it leave their
 * labels unchanged. UpdateView runs the periodic refresh in a fixed order. It updates the software
 * status, then rebuilds the instrument label from the data source's message list, then decides
 * whether to open, close or refresh the status dialog. That list is kept in m_statusErrorMessages
 * and is shared by the label, the dialog and the click handlers. Two flags decide whether the
 * dialog may open or close by itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using FTSUserInterface.Controls;
using SelteTia;
using RalleLin;
using RalleLin.Threading;
using Timer=System.Windows.Forms.Timer;

namespace FTSGUI
{
    internal partial class FTSStatusBar : StatusStrip, IStatusBar
    {
        /// <summary>
        /// Built in the constructor with this status bar and the auto-save manager; UpdateView
        /// calls its Update on every refresh.
        /// </summary>
        private FTSGUIController.FTSStatusBar_SoftwareStatus m_softwareStatus;
        private ToolStripProgressBar tsb_acquisitionProgress;
        /// <summary>
        /// Health level recorded at the last instrument label refresh; ClearInstrumentStatusLabel
        /// resets it to Good.
        /// </summary>
        private DeviceHealthLevel m_curInstrumentStatusLabel;
        /// <summary>
        /// Last gain status handled by UpdateInstrumentGainLabel, which changes the gain label only
        /// when a new status differs from this one.
        /// </summary>
        private AutomaticGainStatus m_curGainStatusLabel;
        private FTSGUIController.IStatusBarDataSource m_dataSource;
        private IUserInterface m_gui;
        private ToolStripStatusLabelWithToolTip tsbLbl_SoftwareStatus;
        private ToolStripStatusLabel tsbLbl_InstrumentGainStatus;
        private ToolStripStatusLabel tsbLbl_InstrumentStatus;
        private ToolStripSeparator tss_StatusSeperator;
        private ToolStripStatusLabel tsbLbl_statusMessages;
        private ToolStripStatusLabel tsbLbl_progressMessage;
        private ToolStripStatusLabel tsbLbl_DEBUGMESSAGES;
        private ToolStripStatusLabel tsbLbl_curTime;
        /// <summary>
        /// Set when the user opens the dialog by clicking the instrument label; while set,
        /// UpdateStatusDialog does not close the dialog on its own.
        /// </summary>
        private bool wasUserOpeningDialog;
        /// <summary>
        /// Latch for the automatic dialog: while true, new problems do not pop the dialog up again.
        /// It is cleared only when no problems remain after an acquisition stops, and re-evaluated
        /// when the dialog closes.
        /// </summary>
        private bool wasUserClosingDialog;
        private Timer timeOfDayUpdateTimer;
        private Timer acquisitionProgressTimer;
        private Timer statusBarUpdateTimer;
        /// <summary>
        /// Icon now on the message label, so repeated calls with the same icon skip reloading the
        /// image resource.
        /// </summary>
        private StatusMessageIcon m_setIconOf_tsbLbl_statusMessages;
        /// <summary>
        /// Notification icon now shown; it decides what a click on the software status label does.
        /// </summary>
        private StatusBarNotificationIcon m_setNotificationIcon;
        /// <summary>
        /// Latest instrument messages, shared by the label, HasErrorsOrWarnings and the dialog; it
        /// starts as an empty list so those work before any data source is read.
        /// </summary>
        private List<ErrorMessage> m_statusErrorMessages;
        /// <summary>
        /// Open status dialog, or null when none is shown; OnStatusFormClosed sets it back to null.
        /// </summary>
        private StatusDialog statusForm = null;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Source of every icon image, looked up by name in GetImage.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;
        /// <summary>
        /// Occurs on auto-save.
        /// </summary>
        public event System.EventHandler OnAutoSave
        {
            // Synchronized locks the instance for the add, so concurrent subscriptions cannot lose
            // one another's Combine result; remove is guarded the same way.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                onAutoSaveHandlers = (System.EventHandler)System.Delegate.Combine(onAutoSaveHandlers, value);
                System.GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                onAutoSaveHandlers = (System.EventHandler)System.Delegate.Remove(onAutoSaveHandlers, value);
                System.GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// Backing delegate for OnAutoSave; null while nobody is subscribed.
        /// </summary>
        private EventHandler onAutoSaveHandlers;
        protected void raise_OnAutoSave(object sender, EventArgs e)
        {
            // Reading the field once into a local means an unsubscribe between the null check and
            // Invoke cannot leave a null delegate to call.
            EventHandler invocationList = this.onAutoSaveHandlers;
            if ((null != invocationList))
            {
                invocationList.Invoke(sender, e);
            }
        }
        
        /// <summary>
        /// Creates a new <see cref="FTSStatusBar"/> with a one-way dependency on the given user interface.
        /// </summary>
        public FTSStatusBar(IAutoSaveManager autoSaveMgr, IUserInterface gui)
            : this(autoSaveMgr)
        {
            // The chained constructor has already built the controls; the user interface stored
            // here is later used as the owner window of the status dialog.
            try
            {
                m_gui = gui;
            }
            catch
            {
                // A failed construction disposes the half-built control before rethrowing, so its
                // timers and resources are not left running.
                Dispose();
                throw;
            }
            return;
        }
        
        /// <summary>
        /// Both icon trackers start at NoIcon, matching labels that have no image yet. The first
        /// Warning or Error request therefore differs and loads its image.
        /// </summary>
        public FTSStatusBar(IAutoSaveManager autoSave)
        {
            try
            {
                InitializeComponent();
                m_setIconOf_tsbLbl_statusMessages = StatusMessageIcon.NoIcon;
                m_setNotificationIcon = StatusBarNotificationIcon.NoIcon;
                m_statusErrorMessages = new List<ErrorMessage>();
                m_softwareStatus = new FTSGUIController.FTSStatusBar_SoftwareStatus(this, autoSave);
                wasUserOpeningDialog = false;
                wasUserClosingDialog = false;
            }
            catch
            {
                // The StatusStrip's own Dispose is called directly, which skips this class's
                // override.
                base.Dispose(true);
                throw;
            }
            return;
        }
        
        /// <summary>
        /// Sets the data source for the status bar.
        /// </summary>
        public void SetDataSource(FTSGUIController.IStatusBarDataSource dataSource)
        {
            // Rejecting null here keeps the null checks elsewhere in the class meaning only that
            // no source has been set yet.
            if ((null == dataSource))
            {
                throw new System.ArgumentNullException("dataSource", "The status bar data source must not be null.");
            }
            m_dataSource = dataSource;
        }

        /// <summary>
        /// A plain refresh is treated as one made while no acquisition has stopped, so an
        /// automatically shown dialog stays open.
        /// </summary>
        public virtual void UpdateView()
        {
            UpdateView(false);
        }
        
        /// <summary>
        /// The refresh timer is created lazily on the first update. The instrument label must be
        /// refreshed before UpdateStatusDialog, because that step replaces m_statusErrorMessages,
        /// which the dialog logic reads.
        /// </summary>
        public virtual void UpdateView(bool isRunningContinuousAcquisition)
        {
            if ((null == statusBarUpdateTimer))
            {
                CreateStatusBarUpdateTimer();
            }
            m_softwareStatus.Update();
            UpdateInstrumentStatusLabel();
            UpdateStatusDialog(isRunningContinuousAcquisition);
        }
        
        /// <summary>
        /// A null message keeps the current text, and an unchanged message is not reassigned. Only
        /// Warning and Error put an image on the label; every other icon value removes it. The
        /// chosen value is then remembered.
        /// </summary>
        public virtual void ShowStatusMessage(string message, StatusMessageIcon icon)
        {
            if ((( message != null ) 
                        && !message.Equals(this.tsbLbl_statusMessages.Text)))
            {
                this.tsbLbl_statusMessages.Text = message;
            }
            if ((icon != m_setIconOf_tsbLbl_statusMessages))
            {
                if ((StatusMessageIcon.Warning == icon))
                {
                    SetIcon_Warning(tsbLbl_statusMessages);
                }
                else
                {
                    if ((StatusMessageIcon.Error == icon))
                    {
                        SetIcon_Error(tsbLbl_statusMessages);
                    }
                    else
                    {
                        tsbLbl_statusMessages.Image = null;
                    }
                }
                m_setIconOf_tsbLbl_statusMessages = icon;
            }
        }
        
        /// <summary>
        /// After the image is cleared, the tracker is set back to NoIcon, so a later call asking
        /// for Warning or Error loads its image again.
        /// </summary>
        public virtual void ShowStatusMessage(string message)
        {
            if ((message != null) && !message.Equals(this.tsbLbl_statusMessages.Text))
            {
                this.tsbLbl_statusMessages.Text = message;
            }
            if ((null != tsbLbl_statusMessages.Image))
            {
                tsbLbl_statusMessages.Image = null;
                m_setIconOf_tsbLbl_statusMessages = StatusMessageIcon.NoIcon;
            }
        }
        
        /// <summary>
        /// The message is dereferenced by Equals, so it must not be null. Only that exact text adds
        /// the warning icon; any other message leaves the label's current image as it is.
        /// </summary>
        public virtual void ShowInstrumentStatusMessage(string message)
        {
            tsbLbl_InstrumentStatus.Text = message;
            tsbLbl_InstrumentStatus.ToolTipText = message;
            if (message.Equals("No spectrometer found"))
            {
                SetIcon_Warning(tsbLbl_InstrumentStatus);
            }
        }
        
        /// <summary>
        /// A click on the auto-save icon asks for the auto-save setup; on the update icon it runs
        /// the action given with the icon.
        /// </summary>
        private void UserClickedOnNotificationIcon(object sender, EventArgs e)
        {
            // The icon recorded at click time decides the action. Otherwise the label's Tag is
            // tried as an IActionController; a null Tag or one of any other type makes the click
            // do nothing.
            if (StatusBarNotificationIcon.AutoSaveRunning == m_setNotificationIcon)
            {
                raise_OnAutoSave(this, EventArgs.Empty);
            }
            else
            {
                (tsbLbl_SoftwareStatus.Tag as FTSUserInterface.Controllers.IActionController)?.DoAction();
            }
        }

        /// <summary>
        /// Nothing happens when the icon equals the current one, so a repeated call with the same
        /// icon but a new tag keeps the old Tag. Any icon other than the two handled ones clears
        /// the image and tooltip and removes the click handler.
        /// </summary>
        public virtual void DisplayNotificationIcon(StatusBarNotificationIcon icon, object tag)
        {
            if (icon != m_setNotificationIcon)
            {
                if ((StatusBarNotificationIcon.SoftwareUpdateAvailable == icon))
                {
                    SetIcon_UpdateAvailable(tsbLbl_SoftwareStatus);
                    tsbLbl_SoftwareStatus.ToolTipText = "An Update to the DortaLia Software is Available";
                    // Any existing click handler is removed before one is added, so at most one
                    // subscription exists and the single removal below removes it.
                    tsbLbl_SoftwareStatus.Click -= new System.EventHandler(this.UserClickedOnNotificationIcon);
                    tsbLbl_SoftwareStatus.Click += new System.EventHandler(this.UserClickedOnNotificationIcon);
                }
                else
                {
                    if ((StatusBarNotificationIcon.AutoSaveRunning == icon))
                    {
                        SetIcon_AutoSave(tsbLbl_SoftwareStatus);
                        tsbLbl_SoftwareStatus.ToolTipText = "Autosave is Enabled and Running";
                        // Same remove-then-add pattern as above, so switching between the two
                        // clickable icons never stacks handlers.
                        tsbLbl_SoftwareStatus.Click -= new System.EventHandler(this.UserClickedOnNotificationIcon);
                        tsbLbl_SoftwareStatus.Click += new System.EventHandler(this.UserClickedOnNotificationIcon);
                    }
                    else
                    {
                        tsbLbl_SoftwareStatus.Image = null;
                        tsbLbl_SoftwareStatus.ToolTipText = string.Empty;
                        tsbLbl_SoftwareStatus.Click -= new System.EventHandler(this.UserClickedOnNotificationIcon);
                    }
                }
                // The tag is stored even when the icon is cleared; it is only used by the click
                // handler for the update icon.
                tsbLbl_SoftwareStatus.Tag = tag;
                m_setNotificationIcon = icon;
            }
        }
        
        /// <summary>
        /// The message is prefixed with "Last: " on the label.
        /// </summary>
        public virtual void ShowLastSpectrumInfo(string message)
        {
            tsbLbl_DEBUGMESSAGES.Text = "Last: " + message;
            System.GC.KeepAlive(this);
        }
        
        public virtual void ShowLastSpectrumInfoToolTip(string message)
        {
            tsbLbl_DEBUGMESSAGES.ToolTipText = message;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The value is truncated and clamped to 0..100; for example 150.7 becomes 100 and -5
        /// becomes 0. It is written only when it differs from the bar's current value.
        /// </summary>
        public virtual void ShowProgressValue(double progress)
        {
            int val = Math.Min((int)progress, 100);
            val = Math.Max(val, 0);
            if ((val != tsb_acquisitionProgress.Value))
            {
                // Setting one above the target and then stepping back makes the bar show the
                // target at once, because a decrease is drawn without the gradual fill animation.
                // Maximum is 101, so the step up stays in range even for 100.
                tsb_acquisitionProgress.Value = val + 1;
                tsb_acquisitionProgress.Value = val;
            }
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Starts a timer that displays the progress of a continuous acquisition.
        /// </summary>
        public virtual void StartAcquisitionTimer()
        {
            // The bar is reset to zero before it is shown, so a previous run's value does not
            // flash. The 50 ms timer then polls the data source, and the instrument label is
            // emptied for the duration of the acquisition.
            ShowProgressValue(0d);
            tsb_acquisitionProgress.Visible = true;
            acquisitionProgressTimer.Enabled = true;
            tsbLbl_progressMessage.Text = "Acquiring...";
            tsbLbl_progressMessage.Visible = true;
            ClearInstrumentStatusLabel();
        }
        
        /// <summary>
        /// Stops the timer that displays the progress of an acquisition.
        /// </summary>
        public virtual void StopAcquisitionTimer()
        {
            // Stopping the timer first keeps a last tick from writing to a hidden bar. The refresh
            // then passes true, so a dialog that opened by itself may close now that no problems
            // remain.
            acquisitionProgressTimer.Enabled = false;
            tsb_acquisitionProgress.Visible = false;
            tsbLbl_progressMessage.Text = string.Empty;
            tsbLbl_progressMessage.Visible = false;
            UpdateInstrumentStatusLabel();
            UpdateStatusDialog(true);
        }

        /// <summary>
        /// A name with no matching resource yields null, which removes a label's image rather than
        /// failing.
        /// </summary>
        public System.Drawing.Image GetImage(string name)
        {
            System.Drawing.Image img = ((System.Drawing.Image)(resources.GetObject(name)));
            System.GC.KeepAlive(this);
            return img;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void DisposeComponents()
        {
            // The container owns all three timers, because each was created with it, so disposing
            // it stops and releases them.
            System.ComponentModel.Container disposer = components;
            if ((disposer != null))
            {
                disposer.Dispose();
            }
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Builds the labels, timers and progress bar. The order in AddRange sets the left-to-right
        /// layout, with the instrument status label right-aligned. The progress maximum of 101
        /// leaves room for ShowProgressValue's step above the target. The progress message width is
        /// measured from "Acquiring......" so the text fits without autosizing. The time-of-day
        /// timer ticks every 1000 ms from the start, while the 50 ms acquisition timer stays off
        /// until StartAcquisitionTimer. Clicking the instrument label opens the status dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSStatusBar));
            this.tsbLbl_InstrumentStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tss_StatusSeperator = new System.Windows.Forms.ToolStripSeparator();
            this.tsbLbl_InstrumentGainStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsbLbl_SoftwareStatus = new FTSUserInterface.Controls.ToolStripStatusLabelWithToolTip();
            this.tsb_acquisitionProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.tsbLbl_statusMessages = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsbLbl_progressMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsbLbl_curTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsbLbl_DEBUGMESSAGES = new System.Windows.Forms.ToolStripStatusLabel();
            this.timeOfDayUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.acquisitionProgressTimer = new System.Windows.Forms.Timer(this.components);
            // 
            // tsb_acquisitionProgress
            // 
            this.tsb_acquisitionProgress.Name = "tsb_acquisitionProgress";
            this.tsb_acquisitionProgress.Size = new System.Drawing.Size(100, 17);
            this.tsb_acquisitionProgress.Visible = false;
            this.tsb_acquisitionProgress.Minimum = 0;
            this.tsb_acquisitionProgress.Maximum = 101;
            // 
            // tsbLbl_InstrumentGainStatus
            // 
            this.tsbLbl_InstrumentGainStatus.Name = "tsbLbl_InstrumentGainStatus";
            this.tsbLbl_InstrumentGainStatus.Size = new System.Drawing.Size(200, 17);
            this.tsbLbl_InstrumentGainStatus.Visible = false;
            // 
            // tsbLbl_InstrumentStatus
            // 
            this.tsbLbl_InstrumentStatus.Name = "tsbLbl_InstrStat";
            this.tsbLbl_InstrumentStatus.Size = new System.Drawing.Size(200, 17);
            this.tsbLbl_InstrumentStatus.Anchor = AnchorStyles.Right;
            this.tsbLbl_InstrumentStatus.Alignment = ToolStripItemAlignment.Right;
            this.tsbLbl_InstrumentStatus.BorderStyle = Border3DStyle.Raised;
            this.tsbLbl_InstrumentStatus.Click += new System.EventHandler(this.ShowStatusesOnClick);
            // 
            // tsbLbl_SoftwareStatus
            // 
            this.tsbLbl_SoftwareStatus.Name = "tsbLbl_SoftwareStatus";
            this.tsbLbl_SoftwareStatus.Size = new System.Drawing.Size(20, 17);
            this.tsbLbl_SoftwareStatus.Text = string.Empty;
            tsbLbl_SoftwareStatus.AutoSize = true;
            tsbLbl_SoftwareStatus.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif,
                                                                 10,
                                                                 System.Drawing.FontStyle.Bold);
            m_curInstrumentStatusLabel = DeviceHealthLevel.Good;
            // 
            // tsbLbl_statusMessages
            // 
            this.tsbLbl_statusMessages.Name = "tsbLbl_statusMessages";
            this.tsbLbl_statusMessages.Size = new System.Drawing.Size(200, 17);
            this.tsbLbl_statusMessages.Text = string.Empty;
            this.tsbLbl_statusMessages.AutoSize = true;
            tsbLbl_statusMessages.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif,
                                                                 10,
                                                                 System.Drawing.FontStyle.Bold);
            // 
            // tsbLbl_DEBUGMESSAGES
            // 
            this.tsbLbl_DEBUGMESSAGES.Name = "tsbLbl_DEBUGMESSAGES";
            this.tsbLbl_DEBUGMESSAGES.Size = new System.Drawing.Size(200, 17);
            this.tsbLbl_DEBUGMESSAGES.Text = string.Empty;
            this.tsbLbl_DEBUGMESSAGES.Spring = true;
            // 
            // tsbLbl_curTime
            // 
            this.tsbLbl_curTime.Name = "tsbLbl_curTime";
            this.tsbLbl_curTime.Size = new System.Drawing.Size(200, 17);
            this.tsbLbl_curTime.AutoSize = true;
            tsbLbl_curTime.Text = System.DateTime.Now.ToString();
            // 
            // timeOfDayUpdateTimer
            // 
            this.timeOfDayUpdateTimer.Interval = 1000;
            this.timeOfDayUpdateTimer.Tick += new System.EventHandler(this.timeOfDayUpdateTimer_Tick);
            this.timeOfDayUpdateTimer.Enabled = true;
            // 
            // acquisitionProgressTimer
            // 
            this.acquisitionProgressTimer.Interval = 50;
            this.acquisitionProgressTimer.Tick += new System.EventHandler(this.acquisitionProgressTimer_Tick);
            this.acquisitionProgressTimer.Enabled = false;
            // 
            // tsbLbl_progressMessage
            // 
            this.tsbLbl_progressMessage.Name = "tsbLbl_progressMessage";
            this.tsbLbl_progressMessage.Size = new System.Drawing.Size(TextRenderer.MeasureText("Acquiring..." + "...", tsbLbl_progressMessage.Font).Width, 25);
            this.tsbLbl_progressMessage.Text = string.Empty;
            this.tsbLbl_progressMessage.TextAlign = ContentAlignment.MiddleLeft;
            tsbLbl_progressMessage.AutoSize = false;
            tsbLbl_progressMessage.Visible = false;
            // 
            // tss_StatusSeperator
            // 
            tss_StatusSeperator = new ToolStripSeparator();
            tss_StatusSeperator.Name = "tsbLbl_StatSepr";
            tss_StatusSeperator.Size = new System.Drawing.Size(200, 17);
            tss_StatusSeperator.Anchor = AnchorStyles.Right;
            tss_StatusSeperator.Alignment = ToolStripItemAlignment.Right;
            // 
            // FTSStatusBar
            // 
            this.Items.AddRange(new ToolStripItem[] {
                                    this.tsbLbl_SoftwareStatus,
                                    new ToolStripSeparator(),
                                    this.tsbLbl_InstrumentGainStatus,
                                    new ToolStripSeparator(),
                                    this.tsb_acquisitionProgress,
                                    new ToolStripSeparator(),
                                    this.tsbLbl_progressMessage,
                                    new ToolStripSeparator(),
                                    this.tsbLbl_DEBUGMESSAGES,
                                    new ToolStripSeparator(),
                                    this.tsbLbl_statusMessages,
                                    this.tsbLbl_InstrumentStatus});
            ShowItemToolTips = false;
        }
        
        /// <summary>
        /// Updates the value displayed in tsbLbl_CurTime to the current date and time.
        /// </summary>
        private void timeOfDayUpdateTimer_Tick(object sender, System.EventArgs e)
        {
            // The "g" format gives the general short date and short time, unlike the full ToString
            // used for the initial text.
            var time = System.DateTime.Now;
            this.tsbLbl_curTime.Text = time.ToString("g");
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Updates the status bar.
        /// </summary>
        private void statusBarUpdateTimer_Tick(object sender, System.EventArgs e)
        {
            // Control.Update repaints any invalidated part of the strip; this runs once a second
            // after the refresh timer exists.
            this.Update();
        }
        
        private void acquisitionProgressTimer_Tick(object sender, System.EventArgs e)
        {
            double barProgress;
            FTSGUIController.IStatusBarDataSource data_source = m_dataSource;
            if ((null != data_source))
            {
                // A negative progress from the source is shown as 0; non-negative values are
                // truncated to int when written to the bar.
                if ((0 <= data_source.AcquisitionProgress))
                {
                    barProgress = m_dataSource.AcquisitionProgress;
                }
                else
                {
                    barProgress = 0;
                }
                tsb_acquisitionProgress.Value = ((int)(barProgress));
            }
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A device without gain switching hides the label. Otherwise the label changes only when
        /// the status differs from the last one. Increasing shows the up icon; Decreasing and
        /// NotSettled both show the down icon; Unknown and Settled hide the label. For example,
        /// Increasing followed by Settled first shows "Increasing Gain." and then hides it. Any
        /// other status value leaves the label unchanged but is still recorded.
        /// </summary>
        private void UpdateInstrumentGainLabel()
        {
            FTSGUIController.IStatusBarDataSource data_source = m_dataSource;
            if ((null != data_source))
            {
                if (!data_source.ActiveDeviceIsGainSwitchableDevice())
                {
                    if (tsbLbl_InstrumentGainStatus.Visible)
                    {
                        this.tsbLbl_InstrumentGainStatus.Visible = false;
                    }
                    System.GC.KeepAlive(this);
                }
                else
                {
                    AutomaticGainStatus gainStatus = m_dataSource.CurrentGainStatus;
                    if ((this.m_curGainStatusLabel != gainStatus))
                    {
                        if (((AutomaticGainStatus.Unknown != gainStatus) 
                                    && (AutomaticGainStatus.Settled != gainStatus)))
                        {
                            if ((AutomaticGainStatus.Increasing == gainStatus))
                            {
                                if (!(this.tsbLbl_InstrumentGainStatus.Visible))
                                {
                                    this.tsbLbl_InstrumentGainStatus.Visible = true;
                                }
                                SetIcon_Increasing(this.tsbLbl_InstrumentGainStatus);
                                this.tsbLbl_InstrumentGainStatus.Text = "Increasing Gain.";
                            }
                            else
                            {
                                if ((AutomaticGainStatus.Decreasing == gainStatus))
                                {
                                    if (!(this.tsbLbl_InstrumentGainStatus.Visible))
                                    {
                                        this.tsbLbl_InstrumentGainStatus.Visible = true;
                                    }
                                    SetIcon_Decreasing(this.tsbLbl_InstrumentGainStatus);
                                    this.tsbLbl_InstrumentGainStatus.Text = "Decreasing Gain.";
                                }
                                else
                                {
                                    if ((AutomaticGainStatus.NotSettled == gainStatus))
                                    {
                                        if (!(this.tsbLbl_InstrumentGainStatus.Visible))
                                        {
                                            this.tsbLbl_InstrumentGainStatus.Visible = true;
                                        }
                                        SetIcon_Decreasing(this.tsbLbl_InstrumentGainStatus);
                                        this.tsbLbl_InstrumentGainStatus.Text = "At least one of the detectors\' responses was clipped, retrying with " +
                                            "new gain or offset.";
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (this.tsbLbl_InstrumentGainStatus.Visible)
                            {
                                this.tsbLbl_InstrumentGainStatus.Visible = false;
                            }
                        }
                        this.m_curGainStatusLabel = gainStatus;
                    }
                }
            }
        }
        
        /// <summary>
        /// Counts the source's messages by severity, treating Info as an error. With no counted
        /// message the label is emptied and given the okay icon. Otherwise it shows the counts on a
        /// dark orange background, with the warning icon when there are only warnings and the error
        /// icon when any errors are counted. Examples: 2 warnings gives "2 warnings"; 1 error gives
        /// "1 error"; 2 errors and 3 warnings give "2 errors 3 warnings". If the source or its list
        /// is null, nothing changes.
        /// </summary>
        private void UpdateInstrumentStatusLabel()
        {
            int num_warnings;
            int num_errors;
            ErrorMessage status;
            string status_text;
            List<ErrorMessage> errors;
            FTSGUIController.IStatusBarDataSource data_source = m_dataSource;
            if ((null != data_source) && (data_source.CurrentInstrumentStatus != null))
            {
                num_warnings = 0;
                num_errors = 0;
                List<ErrorMessage> newStatuses = m_dataSource.CurrentInstrumentStatus;
                // The field now holds the source's own list object, so the dialog and
                // HasErrorsOrWarnings see this same list.
                m_statusErrorMessages = newStatuses;
                foreach (ErrorMessage status_Variable in newStatuses)
                {
                    status = status_Variable;
                    if ((status == null))
                    {
                        // Null entries are logged and skipped, so they count toward neither total.
                        TraceLogGUI.AddTrace(TraceLogLevel.Warning, "A null status error was caught in the method UpdateInstrumentStatusLabel.");
                    }
                    else
                    {
                        if (status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.Warning))
                        {
                            num_warnings = (num_warnings + 1);
                        }
                        else
                        {
                            if (status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.Info)
                                || (status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.Error) || status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.ErrorStillRunning)))
                            {
                                num_errors = (num_errors + 1);
                            }
                        }
                    }
                }
                // The health level is only recorded at the end; it does not affect the text or
                // icon chosen here.
                var level = m_dataSource.CurrentDeviceHealthLevel;
                if (((0 == num_warnings)
                            && (0 == num_errors)))
                {
                    string emptyString = string.Empty;
                    this.tsbLbl_InstrumentStatus.Text = emptyString;
                    this.tsbLbl_InstrumentStatus.ToolTipText = emptyString;
                    this.tsbLbl_InstrumentStatus.BackColor = Color.Empty;
                    this.tsbLbl_InstrumentStatus.Image = null;
                    SetIcon_Okay(tsbLbl_InstrumentStatus);
                }
                else
                {
                    if ((0 == num_errors))
                    {
                        string pluralS = (1 == num_warnings) ? "" : "s";
                        status_text = string.Format("{0} warning", num_warnings) + pluralS;
                        SetIcon_Warning(tsbLbl_InstrumentStatus);
                    }
                    else
                    {
                        SetIcon_Error(tsbLbl_InstrumentStatus);
                        if ((0 == num_warnings))
                        {
                            string pluralS = (1 == num_errors) ? "" : "s";
                            status_text = string.Format("{0} error", num_errors) + pluralS;
                        }
                        else
                        {
                            string errPluralS = 1 == num_warnings ? "" : "s";
                            string warnPluralS = 1 == num_errors ? "" : "s";
                            status_text = string.Format("{0} error", num_errors) + warnPluralS + string.Format(" {0} warning", num_warnings) + errPluralS;
                        }
                    }
                    this.tsbLbl_InstrumentStatus.Text = status_text;
                    this.tsbLbl_InstrumentStatus.ToolTipText = status_text;
                    Color backColorOfWarningStatusToolLabel = Color.DarkOrange;
                    this.tsbLbl_InstrumentStatus.BackColor = backColorOfWarningStatusToolLabel;
                    // The Tag gets a separate list, so it keeps this snapshot even if the shared
                    // list later changes.
                    errors = new List<ErrorMessage>();
                    foreach (ErrorMessage myStatus in m_statusErrorMessages)
                    {
                        errors.Add(myStatus);
                    }
                    this.tsbLbl_InstrumentStatus.Tag = errors;
                }
                m_curInstrumentStatusLabel = level;
            }
            else
            {
                System.GC.KeepAlive(this);
            }
        }
        
        private void ClearInstrumentStatusLabel()
        {
            // With no data source nothing is cleared. The back color is left as it was, and no
            // okay icon is set.
            if ((null != m_dataSource))
            {
                this.tsbLbl_InstrumentStatus.Text = string.Empty;
                this.tsbLbl_InstrumentStatus.ToolTipText = string.Empty;
                this.tsbLbl_InstrumentStatus.Image = null;
                m_curInstrumentStatusLabel = DeviceHealthLevel.Good;
            }
        }
        
        /// <summary>
        /// Problems with the latch unset pop the dialog up once and set the latch. With no
        /// problems, a stopped acquisition clears the latch, and a dialog the user did not open is
        /// closed. Either way, an open dialog then receives the current messages.
        /// </summary>
        private void UpdateStatusDialog(bool acquisitionstopped)
        {
            bool showDialog = HasErrorsOrWarnings();
            if (showDialog)
            {
                if (!wasUserClosingDialog)
                {
                    wasUserClosingDialog = true;
                    ShowStatusDialog();
                }
            }
            else
            {
                if (acquisitionstopped)
                {
                    wasUserClosingDialog = false;
                }
                StatusDialog myForm = statusForm;
                if (((null != myForm) && !wasUserOpeningDialog) && acquisitionstopped)
                {
                    myForm.Close();
                }
            }
            StatusDialog openDialog = statusForm;
            // statusForm is null once the dialog is closed or was never shown, so this update only
            // reaches an open dialog.
            openDialog?.UpdateStatuses(m_statusErrorMessages);
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Creates the instrument status update timer, if it has not already been created.
        /// </summary>
        private void CreateStatusBarUpdateTimer()
        {
            // Forms timers must be created on the UI thread, so other threads marshal this same
            // method over with Invoke. If Invoke throws, the exception is swallowed and the timer
            // stays null, so the next UpdateView tries again.
            if ((null == statusBarUpdateTimer))
            {
                if (ThreadUtils.IsUiThread)
                {
                    statusBarUpdateTimer = new Timer(components);
                    statusBarUpdateTimer.Interval = 1000;
                    statusBarUpdateTimer.Tick += statusBarUpdateTimer_Tick;
                    statusBarUpdateTimer.Enabled = true;
                }
                else
                {
                    try
                    {
                        this.Invoke((Action)(CreateStatusBarUpdateTimer));
                    } 
                    catch (Exception)
                    {
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Each SetIcon helper loads one named image and treats Silver pixels in it as transparent.
        /// </summary>
        private void SetIcon_Warning(ToolStripStatusLabel control)
        {
            control.Image = GetImage("WarningIcon");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        private void SetIcon_Error(ToolStripStatusLabel control)
        {
            control.Image = GetImage("ErrorIcon");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        private void SetIcon_Okay(ToolStripStatusLabel control)
        {
            control.Image = GetImage("OkayIcon");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        private void SetIcon_Increasing(ToolStripStatusLabel control)
        {
            control.Image = GetImage("Up2_24");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        private void SetIcon_Decreasing(ToolStripStatusLabel control)
        {
            control.Image = GetImage("Down2_24");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        private void SetIcon_AutoSave(ToolStripStatusLabel control)
        {
            control.Image = GetImage("AutoSaveIcon");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        private void SetIcon_UpdateAvailable(ToolStripStatusLabel control)
        {
            control.Image = GetImage("SoftwareUpdate");
            Color imageTransparentColor = System.Drawing.Color.Silver;
            control.ImageTransparentColor = imageTransparentColor;
            System.GC.KeepAlive(this);
        }
        
        /// <summary>
        /// The flag is set after showing, so later refreshes will not close a dialog the user asked
        /// for. Closing the dialog clears the flag again.
        /// </summary>
        private void ShowStatusesOnClick(object sender, System.EventArgs e)
        {
            ShowStatusDialog();
            wasUserOpeningDialog = true;
        }
        
        /// <summary>
        /// Returns true at the first non-null message whose severity is Warning, Info, Error or
        /// ErrorStillRunning. Null entries and other severities are ignored, so an empty list gives
        /// false.
        /// </summary>
        private bool HasErrorsOrWarnings()
        {
            foreach (ErrorMessage status in m_statusErrorMessages)
            {
                if ((((status != null)
                            && ((status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.Warning) 
                                    || status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.Info)) 
                                    || (status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.Error) 
                                    || status.errorSeverity.Equals(AcquisitionErrorSeverityFlag.ErrorStillRunning))))))
                {
                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        
        private void ShowStatusDialog()
        {
            // With no messages, no dialog is shown and the reference is dropped; an already open
            // dialog is not closed here.
            if ((0 == m_statusErrorMessages.Count))
            {
                statusForm = null;
                return;
            }
            StatusDialog myForm = statusForm;
            if ((null != myForm))
            {
                // A dialog that is already open is restored from minimized instead of opening a
                // second one.
                myForm.WindowState = FormWindowState.Normal;
                System.GC.KeepAlive(this);
            }
            else
            {
                myForm = new StatusDialog(m_statusErrorMessages);
                statusForm = myForm;
                myForm.SetOwnerWindow((m_gui as System.Windows.Forms.Form));
                myForm.Closed += OnStatusFormClosed;
                myForm.Show();
                // Places the dialog just above the strip, near its right edge. For example, with
                // Top 600 and a dialog height of 200, y is 600 - 30 - 200 = 370; with Right 1024
                // and width 300, x is 1024 - 10 - 300 = 714.
                int top = (-30 - myForm.Height);
                int topPosition = (this.Top + top);
                int left = (-10 - myForm.Width);
                int leftPosition = (this.Right + left);
                myForm.SetDesktopLocation(leftPosition, topPosition);
                System.GC.KeepAlive(this);
            }
        }
        
        private void OnStatusFormClosed(object sender, System.EventArgs e)
        {
            // Closing with problems still listed sets the latch, so the dialog does not pop up
            // again until the problems clear after an acquisition stops.
            statusForm = null;
            wasUserOpeningDialog = false;
            wasUserClosingDialog = HasErrorsOrWarnings();
            return;
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, the components go first, and the finally still runs the base
            // Dispose(true) even if that throws; the return inside try does not skip the finally.
            // The finalizer path only calls the base with false.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
