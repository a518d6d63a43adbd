using System;

namespace RalleLin
{
	/// <summary>
	///		Provides the <see cref="EventArgs"/> for <see cref="DisplayView"/> changes.
	///	</summary>
	public class DisplayViewChangeEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		///		Instantiates a new instance of the <see cref="DisplayViewChangeEventArgs"/> class. 
		///		Provides a basic event arguments with a given <see cref="DisplayView"/>.
		/// </summary>
		/// <param name="newView">the new <see cref="DisplayView"/>.</param>
		public DisplayViewChangeEventArgs(DisplayView newView) { NewDisplayView = newView; }

		#endregion

		#region Properties

		/// <summary>
		///		Gets the new <see cref="DisplayView"/>.
		/// </summary>
		public DisplayView NewDisplayView { get; private set; }

		#endregion
	}
}
