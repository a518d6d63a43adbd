/*
 * Keeps the display menu in step with the software state and settings. RegisterDisplay builds an
 * x-range helper, binds it to the view's range buttons and labels, and wires the click and
 * drop-down handlers. Each UpdateMenuItems call then refreshes that helper and rebuilds the
 * split-view combo and the legend drop-down, but only when their item count has changed. It also
 * copies the persistence and dark-room flags into checked buttons. Each legend item carries its
 * LegendShowOption in Tag: clicking stores that option in settings and redraws, and opening the
 * drop-down re-checks the item that matches the stored option. RegisterDisplay must run before
 * UpdateMenuItems, because the update uses m_xRangeController and m_display, which are set there.
 */
using System;
using FTSUserInterface.Controls;
using FTSUserInterface.Services;
using RalleLin;
using System.Windows.Forms;
using FTSGUI;

namespace FTSGUIController
{
    class Main_DisplayMenuController : SubMenuController
    {
        ValueType[] xAxisUnitTag =  {
                                       Unit.nmVac,
                                       Unit.wavenumbers,
                                       Unit.cm,
                                       Unit.hz,
                                       Unit.THz,
                                       Unit.cm
                                   };
        string[]    xAxisUnitName;

        private static int nItemsToCreateXAxis = 6;

        SoftwareSettings m_settings;
        

        // Attributes
        MainMenuXRangeSelectorController m_xRangeController;

        /// <summary>
        /// The settings object is shared with the x-range helper and is read on every update for
        /// the combo selection, the legend option and the toggle states.
        /// </summary>
        public Main_DisplayMenuController(ISoftwareStateManager curState, SoftwareSettings settings, IButtonStateManager buttonStateManager)
            : base(curState, buttonStateManager)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Handlers are added here without removing earlier ones, so this method is expected to be
        /// called once per controller.
        /// </summary>
        public override void RegisterDisplay(IDisplay display)
        {
            m_display = display;

            MainMenuSystem view = m_view;
            // The helper gets its buttons, labels, settings and display before anything calls its
            // Update, and m_display is assigned above so the helper receives the registered
            // display rather than a null.
            m_xRangeController = new MainMenuXRangeSelectorController();
            m_xRangeController.RegisterXMinAndMaxButtons(view.tsbXMin, view.tsbXMax);
            m_xRangeController.RegisterRangeDescriptionLabel(m_view.tslXRange);
            m_xRangeController.RegisterUnitLabel(m_view.tslXUnit);
            m_xRangeController.RegisterSettings(m_settings);
            m_xRangeController.RegisterDisplay(m_display);

            m_view.tsbGetFullXRange.Click += m_xRangeController.DisplayFullXAxisRange;
            m_view.tsbGetXRangeFromMarkers.Click += m_xRangeController.SetDisplayRangeToLineMarkerRange;

            // Check marks are set when the drop-down opens, not when an item is clicked, so they
            // follow the stored option even if it was changed somewhere other than this menu.
            m_view.tsbLegend.DropDownOpening += tsbToggleLegend_Opening;
        }

        protected override void UpdateMenuItems()
        {
            m_xRangeController.Update();

            UpdateSplitViewCombo();            
            PopulateLegendOptions();

            // A marker range needs both ends, so the button is enabled only when markers 0 and 1
            // are both enabled; with one marker or none it stays disabled.
            m_view.tsbGetXRangeFromMarkers.Enabled = (m_display.LineMarkers().GetMarker(0).IsEnabled && m_display.LineMarkers().GetMarker(1).IsEnabled);
            // The settings are the source of truth, and each update overwrites the buttons'
            // checked state from them.
            var persistenceEnabled = m_settings.Graph.EnableDisplayPersistence;
            m_view.tsbTogglePersistence.Checked = persistenceEnabled;
            var darkRoomModeActive = m_settings.Graph.DarkRoomModeActive;
            m_view.tsbDarkRoomMode.Checked = darkRoomModeActive;
        }

        /// <summary>
        /// The combo holds three entries when the interferogram view may be enabled and two
        /// otherwise. Its items are rebuilt only when that count differs from the current one, so
        /// repeated updates keep the user's selection.
        /// </summary>
        private void UpdateSplitViewCombo()
        {
            int count;
            if (m_currentState.ShouldEnable_InterferogramView())
            {
                // count representing both Spectrum and Interferogram
                count = 3;
            }
            else
            {
                // count representing no Interferogram
                count = 2;
            }

            // Clearing the items resets the selection to -1, which the block at the end of this
            // method then fills in from settings.
            if (m_view.cbSplitView.Items.Count != count)
            {
                m_view.cbSplitView.Items.Clear();

                if (count > 2)
                {
                    m_view.cbSplitView.Items.AddRange(new object[] { "Normal View", "Split View", "Interferogram View" });
                }
                else
                {
                    m_view.cbSplitView.Items.AddRange(new object[] { "Normal View", "Split View" });
                    // fix for GUI-6282
                    // Clearing the Items list resets m_view.cbSplitView.SelectedItem,
                    // but we don't want to loose the status of the Interferogram view
                    // if we are showing an Interferogram that will be hidden and not shown
                    if (m_settings.ShowingZoomOutInterferogram)
                    {
                        // Only the two-item list reaches here, and index 2 no longer exists in it,
                        // so a stored interferogram state falls back to Normal View; this also
                        // keeps the index off -1, so the block below is skipped.
                        m_view.cbSplitView.SelectedIndex = 0;
                    }
                }

            }
            // The order of checks sets priority: spectrum zoom selects Split View (1) before
            // interferogram zoom is considered. Example: count is 3, ShowingZoomOutSpectrum is
            // false and ShowingZoomOutInterferogram is true, so index 2 is chosen; with count 2
            // the same flags give index 0.
            if (m_view.cbSplitView.SelectedIndex == -1)
            {
                if (m_settings.ShowingZoomOutSpectrum)
                {
                    m_view.cbSplitView.SelectedIndex = 1;
                }
                else if (m_settings.ShowingZoomOutInterferogram && count == 3)
                {
                    m_view.cbSplitView.SelectedIndex = 2;
                }
                else
                {
                    m_view.cbSplitView.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// The legend list has 4 entries when neither an interferogram device nor OSA data exists,
        /// and 6 otherwise. For example, when OSA data first appears, the count goes from 4 to 6
        /// and the list is rebuilt with Sensitivity and Resolution added.
        /// </summary>
        private void PopulateLegendOptions()
        {
            int nitems;
            if (!ExistsInterferogramDevice
                && !ExistsDataFromOSA)
            {
                nitems = 4;//there are 4 options: Off, Name, Comment and File Name
            }
            else
            {
                nitems = 6;//there are anditional 2 options for Sensitivity and resolution
            }

            if ((null != m_view.tsbLegend.DropDownItems) && (m_view.tsbLegend.DropDownItems.Count == nitems))
            {
                return;//no update is required
            }

            // A fresh array is built on every rebuild and stored on the view, so the view always
            // holds the current item set.
            m_view.tsbLegend_QuickSetItem = new ToolStripMenuItem[nitems];

            m_view.tsbLegend_QuickSetItem[0] = CreateToolstripMenuItem("Legend Off", LegendShowOption.Off);
            m_view.tsbLegend_QuickSetItem[1] = CreateToolstripMenuItem("Name", LegendShowOption.Name);
            m_view.tsbLegend_QuickSetItem[2] = CreateToolstripMenuItem("Comment", LegendShowOption.Comment);
            m_view.tsbLegend_QuickSetItem[3] = CreateToolstripMenuItem("File Name", LegendShowOption.FileName);
            m_view.tsbLegend_QuickSetItem[0].ToolTipText = "No Legend will be displayed";
            m_view.tsbLegend_QuickSetItem[1].ToolTipText = "The Legend will display the Name of the Traces";
            m_view.tsbLegend_QuickSetItem[2].ToolTipText = "The Legend will display the Comment of the Traces";
            m_view.tsbLegend_QuickSetItem[3].ToolTipText = "The Legend will display the File Name of the Traces (if they have been loaded from file)";
            if (nitems > 4)
            {
                m_view.tsbLegend_QuickSetItem[4] = CreateToolstripMenuItem("Sensitivity", LegendShowOption.SensitivityMode);
                m_view.tsbLegend_QuickSetItem[5] = CreateToolstripMenuItem("Resolution", LegendShowOption.ResolutionMode);
                m_view.tsbLegend_QuickSetItem[4].ToolTipText = "The Legend will display the Sensitivity setting used when measuring the Trace";
                m_view.tsbLegend_QuickSetItem[5].ToolTipText = "The Legend will display the Resolution setting used when measuring the Trace";
            }

            // The old items are removed before the new ones are added. Click handlers are attached
            // only to the newly created items, so each item has exactly one handler.
            m_view.tsbLegend.DropDownItems.Clear();
            m_view.tsbLegend.DropDownItems.AddRange(m_view.tsbLegend_QuickSetItem);
            foreach (ToolStripMenuItem mi in m_view.tsbLegend_QuickSetItem)
            {
                mi.Click += new EventHandler(tsbToggleLegend_Click);
            }
                
        }

        private void tsbToggleLegend_Click(object sender, EventArgs e)
        {
            // The Tag set in CreateToolstripMenuItem is cast back to the option; the stored option
            // drives the redraw and the check marks shown when the drop-down next opens.
            LegendShowOption option = (LegendShowOption)((sender as ToolStripMenuItem).Tag);
            m_settings.Graph.LegendOption = option;
            m_display.UpdateGraph(false, false);          
        }

        /// <summary>
        /// Checks the sender for the submenu option and ensures the correct ToolStripMenuItem is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbToggleLegend_Opening(object sender, EventArgs e)
        {
            ToolStripMenuItem child;
            // Entries that are not menu items, or that have no Tag, are skipped, so only legend
            // options are checked or unchecked; exactly one matches the stored option.
            foreach (var item in (sender as ToolStripDropDownButton).DropDownItems)
            {
               child = item as ToolStripMenuItem;
               if (null != child && null != child.Tag)
               {
                   LegendShowOption previous = (LegendShowOption)(child.Tag);
                   child.Checked = (m_settings.Graph.LegendOption == previous)?true:false;
               }
            }
        }

        /// <summary>
        /// Every item gets the shared touch-screen styling, a 60x60 size and the same Name. The Tag
        /// holds the option, which both the click handler and the opening handler read back.
        /// </summary>
        private ToolStripMenuItem CreateToolstripMenuItem(string name, LegendShowOption tag)
        {
            ToolStripMenuItem newItem = new ToolStripMenuItem();
            newItem.Name = "newItem";
            newItem.AutoSize = true;
            newItem.DisplayStyle = TouchScreenMenuButton.DefaultDisplayStyle();
            newItem.ImageTransparentColor = TouchScreenMenuButton.TransparentColor();
            newItem.TextAlign = TouchScreenMenuButton.Alignment();
            newItem.TextImageRelation = TouchScreenMenuButton.TextToImageAlignment();
            newItem.Size = new System.Drawing.Size(60, 60);
            newItem.Text = name;
            newItem.Tag = tag;
            return newItem;
        }
    }
}
