/*
 * Base for arguments that hold a constant rather than trace data: it reports no dependence on any
 * trace index and no direct updates, ignores index removal and rearrangement, and rejects any
 * request for trace data, a trace or an x-axis range with an ArgumentException.
 */
using System;

namespace RalleLin.TraceMath
{
	internal abstract class ConstantArgument : InputArgument
	{
		public override bool DependsOn(uint traceIndex) { return false; }
		public override bool IsDirectlyUpdated() { return false; }
		public override bool IsDirectlyUpdated(string serial, ushort channelIndex) { return false; }
		public override void OnRemovedTraceIndex(uint indexToRemove) { }
		public override void RearrangeTraceIndices(uint[] lookUpTableOfIndexes) { }
		
		public override ITraceData GetData() 
		{
			throw new ArgumentException(string.Format("Cannot get the trace data from a {0:S}.", this.TypeName));
		}
		public override ITrace GetTrace() 
		{
			throw new ArgumentException(string.Format("Cannot get the trace from a {0:S}.", this.TypeName));
		}
		public override void ClearTemporaries() { }

		public override XAxisRange XRange
		{
			get
			{
				throw new ArgumentException(string.Format("Cannot get the x-axis range of a {0:S}.", this.TypeName));
			}
		}

		/// <summary>
		/// Name put into those exception messages, supplied by each subclass.
		/// </summary>
		protected abstract string TypeName { get; }
	}
}
