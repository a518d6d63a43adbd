using System;

namespace RalleLin
{
    /// <summary>
    /// Movable marker on the plot. A locked marker follows the marker it is locked to.
    /// </summary>
    public interface IMarker
    {
        // Returns false if any of the mouse buttons are used for this Marker object, true otherwise
        bool IsEnabled {get;}

        // Returns the type of Marker State data represented by this object
        MovableMarker Type {get;}

        /// Gets or sets the origin of the marker
        double Position {get; set;}

        // This method returns the value of the Marker within the
        // specified PlotAxis. In other words, for Line type, if the
        // PlotAxis is Line then the value of the Marker represents
        // the horizontal position of the Marker whereas, if the
        // axis is Level, then the value represents the vertical position.
        // For Level type markers the value is simply the vertical axis unit
        // value.
        double GetValue(PlotAxis axis);

        /// Locks this marker to the position of the passed one. If the position of the passed
        /// one changes, so does the one of this one. This is preferred by the position
        /// property setter, however it only works for markers of the same type.
        void LockTo(IMarker other);
        bool IsLocked {get;}

        /// Releases the lock set by LockTo.
        void Unlock();
    }

    public interface IMarkerCollection
    {
        IMarker GetMarker(int index);

        /// <summary>
        /// Returns only the enabled markers. Use NumberOfEnabledMarkers for their count.
        /// </summary>
        IMarker[] GetEnabledMarkers();

        uint NumberOfEnabledMarkers();
    }
}
