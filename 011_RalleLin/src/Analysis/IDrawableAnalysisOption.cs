using System.Drawing;

namespace RalleLin.Analysis
{
    /// <summary>
    /// An option that also draws markers: it carries display settings, visibility and color, and
    /// reacts to parameter changes with both the old and new value.
    /// </summary>
    public interface IDrawableAnalysisOption : IDrawableAnalysisResult
    {
        /// <summary>
        /// Determines how to display markers
        /// </summary>
        DisplaySettings CurrentDisplayedSettings { get; set; }

        /// <summary>
        /// Determines that markers are visible
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Determines marker color
        /// </summary>
        Color Color { get; set; }

        /// <summary>
        /// Handles the event, triggered when a certain parameter has changed.
        /// </summary>
        /// <param name="parameterName">Name of changed parameter.</param>
        /// <param name="oldValue">Value before change.</param>
        /// <param name="newValue">Value after change.</param>
        void OnParameterChanged(string parameterName, double oldValue, double newValue);
    }
}
