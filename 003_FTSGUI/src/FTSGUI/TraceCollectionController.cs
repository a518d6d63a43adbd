/*
 * Keeps a registered trace collection consistent with display-wide changes and moves the
 * active-trace selection. Most members read m_traces without a null check, so RegisterTraces must
 * come first; only YAxisUnitOfActiveTrace tolerates a missing collection. Changes to the axis
 * unit, y scaling and power mode convert each eligible trace's data in place, skipping
 * interferogram kinds and catching failures trace by trace so the loop goes on. The next and
 * previous methods wrap around the collection and announce the new active trace through
 * OnActiveTraceChanged. Many notification hooks are empty virtuals that derived controllers may
 * override.
 */
using System;
using System.Collections;
using RalleLin;
using RalleLin.Data;

namespace FTSGUI
{
    public class TraceCollectionController : ControllerCollection, FTSGUIController.ITraceCollectionController
    {
        private ITraceCollection m_traces;

        /// <summary>
        /// Raised only through RaiseOnActiveTraceChanged, which the active-trace stepping methods
        /// call.
        /// </summary>
        public virtual event EventHandler<TraceUpdateEventArgs> OnActiveTraceChanged;

        public TraceCollectionController()
        {
            m_traces = null;
        }

        public virtual void RegisterTraces(ITraceCollection traces)
        {
            m_traces = traces;
        }

        public virtual void OnNewSpectrumArrived(ISpectrumDevice device)
        {
        }

        public virtual void OnTraceChange()
        {
        }

        public virtual void OnPlotAxisChange()
        {
        }

        public virtual void RegisterLevelMarkers(DataPlot.LevelMarkerCollection markers)
        {
        }

        public virtual void RegisterLineMarkers(DataPlot.LineMarkerCollection markers)
        {
        }

        /// <summary>
        /// Converts only traces that hold data and are not functions, interferograms or raw
        /// interferograms. The foreach casts each entry to Trace, so an entry of another type would
        /// throw InvalidCastException.
        /// </summary>
        public virtual void OnXAxisUnitChange(Unit newUnit)
        {
            foreach (Trace trace in (IEnumerable)m_traces)
            {
                if (!trace.Empty &&
                    trace.TypeOfTrace != TraceType.Function &&
                    trace.TypeOfTrace != TraceType.Interferogram &&
                    trace.TypeOfTrace != TraceType.RawInterferogram)
                {
                    TryConvertTraceXAxisUnit(trace, newUnit);
                }
            }
        }

        public virtual void OnPrimaryYAxisUnitChange(Unit newUnit)
        {
        }

        public virtual void OnSecondaryYAxisUnitChange(Unit newUnit)
        {
        }

        /// <summary>
        /// For each non-interferogram trace, the target unit is the linear or logarithmic
        /// counterpart of its current y unit. Any exception, whether from the lookup or the
        /// conversion, is swallowed and the loop moves to the next index.
        /// </summary>
        public virtual void OnUserChangeYAxisScaling(AxisScaling newScaling)
        {
            for (ushort i = 0; i < m_traces.Number; ++i)
            {
                try
                {
                    if (!m_traces[i].data.IsInterferogram() && !m_traces[i].data.IsRawInterferogram())
                    {
                        ITraceData data = m_traces[i].data;
                        Unit newUnit;
                        if (newScaling == AxisScaling.Linear)
                        {
                            newUnit = UnitConversions.GetLinearEquivalent(data.GetYAxisUnit());
                        }
                        else
                        {
                            newUnit = UnitConversions.GetLogarithmicEquivalent(data.GetYAxisUnit());
                        }
                        m_traces[i].data.ConvertYAxisDataTo(newUnit);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// PowerDensity maps each trace's y unit to its normalized counterpart and any other mode
        /// to its non-normalized one, with the same per-trace swallowing of exceptions as scaling
        /// changes.
        /// </summary>
        public virtual void OnUserChangePowerMode(AxisPowerMode newPowerMode)
        {
            for (ushort i = 0; i < m_traces.Number; ++i)
            {
                try
                {
                    if (!m_traces[i].data.IsInterferogram() && !m_traces[i].data.IsRawInterferogram())
                    {
                        ITraceData data = m_traces[i].data;
                        Unit newUnit;
                        if (newPowerMode == AxisPowerMode.PowerDensity)
                        {
                            newUnit = UnitConversions.GetNormalizedEquivalent(data.GetYAxisUnit());
                        }
                        else
                        {
                            newUnit = UnitConversions.GetNonNormalizedEquivalent(data.GetYAxisUnit());
                        }
                        m_traces[i].data.ConvertYAxisDataTo(newUnit);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public virtual void OnUserChangeElectricCurrentMode(ElectricCurrentMode newElectricCurrentMode)
        {
        }

        public virtual void OnAcquisitionSettingsChange()
        {
        }

        public virtual void OnUserSettingsChange()
        {
        }

        public virtual void DarkRoomToggle(bool active)
        {
        }

        public virtual void OnActiveInstrumentChange(ISpectrumDevice instrument)
        {
        }

        public virtual void RestoreDefaultSettings()
        {
        }

        /// <summary>
        /// Acts only when no trace yet has an update source; the first trace found with one ends
        /// the method. The new source goes to the active trace alone, which is switched to write
        /// from it only when its update option string equals "Write" exactly.
        /// </summary>
        public virtual void RunInitialSetupAfterDeviceConnected(string serial, ushort chIndex, string chIdentifier, string wavelengthRange)
        {
            foreach (object entry in m_traces.AllTraces())
            {
                if (!Source.IsEmptySource((entry as ITrace).UpdateSource))
                {
                    return;
                }
            }

            Source source = new Source(serial, chIndex, chIdentifier, wavelengthRange);
            m_traces.ActiveTrace().UpdateSource = source;

            if (m_traces.ActiveTrace().GetUpdateOptionString().Equals("Write"))
            {
                m_traces.ActiveTrace().SetToWriteFromUpdateSource();
            }
        }

        /// <summary>
        /// Returns NoUnit when no collection is registered or no trace is active.
        /// </summary>
        public Unit YAxisUnitOfActiveTrace()
        {
            if (null != m_traces && null != m_traces.ActiveTrace())
            {
                return (m_traces.ActiveTrace() as Trace).data.GetYAxisUnit();
            }

            return new NoUnit();
        }

        protected virtual void RaiseOnActiveTraceChanged(object sender, TraceUpdateEventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot make the call hit null.
            EventHandler<TraceUpdateEventArgs> handler = OnActiveTraceChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// With a single trace there is nothing to step to, so no event is raised.
        /// </summary>
        public virtual void SetActiveTrace_NextTrace()
        {
            if (m_traces.Number == 1)
            {
                return;
            }

            // Wraps forward. For example, with 4 traces and active index 3, (3 + 1) % 4 gives 0.
            // The last event argument is true when the newly active trace is hidden.
            int nextIndex = (int)((m_traces.ActiveTraceIdx + 1u) % m_traces.Number);
            bool shown = m_traces.GetTrace(nextIndex).Show;
            m_traces.ActiveTraceIdx = (ushort)nextIndex;
            RaiseOnActiveTraceChanged(this, new TraceUpdateEventArgs(m_traces, nextIndex, false, !shown));
        }

        public virtual void SetActiveTrace_PreviousTrace()
        {
            if (m_traces.Number == 1)
            {
                return;
            }

            // Wraps backward. For example, with 4 traces and active index 0, the result -1 becomes
            // 3.
            int previousIndex = (int)m_traces.ActiveTraceIdx - 1;
            if (previousIndex == -1)
            {
                previousIndex = (int)m_traces.Number - 1;
            }

            bool shown = m_traces.GetTrace(previousIndex).Show;
            m_traces.ActiveTraceIdx = (ushort)previousIndex;
            RaiseOnActiveTraceChanged(this, new TraceUpdateEventArgs(m_traces, previousIndex, false, !shown));
        }

        /// <summary>
        /// Only an empty active trace is touched, and its units are reinterpreted rather than
        /// converted. The x unit is taken from the display, and the y unit becomes the equivalent
        /// of its current one under the display's scaling and power mode. If the y step throws
        /// ConversionException, the x change already applied stays.
        /// </summary>
        public virtual void MakeSureActiveTraceHasValidUnits(IDisplay display)
        {
            if (null == display)
            {
                throw new ArgumentNullException("display", "The display must not be null.");
            }

            ITrace activeTrace = m_traces.ActiveTrace();
            if (activeTrace.data.IsEmpty())
            {
                try
                {
                    activeTrace.data.ReinterpretXAxisUnit(display.GetXAxisUnit());
                    Unit yUnit = UnitConversions.GetEquivalentUnit(activeTrace.data.GetYAxisUnit(), display.GetYAxisScaling(), display.GetYAxisPowerMode());
                    activeTrace.data.ReinterpretYAxisUnit(yUnit);
                }
                catch (ConversionException)
                {
                }
            }
        }

        /// <summary>
        /// Converts only non-interferogram traces drawn on the given axis, swallowing any per-trace
        /// exception.
        /// </summary>
        private void SetYAxisUnit(PlotAxis axis, Unit newUnit)
        {
            for (ushort i = 0; i < m_traces.Number; ++i)
            {
                try
                {
                    if (!m_traces[i].data.IsInterferogram() && !m_traces[i].data.IsRawInterferogram() && m_traces[i].Axis == axis)
                    {
                        m_traces[i].data.ConvertYAxisDataTo(newUnit);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only ConversionException is caught and written to the console; other exceptions
        /// propagate to OnXAxisUnitChange and stop its loop.
        /// </summary>
        private void TryConvertTraceXAxisUnit(Trace traceToConvert, Unit newUnit)
        {
            try
            {
                traceToConvert.data.ConvertXAxisDataTo(newUnit);
            }
            catch (ConversionException ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
