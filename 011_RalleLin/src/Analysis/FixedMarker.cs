using System;

using RalleLin.Data;

namespace RalleLin.Analysis
{
	/// <summary>
	/// The fixed marker works as a marker on a trace. I.e. the fixed marker will always follow a specified position of a trace.
	/// Fixed markers resemble strongly peak markers, but instead of the peak marker's own findings, I follow an x-axis position
	/// provided by the user.
	/// </summary>
	public class FixedMarker
	{
		/// <summary>
		/// Position.unit may be null for a marker dragged from the graph; the analyzer then adopts
		/// the trace's x-axis unit.
		/// </summary>
		public PhysicalValue Position { get; set; }
		public PhysicalValue Level { get; set; }
		public UInt32 TraceIndex { get; set; }
		public DisplayView View { get; set; }
		public PlotAxis Axis { get; set; }



		public FixedMarker()
		{	}

		/// <summary>
		/// A member-wise copy; the clone shares whatever objects the PhysicalValue values refer to.
		/// </summary>
		public FixedMarker Clone()
		{
			FixedMarker clone = new FixedMarker();
			clone.Axis = this.Axis;
			clone.Level = this.Level;
			clone.Position = this.Position;
			clone.TraceIndex = this.TraceIndex;
			clone.View = this.View;
			return clone;
		}
	}
}
