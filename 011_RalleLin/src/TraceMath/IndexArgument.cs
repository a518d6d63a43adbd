/*
 * Refers to a trace by its position in the settings' trace list, with a view used only for
 * labelling. Data access goes through the private Trace property, which throws
 * CalculationFailureException for an index beyond the trace count. OnRemovedTraceIndex and
 * RearrangeTraceIndices keep the index in step with the list. Equality compares only the index.
 */
using System;
using System.Collections.Generic;
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	/// <summary>
	/// Argument referring to a trace by its index.
	/// </summary>
	public class IndexArgument : Argument, IEquatable<IndexArgument>
	{
		/// <summary>
		/// Position in Settings.Traces; changes when traces are removed or reordered.
		/// </summary>
		uint Index;
		DisplayView displayView;

		public IndexArgument(uint index,DisplayView view)
		{
			Index = index;
			displayView = view;
		}

		public uint GetIndex()
		{
			return Index;
		}

		public override bool DependsOn(uint traceIndex)
		{
			return traceIndex == Index;
		}

		public override bool IsDirectlyUpdated()
		{
			return false;
		}
		public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
		{
			return false;
		}

		public override void ClearTemporaries()
		{
		}

		public override void OnRemovedTraceIndex(uint indexToRemove)
		{
			// Later traces move down by one: index 5 becomes 4 after removing index 2. Removing
			// the referenced trace itself leaves the index unchanged.
			if (Index > indexToRemove) --Index;
		}


		/// <summary>
		/// The numbers property of all trace in this array
		/// must match with the old property. look up, to which
		/// old number the new trace refers.
		/// </summary>
		/// <param name="lookUpTableOfIndexes"></param>
		public override void RearrangeTraceIndices(uint[] lookUpTableOfIndexes)
		{
			// A null table, or an index past its end, leaves the index as it is. Otherwise the
			// table maps old to new, so table {2,0,1} turns index 0 into 2.
			if (lookUpTableOfIndexes != null)
			{
				if (lookUpTableOfIndexes.Length > Index)
					Index = lookUpTableOfIndexes[Index];
			}
		}

		public override string CompactDescription()
		{
			// Prefixes the trace letter with a short view tag. The spectrum view and unlisted
			// views add nothing.
			return GetShortStringFromView(displayView) + RalleLin.Data.Trace.GetLetterStringFromIndex(Index, this.displayView);
		}

		public string GetShortStringFromView(DisplayView view)
		{
			switch(view)
			{
				case DisplayView.Interferogram:
					return "Int";
				case DisplayView.Spectrum:
					return "";
				case DisplayView.RawInterferogram:
					return "RawInt";
				case DisplayView.RawSpectrum:
					return "RawSpec";
          case DisplayView.OscilloscopeSampling:
            return "Osc";
				default:
					return "";
			}
		}

		public override ITraceData GetData()
		{
			return Trace.data;
		}

		public override ITrace GetTrace()
		{
			return Trace;
		}
		public override object GetValue()
		{
			return GetTrace();
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override bool Equals(object other)
		{
			var otherArgument = other as IndexArgument;
			if (otherArgument == null)
				return false;
			return Equals(otherArgument);
		}

		public bool Equals(IndexArgument other)
		{
			return Index == other.Index;
		}

		public override bool IsFunction
		{
			get { return Trace.IsFunction; }
		}
		public override bool IsSpectrum
		{
			get { return Trace.TypeOfTrace == TraceType.Spectrum; }
		}
		public override bool IsInterferogram
		{
			get { return Trace.TypeOfTrace == TraceType.Interferogram; }
		}
		public override bool IsRawSpectrum
		{
			get { return Trace.TypeOfTrace == TraceType.RawSpectrum; }
		}
		public override bool IsRawInterferogram
		{
			get { return Trace.TypeOfTrace == TraceType.RawInterferogram; }
		}
		public override bool IsEmpty
		{
			get { return Trace.Empty; }
		}
		public override XAxisRange XRange
		{
			get { return Trace.data.GetXAxisRange(); }
		}
		/// <summary>
		/// Keeps the target trace's name and comment, taking the incoming comment only when the
		/// current one is empty. If both are array traces with the same data and spectrum types,
		/// values are copied into the existing spectrum. Otherwise the trace data is replaced by a
		/// clone. Displayed data is refreshed last.
		/// </summary>
		public override ITraceData CopyDataFromTrace(ITraceData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "Cannot copy null data to trace.");
			}

			var comment = string.Empty;
			var name = string.Empty;

			if (this.Trace.data != null)
			{
				comment = this.Trace.data.Comment;
				if (this.Trace.data.Comment.Equals("") && !data.Comment.Equals(""))
					comment = data.Comment;
				name = this.Trace.data.Name;
			}

			var thisArray = this.Trace.data as TraceDataWithArray;
			var arrayInput = data as TraceDataWithArray;

			if ((thisArray != null) && (arrayInput != null) && this.Trace.data.GetType() == data.GetType() && thisArray.GetSpectrum().GetType() == arrayInput.GetSpectrum().GetType())
			{
				arrayInput.GetSpectrum().CopyTo(thisArray.GetSpectrum());
			}
			else
			{
				this.Trace.data = data.Clone();
			}
			this.Trace.data.Name = name;
			this.Trace.data.Comment = comment;
			this.Trace.data.UpdateDisplayedData();
			return this.Trace.data;
		}
		public override string ToString()
		{
			return RalleLin.Data.Trace.GetLetterStringFromIndex(Index, this.displayView);
		}
		/// <summary>
		/// Notifies the owning collection with this trace's current position; a trace without an
		/// owner notifies nobody.
		/// </summary>
		public override void OnUpdatedTrace()
		{
			if ( Trace.Owner != null)
				Trace.Owner.OnUpdatedTrace((uint)Trace.Owner.IndexOf(Trace));
		}

		private ITrace Trace
		{
			get
			{
				// Checked on every access against the current count: with 3 traces, index 3
				// throws.
				if (Index >= this.Settings.Traces.Number)
				{
					var sIndex = RalleLin.Data.Trace.GetLetterStringFromIndex(Index, this.Settings.View);
					throw new CalculationFailureException("The trace " + sIndex + " does not exist.");
				}
				return this.Settings.Traces.GetTrace(Index);
			}
		}
	}
}
