using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Formatting;
using DataPlot;
using FTSUserInterface.Analysis;
using FTSUserInterface.Controls;

namespace FTSUserInterface.Analysis
{
    public partial class DetectorSignalAnalysisView : UserControl, IAnalysisResultView, IWindowFormsCompatibleView, IPrintableUserControl
    {
        private DetectorSignalAnalysisViewModel _viewModel;

        protected DetectorSignalAnalysisView()
        {
            InitializeComponent();            
        }

        internal DetectorSignalAnalysisView(DetectorSignalAnalysisViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            this.DataContext = _viewModel;
            SetControlSize();
        }

        private void SetControlSize()
        {
            //
            // Size the control for the appropriate number of channels.
            //
            // Width of each channel column.
            int WIDTH_PER_CHANNEL = 150;
            // Padding within the window.
            int PADDING = 50;
            // Describe how these compose into a window size.
            MainLayoutGrid.Width += WIDTH_PER_CHANNEL * _viewModel.ChannelConfigurations.Count;
            // Minimum and current width are set the same, so the window opens at its smallest size
            // and only grows.
            MainSignalWindow.MinWidth = MainLayoutGrid.Width + PADDING;
            MainSignalWindow.Width = MainLayoutGrid.Width + PADDING;

            // Size the height of the window.
            // min height is the title plus some padding
            double desiredHeight = 50;
            

            // Only rows that will be shown add to the height; a collapsible row is skipped when
            // its bound flag is false.
            foreach (var row in labelColumn.RowDefinitions)
            {
                if (row is CollapsibleRow)
                {
                    // The flag is matched by binding path name, so renaming a view model property
                    // breaks this sizing silently.
                    Binding b = BindingOperations.GetBinding(row, CollapsibleRow.CollapsedProperty);
                    if ((b.Path.Path == "ShouldShowInterferogramContrast" &&
                            !_viewModel.ShouldShowInterferogramContrast) ||
                        (b.Path.Path == "DoesHaveSignalOffset" &&
                            !_viewModel.DoesHaveSignalOffset) ||
                            (b.Path.Path == "DoesHaveManualSignalOffset" &&
                            !_viewModel.DoesHaveManualSignalOffset) ||
                        (b.Path.Path == "CanHaveAttenuatorFilters" &&
                            !_viewModel.CanHaveAttenuatorFilters))
                        continue;
                }
                // Row heights are fixed pixel values, so Height.Value is taken as is.
                desiredHeight += row.Height.Value;
            }

            MainSignalWindow.MinHeight = desiredHeight + PADDING;
            // The window height is fixed to the minimum computed from the visible rows.
            MainSignalWindow.Height = MainSignalWindow.MinHeight;

        }

        
        /// <summary>
        /// Helper static method to traverse the tree of nested grids and find a parent
        /// with a specific name. Really only need to find the grid ChannelSettings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <param name="parentName"></param>
        /// <returns></returns>
        private static T FindParent<T>(DependencyObject child, string parentName)
            where T : DependencyObject
        {
            if (child == null) return null; 

            //initialize and get the control's parent
            T parent = null;
            // Starts at the child's parent, so the child itself is never matched.
            DependencyObject currentParent = VisualTreeHelper.GetParent(child);

            do //until we don’t get a parent.  break if found.
            {
                FrameworkElement tmp = currentParent as FrameworkElement;
                // Every visual ancestor is assumed to be a FrameworkElement; a plain Visual in the
                // chain throws here.
                if (tmp.Name == parentName && tmp is T)
                {
                    parent = currentParent as T;
                    break;
                }
                    currentParent = VisualTreeHelper.GetParent(currentParent); //get the next level
            }
            while (currentParent != null);

            //and return
            return parent;
        }

        #region Interfaces
        #region IWindowsFormsView interface
        public System.Windows.FrameworkElement WPFComponent
        {
            get
            {
                return this;
            }
        }
        #endregion

        #region IPrintableUserControl
        public System.Drawing.Point GetPosition(System.Drawing.Point point, System.Drawing.Size size)
        {
            // Do not offset, because the user control is overlayed on the plot.
            Point p = _viewModel.View.WPFComponent.PointToScreen(new Point(0, 0));
            return new System.Drawing.Point((int)p.X, (int)p.Y);
        }

        public void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // Draw the title / notes.
            using (System.Drawing.Bitmap titleBmp = new System.Drawing.Bitmap((int)plotWidth, _viewModel.ScreenshotTitleHeight))
            {
                using (System.Drawing.Graphics titleG = System.Drawing.Graphics.FromImage(titleBmp))
                {
                    using (System.Drawing.Font titleFont = new System.Drawing.Font(
                        screenshotOptions.fontFamily, screenshotOptions.titleFontSize))
                    {
                        titleG.Clear(System.Drawing.Color.White);
                        titleG.DrawString(_viewModel.Title + _viewModel.AnalysisLetter, titleFont,
                            System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0));
                        // Set after the title string has been drawn, so it does not affect that
                        // text.
                        titleG.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        g.DrawImage(titleBmp, 1, 1);

                        // The VT control size is in device-independent pixels, and the bitmap size is
                        // in device-specific pixels. So we must divide the width by 96.0 (the device independent
                        // dpi). The effects is to scale the width by a factor so that the aspect ratio is preserved, 
                        // relevant to the screen shot dpi.
                        double factor = 96.0 / screenshotOptions.dpi;

                        // The title and threshold range bands are taken from the plot height
                        // before scaling.
                        double processPlotHeight = (long)plotHeight - _viewModel.ScreenshotTitleHeight - _viewModel.ScreenshotThresholdRangeHeight;
                        
                        FTSUserInterface.Printing.ScreenshotUtil.DrawControlNew(this.MainSignalWindow,
                            g, (uint)(plotWidth * factor), (uint)(processPlotHeight * factor), 1, _viewModel.ScreenshotTitleHeight);
                    }
                }
            }
        }
        #endregion 

        #endregion

        #region Handlers
        private void btnFilterAuto_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton btnAutoFilter = sender as ToggleButton;
            DetectorChannelConfigurationModel channelConfig = btnAutoFilter.DataContext as DetectorChannelConfigurationModel;
            // Forward with new status.
            _viewModel.SetAutoFilter(channelConfig.ChannelIndex, btnAutoFilter.IsChecked.GetValueOrDefault());
        }

        private void btnFilterOnOff_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton b = sender as ToggleButton;
            DetectorChannelConfigurationModel channelConfig = b.DataContext as DetectorChannelConfigurationModel;
            // Forward with new status.
            _viewModel.SetFilterStatus(channelConfig.ChannelIndex, 
                b.IsChecked.GetValueOrDefault());

        }

        private void btnAutoGain_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton btnAutoGain = sender as ToggleButton;
            DetectorChannelConfigurationModel channelConfig = btnAutoGain.DataContext as DetectorChannelConfigurationModel;
            // Forward with new status.
            _viewModel.SetAutoGain(channelConfig.ChannelIndex, btnAutoGain.IsChecked.GetValueOrDefault());

            // The offset box is refreshed only when switching to manual gain, because automatic
            // gain can have changed the offset.
            if (btnAutoGain.IsChecked.GetValueOrDefault())
                return;

            // Finds this channel's own grid so the matching offset box is updated, not another
            // channel's.
            var channelSettingsGrid = FindParent<Grid>(btnAutoGain, "ChannelSettings");
            var txtBox = (TextBox)channelSettingsGrid.FindName("txtOffset");
            txtBox.Text = string.Format("{0}", _viewModel.GetCurrentOffset(channelConfig.ChannelIndex));
        }

        private void cbGain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbGain = sender as ComboBox;
            DetectorChannelConfigurationModel channelConfig = cbGain.DataContext as DetectorChannelConfigurationModel;
            int gainIndex;
            // A selection that is not a whole number, or a cleared selection, is ignored.
            if (channelConfig == null ||
                !int.TryParse(cbGain.SelectedValue?.ToString(), out gainIndex))
                return;
            _viewModel.SetManualGainLevel(channelConfig.ChannelIndex, gainIndex);
        }

        private void txtOffset_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtOffset = sender as TextBox;
            DetectorChannelConfigurationModel channelConfig = txtOffset.DataContext as DetectorChannelConfigurationModel;
            // Under automatic gain the box keeps its text.
            if (channelConfig.AutoGain)
                return;

            // Update the textbox's text, as the data model can change power or signal offset 
            //without explicitly triggering paint functions to update the controls.
            txtOffset.Text = string.Format("{0}", channelConfig.SelectedSignalOffset);
        }

        private void txtOffset_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtOffset = sender as TextBox;
            DetectorChannelConfigurationModel channelConfig = txtOffset.DataContext as DetectorChannelConfigurationModel;
            int offset;
            // Text that is not a whole number is reverted instead of sent to the device.
            if (int.TryParse(txtOffset.Text, out offset))
            {
                _viewModel.SetManualOffset(channelConfig.ChannelIndex, offset);                
            }
            else
            {
                ResetOffsetTextbox(txtOffset);
            }
        }

        private void ResetOffsetTextbox(TextBox offset)
        {
            DetectorChannelConfigurationModel channelConfig = offset.DataContext as DetectorChannelConfigurationModel;
            // LastSignalOffset holds the last value that passed validation.
            offset.Text = string.Format("{0}", channelConfig.LastSignalOffset); //reset to the value from the last time it validated
        }

        private void txtOffset_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                TextBox slider = sender as TextBox;
                ResetOffsetTextbox(slider);
                Keyboard.ClearFocus();
            }
            else if (Key.Return == e.Key)
            {
                // Enter commits like a focus loss; the event args are unused by that handler.
                txtOffset_LostFocus(sender, e);
                Keyboard.ClearFocus();
            }
        }


        private void slOffset_LostMouseCapture(object sender, MouseEventArgs e)
        {
            Slider slider = sender as Slider;
            var channelSettingsGrid = FindParent<Grid>(slider, "ChannelSettings");  //lets us get the corresponding textbox
            var txtBox = (TextBox)channelSettingsGrid.FindName("txtOffset");
            // The slider value is truncated to an integer and then committed through the same path
            // as typed input.
            txtBox.Text = string.Format("{0}", (int)slider.Value);
            txtOffset_LostFocus(txtBox, null);
        }

       
        #endregion

        
        
    }
}
