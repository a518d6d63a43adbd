/*
 * Builds and manages one time series panel per parameter of a long-term test, and keeps the
 * panels' colors, statistics flag and horizontal range in step. CreateTimeSeriesPanels must run
 * after m_longTermTest is assigned and before GetTimeSeriesPanel, ShowStatistics, UpdatePanel or
 * range syncing are used, since displays stays null until then. Each panel's HorizontalChanged
 * delegate is chained to OnHorizontalScaleChanged, which copies that panel's visible X range to
 * every panel. Dispose disposes the panels and drops the controller reference, only on its first
 * call.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace FTSGUIController.LongTermTracking
{
    class TimeSeriesWindowController : IDisposable
    {
        /// <summary>
        /// Supplies the parameter count, running state and per-index time series; the caller must
        /// set it before ParameterNum, Running or CreateTimeSeriesPanels are used.
        /// </summary>
        public RalleLin.LongTermTracking.ILongTermTest m_longTermTest;
        /// <summary>
        /// Told to restart when Running is set and the test reports running; set to null by managed
        /// disposal.
        /// </summary>
        public TimeSeriesController m_longTermController;
        /// <summary>
        /// Lets Dispose_Managed_Resources clean up only once.
        /// </summary>
        bool m_isDisposed;
        /// <summary>
        /// One panel per parameter, indexed the same way as m_longTermTest.GetParameter; null until
        /// CreateTimeSeriesPanels runs.
        /// </summary>
        FTSGUI.TimeSeriesPanel[] displays;
        bool m_showStatistics;
        /// <summary>
        /// Foreground and background colors given to each new panel and reapplied to all panels
        /// whenever either color property is set.
        /// </summary>
        System.Drawing.Color m_plotColor;
        System.Drawing.Color m_plotBackColor;

        public TimeSeriesWindowController()
        {
            m_plotColor = System.Drawing.Color.Black;
            m_plotBackColor = System.Drawing.Color.White;
            m_showStatistics = false;

            m_isDisposed = false;
        }

        #region Dispose

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // True takes only the managed path, false takes only the unmanaged path, which does
            // nothing.
            if (disposing)
            {
                Dispose_Managed_Resources();
            }
            else
            {
                Dispose_Unmanaged_Resources();
            }
        }

        void Dispose_Managed_Resources()
        {
            if (!m_isDisposed)
            {
                int index;
                FTSGUI.TimeSeriesPanel display;

                FTSGUI.TimeSeriesPanel[] panels = displays;
                if (null != panels)
                {
                    int panelCount = panels.Length;
                    if (panelCount > 0)
                    {
                        index = 0;
                        do
                        {
                            // Null slots are skipped, and every slot is cleared after disposal so
                            // the array keeps no disposed panels.
                            display = displays[index];

                            if (display != null)
                            {
                                display.Dispose();
                            }
                            displays[index] = null;

                            index++;
                        } while (index < displays.Length);
                    }
                }
                m_longTermController = null;
                // Set after cleanup so a second Dispose call does nothing.
                m_isDisposed = true;
            }
        }

        void Dispose_Unmanaged_Resources()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        public uint ParameterNum
        {
            get
            {
                uint result = m_longTermTest.ParameterNum;

                GC.KeepAlive(this);

                return result;
            }
        }

        public bool ShowStatistics
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_showStatistics;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Only a real change is pushed to the panels, so assigning the current value
                // touches nothing.
                if (value != m_showStatistics)
                {
                    m_showStatistics = value;

                    int index;
                    FTSGUI.TimeSeriesPanel[] panels = displays;
                    // Requires the panels to exist, so this setter must follow
                    // CreateTimeSeriesPanels.
                    for (index = 0; index < panels.Length; index++)
                    {
                        panels[index].ShowStatistics = m_showStatistics;
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        public bool Running
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result = m_longTermTest.Running;
                GC.KeepAlive(this);

                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_longTermTest.Running = value;
                // Reads the state back from the test rather than using value, so the restart
                // follows what the test reports; for example, setting true on a test that stays
                // stopped sends no restart.
                if (m_longTermTest.Running)
                {
                    m_longTermController.OnRestartLongTermExperiment();
                }

                GC.KeepAlive(this);
            }
        }

        public System.Drawing.Color PlotColor
        {
            get { return m_plotColor; }

            set
            {
                m_plotColor = value;
                UpdatePlotColors();
            }
        }

        public System.Drawing.Color PlotBackColor
        {
            get { return m_plotBackColor; }

            set
            {
                m_plotBackColor = value;
                UpdatePlotColors();
            }
        }

        /// <summary>
        /// 获取一个时间序列面板
        /// </summary>
        /// <param name="index">时间序列面板索引</param>
        public FTSGUI.TimeSeriesPanel GetTimeSeriesPanel(uint index)
        {

            FTSGUI.TimeSeriesPanel[] panels = displays;
            // The unsigned comparison rejects any index at or past the count; with 3 panels, index
            // 3 throws ArgumentException.
            if (index >= (uint)panels.Length)
            {
                throw new System.ArgumentException("Invalid index of the Time Series Panel. ");
            }

            FTSGUI.TimeSeriesPanel result = panels[(int)index];

            return result;
        }

        public string GetPanelTitle(uint index)
        {
            string title = GetTimeSeriesPanel(index).GetTitle();

            GC.KeepAlive(this);

            return title;
        }

        public void CreateTimeSeriesPanels()
        {
            // Replaces any earlier array without disposing its panels.
            displays = new FTSGUI.TimeSeriesPanel[m_longTermTest.ParameterNum];

            // One settings object is shared by every panel.
            TimeSeriesPanelSettings settings = new TimeSeriesPanelSettings();
            // ParameterNum reads m_longTermTest.ParameterNum again; if it is zero, lastIndex is -1
            // and no panel is built, leaving an empty array.
            int lastIndex = (int)ParameterNum - 1;
            int index = 0;

            while (index <= lastIndex)
            {
                // Only the last panel shows its bottom part; with 3 parameters only index 2 gets
                // true.
                bool showBottom = (index == lastIndex);
                this.displays[index] = new FTSGUI.TimeSeriesPanel(showBottom, settings);

                FTSGUI.TimeSeriesPanel panel = displays[index];

                panel.Controller.DataType = m_longTermTest.GetParameter((uint)index).OriginalDataType();
                RalleLin.LongTermTracking.ITimeSeries timeSeries = m_longTermTest.GetParameter((uint)index);
                // Enums are checked first: they are marked as integer values and their Y axis is
                // limited to the enum's minimum and maximum. Other integer types are marked
                // integer with no range, booleans get the boolean flag, and any other type keeps
                // the panel defaults.
                if (RalleLin.LongTermTracking.TypeInformation.IsEnum(timeSeries.OriginalDataType()))
                {
                    displays[index].IsIntegerValues = true;
                    double max = RalleLin.LongTermTracking.TypeInformation.GetMaximumValueOfEnumType(timeSeries.OriginalDataType());
                    double min = RalleLin.LongTermTracking.TypeInformation.GetMinimumValueOfEnumType(timeSeries.OriginalDataType());
                    displays[index].SetAllowedYAxisRange(min, max);

                }
                else if (RalleLin.LongTermTracking.TypeInformation.IsIntegerType(timeSeries.OriginalDataType()))
                {
                    displays[index].IsIntegerValues = true;
                }
                else if (RalleLin.LongTermTracking.TypeInformation.IsBooleanType(timeSeries.OriginalDataType()))
                {
                    displays[index].IsBooleanValues = true;
                }

                displays[index].BackgroundColor = m_plotBackColor;
                displays[index].ForegroundColor = m_plotColor;
                displays[index].ParameterName = timeSeries.Name;
                displays[index].YAxisUnit = timeSeries.Unit;

                this.displays[index].Dock = System.Windows.Forms.DockStyle.Fill;

                // Combines with any handler already attached instead of replacing it, so
                // OnHorizontalScaleChanged runs alongside it.
                var d = Delegate.Combine(
                    this.displays[index].HorizontalChanged,
                    new FTSGUI.LongTermPanelHorizontalScaleChange(OnHorizontalScaleChanged)
                    );

                this.displays[index].HorizontalChanged = (FTSGUI.LongTermPanelHorizontalScaleChange)d;

                index++;
            }

            GC.KeepAlive(this);
        }

        public void UpdatePanel(uint index)
        {
            RalleLin.LongTermTracking.ILongTermTest longTermTest = m_longTermTest;

            // The time series comes from the same index as the panel, so panel i always shows
            // parameter i.
            GetTimeSeriesPanel(index).UpdateValues(longTermTest.GetParameter(index));

            GC.KeepAlive(this);
        }

        void UpdatePlotColors()
        {

            int index = 0;
            FTSGUI.TimeSeriesPanel[] _l = displays;
            // The null check lets PlotColor and PlotBackColor be set before any panels exist; the
            // new colors are then applied at creation.
            for (index = 0; _l != null && index < _l.Length; index++)
            {
                _l[index].BackgroundColor = m_plotBackColor;
                displays[index].ForegroundColor = m_plotColor;
            }

            GC.KeepAlive(this);
        }


        void OnHorizontalScaleChanged(FTSGUI.TimeSeriesPanel panel)
        {
            // Takes the range from the panel that raised the event and applies it to every panel,
            // including that one. It also passes whether the source is showing the full display,
            // so all panels share one zoom state.
            double min = panel.DisplayedXMin();
            double max = panel.DisplayedXMax();
            int index;
            FTSGUI.TimeSeriesPanel[] _l9 = displays;
            for (index = 0; index < _l9.Length; index++)
            {
                _l9[index].SetDisplayedXRange(min, max, panel.Controller.ShowingFullDisplay);
            }

            GC.KeepAlive(this);
        }
    }
}
