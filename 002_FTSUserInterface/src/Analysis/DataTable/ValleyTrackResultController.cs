/*
 * Turns a ValleyTrack analysis result into a System.Data.DataTable with one row per valley. The
 * constructor defines sixteen column descriptors with default visibility. Each
 * CreateDataTableFromResult call stores the result, then regenerates every column's prefix factor
 * and title from it. It then builds DataColumns for the showing columns and fills the rows in the
 * same column order. Cell getters multiply the raw result arrays by the column's chosen prefix
 * factor, and the delta and offset columns are computed from the neighbouring or the first valley.
 * A flag set while titling the Depth column suppresses the Depth [dB] column when Depth already
 * reads in dB.
 */
using RalleLin;
using RalleLin.Analysis;
using System;

namespace FTSUserInterface.Analysis.DataTable
{
    /// <summary>
    /// This class is based on the ExtremePointResultTableController
    /// In this class some columns will be ignored because they are not
    /// relevant in case of the ValleyTrackAnalysis.
    /// This controller for the ValleyTrack analysis type provides data for a possible data table, which
    /// could visualize its contents.
    /// </summary>
    internal sealed class ValleyTrackResultController : DataTableResultController
    {
        #region fields

        /// <summary>
        /// Count of DataColumns in the most recently generated table, returned by NrOfActiveColums;
        /// it stays 0 until CreateDataTableFromResult has run once.
        /// </summary>
        private int nrOfActiveColums;

        /// <summary>
        /// Each index selects a slot in _columns and also fixes the left-to-right order of the
        /// table, because GenerateColumns and the row loop both walk the columns in ascending index
        /// order.
        /// </summary>
        private const int COLUMN_NUMBER                        = 0;
        private const int COLUMN_CENTROID_POSITION             = 1;
        private const int COLUMN_CENTROID_LEVEL                = 2;
        private const int COLUMN_MINIMUM_POSITION              = 3;
        private const int COLUMN_MINIMUM_LEVEL                 = 4;
        private const int COLUMN_DEPTH                         = 5;
        private const int COLUMN_DEPTH_DB                      = 6;
        private const int COLUMN_CURWIDTH                      = 7;
        private const int COLUMN_HALFWIDTH                     = 8;
        private const int COLUMN_BASELINE                      = 9;
        private const int COLUMN_DELTA_MINIMUM_POSITION        = 10;
        private const int COLUMN_DELTA_CENTROID_POSITION       = 11;
        private const int COLUMN_OFFSET_MINIMUM_POSITION       = 12;
        private const int COLUMN_OFFSET_CENTROID_POSITION      = 13;
        private const int COLUMN_DELTA_MINIMUM_LEVEL           = 14;
        private const int COLUMN_DELTA_CENTROID_LEVEL          = 15;
        /// <summary>
        /// Size of _columns; the column loop in GenerateColumns runs from 0 up to this value, so a
        /// new column needs a new index below it and this count raised.
        /// </summary>
        private const int NUMBER_OF_COLUMNS                    = 16;

        /// <summary>
        /// Set by GenerateColumn_Depth when the Depth column's unit string is exactly "dB"; while
        /// true, the Depth [dB] column gets neither a DataColumn nor a cell, even if its Showing
        /// flag is set.
        /// </summary>
        private bool m_prevent_DepthdBColumnFromShowing;

        /// <summary>
        /// Result of the latest CreateDataTableFromResult call; every GenerateColumn_ and
        /// GetColumnContents_ method reads it, so they only work after UpdateLastResult has stored
        /// it.
        /// </summary>
        private ValleyTrackData _lastResult;

        #endregion

        #region constructor

        /// <summary>
        /// Creates the descriptor for every column index with name, initial title, tooltip text and
        /// value type. The titles here are placeholders that GenerateColumns overwrites from each
        /// result, except the Number column, which has no generator.
        /// </summary>
        public ValleyTrackResultController()
        {
            _columns = new DataTableColumn[NUMBER_OF_COLUMNS];

            _columns[COLUMN_NUMBER]               = new DataTableColumn("Number",  
                "Number", 
                "The index of the valley.",
                typeof (int));
            _columns[COLUMN_NUMBER].Showing = false;

            _columns[COLUMN_CENTROID_POSITION]    = new DataTableColumn("CentroidPosition", 
                "Centroid Wavelength [nm(air)]", 
                "The center of mass position of the valley.",
                typeof (double));

            _columns[COLUMN_CENTROID_LEVEL]       = new DataTableColumn("CentroidLevel",    
                "Centroid Level [mW]", 
                "The intensity at the center of mass of the valley.",
                typeof (double));
            _columns[COLUMN_CENTROID_LEVEL].Showing = false;

            _columns[COLUMN_MINIMUM_POSITION]     = new DataTableColumn("MinimumPosition",  
                "Minimum Wavelength [nm(air)]", 
                "The position where the valley has it's lowest measured value.",
                typeof (double));

            _columns[COLUMN_MINIMUM_LEVEL]        = new DataTableColumn("MinimumLevel",                       
                "Minimum Level [mW]",
                "The lowest measured value of the valley.",
                typeof (double));

            // This title starts at 3.0 dB, but GenerateColumn_CurrentWidth rebuilds it from the
            // result's minPeakHeight_dB.
            _columns[COLUMN_CURWIDTH]             = new DataTableColumn("CurWidth",
                "3.0 dB Width [nm(air)]",
                "The current width of the valley.",
                typeof (double));
            _columns[COLUMN_CURWIDTH].Showing = false;

            _columns[COLUMN_HALFWIDTH]            = new DataTableColumn("HalfWidth",        
                "Half Width [nm(air)]", 
                "The full width at half depth of the valley.",
                typeof (double));

            _columns[COLUMN_BASELINE]             = new DataTableColumn("Baseline",         
                "Baseline [mW]", 
                "The baseline level of the spectrum above the valley.",
                typeof (double));
            _columns[COLUMN_BASELINE].Showing = false;

            _columns[COLUMN_DEPTH]                = new DataTableColumn("Depth",            
                "Depth [mW]", 
                "The depth of the valley at the deepest point, below the baseline.",
                typeof (double));
            _columns[COLUMN_DEPTH].Showing = true;

            _columns[COLUMN_DEPTH_DB]             = new DataTableColumn("Depth_dB",         
                "Depth [dB]", 
                "The depth of the valley at the deepest point, below the baseline, in dB.",
                typeof (double));
            _columns[COLUMN_DEPTH_DB].Showing = false;

            _columns[COLUMN_DELTA_MINIMUM_POSITION]     = new DataTableColumn("Delta_MinimumPosition",      
                "ΔMinimum Position [nm(air)]",
                "Difference in position between the minima this valley and the previous.",
                typeof (double));

            _columns[COLUMN_DELTA_CENTROID_POSITION]    = new DataTableColumn("Delta_CentroidPosition",       
                "ΔCentroid Position [nm(air)]", 
                "Difference between the center of mass positions of this valley and the previous.",
                typeof (double));
            _columns[COLUMN_DELTA_CENTROID_POSITION].Showing = false;

            _columns[COLUMN_OFFSET_MINIMUM_POSITION]     = new DataTableColumn("Offset_MinimumPosition",  
                "Offset Position [nm(air)]",
                "Difference in position between the minima this valley and the first.",
                typeof (double));

            _columns[COLUMN_OFFSET_CENTROID_POSITION]    = new DataTableColumn("Offset_CentroidPosition", 
                "Offset Centroid Position [nm(air)]", 
                "Difference between the center of mass positions of this valley and the first.",
                typeof (double));
            _columns[COLUMN_OFFSET_CENTROID_POSITION].Showing = false;

            _columns[COLUMN_DELTA_MINIMUM_LEVEL]         = new DataTableColumn("Delta_MinimumLevel",         
                "ΔMinimum Level [mW]",
                "Difference between the minimum level of this valley and the previous.",
                typeof (double));
            _columns[COLUMN_DELTA_MINIMUM_LEVEL].Showing = false;

            _columns[COLUMN_DELTA_CENTROID_LEVEL]        = new DataTableColumn("Delta_CentroidLevel",        
                "ΔCentroid Level [mW]",  
                "Difference between the level at center of mass of this valley and the previous.",
                typeof (double));
            _columns[COLUMN_DELTA_CENTROID_LEVEL].Showing = false;
        }
        #endregion

        #region DataTableResultController implementation

        /// <summary>
        /// Tells if DepthdB column would be shown if the user selected it.
        /// It's recommended to show the 'Depth[dB]' column only when the
        /// unit selected for the 'Depth' column is not 'dB'. In the
        /// situation where we know 'Depth' column is showing "Depth [dB]",
        /// it means that we should prevent the other column 'DepthdB'
        /// from showing.
        /// </summary>
        /// <returns>true, if the column is not showing a duplicated
        ///          contents. otherwise, false</returns>
        public bool IsDepthDBColumnShown()
        {
            // The flag reflects the most recent table build; before any build it is false, so this
            // returns true.
            return !m_prevent_DepthdBColumnFromShowing;
        }

        /// <summary>
        /// This is an implementation of the CreateDataTableFromResult method with
        /// ValleyTrack detection result type.
        /// </summary>
        /// <param name="result">ValleyTrack analysis type is expected.</param>
        protected override System.Data.DataTable CreateDataTableFromResult(IAnalysisResult result)
        {
            // Must run first: GenerateColumns and every cell getter read _lastResult, and a wrong
            // result type throws here before any state changes.
            UpdateLastResult(result);

            // Besides building the columns, this refreshes prefix factors, titles and the Depth
            // [dB] suppression flag, which the row loop below depends on.
            System.Data.DataTable r = GenerateColumns();

            // With no valleys the table still carries its column headers but has no rows.
            if (_lastResult.Number == 0)
                return r;

            // Sized to the active column count. One array is refilled for every valley, since
            // Rows.Add copies the values into a new DataRow.
            object[] rowValues = new object[r.Columns.Count];

            for (int i = 0; i < _lastResult.Number; ++i)
            {
                // c walks the active DataColumns. The checks below must keep the same order and
                // conditions as GenerateColumns, otherwise values land under the wrong header or c
                // runs past the array.
                int c = 0;
                if (_columns[COLUMN_NUMBER].Showing)
                    rowValues[c++] = GetColumnContents_Number(i);

                if (_columns[COLUMN_CENTROID_POSITION].Showing)
                    rowValues[c++] = GetColumnContents_CentroidPosition(i);
                if (_columns[COLUMN_CENTROID_LEVEL].Showing)
                    rowValues[c++] = GetColumnContents_CentroidLevel(i);

                if (_columns[COLUMN_MINIMUM_POSITION].Showing)
                    rowValues[c++] = GetColumnContents_MinimumPosition(i);
                if (_columns[COLUMN_MINIMUM_LEVEL].Showing)
                    rowValues[c++] = GetColumnContents_MinimumLevel(i);

                if (_columns[COLUMN_DEPTH].Showing)
                    rowValues[c++] = GetColumnContents_Depth(i);
                // Same extra condition as in GenerateColumns, so the cell is skipped exactly when
                // the header was.
                if (_columns[COLUMN_DEPTH_DB].Showing && !m_prevent_DepthdBColumnFromShowing)
                    rowValues[c++] = GetColumnContents_Depth_dB(i);

                if (_columns[COLUMN_CURWIDTH].Showing)
                    rowValues[c++] = GetColumnContents_CurWidth(i);
                if (_columns[COLUMN_HALFWIDTH].Showing)
                    rowValues[c++] = GetColumnContents_HalfWidth(i);

                if (_columns[COLUMN_BASELINE].Showing)
                    rowValues[c++] = GetColumnContents_Baseline(i);

                if (_columns[COLUMN_DELTA_MINIMUM_POSITION].Showing)
                    rowValues[c++] = GetColumnContents_DeltaMinimumPosition(i);
                if (_columns[COLUMN_DELTA_CENTROID_POSITION].Showing)
                    rowValues[c++] = GetColumnContents_DeltaCentroidPosition(i);

                if (_columns[COLUMN_OFFSET_MINIMUM_POSITION].Showing)
                    rowValues[c++] = GetColumnContents_OffsetMinimumPosition(i);
                if (_columns[COLUMN_OFFSET_CENTROID_POSITION].Showing)
                    rowValues[c++] = GetColumnContents_OffsetCentroidPosition(i);

                if (_columns[COLUMN_DELTA_MINIMUM_LEVEL].Showing)
                    rowValues[c++] = GetColumnContents_DeltaMinimumLevel(i);
                if (_columns[COLUMN_DELTA_CENTROID_LEVEL].Showing)
                    rowValues[c++] = GetColumnContents_DeltaCentroidLevel(i);

                r.Rows.Add(rowValues);
            }

            return r;
        }

        /// <summary>
        /// Each plain getter scales the raw value by the prefix factor chosen for its column in
        /// GenerateColumns, so cell values match the unit shown in the title.
        /// </summary>
        private object GetColumnContents_CentroidPosition(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed * _lastResult.centroidLocation[rowNumber];
        }

        private object GetColumnContents_CentroidLevel(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_LEVEL].PrefixFactorUsed * _lastResult.centroidLevel[rowNumber];
        }

        private object GetColumnContents_MinimumPosition(int rowNumber)
        {
            return _columns[COLUMN_MINIMUM_POSITION].PrefixFactorUsed * _lastResult.minimumLocation[rowNumber];
        }

        private object GetColumnContents_MinimumLevel(int rowNumber)
        {
            return _columns[COLUMN_MINIMUM_LEVEL].PrefixFactorUsed * _lastResult.minimumLevel[rowNumber];
        }

        private object GetColumnContents_CurWidth(int rowNumber)
        {
            return _columns[COLUMN_CURWIDTH].PrefixFactorUsed * _lastResult.Width[rowNumber];
        }

        private object GetColumnContents_Depth(int rowNumber)
        {
            return _columns[COLUMN_DEPTH].PrefixFactorUsed * _lastResult.depth[rowNumber];
        }

        private object GetColumnContents_Depth_dB(int rowNumber)
        {
            return _columns[COLUMN_DEPTH_DB].PrefixFactorUsed * _lastResult.depth_dB[rowNumber];
        }

        private object GetColumnContents_HalfWidth(int rowNumber)
        {
            return _columns[COLUMN_HALFWIDTH].PrefixFactorUsed * _lastResult.halfWidth[rowNumber];
        }

        private object GetColumnContents_Baseline(int rowNumber)
        {
            return _columns[COLUMN_BASELINE].PrefixFactorUsed * _lastResult.baselineLevel[rowNumber];
        }

        private object GetColumnContents_DeltaMinimumPosition(int rowNumber)
        {
            // The first valley has no predecessor, so its delta is reported as 0; the cast keeps
            // the boxed value a double, matching the column type.
            if(rowNumber == 0)
                return (double)0;

            // Example: minima at 1550.2 and 1551.0 with factor 1 give 0.8 in the second row. The
            // Minimum Position column's factor is reused, so the delta shares its scale.
            return _columns[COLUMN_MINIMUM_POSITION].PrefixFactorUsed *
                (_lastResult.minimumLocation[rowNumber] - _lastResult.minimumLocation[rowNumber - 1]);
        }

        private object GetColumnContents_DeltaCentroidPosition(int rowNumber)
        {
            if(rowNumber == 0)
                return (double)0;

            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed *
                (_lastResult.centroidLocation[rowNumber] - _lastResult.centroidLocation[rowNumber - 1]);
        }

        /// <summary>
        /// Offsets are measured from the first valley, so row 0 yields 0 from the subtraction
        /// itself and needs no guard; minima at 1550.2, 1551.0 and 1552.1 give 0, 0.8 and 1.9.
        /// </summary>
        private object GetColumnContents_OffsetMinimumPosition(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed *
                (_lastResult.minimumLocation[rowNumber] - _lastResult.minimumLocation[0]);
        }

        private object GetColumnContents_OffsetCentroidPosition(int rowNumber)
        {
            return _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed *
                (_lastResult.centroidLocation[rowNumber] - _lastResult.centroidLocation[0]);
        }

        /// <summary>
        /// Example: minimum levels 2.0, 1.5 and 1.8 give 0, -0.5 and 0.3 before scaling, since each
        /// row is compared with the row before it.
        /// </summary>
        private object GetColumnContents_DeltaMinimumLevel(int rowNumber)
        {
            if(rowNumber == 0)
                return (double)0;

            return _columns[COLUMN_DELTA_MINIMUM_LEVEL].PrefixFactorUsed *
                (_lastResult.minimumLevel[rowNumber] - _lastResult.minimumLevel[rowNumber - 1]);
        }

        private object GetColumnContents_DeltaCentroidLevel(int rowNumber)
        {
            if(rowNumber == 0)
                return (double)0;

            return _columns[COLUMN_DELTA_CENTROID_LEVEL].PrefixFactorUsed *
                (_lastResult.centroidLevel[rowNumber] - _lastResult.centroidLevel[rowNumber - 1]);
        }


        /// <summary>
        /// Builds an empty table holding only the active columns. All generators run on every call,
        /// whether or not their column is showing, so each descriptor's factor and title match the
        /// current result. The Depth generator also sets the suppression flag before the loop below
        /// reads it.
        /// </summary>
        private System.Data.DataTable GenerateColumns()
        {
            System.Data.DataTable r = new System.Data.DataTable();

            // Generate the titles
            GenerateColumn_CentroidPosition();
            GenerateColumn_CentroidLevel();

            GenerateColumn_MinimumPosition();
            GenerateColumn_MinimumLevel();

            GenerateColumn_Depth();
            GenerateColumn_DepthdB(); 

            GenerateColumn_CurrentWidth();
            GenerateColumn_HalfWidth();

            GenerateColumn_Baseline();

            GenerateColumn_DeltaMinimumPosition();
            GenerateColumn_DeltaCentroidPosition();

            GenerateColumn_OffsetMinimumPosition();
            GenerateColumn_OffsetCentroidPosition();

            GenerateColumn_DeltaMinimumLevel();
            GenerateColumn_DeltaCentroidLevel();

            // Create the DataTable according to which of the columns are showing
            for(int i = 0; i < NUMBER_OF_COLUMNS; ++i)
            {
                // A column is added when it is showing, except Depth [dB] while suppressed; adding
                // in ascending index order defines the cell order the row loop must follow.
                if (_columns[i].Showing &&
                    (i != COLUMN_DEPTH_DB || !m_prevent_DepthdBColumnFromShowing))
                {
                    System.Data.DataColumn currentColumn = new System.Data.DataColumn();

                    // Caption carries the display title with its unit, while ColumnName keeps the
                    // fixed name from the constructor, so the name does not change when prefixes
                    // do.
                    currentColumn.Caption  = _columns[i].Title;
                    currentColumn.DataType = _columns[i].ContentsType;
                    currentColumn.ColumnName = _columns[i].Name;

                    r.Columns.Add(currentColumn);
                }
            }

            nrOfActiveColums = r.Columns.Count;

            return r;
        }

        private void GenerateColumn_CentroidPosition()
        {
            // The factor is chosen from the first Number centroid positions and kept on the
            // descriptor. GetColumnContents_CentroidPosition and the centroid delta and both
            // offset getters read it from there.
            _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.centroidLocation, _lastResult.Number, _lastResult.xAxisUnit);

            string bestPrefixString =
                GetXAxisUnitString(_lastResult.xAxisUnit,
                                   _columns[COLUMN_CENTROID_POSITION].PrefixFactorUsed);

            _columns[COLUMN_CENTROID_POSITION].Title = string.Format("Centroid {0:S} [{1:S}]", _lastResult.xAxisUnit.Description(), bestPrefixString);
        }

        private void GenerateColumn_CentroidLevel()
        {
            _columns[COLUMN_CENTROID_LEVEL].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.centroidLevel, _lastResult.Number, _lastResult.yAxisUnit);

            string bestPrefixString =
                GetYAxisUnitString(_lastResult.xAxisUnit, _lastResult.yAxisUnit,
                                   _columns[COLUMN_CENTROID_LEVEL].PrefixFactorUsed);

            _columns[COLUMN_CENTROID_LEVEL].Title = string.Format("Centroid Level [{0:S}]", bestPrefixString);
        }

        private void GenerateColumn_MinimumPosition()
        {
            _columns[COLUMN_MINIMUM_POSITION].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.minimumLocation, _lastResult.Number, _lastResult.xAxisUnit);

            string bestPrefixString =
                GetXAxisUnitString(_lastResult.xAxisUnit,
                                   _columns[COLUMN_MINIMUM_POSITION].PrefixFactorUsed);

            _columns[COLUMN_MINIMUM_POSITION].Title = string.Format("Minimum {0:S} [{1:S}]", _lastResult.xAxisUnit.Description(), bestPrefixString);
        }

        private void GenerateColumn_MinimumLevel()
        {
            _columns[COLUMN_MINIMUM_LEVEL].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.minimumLevel, _lastResult.Number, _lastResult.yAxisUnit);

            string bestPrefixString =
                GetYAxisUnitString(_lastResult.xAxisUnit, _lastResult.yAxisUnit,
                                   _columns[COLUMN_MINIMUM_LEVEL].PrefixFactorUsed);

            _columns[COLUMN_MINIMUM_LEVEL].Title = string.Format("Minimum Level [{0:S}]", bestPrefixString);
        }

        private void GenerateColumn_Depth()
        {
            // Check if Depth is defined as an amplifying one, then it needs to differentiate
            Unit depthUnit = _lastResult.yAxisUnit.Differentiate();

            // The factor and unit string for Depth are derived from depthUnit, not from yAxisUnit
            // directly.
            _columns[COLUMN_DEPTH].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.depth, _lastResult.Number, depthUnit);

            string bestPrefixString =
                GetYAxisUnitString(_lastResult.xAxisUnit, depthUnit,
                                   _columns[COLUMN_DEPTH].PrefixFactorUsed);

            // This is an exact, case-sensitive comparison: only a unit string of "dB" suppresses
            // Depth [dB]. The flag is updated whether or not the Depth column is showing.
            m_prevent_DepthdBColumnFromShowing = bestPrefixString.Equals("dB");

            _columns[COLUMN_DEPTH].Title = string.Format("Depth [{0:S}]", bestPrefixString);
        }

        private void GenerateColumn_DepthdB()
        {
            // Depth [dB] values are shown unscaled, so the factor is fixed at 1 and the title
            // never changes.
            _columns[COLUMN_DEPTH_DB].PrefixFactorUsed = 1;
            _columns[COLUMN_DEPTH_DB].Title = "Depth [dB]";
        }

        private void GenerateColumn_CurrentWidth()
        {
            _columns[COLUMN_CURWIDTH].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.Width, _lastResult.Number, _lastResult.xAxisUnit);

            string bestPrefixString =
                GetXAxisUnitString(_lastResult.xAxisUnit,
                    _columns[COLUMN_CURWIDTH].PrefixFactorUsed);

            // Invariant F1 formatting gives one decimal with a point regardless of locale; for
            // example, 3 becomes "3.0" and the title reads "3.0 dB Width [...]".
            string realUserDefinedWidth = _lastResult.minPeakHeight_dB.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo);

            _columns[COLUMN_CURWIDTH].Title = string.Format("{0:S} dB Width [{1:S}]", realUserDefinedWidth, bestPrefixString);
        }

        private void GenerateColumn_HalfWidth()
        {
            _columns[COLUMN_HALFWIDTH].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.halfWidth, _lastResult.Number, _lastResult.xAxisUnit);

            string bestPrefixString =
                GetXAxisUnitString(_lastResult.xAxisUnit,
                                   _columns[COLUMN_HALFWIDTH].PrefixFactorUsed);
         
            _columns[COLUMN_HALFWIDTH].Title = string.Format("Half Width [{0:S}]", bestPrefixString);
        }

        private void GenerateColumn_Baseline()
        {
            _columns[COLUMN_BASELINE].PrefixFactorUsed =
                DataTableResultController.GetBestPrefixFactorForPrettyPrinting(_lastResult.baselineLevel, _lastResult.Number, _lastResult.yAxisUnit);

            string bestPrefixString =
                GetYAxisUnitString(_lastResult.xAxisUnit, _lastResult.yAxisUnit,
                                   _columns[COLUMN_BASELINE].PrefixFactorUsed);

            _columns[COLUMN_BASELINE].Title = string.Format("Baseline [{0:S}]", bestPrefixString);
        }

        private void GenerateColumn_DeltaMinimumPosition()
        {
            // The delta, offset and delta-level generators only set titles from the raw axis unit;
            // none of them picks a prefix factor of its own.
            _columns[COLUMN_DELTA_MINIMUM_POSITION].Title = string.Format("ΔMinimum Position [{0:S}]", _lastResult.xAxisUnit);
        }

        private void GenerateColumn_DeltaCentroidPosition()
        {
            _columns[COLUMN_DELTA_CENTROID_POSITION].Title = string.Format("ΔCentroid Position [{0:S}]", _lastResult.xAxisUnit);
        }

        private void GenerateColumn_OffsetMinimumPosition()
        {
            _columns[COLUMN_OFFSET_MINIMUM_POSITION].Title = string.Format("Offset Minimum Position [{0:S}]", _lastResult.xAxisUnit);
        }

        private void GenerateColumn_OffsetCentroidPosition()
        {
            _columns[COLUMN_OFFSET_CENTROID_POSITION].Title = string.Format("Offset Centroid Position [{0:S}]", _lastResult.xAxisUnit);
        }

        private void GenerateColumn_DeltaMinimumLevel()
        {
            _columns[COLUMN_DELTA_MINIMUM_LEVEL].Title = string.Format("ΔMinimum Level [{0:S}]", _lastResult.yAxisUnit);
        }

        private void GenerateColumn_DeltaCentroidLevel()
        {
            _columns[COLUMN_DELTA_CENTROID_LEVEL].Title = string.Format("ΔCentroid Level [{0:S}]", _lastResult.yAxisUnit);
        }

        private void UpdateLastResult(IAnalysisResult result)
        {
            // The as cast yields null both for a null argument and for any result that is not
            // ValleyTrackData, so both raise the ArgumentException and _lastResult keeps its
            // previous value.
            var analysisResult = result as ValleyTrackData;

            if(analysisResult == null)
                throw new ArgumentException("Illegal type of data passed to ValleyTrackResultController.");

            _lastResult = analysisResult;
        }
        #endregion

        #region members
        /// <summary>
        /// Count from the last GenerateColumns call, with Depth [dB] suppression already taken into
        /// account.
        /// </summary>
        public override int NrOfActiveColums
        {
            get { return nrOfActiveColums; }
        }

        #endregion
    }
}
