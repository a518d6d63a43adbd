/*
 * Links the range control panel to the owner's analysis options in both directions. Range edits
 * made in the panel arrive as PropertyChanged("Range"), are compared with the stored XMin and
 * XMax, and when they differ are converted to the options' unit and written back. UpdateOptions
 * goes the other way, pushing the options range into the panel in the display's x-axis unit. While
 * it does so it detaches the panel handler, so the panel's own notifications don't write back
 * half-updated values. Auto-setup requests from the panel are passed on through this class's own
 * RunAutoSetup event.
 */
using System;
using FTSUserInterface.Dialogs;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Settings;

namespace FTSUserInterface.Analysis
{
    internal sealed class AnalysisRangeHelper : NotifyPropertyChangeBase
    {
        private readonly IAnalysisRangeController _optionsPanel;
        private readonly DisplayedAnalysisViewModelBase _owner;

        public AnalysisRangeHelper(IAnalysisRangeController optionsPanel, DisplayedAnalysisViewModelBase owner)
        {
            if (optionsPanel == null)
            {
                throw new ArgumentNullException("optionsPanel", "The options panel must not be null. ");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner", "The analysis view model must not be null. ");
            }

            _optionsPanel = optionsPanel;
            // This handler is the only path by which panel edits reach the options.
            _optionsPanel.PropertyChanged += OptionsPanelPropertyChanged;
            _optionsPanel.RunAutoSetup += OptionsPanel_RunAutoSetup;
            _owner = owner;
        }

        public void RegisterDisplay(IDisplay display)
        {
            _optionsPanel.RegisterDisplay(display);
        }

        public XAxisRange RangeDisplayedToUser
        {
            // Rebuilt on every read from the panel's current range and unit.
            get { return new XAxisRange(_optionsPanel.Range, _optionsPanel.GetRangeUnit()); }
        }

        public void LetUserEditAnalysisRange()
        {
            var editRangeDialog = new EditWavelengthRangeDialog();

            editRangeDialog.Range = new XAxisRange(_optionsPanel.Range, _optionsPanel.GetRangeUnit());
            editRangeDialog.Explanation = string.Empty;

            bool? changeValueOk = editRangeDialog.ShowDialog();

            // Only an explicit true result applies the edit. A false or null result leaves the
            // options untouched.
            if (changeValueOk.GetValueOrDefault())
            {
                UpdateAnalyzedRange(editRangeDialog.Range);
            }
        }

        public void UpdateOptions()
        {
            if (_owner.Options == null)
            {
                return;
            }

            var xRange = new AnalysisHelperController().GetXAxisRangeFromOptions(_owner.Options, _owner.TraceAnalysisResult.analyzedTrace);
            var displaySettings = (RalleLin.Settings.DisplaySettings)_owner.Settings.SpectrumDisplay;
            // The display's unit is preferred when it converts to the options range's unit, and
            // the options unit is used otherwise. If the result is NoUnit, the panel is left
            // unchanged.
            Unit currentUnit = displaySettings.XAxisUnit.CanConvertTo(xRange.Unit) ?
                displaySettings.XAxisUnit :
                xRange.Unit;
            if (Unit.IsNoUnit(currentUnit))
            {
                return;
            }

            try
            {
                // Detached so that the assignments below, which raise Range notifications, don't
                // trigger UpdateAnalyzedRange while the update is only partly done.
                _optionsPanel.PropertyChanged -= OptionsPanelPropertyChanged;
                _optionsPanel.AllowedRange = currentUnit.ConvertValueTo(_owner.TraceAnalysisResult.analyzedTrace.xAxisRange, _owner.TraceAnalysisResult.analyzedTrace.excitationWavelength);
                _optionsPanel.Range = new ValueRange(currentUnit.ConvertValueTo(xRange, _owner.TraceAnalysisResult.analyzedTrace.excitationWavelength));
                _optionsPanel.SetRangeUnit(currentUnit, _owner.TraceAnalysisResult.analyzedTrace.excitationWavelength);
            }
            catch (ConversionException e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Failed to update the power analysis view due to a conversion exception: " + e);
            }
            finally
            {
                // Runs even when a conversion fails or another exception propagates, so the
                // handler is always reattached and RangeDisplayedToUser is always notified.
                _optionsPanel.PropertyChanged += OptionsPanelPropertyChanged;

                NotifyPropertyChanged("RangeDisplayedToUser");
            }
        }

        private void OptionsPanelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each change also raises LowValue and HighValue, but only Range, which comes last,
            // leads to a write.
            if (!e.PropertyName.Equals("Range"))
            {
                return;
            }

            // Skipping unchanged ranges avoids rewriting the options with the values they already
            // hold.
            if (HasRangeChanged())
            {
                UpdateAnalyzedRange(RangeDisplayedToUser);
            }
        }

        private bool HasRangeChanged()
        {
            // Without options nothing is written. A missing XMin or XMax counts as a change.
            if (_owner.Options == null)
            {
                return false;
            }

            PhysicalValue xMin;
            if (!_owner.Options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out xMin))
            {
                return true;
            }

            PhysicalValue xMax;
            if (!_owner.Options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out xMax))
            {
                return true;
            }

            double excitationWavelength = _owner.TraceAnalysisResult.analyzedTrace.excitationWavelength;
            var oldXAxisRange = new XAxisRange(xMin, xMax, excitationWavelength);
            var newXAxisRange = new XAxisRange(_optionsPanel.Range, _optionsPanel.GetRangeUnit());

            if (newXAxisRange.Unit.CanConvertTo(oldXAxisRange.Unit))
            {
                newXAxisRange = oldXAxisRange.Unit.ConvertValueTo(newXAxisRange, excitationWavelength);

                // The tolerance scales with the high end; a high value of 1600 gives a tolerance
                // of 0.016.
                double tolerance = 0.00001 * newXAxisRange.High; // 99.999% equal is equal
                
                return !oldXAxisRange.Equals(newXAxisRange, tolerance, excitationWavelength);
            }
            else
            {
                // Ranges whose units can't be compared are always treated as changed.
                return true;
            }
        }

        private void UpdateAnalyzedRange(XAxisRange displayedXAxisRange)
        {
            XAxisRange xRangeInUnitOfOption = ConvertToUnitOfOptions(displayedXAxisRange);

            var parameters = new System.Collections.Generic.Dictionary<string, PhysicalValue>();
            parameters[FTSAnalysisOptions.XMin] = xRangeInUnitOfOption.LowValue();
            parameters[FTSAnalysisOptions.XMax] = xRangeInUnitOfOption.HighValue();
            // The excitation wavelength is always taken from the analyzed trace and stored in
            // nmVac.
            parameters[FTSAnalysisOptions.ExcitationWavelength] = new PhysicalValue(_owner.TraceAnalysisResult.analyzedTrace.excitationWavelength, Unit.nmVac);

            NotifyPropertyChanged("AnalyzedRange");
            _owner.Options.UpdateParameters(parameters);
        }

        private XAxisRange ConvertToUnitOfOptions(XAxisRange range)
        {
            var xRangeController = new AnalysisHelperController();

            // The options' unit comes from XMin, then XMax, then NoUnit. If it can't convert to
            // the range's unit, the range is written in its own unit.
            var unitOfOptions = xRangeController.GetUnitOfXAxisRange(_owner.Options);

            if (unitOfOptions.CanConvertTo(range.Unit))
            {
                return unitOfOptions.ConvertValueTo(range, _owner.TraceAnalysisResult.analyzedTrace.excitationWavelength);
            }
            else
            {
                return range;
            }
        }

        private void OptionsPanel_RunAutoSetup(object sender, EventArgs e)
        {
            // The panel's sender and arguments are passed through unchanged.
            RunAutoSetup.Invoke(sender, e);
        }

        /// <summary>
        /// Starting with an empty handler means Invoke above never finds the event null.
        /// </summary>
        public event EventHandler RunAutoSetup = (a, b) => { };

        public string RangeTitleAndValue
        {
            get
            {
                return _optionsPanel.RangeTitleAndValue;
            }
        }
    }
}
