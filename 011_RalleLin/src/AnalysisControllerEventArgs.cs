using System;

namespace RalleLin
{
	namespace Analysis
	{
		/// <summary>
		/// Contains all event arguments sent with messages between Form1 and AnalysisController
		/// </summary>
		public class AnalysisControllerEventArgs : EventArgs
		{
			// Constructors
			public AnalysisControllerEventArgs(IAnalysisController controller)
			{
				// The controller that the event refers to; it may be null.
				this.Controller = controller;
			}

			#region Properties for calculated values
			public IAnalysisController Controller { get; set; }
			#endregion
		}
	}
}
