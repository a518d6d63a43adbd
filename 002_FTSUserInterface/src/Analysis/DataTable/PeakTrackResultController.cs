/*
 * Turns a peak-tracking analysis result into a System.Data.DataTable with one row per peak and one
 * column per visible measure. CreateDataTableFromResult first stores the incoming result in
 * _lastResult, then GenerateColumns sets each column descriptor's unit scale factor and title from
 * that result and builds the table schema, and finally the row loop fills cells through the
 * GetColumnContents_* helpers. The order matters because the helpers multiply raw values by the
 * PrefixFactorUsed that GenerateColumns has just set. The _columns descriptors keep their Showing
 * flags, titles and factors on the controller between calls, and only descriptors with Showing set
 * get a table column.
 */
using System;
using System.Data;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis.DataTable
{
    /// <summary>
    /// Fixed set of sixteen column descriptors indexed by the COLUMN_* constants, with the most
    /// recent result cached in _lastResult for the cell helpers.
    /// </summary>
    internal sealed class PeakTrackResultController : DataTableResultController
    {

        #region Constructors
        /// <summary>
        /// Creates every descriptor with a name, a default caption, a tooltip-style description and
        /// a value type, and hides nine of the sixteen by default. Every default caption except the
        /// one for Number is overwritten by GenerateColumns on each table build.
        /// </summary>
        public PeakTrackResultController()
            : base()
        {
            // Each slot is filled below, so no index from 0 to NUMBER_OF_COLUMNS - 1 is left null
            // when GenerateColumns and the row loop read _columns[i].Showing.
            _columns = new DataTableColumn[NUMBER_OF_COLUMNS];

            _columns[COLUMN_NUMBER] = new DataTableColumn("Number", "Number", "The index of the peak.", typeof(Int32));
            _columns[COLUMN_NUMBER].Showing = false;
            _columns[COLUMN_CENTROID_POSITION] = new DataTableColumn("CentroidPosition", "Centroid Wavelength [nm(air)]", "The center of mass position of the peak.", typeof(double));
            _columns[COLUMN_CENTROID_LEVEL] = new DataTableColumn("CentroidLevel", "Centroid Level [mW]", "The intensity at the center of mass of the peak.", typeof(double));
            _columns[COLUMN_CENTROID_LEVEL].Showing = false;
            _columns[COLUMN_PEAK_POSITION] = new DataTableColumn("PeakPosition", "Peak Wavelength [nm(air)]", "The position where the peak has it's maximum measured value.", typeof(double));
            _columns[COLUMN_PEAK_LEVEL] = new DataTableColumn("PeakLevel", "Peak Level [mW]", "The highest measured value of the peak.", typeof(double));
			// The "3.0" in this default caption is replaced in GenerateColumn_CurrentWidth with
			// the result's own minPeakHeight_dB value.
			_columns[COLUMN_CURWIDTH] = new DataTableColumn("CurWidth", "3.0 dB Width [nm(air)]", "The current width of the peak.", typeof(double));
			_columns[COLUMN_CURWIDTH].Showing = false;
			_columns[COLUMN_FWHM] = new DataTableColumn("FWHM", "FWHM [nm(air)]", "The full width at half maximum of the peak.", typeof(double));
            _columns[COLUMN_LEFT_HALFWIDTH] = new DataTableColumn("LeftHalfWidth", "Left Half Width [nm(air)]", "The Half Width at Half Maximum of the peak towards lower x-axis values.", typeof(double));
            _columns[COLUMN_LEFT_HALFWIDTH].Showing = false;
            _columns[COLUMN_RIGHT_HALFWIDTH] = new DataTableColumn("RightHalfWidth", "Right Half Width [nm(air)]", "The Half Width at Half Maximum of the peak towards higher x-axis values.", typeof(double));
            _columns[COLUMN_RIGHT_HALFWIDTH].Showing = false;
			_columns[COLUMN_BASELINE] = new DataTableColumn("Baseline", "Baseline [mW]", "The baseline level of the spectrum below the peak.", typeof(double));
			_columns[COLUMN_BASELINE].Showing = false;
			_columns[COLUMN_DELTA_PEAK_POSITION] = new DataTableColumn("Delta_PeakPosition", "ΔPeak Position [nm(air)]", "Difference in peak position between this peak and the previous.", typeof(double));
            _columns[COLUMN_DELTA_CENTROID_POSITION] = new DataTableColumn("Delta_CentroidPosition", "ΔCentroid Position [nm(air)]", "Difference in peak center of mass position between this peak and the previous.", typeof(double));
            _columns[COLUMN_DELTA_CENTROID_POSITION].Showing = false;
            _columns[COLUMN_OFFSET_PEAK_POSITION] = new DataTableColumn("Offset_PeakPosition", "Offset Position [nm(air)]", "Difference in peak position between this peak and the first.", typeof(double));
            _columns[COLUMN_OFFSET_CENTROID_POSITION] = new DataTableColumn("Offset_CentroidPosition", "Offset Centroid Position [nm(air)]", "Difference in peak center of mass position between this peak and the first.", typeof(double));
            _columns[COLUMN_OFFSET_CENTROID_POSITION].Showing = false;
            _columns[COLUMN_DELTA_PEAK_LEVEL] = new DataTableColumn("Delta_PeakLevel", "ΔPeak Level [mW]", "Difference in maximum peak level between this peak and the previous.", typeof(double));
            _columns[COLUMN_DELTA_PEAK_LEVEL].Showing = false;
            _columns[COLUMN_DELTA_CENTROID_LEVEL] = new DataTableColumn("Delta_CentroidLevel", "ΔCentroid Level [mW]", "Difference in peak level at center of mass between this peak and the previous.", typeof(double));
            _columns[COLUMN_DELTA_CENTROID_LEVEL].Showing = false;
        }
        #endregion

        #region Inherited methods
        /// <summary>
        /// Throws ArgumentException from UpdateLastResult when the result is not PeakTrackData.
        /// When the result has zero peaks, the table is returned with its columns but no rows.
        /// </summary>
        protected override System.Data.DataTable CreateDataTableFromResult(IAnalysisResult result)
        {
            //Store data in last result for faster access
            UpdateLastResult(result);

            //Generate title and columns
            System.Data.DataTable resultDataTable = GenerateColumns();

            //Generate rows 
            //Check if there is any peak
            if (_lastResult.Number == 0) { return (resultDataTable); }

            //For each row
            object[] currentRow = new object[resultDataTable.Columns.Count];
            // currentRow is reused for every peak. DataRowCollection.Add(object[]) builds a new
            // DataRow from the array's values, so later overwrites of currentRow do not change
            // rows already added.
            for (int i = 0; i < _lastResult.Number; i++)
            {
                //For each peak
                int currentColumn = 0;

                // The order of these checks must match the ascending COLUMN_* index order that
                // GenerateColumns uses to add DataColumns. Each visible column then gets its value
                // at the same position, and currentColumn ends equal to Columns.Count. Reordering
                // a line, or changing a Showing flag between the two steps, would put values under
                // the wrong headers or overrun the array.
                if (_columns[COLUMN_NUMBER].Showing) { currentRow[currentColumn++] = GetColumnContents_Number(i); }
                if (_columns[COLUMN_CENTROID_POSITION].Showing) { currentRow[currentColumn++] = GetColumnContents_CentroidPosition(i); }
                if (_columns[COLUMN_CENTROID_LEVEL].Showing) { currentRow[currentColumn++] = GetColumnContents_CentroidLevel(i); }
                if (_columns[COLUMN_PEAK_POSITION].Showing) { currentRow[currentColumn++] = GetColumnContents_PeakPosition(i); }
                if (_columns[COLUMN_PEAK_LEVEL].Showing) { currentRow[currentColumn++] = GetColumnContents_PeakLevel(i); }
                if (_columns[COLUMN_CURWIDTH].Showing) { currentRow[currentColumn++] = GetColumnContents_CurWidth(i); }
                if (_columns[COLUMN_FWHM].Showing) { currentRow[currentColumn++] = GetColumnContents_FWHM(i); }
                if (_columns[COLUMN_LEFT_HALFWIDTH].Showing) { currentRow[currentColumn++] = GetColumnContents_LeftHalfWidth(i); }
                if (_columns[COLUMN_RIGHT_HALFWIDTH].Showing) { currentRow[currentColumn++] = GetColumnContents_RightHalfWidth(i); }
				if (_columns[COLUMN_BASELINE].Showing) { currentRow[currentColumn++] = GetColumnContents_Baseline(i); }
				if (_columns[COLUMN_DELTA_PEAK_POSITION].Showing) { currentRow[currentColumn++] = GetColumnContents_DeltaPeakPosition(i); }
                if (_columns[COLUMN_DELTA_CENTROID_POSITION].Showing) { currentRow[currentColumn++] = GetColumnContents_DeltaCentroidPosition(i); }
                if (_columns[COLUMN_OFFSET_PEAK_POSITION].Showing) { currentRow[currentColumn++] = GetColumnContents_OffsetPeakPosition(i); }
                if (_columns[COLUMN_OFFSET_CENTROID_POSITION].Showing) { currentRow[currentColumn++] = GetColumnContents_OffsetCentroidPosition(i); }
                if (_columns[COLUMN_DELTA_PEAK_LEVEL].Showing) { currentRow[currentColumn++] = GetColumnContents_DeltaPeakLevel(i); }
                if (_columns[COLUMN_DELTA_CENTROID_LEVEL].Showing) { currentRow[currentColumn++] = GetColumnContents_DeltaCentroidLevel(i); }

                // Each row holds the i-th element of each per-peak array, so every array read here
                // needs at least _lastResult.Number elements.
                resultDataTable.Rows.Add(currentRow);
            }
            return (resultDataTable);
        }
        #endregion

        #region Cell contents generation
        /// <summary>
        /// Each plain cell is the raw per-peak value times the factor GenerateColumns picked for
        /// that column, so the number matches the unit prefix in the column title. For example,
        /// with a factor of 1000 a raw value of 0.0015 is written as 1.5.
        /// </summary>
        private object GetColumnContents_CentroidPosition(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed * _lastResult.centroidPosition[rowNumber];
        }
        private object GetColumnContents_CentroidLevel(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_LEVEL].PrefixFactorUsed * _lastResult.centroidLevel[rowNumber];
        }
        private object GetColumnContents_PeakPosition(int rowNumber)
        {
            return _columns[COLUMN_PEAK_POSITION].PrefixFactorUsed * _lastResult.peakPosition[rowNumber];
        }
        private object GetColumnContents_PeakLevel(int rowNumber)
        {
            return _columns[COLUMN_PEAK_LEVEL].PrefixFactorUsed * _lastResult.peakLevel[rowNumber];
        }
        private object GetColumnContents_CurWidth(int rowNumber)
        {
            return _columns[COLUMN_CURWIDTH].PrefixFactorUsed * _lastResult.Width[rowNumber];
        }
        private object GetColumnContents_FWHM(int rowNumber)
        {
            return _columns[COLUMN_FWHM].PrefixFactorUsed * _lastResult.FWHM[rowNumber];
        }
        private object GetColumnContents_LeftHalfWidth(int rowNumber)
        {
            return _columns[COLUMN_LEFT_HALFWIDTH].PrefixFactorUsed * _lastResult.LeftHalfWidth[rowNumber];
        }
        private object GetColumnContents_RightHalfWidth(int rowNumber)
        {
            return _columns[COLUMN_RIGHT_HALFWIDTH].PrefixFactorUsed * _lastResult.RightHalfWidth[rowNumber];
        }
        private object GetColumnContents_Baseline(int rowNumber)
        {
            return _columns[COLUMN_BASELINE].PrefixFactorUsed * _lastResult.baselineLevel[rowNumber];
        }
        /// <summary>
        /// Gives the change from the previous peak. With peak positions 1550.0, 1550.4 and 1551.0
        /// and a factor of 1, the column reads 0, 0.4 and 0.6. The scale factor comes from the peak
        /// position column, so the delta is shown in that column's units.
        /// </summary>
        private object GetColumnContents_DeltaPeakPosition(int rowNumber)
        {
            // The first peak has no predecessor, so row 0 is given 0.0 instead of reading index
            // -1.
            if (rowNumber == 0) { return 0.0; }
            return _columns[COLUMN_PEAK_POSITION].PrefixFactorUsed * (_lastResult.peakPosition[rowNumber] - _lastResult.peakPosition[rowNumber - 1]);
        }
        /// <summary>
        /// Same scheme as the peak position delta, but on centroid positions and scaled by the
        /// centroid position column's factor.
        /// </summary>
        private object GetColumnContents_DeltaCentroidPosition(int rowNumber)
        {
            if (rowNumber == 0) { return 0.0; }
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed * (_lastResult.centroidPosition[rowNumber] - _lastResult.centroidPosition[rowNumber - 1]);
        }
        /// <summary>
        /// Gives the distance from the first peak, not from the previous one. With positions
        /// 1550.0, 1550.4 and 1551.0 and a factor of 1, the cells are 0, 0.4 and 1.0. Row 0 needs
        /// no special case because it subtracts itself.
        /// </summary>
        private object GetColumnContents_OffsetPeakPosition(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed * (_lastResult.peakPosition[rowNumber] - _lastResult.peakPosition[0]);
        }
        /// <summary>
        /// Offset of each centroid from the first peak's centroid, scaled by the centroid position
        /// column's factor.
        /// </summary>
        private object GetColumnContents_OffsetCentroidPosition(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed * (_lastResult.centroidPosition[rowNumber] - _lastResult.centroidPosition[0]);
        }
        /// <summary>
        /// Level change from the previous peak. Row 0 is fixed at 0.0, as in the position deltas.
        /// </summary>
        private object GetColumnContents_DeltaPeakLevel(int rowNumber)
        {
            if (rowNumber == 0) { return 0.0; }
            return _columns[COLUMN_DELTA_PEAK_LEVEL].PrefixFactorUsed * (_lastResult.peakLevel[rowNumber] - _lastResult.peakLevel[rowNumber - 1]);
        }
        private object GetColumnContents_DeltaCentroidLevel(int rowNumber)
        {
            if (rowNumber == 0) { return 0.0; }
            return _columns[COLUMN_DELTA_CENTROID_LEVEL].PrefixFactorUsed * (_lastResult.centroidLevel[rowNumber] - _lastResult.centroidLevel[rowNumber - 1]);
        }
        #endregion

        #region Infrastructure
        /// <summary>
        /// Rebuilds the schema from scratch on each call. It first refreshes the factor and title
        /// of every descriptor except Number, then adds a DataColumn for each visible one. The
        /// factors are stored on the shared descriptors, so the cell helpers called afterwards in
        /// CreateDataTableFromResult depend on this having run for the current _lastResult.
        /// </summary>
        private System.Data.DataTable GenerateColumns()
        {
            System.Data.DataTable result = new System.Data.DataTable();

            // These run for hidden columns too, so a column switched on later already has a
            // current factor and title. They all read _lastResult, so UpdateLastResult must have
            // been called first.
            GenerateColumn_CentroidPosition();
            GenerateColumn_CentroidLevel();
            GenerateColumn_PeakPosition();
            GenerateColumn_PeakLevel();
            GenerateColumn_CurrentWidth();
            GenerateColumn_FWHM();
            GenerateColumn_LeftHalfWidth();
            GenerateColumn_RightHalfWidth();
            GenerateColumn_Baseline();
            GenerateColumn_DeltaPeakPosition();
            GenerateColumn_DeltaCentroidPosition();
            GenerateColumn_OffsetPeakPosition();
            GenerateColumn_OffsetCentroidPosition();
            GenerateColumn_DeltaPeakLevel();
            GenerateColumn_DeltaCentroidLevel();

            // Columns are added in index order, which fixes the table layout that the row loop in
            // CreateDataTableFromResult must follow. The Name values set in the constructor are
            // all different, as DataTable column names must be unique.
            for (int i = 0; i < NUMBER_OF_COLUMNS; i++)
            {
                if (_columns[i].Showing)
                {
                    DataColumn newDataColumn = new DataColumn();
                    newDataColumn.Caption = _columns[i].Title;
                    newDataColumn.DataType = _columns[i].ContentsType;
                    newDataColumn.ColumnName = _columns[i].Name;
                    result.Columns.Add(newDataColumn);
                }
            }

            //Store number of active columns
            nrOfActiveColums = result.Columns.Count;

            // The count was stored in nrOfActiveColums just before this, so the NrOfActiveColums
            // property reflects the table most recently built.
            return (result);
        }
        /// <summary>
        /// Picks a display factor from all centroid positions of the current peaks and the x-axis
        /// unit. The title is then built from the unit's description and the unit string for that
        /// factor, so the caption names the quantity and its scaled unit.
        /// </summary>
        private void GenerateColumn_CentroidPosition()
        {
            _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.centroidPosition, _lastResult.Number, _lastResult.xAxisUnit);
            string xAxisUnitString = DataTableResultController.GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed);
            _columns[COLUMN_CENTROID_POSITION].Title = String.Format("Centroid {0:S} [{1:S}]", _lastResult.xAxisUnit.Description(), xAxisUnitString);
        }
        /// <summary>
        /// Level titles pass both axis units to GetYAxisUnitString, so the y unit text can depend
        /// on the x unit as well as on the chosen factor.
        /// </summary>
        private void GenerateColumn_CentroidLevel()
        {
            _columns[COLUMN_CENTROID_LEVEL].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.centroidLevel, _lastResult.Number, _lastResult.yAxisUnit);
            string yAxisUnitString = GetYAxisUnitString(_lastResult.xAxisUnit, _lastResult.yAxisUnit, _columns[COLUMN_CENTROID_LEVEL].PrefixFactorUsed);
            _columns[COLUMN_CENTROID_LEVEL].Title = String.Format("Centroid Level [{0:S}]", yAxisUnitString);
        }
        /// <summary>
        /// Same scheme as the centroid position column, using the peak positions.
        /// </summary>
        private void GenerateColumn_PeakPosition()
        {
            _columns[COLUMN_PEAK_POSITION].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.peakPosition, _lastResult.Number, _lastResult.xAxisUnit);
            string xAxisUnitString = DataTableResultController.GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_PEAK_POSITION].PrefixFactorUsed);
            _columns[COLUMN_PEAK_POSITION].Title = String.Format("Peak {0:S} [{1:S}]", _lastResult.xAxisUnit.Description(), xAxisUnitString);
        }
        /// <summary>
        /// Same scheme as the centroid level column, using the peak levels.
        /// </summary>
        private void GenerateColumn_PeakLevel()
        {
            _columns[COLUMN_PEAK_LEVEL].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.peakLevel, _lastResult.Number, _lastResult.yAxisUnit);
            string yAxisUnitString = DataTableResultController.GetYAxisUnitString(_lastResult.xAxisUnit, _lastResult.yAxisUnit, _columns[COLUMN_PEAK_LEVEL].PrefixFactorUsed);
            _columns[COLUMN_PEAK_LEVEL].Title = String.Format("Peak Level [{0:S}]", yAxisUnitString);
        }
        /// <summary>
        /// Widths use the x-axis unit because they are distances along the x axis.
        /// </summary>
        private void GenerateColumn_CurrentWidth()
        {
			_columns[COLUMN_CURWIDTH].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.Width, _lastResult.Number, _lastResult.xAxisUnit);
			string xAxisUnitString = DataTableResultController.GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_CURWIDTH].PrefixFactorUsed);
			// Formats with one decimal and the invariant culture. A value of 3 becomes "3.0",
			// giving the title "3.0 dB Width [...]" on any system locale.
			string minPeakHeight_dB = _lastResult.minPeakHeight_dB.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo);
			_columns[COLUMN_CURWIDTH].Title = String.Format("{0:S} dB Width [{1:S}]", minPeakHeight_dB, xAxisUnitString);
        }
        /// <summary>
        /// FWHM, left half width and right half width each get their own factor from their own
        /// arrays, so the three can show different unit prefixes.
        /// </summary>
        private void GenerateColumn_FWHM()
        {
            _columns[COLUMN_FWHM].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.FWHM, _lastResult.Number, _lastResult.xAxisUnit);
            string xAxisUnitString = DataTableResultController.GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_FWHM].PrefixFactorUsed);
            _columns[COLUMN_FWHM].Title = String.Format("FWHM [{0:S}]", xAxisUnitString);
        }
        private void GenerateColumn_LeftHalfWidth()
        {
            _columns[COLUMN_LEFT_HALFWIDTH].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.LeftHalfWidth, _lastResult.Number, _lastResult.xAxisUnit);
            string xAxisUnitString = DataTableResultController.GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_LEFT_HALFWIDTH].PrefixFactorUsed);
            _columns[COLUMN_LEFT_HALFWIDTH].Title = String.Format("Left Half Width [{0:S}]", xAxisUnitString);
        }
        private void GenerateColumn_RightHalfWidth()
        {
            _columns[COLUMN_RIGHT_HALFWIDTH].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.RightHalfWidth, _lastResult.Number, _lastResult.xAxisUnit);
            string xAxisUnitString = DataTableResultController.GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_RIGHT_HALFWIDTH].PrefixFactorUsed);
            _columns[COLUMN_RIGHT_HALFWIDTH].Title = String.Format("Right Half Width [{0:S}]", xAxisUnitString);
        }
        /// <summary>
        /// The baseline is a level, so it is scaled and labelled with the y-axis unit like the peak
        /// and centroid levels.
        /// </summary>
        private void GenerateColumn_Baseline()
        {
			_columns[COLUMN_BASELINE].PrefixFactorUsed = DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.baselineLevel, _lastResult.Number, _lastResult.yAxisUnit);
			string yAxisUnitString = DataTableResultController.GetYAxisUnitString(_lastResult.xAxisUnit, _lastResult.yAxisUnit, _columns[COLUMN_BASELINE].PrefixFactorUsed);
			_columns[COLUMN_BASELINE].Title = String.Format("Baseline [{0:S}]", yAxisUnitString);
        }
        /// <summary>
        /// The delta and offset columns only get a title here and no factor of their own. Their
        /// cells borrow the factor of another column or use the factor already held by their own
        /// descriptor.
        /// </summary>
        private void GenerateColumn_DeltaPeakPosition()
        {
            _columns[COLUMN_DELTA_PEAK_POSITION].Title = String.Format("ΔPeak Position [{0:S}]", _lastResult.xAxisUnit);
        }
        private void GenerateColumn_DeltaCentroidPosition()
        {
            _columns[COLUMN_DELTA_CENTROID_POSITION].Title = String.Format("ΔCentroid Position [{0:S}]", _lastResult.xAxisUnit);
        }
        private void GenerateColumn_OffsetPeakPosition()
        {
            _columns[COLUMN_OFFSET_PEAK_POSITION].Title = String.Format("Offset Peak Position [{0:S}]", _lastResult.xAxisUnit);
        }
        private void GenerateColumn_OffsetCentroidPosition()
        {
            _columns[COLUMN_OFFSET_CENTROID_POSITION].Title = String.Format("Offset Centroid Position [{0:S}]", _lastResult.xAxisUnit);
        }
        private void GenerateColumn_DeltaPeakLevel()
        {
            _columns[COLUMN_DELTA_PEAK_LEVEL].Title = String.Format("ΔPeak Level [{0:S}]", _lastResult.yAxisUnit);
        }
        private void GenerateColumn_DeltaCentroidLevel()
        {
            _columns[COLUMN_DELTA_CENTROID_LEVEL].Title = String.Format("ΔCentroid Level [{0:S}]", _lastResult.yAxisUnit);
        }
        /// <summary>
        /// Caches the result for every later step of the build. The cast uses "as", so null and
        /// every other IAnalysisResult type both end up in the exception below.
        /// </summary>
        private void UpdateLastResult(IAnalysisResult result)
        {
            PeakTrackData _anotherResult = result as PeakTrackData;

            if (_anotherResult == null)
            {
                throw new ArgumentException("Illegal type of data passed to PeakTrackResultController.");
            }

            // Assigned only after the type check passes, so a rejected call leaves the previous
            // result in place.
            _lastResult = _anotherResult;
        }
        #endregion

        #region Internal members
        /// <summary>
        /// Indices into _columns. Their ascending order is also the left-to-right order of the
        /// table's columns and of the checks in the row loop.
        /// </summary>
        const int COLUMN_NUMBER = 0;
        const int COLUMN_CENTROID_POSITION = 1;
        const int COLUMN_CENTROID_LEVEL = 2;
        const int COLUMN_PEAK_POSITION = 3;
        const int COLUMN_PEAK_LEVEL = 4;
		const int COLUMN_CURWIDTH = 5;
		const int COLUMN_FWHM = 6;
		const int COLUMN_LEFT_HALFWIDTH = 7;
        const int COLUMN_RIGHT_HALFWIDTH = 8;
        const int COLUMN_BASELINE = 9;
        const int COLUMN_DELTA_PEAK_POSITION = 10;
        const int COLUMN_DELTA_CENTROID_POSITION = 11;
        const int COLUMN_OFFSET_PEAK_POSITION = 12;
        const int COLUMN_OFFSET_CENTROID_POSITION = 13;
        const int COLUMN_DELTA_PEAK_LEVEL = 14;
        const int COLUMN_DELTA_CENTROID_LEVEL = 15;

        /// <summary>
        /// Must equal the highest index plus one. The constructor's array size and the loop in
        /// GenerateColumns both rely on it.
        /// </summary>
        const int NUMBER_OF_COLUMNS = 16;

        /// <summary>
        /// Replaced at the start of each CreateDataTableFromResult call and read by every
        /// GenerateColumn_* and GetColumnContents_* helper.
        /// </summary>
        RalleLin.Analysis.PeakTrackData _lastResult;

        /// <summary>
        /// Set at the end of GenerateColumns to the number of DataColumns actually added.
        /// </summary>
        private int nrOfActiveColums;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the visible column count from the last GenerateColumns call, and 0 before any
        /// table has been built.
        /// </summary>
        public override int NrOfActiveColums
        {
            get
            {
                return nrOfActiveColums;
            }
        }
        #endregion
    }
}
