/*
 * Turns a fixed-marker result into a DataTable with one row per marker. CreateDataTableFromResult
 * first stores the result in _lastResult. GenerateColumns then works out a prefix factor and a
 * title for each scaled column from the whole marker set, and adds only the columns whose Showing
 * flag is set. Rows are filled in the same COLUMN_ order, so each value lands in the column it
 * belongs to. Offsets and level deltas are worked out during column generation into member arrays
 * and read back by row index, so column generation must finish before the rows are filled.
 */
using System;
using System.Data;
using RalleLin.Data;
using RalleLin.Analysis;
using System.Windows;

namespace FTSUserInterface.Analysis.DataTable
{
    /// <summary>
    /// Class that generates fixed marker data tables from a fixed marker result.
    /// </summary>
    class FixedMarkerResultController : DataTableResultController
    {
        // Fixed number of columns for fixed markers:
        const int COLUMN_NUMBER = 0;
        const int COLUMN_TRACE = 1;
        const int COLUMN_POSITION = 2;
        const int COLUMN_LEVEL = 3;
        const int COLUMN_DELTA_POSITION = 4;
        const int COLUMN_OFFSET = 5;
        const int COLUMN_DELTA_LEVEL = 6;
        /// <summary>
        /// NUMBER_OF_COLUMNS sizes _columns and bounds the loop in GenerateColumns. The indices 0
        /// to 6 also set the order in which columns are added and row values are written.
        /// </summary>
        const int NUMBER_OF_COLUMNS = 7;

        /// <summary>
        /// Set by UpdateLastResult at the start of each CreateDataTableFromResult. Every
        /// GenerateColumn_ helper reads it, so they only work after that call.
        /// </summary>
        FixedMarkerData _lastResult;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FixedMarkerResultController()
        {
            // The titles given here are starting values. Those for Position, Level, ΔPosition,
            // Offset and ΔLevel are replaced by the GenerateColumn_ helpers each time a table is
            // generated.
            _columns = new DataTableColumn[NUMBER_OF_COLUMNS];
            _columns[COLUMN_NUMBER] = new DataTableColumn("Number", "Marker Number", "The index of the marker.", typeof(int));
            _columns[COLUMN_TRACE] = new DataTableColumn("Trace", "Trace", "The trace that the marker is attached to.", typeof(string));
            _columns[COLUMN_POSITION] = new DataTableColumn("Position", "Wavelength [nm(air)]", "The (fixed) position of the marker.", typeof(double));
            // AddColumn turns Editable into ReadOnly = false on the DataColumn, so position cells
            // can be edited in the table.
            _columns[COLUMN_POSITION].Editable = true; // Only for fixed markers can you manually change the position.
            _columns[COLUMN_LEVEL] = new DataTableColumn("Level", "Level [mW]", "The level of the attached trace at the position of the fixed marker.", typeof(double));
            _columns[COLUMN_DELTA_POSITION] = new DataTableColumn("Delta_Position", "ΔPosition [nm(air)]", "The difference in position between this marker and the previous marker", typeof(double));
            _columns[COLUMN_OFFSET] = new DataTableColumn("Offset", "Offset [nm(air)]", "The difference in position between this marker and the first marker.", typeof(double));
            _columns[COLUMN_DELTA_LEVEL] = new DataTableColumn("Delta_Level", "ΔLevel [mW]", "The difference in level between this marker and the previous marker", typeof(double));
        }

        /// <summary>
        /// Returns a factor to multiply position values with in order to get values with
        /// pretty prefixes. (1.5 m -> 150 cm)
        /// </summary>
        public double PrefixFactorOfPosition()
        {
            // Set by GenerateColumn_Position during the last table generation. Position cells hold
            // raw value × factor, so dividing an edited cell by this factor gives the unscaled
            // position.
            return _columns[COLUMN_POSITION].PrefixFactorUsed;
        }

        protected override System.Data.DataTable CreateDataTableFromResult(IAnalysisResult result)
        {
            // Throws ArgumentException for a result that is not FixedMarkerData. It must run first
            // because GenerateColumns reads _lastResult.
            UpdateLastResult(result);
            System.Data.DataTable newTable = GenerateColumns();

            // With no markers the table still gets its headers, since the helpers take their
            // Number == 0 branches, but it has no rows.
            if (_lastResult.Number == 0) return newTable;

            // One buffer, sized to the visible columns, is reused for every row. Each row writes
            // the same set of slots, so every slot is overwritten each time.
            object[] contentArray = new object[newTable.Columns.Count];

            // Fill with rows of data:
            int rowNumber = -1;
            // rowNumber starts at -1 and is incremented first, so the first marker is row 0. This
            // row index also reads m_offsetsInLastResult and m_dLevelsInLastResult, which were
            // filled in the same enumeration order.
            foreach (FixedMarker oneMarker in _lastResult)
            {
                rowNumber++;
                // colIndex advances only for visible columns, so the k-th visible column in
                // COLUMN_ order gets the k-th value. This matches the order in which
                // GenerateColumns added the columns.
                int colIndex = 0;

                if (_columns[COLUMN_NUMBER].Showing)
                    contentArray[colIndex++] = GetColumnContents_Number(rowNumber);

                if (_columns[COLUMN_TRACE].Showing)
                    contentArray[colIndex++] = Trace.GetLetterStringFromIndex(oneMarker.TraceIndex, oneMarker.View);

                // Scaled by the factor GenerateColumn_Position chose. For example, a factor of
                // 1000 turns a raw 1.55 into 1550.
                if (_columns[COLUMN_POSITION].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_POSITION].PrefixFactorUsed * oneMarker.Position.value;

                if (_columns[COLUMN_LEVEL].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_LEVEL].PrefixFactorUsed * oneMarker.Level.value;

                if (_columns[COLUMN_DELTA_POSITION].Showing)
                {
                    // The first row has no previous marker, so its delta is 0.0. Later rows
                    // subtract the previous MarkerPosition, scaled by the factor chosen from
                    // m_dPositionsInLastResult.
                    if (rowNumber == 0)
                        contentArray[colIndex++] = 0.0;
                    else
                        contentArray[colIndex++] = _columns[COLUMN_DELTA_POSITION].PrefixFactorUsed * (_lastResult.MarkerPosition(rowNumber) - _lastResult.MarkerPosition(rowNumber - 1));
                }

                // Reads the unscaled offset that GenerateColumn_Offset stored for this row and
                // applies the column's own factor.
                if (_columns[COLUMN_OFFSET].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_OFFSET].PrefixFactorUsed * m_offsetsInLastResult[rowNumber];

                // Reads the unscaled level delta from GenerateColumn_DeltaLevel; row 0 holds 0.
                if (_columns[COLUMN_DELTA_LEVEL].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_DELTA_LEVEL].PrefixFactorUsed * m_dLevelsInLastResult[rowNumber];
                
                newTable.Rows.Add(contentArray);
            }

            return newTable;
        }

        /// <summary>
        /// These hold the unscaled derived values of the last result. They are reallocated only
        /// when the marker count changes, and otherwise reused and overwritten.
        /// </summary>
        private double[] m_offsetsInLastResult = null;
        private double[] m_dPositionsInLastResult = null;
        private double[] m_dLevelsInLastResult = null;

        /// <summary>
        /// Each time a result is generated, a new column header must be computed, as the contents vary.
        /// </summary>
        private System.Data.DataTable GenerateColumns()
        {
            System.Data.DataTable table = new System.Data.DataTable();

            // These helpers must run before the AddColumn loop, because AddColumn copies each
            // Title into the DataColumn Caption.
            GenerateColumn_Position();
            GenerateColumn_Level();
            GenerateColumn_DeltaPosition();
            GenerateColumn_Offset();
            GenerateColumn_DeltaLevel();

            // Generate columns:
            for(int c = 0; c < NUMBER_OF_COLUMNS; c++)
            {
                // AddColumn skips columns whose Showing is false.
                AddColumn(ref table, _columns[c]);
            }

            return table;
        }

        /// <summary>
        /// Generate data for the fixed marker position, and header for the column.
        /// </summary>
        private void GenerateColumn_Position()
        {
            // Find best prefix factor to use:
            double[] positionValues = new double[_lastResult.Number];
            int position = 0;
            // Collects the raw positions so the prefix factor is chosen from the largest finite
            // absolute value.
            foreach (FixedMarker oneMarker in _lastResult)
            {
                positionValues[position++] = oneMarker.Position.value;
            }

            // The position factor is used to scale the position values when rows are
            // filled.
            _columns[COLUMN_POSITION].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    positionValues, _lastResult.Number, _lastResult.GetXAxisUnit());

            // The unit string includes the chosen prefix, so the header matches the scaled cell
            // values.
            string posUnitString = GetXAxisUnitString(_lastResult.GetXAxisUnit(), _columns[COLUMN_POSITION].PrefixFactorUsed);

            _columns[COLUMN_POSITION].Title = String.Format(@"Position [{0:S}]", posUnitString);
        }

        /// <summary>
        /// Generate data for the level of a fixed marker, and header for this column.
        /// </summary>
        private void GenerateColumn_Level()
        {
            // Find best prefix factor to use:
            double[] levelValues = new double[_lastResult.Number];
            int position = 0;
            foreach (FixedMarker oneMarker in _lastResult)
            {
                levelValues[position++] = oneMarker.Level.value;
            }

            // Levels use the y-axis unit, so their prefix is chosen independently of the
            // positions.
            _columns[COLUMN_LEVEL].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    levelValues, _lastResult.Number, _lastResult.GetYAxisUnit());

            // The x-axis unit is passed so that a normalized level unit is written as level unit /
            // x unit.
            string levelUnitString = GetYAxisUnitString(_lastResult.GetXAxisUnit(), _lastResult.GetYAxisUnit(), _columns[COLUMN_LEVEL].PrefixFactorUsed);

            _columns[COLUMN_LEVEL].Title = String.Format(@"Level [{0:S}]", levelUnitString);
        }

        /// <summary>
        /// Generate data for the column with offset between the markers and the first marker.
        /// </summary>
        private void GenerateColumn_Offset()
        {
            // With no markers, only the title is set, using the plain x unit. No rows are
            // produced, so the factor is not needed.
            if(_lastResult.Number == 0)
            {
                _columns[COLUMN_OFFSET].Title = String.Format("Offset [{0:S}]", _lastResult.GetXAxisUnit());
                return;
            }
            
            // The array is reused when the marker count is unchanged, and reallocated otherwise.
            if(m_offsetsInLastResult == null || m_offsetsInLastResult.Length != _lastResult.Number)
            {
                m_offsetsInLastResult = new double[_lastResult.Number];
            }

            int arrayPosition = 0;

            // Place the position of the first marker in a temporary variable:
            double position_firstMarker = _lastResult.MarkerPosition(0);
            // Each offset is the marker position minus MarkerPosition(0). For example, positions
            // 1550, 1552 and 1555 give 2 and 5 for the last two markers.
            foreach (FixedMarker oneMarker in _lastResult)
            {
                m_offsetsInLastResult[arrayPosition++] = oneMarker.Position.value - position_firstMarker;
            }

            // The factor comes from the offsets, not the absolute positions, so small offsets can
            // get a finer prefix than the position column.
            _columns[COLUMN_OFFSET].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    m_offsetsInLastResult, m_offsetsInLastResult.Length, _lastResult.GetXAxisUnit());

            string offsetUnitString = GetXAxisUnitString(_lastResult.GetXAxisUnit(), _columns[COLUMN_OFFSET].PrefixFactorUsed);

            _columns[COLUMN_OFFSET].Title = String.Format(@"Offset [{0:S}]", offsetUnitString);
        }

        /// <summary>
        /// Generate a column of delta positions and its header.
        /// </summary>
        private void GenerateColumn_DeltaPosition()
        {
            if (_lastResult.Number == 0)
            {
                _columns[COLUMN_DELTA_POSITION].Title = String.Format("ΔPosition [{0:S}]", _lastResult.GetXAxisUnit());
                return;
            }

            if (m_dPositionsInLastResult == null || m_dPositionsInLastResult.Length != _lastResult.Number)
            {
                m_dPositionsInLastResult = new double[_lastResult.Number];
            }

            int arrayPosition = 0;

            // Create temporary variables to keep track of previous marker's positions and levels:
            double lastPosition = 0;
            foreach (FixedMarker oneMarker in _lastResult)
            {
                // The first marker has no predecessor and gets 0. For example, positions 10, 12
                // and 17 give 0, 2 and 5.
                if (arrayPosition == 0)
                {
                    m_dPositionsInLastResult[arrayPosition++] = 0;
                }
                else
                {
                    m_dPositionsInLastResult[arrayPosition++] = oneMarker.Position.value - lastPosition;
                }
                // Stored after each marker. The initial 0 is never subtracted, because the first
                // marker takes the other branch.
                lastPosition = oneMarker.Position.value;
            }

            // This array only decides the factor and title. The row values are recomputed from
            // MarkerPosition in CreateDataTableFromResult.
            _columns[COLUMN_DELTA_POSITION].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    m_dPositionsInLastResult, m_dPositionsInLastResult.Length, _lastResult.GetXAxisUnit());

            string deltaPositionUnitString = GetXAxisUnitString(_lastResult.GetXAxisUnit(), _columns[COLUMN_DELTA_POSITION].PrefixFactorUsed);

            _columns[COLUMN_DELTA_POSITION].Title = String.Format(@"ΔPosition [{0:S}]", deltaPositionUnitString);
        }

        /// <summary>
        /// Generate a column of delta levels and its header.
        /// </summary>
        private void GenerateColumn_DeltaLevel()
        {
            if (_lastResult.Number == 0)
            {
                _columns[COLUMN_DELTA_LEVEL].Title = String.Format("ΔLevel [{0:S}]", _lastResult.GetYAxisUnit());
                return;
            }

            if (m_dLevelsInLastResult == null || m_dLevelsInLastResult.Length != _lastResult.Number)
            {
                m_dLevelsInLastResult = new double[_lastResult.Number];
            }

            int arrayPosition = 0;

            // Create temporary variables to keep track of previous marker's positions and levels:
            double lastLevel = 0;
            foreach (FixedMarker oneMarker in _lastResult)
            {
                // Same scheme as the position deltas. For example, levels 1.0, 0.8 and 1.2 give 0,
                // -0.2 and 0.4.
                if (arrayPosition == 0)
                {
                    m_dLevelsInLastResult[arrayPosition++] = 0;
                }
                else
                {
                    m_dLevelsInLastResult[arrayPosition++] = oneMarker.Level.value - lastLevel;
                }
                lastLevel = oneMarker.Level.value;
            }

            _columns[COLUMN_DELTA_LEVEL].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    m_dLevelsInLastResult, m_dLevelsInLastResult.Length, _lastResult.GetYAxisUnit());

            string deltaLevelUnitString = GetYAxisUnitString(_lastResult.GetXAxisUnit(), _lastResult.GetYAxisUnit(), _columns[COLUMN_DELTA_LEVEL].PrefixFactorUsed);

            _columns[COLUMN_DELTA_LEVEL].Title = String.Format(@"ΔLevel [{0:S}]", deltaLevelUnitString);
        }

        private void UpdateLastResult(IAnalysisResult result)
        {
            // The as cast yields null for any other result type, which leads to the exception
            // below.
            FixedMarkerData resultCasted = result as FixedMarkerData;

            if (resultCasted == null) throw new ArgumentException("Illegal type of data passed to FixedMarkerResultController.");

            _lastResult = resultCasted;
        }

        public override int NrOfActiveColums
        {
            get { return 0; }
        }
    }
}
