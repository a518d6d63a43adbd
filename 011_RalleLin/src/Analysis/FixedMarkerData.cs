using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;


namespace RalleLin.Analysis
{
	[AnalysisOutputClass("Fixed Markers")]
	public class FixedMarkerData : IAnalysisResult, IEnumerable
	{
		private FixedMarker[] _markers;
		private Unit _xAxisUnit;
		private Unit _yAxisUnit;

		public FixedMarkerData()
		{
			// Starts with an empty array, not null, so Number and enumeration work at once.
			this.Description = "Fixed_Marker";
			_markers = new FixedMarker[0];
		}


		public virtual IEnumerator GetEnumerator()
		{
			// Enumerates the markers in index order, including null slots left by growing Number.
			return _markers.GetEnumerator();
		}

/// <summary>
/// Gets the fixed marker with the specified index.
/// </summary>
/// <param name="index">The index into the fixed markers collection.</param>
/// <returns>The marker with the specified index.</returns>
/// <remarks>In this implementation, the length (and order) of the fixed markers are preserved,
/// meaning that index numbers reflects the ordering - which may or may not be consistent with
/// the x-axis order - and the number of markers, as well as the index number.</remarks>
		public FixedMarker this[int index]
		{
			get
			{
				return _markers[index];
			}
		}

		/// <summary>
		/// Gets the marker at the specified index.
		/// </summary>
		/// <param name="index">The index of a marker.</param>
		/// <returns>The marker at the specified index.</returns>
		/// <remarks>This function name is specifically for internal use, such as functions that must rely on child classes.
		/// External code can use the property this[int i] and thus treat the FixedMarkerData object as a list (or array).</remarks>
		public virtual FixedMarker GetMarker(int index)
		{
			return _markers[index];
		}



		public string Description { get; set; }
		public DateTime TimeStamp { get; set; }



		#region Child-Class Methods
		public virtual DataTable GenerateTable()
		{
			DataTable markerTable = new DataTable();

			markerTable.Columns.Add("Position", typeof(PhysicalValue));
			markerTable.Columns.Add("Level", typeof(PhysicalValue));
			markerTable.Columns.Add("TraceIndex", typeof(int));
			markerTable.Columns.Add("View", typeof(int));
			markerTable.Columns.Add("TimeStamp", typeof(System.DateTime));

			if (_markers != null)
			{
				foreach (FixedMarker m in _markers)
				{
					// Only four values are supplied, so the TimeStamp column stays empty in every
					// row.
					markerTable.Rows.Add(new Object[] { m.Position, m.Level, m.TraceIndex, (int)m.View });
				}
			}
			return markerTable;
		}

		public virtual void AddMarker(FixedMarker newMarker)
		{
			// Units may be null, if the marker was "dragged" from the graph, in which case the new marker will have a marker without unit.
			if (_xAxisUnit == null)
				_xAxisUnit = newMarker.Position.unit;

			// Growing by one copies the old markers and leaves the last slot for the new one.
			Number += 1;
			_markers[_markers.Length - 1] = newMarker;
		}

		/// <summary>
		/// Removes a marker and shifts the rest of the markers down one index (if necessary).
		/// </summary>
		/// <param name="index">Index of marker to remove.</param>
		public virtual void Remove(int index)
		{
			if (index < 0 || index >= this.Number)
				throw new ArgumentException(String.Format("Illegal attempt to remove fixed marker number {0} out of {1}.", index, this.Number), nameof(index));

			// Remove the index's marker and shift any of the later ones forward.
			for (int i = index; i < this.Number - 1; ++i)
				_markers[i] = _markers[i + 1];
			--this.Number;
		}

		/// <summary>
		/// Make the specified marker index the first marker. If it already is 0, nothing changes.
		/// </summary>
		/// <param name="index">Index of marker to make first.</param>
		public virtual void MakeFirst(int index)
		{
			if (index < 0 || index >= this.Number)
				throw new ArgumentException(String.Format("Illegal attempt to make fixed marker number {0} out of {1} first.", index, this.Number), nameof(index));

			FixedMarker first = _markers[index];
			// The markers before index move up one place, so their relative order is kept.
			for (int i = index; i > 0; --i)
				_markers[i] = _markers[i - 1];
			_markers[0] = first;
		}

		public virtual void Sort(FixedMarkerSortOrder newSortOrder)
		{
			switch (newSortOrder)
			{
				case FixedMarkerSortOrder.SortByPosition:
					// A null slot in the array would make the comparer throw.
					Array.Sort(this._markers, new PositionComparison());
					break;
				case FixedMarkerSortOrder.SortByIntensity:
					// Descending order: the strongest level comes first.
					Array.Sort(this._markers, new IntensityComparison());
					break;
				case FixedMarkerSortOrder.NoSort:
				default:
					break;
			}
		}

		/// <summary>
		/// Moves the specified fixed marker number to a new position. New position does not have to be inside the range of positions already occupied by fixed markers. 
		/// </summary>
		/// <param name="index">The number of the fixed marker to move. If there are n elements in the list of fixed markers then the number is inside 0 &lt;= index &lt; n.</param>
		/// <param name="newPosition">The new position that the fixed marker is to be moved to. It may have another unit (but not newUnit) than the currently used one.</param>
		public void Move(int index, PhysicalValue newPosition)
		{
			if (index < 0 || index >= this.Number)
				throw new ArgumentException(string.Format("Invalid index of fixed marker: {0}", index), nameof(index));
			FixedMarker fm = _markers[index];
			// The new position is stored without converting it, so its unit may differ from
			// _xAxisUnit until the next SetXAxisUnit.
			fm.Position = newPosition;
			_markers[index] = fm;
		}

		/// <summary>
		/// Clears the fixed markers list.
		/// </summary>
		/// <remarks>All child-classes must implement this method if additional member data might exist that also should be cleared.</remarks>
		public virtual void Clear()
		{
			// The units are kept, so markers added later are read in the last unit set.
			_markers = new FixedMarker[0];
		}

		/// <summary>
		/// Makes a deep copy of the fixed marker.
		/// </summary>
		/// <remarks>All child-classes must implement this method if additional member data that must be preserved (and perhaps copies on clone) exist.</remarks>
		/// <returns>A copy of all data in the current object.</returns>
		public virtual IAnalysisResult Clone()
		{
			FixedMarkerData clone = new FixedMarkerData();
			clone._markers = new FixedMarker[this._markers.Length];
			for (int i = 0; i < this._markers.Length; ++i)
				clone._markers[i] = this._markers[i].Clone();

			clone.TimeStamp = this.TimeStamp;
			clone.Description = this.Description;
			clone._xAxisUnit = this._xAxisUnit;
			clone._yAxisUnit = this.yAxisUnit;
			return clone;
		}

		/// <summary>
		/// Converts all markers' positions to the specified unit.
		/// </summary>
		/// <param name="newUnit">The unit to convert to.</param>
		/// <param name="excitationWavelength">Used when converting from wavelength to Raman shift and vice versa.</param>
		public virtual void SetXAxisUnit(Unit newUnit, double excitationWavelength)
		{
			// A null stored unit always converts, so markers dragged in without a unit get one.
			if (this._xAxisUnit != null && this._xAxisUnit.Equals(newUnit))
				return;

			for (int i = 0; i < this._markers.Length; ++i)
			{
				try
				{
					// A marker whose conversion fails keeps its old value and unit while
					// _xAxisUnit changes.
					this._markers[i].Position = newUnit.ConvertValueTo(this._markers[i].Position, excitationWavelength);
				}
				catch (ConversionException)
				{
					// Converting this marker failed, but continue as the other markers might still be converted.
				}
			}
			_xAxisUnit = newUnit;
		}

		/// <summary>
		/// Converts the level of the positions to the new unit. Markers whose level cannot be converted keep their level.
		/// </summary>
		/// <param name="newUnit">New y-axis unit.</param>
		public virtual void SetYAxisUnit(Unit newUnit)
		{
			_yAxisUnit = newUnit;
			for (int i = 0; i < this._markers.Length; ++i)
			{
				try
				{
					// Double.MaxValue stands in for the excitation wavelength, which y-axis
					// conversions do not use.
					this._markers[i].Level = newUnit.ConvertValueTo(this._markers[i].Level, Double.MaxValue);
				}
				catch (Exception)
				{
					// Incompatible unit: the marker keeps its current level.
				}
			}
		}

		/// <summary>
		/// Returns the unit currently set for the x-axis.
		/// </summary>
		/// <returns>Unit if in sync otherwise NoUnit</returns>
		public virtual Unit GetXAxisUnit()
		{
			if (null == this._xAxisUnit)
				return new NoUnit();
			return this._xAxisUnit;
		}

		/// <summary>
		/// Returns the unit currently set for the y-axis.
		/// </summary>
		/// <returns>Y-axis unit.</returns>
		public virtual Unit GetYAxisUnit()
		{
			// This reads the unit from the markers' levels, not from _yAxisUnit, so it may differ
			// from yAxisUnit.
			if (_markers.Length == 0)
				return new NoUnit();

			// Simply find the first "known" unit.
			foreach (FixedMarker f in _markers)
			{
				if (f.Level.unit != null)
					return f.Level.unit;
			}
			return new NoUnit();
		}

		#region Exposed to Export

		/// <summary>
		/// Gets the fixed marker x positions.
		/// </summary>
		[AnalysisResultArray("Position", Unit.unknownX)]
		public double MarkerPosition(int index)
		{
			// An index out of range gives 0 rather than an exception, as the exporter may ask for
			// any index.
			if (index < 0 || index >= this._markers.Length)
				return 0;

			int i = 0;
			foreach (FixedMarker m in this._markers)
			{
				if (i == index)
					return m.Position.value;
				++i;
			}
			throw new NotImplementedException(string.Format("Error in implementation of {0:S}, could not retrieve value number {1:D} in a list of {2:D} elements.", new StackTrace().GetFrame(0).GetMethod(), index, this._markers.Length));
		}

		/// <summary>
		/// Gets the fixed marker levels.
		/// </summary>
		[AnalysisResultArray("Level", Unit.unknownY)]
		public double MarkerLevel(int index)
		{
			if (index < 0 || index >= this._markers.Length)
				return 0;

			int i = 0;
			foreach (FixedMarker m in this._markers)
			{
				if (i == index)
					return m.Level.value;
				++i;
			}
			throw new NotImplementedException(string.Format("Error in implementation of {0:S}, could not retrieve value number {1:D} in a list of {2:D} elements.", new StackTrace().GetFrame(0).GetMethod(), index, this._markers.Length));
		}

		#endregion

		#endregion

		#region Special state

		/// <summary>
		/// I need to reanalyze on the fly, as the geometric marker can be updated "on the fly" and that does
		/// interfere with the values in menu, FixedMarkerAnalyzer and the trace itself.
		/// </summary>
		/// <param name="newX">New x-axis unit.</param>
		/// <param name="newY">New y-axis unit.</param>
		/// <returns>The result of analyzing the trace in the new units.</returns>
		public IAnalysisResult SetNewUnitsAndAnalyze(Unit newX, Unit newY)
		{
			// The stored trace data is converted in place, so later reads of AnalyzedTraceData see
			// the new units.
			AnalyzedTraceData.ConvertXAxisDataTo(newX);
			AnalyzedTraceData.ConvertYAxisDataTo(newY);
			// Throws if the result was not made by Run, since Analyzer, AnalyzedTraceData and
			// Options are set only there.
			IAnalysisResult result = Analyzer.AnalyzeTrace(this.AnalyzedTraceData, Options);
			result.SetXAxisUnit(newX, AnalyzedTraceData.ExcitationWavelengthRaman);
			result.SetYAxisUnit(newY);
			return result;
		}

		#endregion

		#region Properties for calculated values
		[AnalysisResultArrayLength("Number of Fixed Markers")]
		public int Number {
			get { return _markers.Length; }
			set
			{
				FixedMarker[] newMarkers = new FixedMarker[value];
				// A value of 0 leaves an empty array; a larger value pads with null slots that
				// AddMarker or the caller must fill.
				if (_markers != null && value != 0)
					Array.Copy(_markers, newMarkers, Math.Min(_markers.Length, value));
				_markers = newMarkers;
			}
		}

		public Unit xAxisUnit
		{
			get { return this._xAxisUnit; }
		}

		public Unit yAxisUnit
		{
			get { return this._yAxisUnit; }
		}

		public double Resolution { get; set; }

		public IAnalyzer Analyzer { get; set; }
		public ITraceData AnalyzedTraceData { get; set; }
		public IAnalysisOptions Options { get; set; }
		#endregion





		#region Private and support methods used to sort markers
		internal sealed class PositionComparison : IComparer<FixedMarker>
		{
			public int Compare(FixedMarker x, FixedMarker y)
			{
				return x.Position.value.CompareTo(y.Position.value);
			}
		}

		internal sealed class IntensityComparison : IComparer<FixedMarker>
		{
			public int Compare(FixedMarker x, FixedMarker y)
			{
				// The arguments are swapped to sort in descending order of level.
				return y.Level.value.CompareTo(x.Level.value);
			}
		}
		#endregion
	}
}
