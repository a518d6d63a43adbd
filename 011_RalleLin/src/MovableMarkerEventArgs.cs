using System;

namespace RalleLin
{
    /// <summary>
    /// The additional information passed in an "marker moved / deleted" events.
    /// </summary>
    public class MovableMarkerEventArgs : EventArgs
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="markerType">The type of marker which triggered the event.</param>
        /// <param name="markerIndex">The index of the marker in the list of all markers.</param>
        public MovableMarkerEventArgs(MovableMarker markerType, int markerIndex)
        {
            // The index refers to the list of all markers at event time; after a delete it may no
            // longer point at a live marker.
            MarkerType = markerType;
            MarkerIndex = markerIndex;
        }

        /// <summary>
        /// The type of marker which triggered the event.
        /// </summary>
        public MovableMarker MarkerType { get; private set; }

        /// <summary>
        /// The index of the marker in the list of all markers.
        /// </summary>
        public int MarkerIndex { get; private set; }
    }
}
