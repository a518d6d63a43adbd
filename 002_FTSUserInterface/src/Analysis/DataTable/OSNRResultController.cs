/*
 * Turns an OSNR result into a DataTable with one row per analyzed mode, reading the parallel
 * arrays Position, Power_dBm, Noise_dBm and OSNR_dB by row index. CreateDataTableFromResult stores
 * the result, and GenerateColumns sets prefix factors and titles, adds the visible columns and
 * records their count for NrOfActiveColums. Row values are then written in COLUMN_ order. The
 * position and level offsets against the first mode are computed while filling the rows rather
 * than beforehand.
 */
using System;
using System.Data;
using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis.DataTable
{
    class OSNRResultController : DataTableResultController
    {
        /// <summary>
        /// Updated on every GenerateColumns call and 0 before the first table is built; returned by
        /// NrOfActiveColums.
        /// </summary>
        private int nrOfActiveColums = 0;

        /// <summary>
        /// This class will be instantiated by OSNR analysis windows. Upon that it fills the data area with relevant data.
        /// </summary>
        public OSNRResultController()
        {
            // The Position, Offset and Level titles are replaced on each generation. Offset_Level,
            // Noise and OSNR keep the titles given here, since their helpers only set a prefix
            // factor.
            _columns = new DataTableColumn[NUMBER_OF_COLUMNS];
            _columns[COLUMN_NUMBER] = new DataTableColumn("Number", "Number", "The index of the analyzed mode.", typeof(int));
            _columns[COLUMN_POSITION] = new DataTableColumn("Position", "Wavelength [nm(air)]", "The center wavelength of the mode.", typeof(double));
            _columns[COLUMN_OFFSET] = new DataTableColumn("Offset", "Offset [nm(air)]", "The difference in position between this mode and the first.", typeof(double));
            _columns[COLUMN_LEVEL] = new DataTableColumn("Level", "Level [dBm]", "The maximum intensity of the mode.", typeof(double));
            _columns[COLUMN_OFFSET_LEVEL] = new DataTableColumn("Offset_Level", "Offset Level [dB]", "The difference in intensity between this mode and the first.", typeof(double));
            _columns[COLUMN_NOISE] = new DataTableColumn("Noise", "Noise [dBm]", "The estimated noise at the center wavelength of the mode.", typeof(double));
            _columns[COLUMN_OSNR] = new DataTableColumn("OSNR", "OSNR [dB]", "The calculated OSNR (in dB) of this mode.", typeof(double));
        }

        // Fixed number of columns for OSNR results:
        const int COLUMN_NUMBER = 0;
        const int COLUMN_POSITION = 1;
        const int COLUMN_OFFSET = 2;
        const int COLUMN_LEVEL = 3;
        const int COLUMN_OFFSET_LEVEL = 4;
        const int COLUMN_NOISE = 5;
        const int COLUMN_OSNR = 6;
        const int NUMBER_OF_COLUMNS = 7;

        OSNRData _lastResult;

        protected override System.Data.DataTable CreateDataTableFromResult(IAnalysisResult result)
        {
            UpdateLastResult(result);
            System.Data.DataTable newTable = GenerateColumns();

            if (_lastResult.Number == 0) return newTable;

            object[] contentArray = new object[newTable.Columns.Count];

            // Fill with rows of data:
            const int firstRow = 0;

            // The first mode's position is scaled here, so each offset is the scaled position
            // minus this value. With a factor of 1 and positions 1550.0 and 1550.8, the second
            // offset is 0.8. The Position and Offset factors come from the same call with the same
            // arguments, so they are equal.
            double positionOfFirstMode = _columns[COLUMN_POSITION].PrefixFactorUsed * _lastResult.Position[firstRow];
            // Kept unscaled. The offset level scales the difference by the level factor instead.
            double levelOfFirstMode = _lastResult.Power_dBm[firstRow];

            // Every array is indexed from 0 to Number - 1, so each must hold at least Number
            // entries.
            for (int rowNumber = 0; rowNumber < _lastResult.Number; rowNumber++)
            {
                int colIndex = 0;

                if (_columns[COLUMN_NUMBER].Showing)
                    contentArray[colIndex++] = GetColumnContents_Number(rowNumber);

                if (_columns[COLUMN_POSITION].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_POSITION].PrefixFactorUsed * _lastResult.Position[rowNumber];

                if (_columns[COLUMN_OFFSET].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_POSITION].PrefixFactorUsed * _lastResult.Position[rowNumber] - positionOfFirstMode;

                if (_columns[COLUMN_LEVEL].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_LEVEL].PrefixFactorUsed * _lastResult.Power_dBm[rowNumber];

                if (_columns[COLUMN_OFFSET_LEVEL].Showing)
                    contentArray[colIndex++] = _columns[COLUMN_LEVEL].PrefixFactorUsed * (_lastResult.Power_dBm[rowNumber] - levelOfFirstMode);

                // Noise and OSNR are written unscaled, so the PrefixFactorUsed set for them does
                // not change the cell values.
                if (_columns[COLUMN_NOISE].Showing)
                    contentArray[colIndex++] = _lastResult.Noise_dBm[rowNumber];

                if (_columns[COLUMN_OSNR].Showing)
                    contentArray[colIndex++] = _lastResult.OSNR_dB[rowNumber];

                newTable.Rows.Add(contentArray);
            }

            return newTable;
        }

        /// <summary>
        /// Each time a result is generated, a new column header must be computed, as the contents vary.
        /// </summary>
        private System.Data.DataTable GenerateColumns()
        {
            System.Data.DataTable table = new System.Data.DataTable();

            GenerateColumn_Position();
            GenerateColumn_PositionOffset();
            GenerateColumn_Level();
            GenerateColumn_LevelOffset();
            GenerateColumn_Noise();
            GenerateColumn_OSNR();

            // Generate columns:
            for (int c = 0; c < NUMBER_OF_COLUMNS; c++)
            {
                // Only visible columns are added, in COLUMN_ order, which matches the order in
                // which row values are written.
                if (_columns[c].Showing)
                {
                    DataColumn col = new DataColumn();
                    col.Caption = _columns[c].Title;
                    col.DataType = _columns[c].ContentsType;
                    col.ColumnName = _columns[c].Name;

                    table.Columns.Add(col);
                }

            }
            // The count of visible columns is stored for NrOfActiveColums.
            nrOfActiveColums = table.Columns.Count;

            return table;
        }

        private void GenerateColumn_Position()
        {
            // The factor is chosen from the largest finite absolute position. For an empty result
            // GetBestPrefixFactorForPrettyPrinting returns 1.
            _columns[COLUMN_POSITION].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    _lastResult.Position, _lastResult.Number, _lastResult.xAxisUnit);

            string posUnitString = GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_POSITION].PrefixFactorUsed);

            // The header combines the unit's description with the unit string that carries the
            // prefix.
            _columns[COLUMN_POSITION].Title = String.Format(@"{0:S} [{1:S}]", _lastResult.xAxisUnit.Description(), posUnitString);
        }

        private void GenerateColumn_PositionOffset()
        {
            _columns[COLUMN_OFFSET].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    _lastResult.Position, _lastResult.Number, _lastResult.xAxisUnit);

            string posUnitString = GetXAxisUnitString(_lastResult.xAxisUnit, _columns[COLUMN_OFFSET].PrefixFactorUsed);

            _columns[COLUMN_OFFSET].Title = String.Format(@"Offset {0:S} [{1:S}]", _lastResult.xAxisUnit.Description(), posUnitString);
        }

        private void GenerateColumn_Level()
        {
            _columns[COLUMN_LEVEL].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    _lastResult.Power_dBm, _lastResult.Number, _lastResult.yAxisUnit);

            // The level header is always dBm, whatever factor was chosen.
            string levelUnitString = "dBm";

            _columns[COLUMN_LEVEL].Title = string.Format(@"Level [{0:S}]", levelUnitString);
        }

        private void GenerateColumn_LevelOffset()
        {
            // This uses the same inputs as GenerateColumn_Level, so it yields the same factor as
            // the one the rows use for offset levels.
            _columns[COLUMN_OFFSET_LEVEL].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    _lastResult.Power_dBm, _lastResult.Number, _lastResult.yAxisUnit);
        }

        private void GenerateColumn_Noise()
        {
            // The factor here is based on the x-axis unit, but the noise cells are written without
            // it.
            _columns[COLUMN_NOISE].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    _lastResult.Noise_dBm, _lastResult.Number, _lastResult.xAxisUnit);
        }

        private void GenerateColumn_OSNR()
        {
            _columns[COLUMN_OSNR].PrefixFactorUsed = GetBestPrefixFactorForPrettyPrinting(
                    _lastResult.OSNR_dB, _lastResult.Number, _lastResult.xAxisUnit);
        }

        private void UpdateLastResult(IAnalysisResult result)
        {
            // The as cast yields null for any other result type, which leads to the
            // ArgumentException below.
            OSNRData resultCasted = result as OSNRData;

            if (resultCasted == null) throw new ArgumentException("Illegal type of data passed to OSNRResultController.");

            _lastResult = resultCasted;
        }

        public override Int32 NrOfActiveColums
        {
            get { return this.nrOfActiveColums; }
        }
    }
}
