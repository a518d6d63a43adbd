using RalleLin.Data;
using System;
using System.Linq;

namespace RalleLin
{
    /// <summary>
    /// The plot view. It holds axes, ranges, markers and the display settings.
    /// </summary>
    public interface IDisplay
    {
        event EventHandler OnLineMarkerMove;
        event EventHandler OnLevelMarkerMove;

        /// Triggered whenever the horizontal axis is zoomed manually to a new range.
        event EventHandler OnHorizontalRangeChange;

        /// Triggered whenever the vertical axis is zoomed manually to a new range.
        event EventHandler OnVerticalRangeChange;

        /// Gets or sets the display view and all view-specific settings except the axis unit and range.
        DisplaySettings Settings { get; set; }

        /// Set this to desired unit.
        void SetXAxisUnit(Unit newUnit);

        /// Get the currently set X unit
        Unit GetXAxisUnit();

        void SetYAxisScaling(AxisScaling scaling);
        AxisScaling GetYAxisScaling();

        void SetYAxisPowerMode(AxisPowerMode powerMode);
        ElectricCurrentMode GetElectricCurrentMode();
        void SetElectricCurrentMode(ElectricCurrentMode electricCurrentMode);

        // Gets the unit in which the axis is currently displayed.
        Unit GetDisplayedUnit(PlotAxis axis);

        /// Gets the Y Function for the displayed data
        AxisPowerMode GetYAxisPowerMode();

        /// Gets or sets the complete display view of the display including axes and scaling settings.
        DisplayView CurrentDisplayView { get; set; }

        /// Returns the range of the currently displayed contents of one specific axis. Please bear in mind that
        /// this range might be different from the range of the axis within the spectra
        /// massaged by this plot. For example if the X-unit is Wavelength and there were two spectra, one
        /// calibrated from 1550 - 1560 nm and another 1555 and 1565 nm, then the range of the
        /// collection of spectra is from 1550 - 1565 nm. However, when zooming into 1555 - 1560 nm, then the range
        /// of the display is not 1550 - 1555 but 1555 - 1560 nm. In ohter words, the display acts like a window into
        /// the total range of of the data.
        DisplayRange GetDisplayRange(PlotAxis axis);

        /// Sets the range of the specified axis. Note that DisplayRange.type is in
        /// the unit of the specified axis. Use GetDisplayRange() if you need the correct type.
        void SetDisplayRange(PlotAxis axis, DisplayRange range);

        /// Returns the total display range of all displayed spectra in the specified axis.
        DisplayRange GetFullDisplayRange(PlotAxis axis);

        /// Sets the display range in case no spectrum are there to be rendered yet, but a zoom into some range
        /// is already needed, for example because this range should be set in a layout. Use .GetDisplayRange() to
        /// query the current actual range of the display at any time anyway.
        void SetFullDisplayRange(PlotAxis axis, DisplayRange range);

        void EnableAutoZoomY(PlotAxis axis, bool enable);

        // Note: Avoid resizing display before initializing with settings
        void UpdateGraph(bool rescaleX, bool rescaleY);

        /// <summary>
        /// When set, the axes are kept even after the last trace is removed.
        /// </summary>
        bool FreezeEmptyGraph { get; set; } // Retains display even if all traces are removed

        // If both settings display no traces then nothing is displayed
        int NumberOfDisplayedArrayTraces { get; }

        int NumberOfDisplayedFunctionalTraces { get; }
        int NumberOfDisplayedTraces { get; }

        IMarkerCollection LineMarkers();

        IMarkerCollection LevelMarkers();

        IMarkerCollection MovableMarkers(MovableMarker type);

        /// <summary>
        /// barIndex selects the marker. This only turns its visual bar on or off.
        /// </summary>
        void EnableLineMarker(int barIndex, bool enable); // Visually turns on/off the vertical bar

        void EnableLevelMarker(int barIndex, bool enable); // Visually turns on/off the horizontal bar

        int GridDensityX { get; set; }

        int GridDensityY { get; set; }

        bool EnableFadeOut { get; set; }

        // Sets linewidth on all drawn traces as well as on axes
        int DisplayLineWidth { get; set; }

        LegendShowOption LegendOption { get; set; }

        /// <summary>
        /// position is given in positionUnit and is bound to the trace at indexOfTrace.
        /// </summary>
        void AddFixedMarker(double position, Unit positionUnit, int indexOfTrace);
    }


    /// <summary>
    /// Implemented by controllers that need a reference to the display once it exists.
    /// </summary>
    public interface IDisplayAwareController
    {
        void RegisterDisplay(IDisplay display);
    }
}
