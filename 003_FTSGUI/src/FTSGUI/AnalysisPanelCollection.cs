using System;
using RalleLin;
using RalleLin.Analysis;
using FTSUserInterface.Analysis;

namespace FTSGUI
{
    /// <summary>
    /// Provides collection calls to related AnalysisPanels
    /// </summary>
    abstract class AnalysisPanelCollection
    {
        /// <summary>
        /// Creates a view for the given analysis controller
        /// </summary>
        /// <param name="analysisController">Analysis controller to create view for.</param>
        public static void CreateView(IAnalysisController analysisController)
        {
            // The view type is picked from the controller's Mode, using the shared user settings
            // and device manager.
            IAnalysisView view = new AnalysisViewFactory(GlobalData.UserSettings(), GlobalData.DeviceManager()).CreateView(analysisController.Mode());

            // A null view means the factory has no view for this mode; the controller is left
            // without a view.
            if (null == view)
            {
                string msg = string.Format("Invalid type of analysis controller passed to AnalysisPanelCollection.CreateWindowsFormsView. Type was {0:S}", analysisController.GetType());
                throw new ArgumentException(msg, "analysisController");
            }

            // Only set after a non-null view is confirmed, so a controller never receives a null
            // view here.
            analysisController.View = view;
        }
    }
}
