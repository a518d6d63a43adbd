/*
 * Drives a secondary, zoomed-out line plot that shows either the spectrum or the interferogram,
 * depending on which zoom-out flag the user settings hold. RegisterTraces must supply the data
 * collection before Update runs, because UpdateView converts that collection into plot arrays. In
 * spectrum mode the highlighted band comes from the min/max pair passed to UpdateHighLight. In
 * interferogram mode the band spans the plot's whole x range. OnUserSettingsChange copies the
 * graph colours onto the control and redraws only while a zoom-out view is active.
 */
using LinePlot;
using System;
using System.Windows.Threading;
using RalleLin.Data;

namespace FTSGUI
{
    class SecondaryDisplayController 
    {
        public SecondaryDisplayController(LinePlotControl v)
        {
            m_view = v;
            HighLight_Low = 0;
            HighLight_High = 0;

            // Gives the plot finite extents of 0 to 10 on each axis before any data is registered.
            v.SetExtents(0, 10, 0, 10, 0, 10, true);
            GC.KeepAlive(this);
        }

        public void RegisterTraces(IDataCollection data)
        {
            m_data = data;
        }

        public void Update()
        {
            // The spectrum flag is checked first, so it wins if both flags are set. With neither
            // flag set, Update leaves the plot untouched.
            if (GlobalData.UserSettings().ShowingZoomOutSpectrum)
            {
                UpdateView(GlobalData.UserSettings().DisplayView);
                UpdateHighlightedArea(true);
            }
            else if (GlobalData.UserSettings().ShowingZoomOutInterferogram)
            {  // update UI and make sure any highlights are off
                UpdateView(RalleLin.DisplayView.Interferogram);
                // Read after UpdateView, so the band matches the extents of the interferogram just
                // registered.
                HighLight_Low = m_view.MinX();
                HighLight_High = m_view.MaxX();
                UpdateHighlightedArea(true);
            }
        }

        public void UpdateHighLight(double minV, double maxV)
        {
            if (GlobalData.UserSettings().ShowingZoomOutSpectrum)
            {
                HighLight_Low = minV;
                HighLight_High = maxV;
                // Passes false to UpdateDisplay, unlike Update which passes true. Outside spectrum
                // mode the new limits are not stored at all.
                UpdateHighlightedArea(false);
            }
        }

        public void OnUserSettingsChange()
        {         
            m_view.BackgroundColor = GlobalData.UserSettings().Graph.BackgroundColor;
            m_view.GridColor = GlobalData.UserSettings().Graph.GridColor;
            m_view.VBarColor = GlobalData.UserSettings().Graph.VBarColor;
            m_view.HBarColor = GlobalData.UserSettings().Graph.HBarColor;
            m_view.FixedMarkerColor = GlobalData.UserSettings().Graph.FixedMarkerColor; 
            if (GlobalData.UserSettings().ShowingZoomOutSpectrum || GlobalData.UserSettings().ShowingZoomOutInterferogram)
            {
                m_view.ForceUpdate();
            }
            GC.KeepAlive(this);

        }
        public LinePlotControl GetDisplay()
        {
            return m_view;
        }


        #region helpers
        private void UpdateView(RalleLin.DisplayView view)
        {
            // The conversion object is disposed as soon as its arrays have been handed to the
            // plot.
            using (var data = new DataPlot.Data.TraceCollectionToDataPlotConversion(m_data))
            {
                DataPlot.Data.ArrayDataForPlot arrays = data.GetDataForPlot_Arrays(view);
                m_view.RegisterData(arrays.DisplayedData, true, true, true);
            }
            GC.KeepAlive(this);
        }

        private void UpdateHighlightedArea(bool reCalculate)
        {
            
            m_view.ShowHighLightedRegion = true;
            m_view.HighLightRegionStart = HighLight_Low;
            m_view.HighLightRegionStop = HighLight_High;
            m_view.UpdateDisplay(reCalculate);
            GC.KeepAlive(this);
        }

        #endregion
        /* data members */
        private LinePlotControl m_view = null;
        IDataCollection m_data = null;
        private double HighLight_Low;
        private double HighLight_High;

    }
}
