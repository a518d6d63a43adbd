/*
 * Keeps the spectrum series of one dataset, tagged by category number, together with a tag list of
 * the curves shown on a chart, and derives three cached views from them. These are a transposed
 * table mapping each dataset key to every shown curve's value there, running sums of four
 * component series per region, and min and max intensities per region. Changes in SpectraData mark
 * sums stale or clear all caches on a reset, and are forwarded as this object's own event. Changes
 * in Curves update the transposed table at once. Transpose, GetStackedCompound and GetDynamicRange
 * rebuild what is stale when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.SpectraData.Exchange
{
    public class SpectraOnChart : ISpectraOnChart, INotifySimpleCollectionChanged
    {
        #region Public Constructors

        /// <summary>
        /// Field initializers have already created both collections, so the handlers can be
        /// attached here. Every later change either collection raises reaches the two handlers
        /// below.
        /// </summary>
        public SpectraOnChart()
        {
            //SpectraData
            SpectraData.SimpleCollectionChanged += SpectraDataChanged;

            //Curves
            Curves.SimpleCollectionChanged += CurvesOnChartChanged;
        }

        #endregion Public Constructors

        #region Public Properties

        public System.Guid DatasetID { get; set; }

        public SimpleCollection<ISpectrumSeries> SpectraData
        {
            get { return _spectraData; }
        }

        /// <summary>
        /// The handlers read only this collection's tags, each a category number that should also
        /// tag a series in SpectraData. The stored int values are not read here.
        /// </summary>
        public SimpleCollection<int> Curves
        {
            get { return _curves; }
        }

        /// <summary>
        /// Rebuilds the read-only export only when _transposeChanged is set, and otherwise returns
        /// the same instance. Null means no table exists. Rows in the export are the same
        /// dictionaries as in the live table, so a caller holding an older export sees later edits
        /// to existing rows.
        /// </summary>
        public IReadOnlyDictionary<double, IReadOnlyDictionary<int, double>> Transpose
        {
            get
            {
                lock (_transposeLock)
                {
                    if (_transposeChanged)
                    {
                        _transposeExport = UpdateTransposeExport();
                    }
                    return _transposeExport;
                }
            }
        }

        #endregion Public Properties

        #region Export methods

        /// <summary>
        /// Copies only the outer map. Taking the lock again is harmless because the Transpose
        /// getter already holds it and Monitor locks are re-entrant on one thread. The flag is
        /// cleared on both paths.
        /// </summary>
        private IReadOnlyDictionary<double, IReadOnlyDictionary<int, double>> UpdateTransposeExport()
        {
            lock (_transposeLock)
            {
                if (_transpose != null)
                {
                    Dictionary<double, IReadOnlyDictionary<int, double>> exportList = new Dictionary<double, IReadOnlyDictionary<int, double>>();
                    foreach (KeyValuePair<double, Dictionary<int, double>> trans in _transpose)
                    {
                        exportList.Add(trans.Key, trans.Value);
                    }
                    _transposeChanged = false;
                    return exportList;
                }
                _transposeChanged = false;
                return null;
            }
        }

        #endregion Export methods

        #region Private Fields

        private readonly SimpleCollection<ISpectrumSeries> _spectraData = new SimpleCollection<ISpectrumSeries>();
        private readonly SimpleCollection<int> _curves = new SimpleCollection<int>();

        /// <summary>
        /// Starts true so that the first read of Transpose builds an export.
        /// </summary>
        private bool _transposeChanged = true;

        /// <summary>
        /// Guards _transpose, _transposeExport and _transposeChanged.
        /// </summary>
        private object _transposeLock = new object();
        private IReadOnlyDictionary<double, IReadOnlyDictionary<int, double>> _transposeExport;

        /// <summary>
        /// Maps each dataset key to a dictionary from curve category to that curve's value at the
        /// key.
        /// </summary>
        private Dictionary<double, Dictionary<int, double>> _transpose;

        #endregion Private Fields

        #region private fileds Methods

        /// <summary>
        /// One stale flag for each of regions 0, 1 and 2, indexed by region number. All start stale
        /// so the first request computes.
        /// </summary>
        private bool[] _compoundChanged = new bool[3]
        {
            true, true, true
        };

        /// <summary>
        /// Keyed by component category number, not by region. Each entry holds the running sum from
        /// the first component up to that one.
        /// </summary>
        private Dictionary<int, Dictionary<double, double>> _stackedCompound;
        /// <summary>
        /// Maps a region number to a two-element array {min, max}.
        /// </summary>
        private IDictionary<int, double[]> _dynamicRange;

        #endregion private fileds Methods

        #region Community Import/Export Method

        /// <summary>
        /// Only the four component categories of a region are ever stored, so Measured or
        /// WithBaseline map to a region but return null. For example, ComponentThird maps to region
        /// 0, region 0 is restacked if stale, and the sum of components one to three at their
        /// shared keys is returned.
        /// </summary>
        public IReadOnlyDictionary<double, double> GetStackedCompound(int category)
        {
            var categoryID = GetRegionIDfromCategory(category);

            if (categoryID == null)
                return null;

            if (_compoundChanged[(int) categoryID])
            {
                switch (categoryID)
                {
                    case 0:
                        RecalculateComponentsStacking_Whole();
                        _compoundChanged[(int) categoryID] = false;
                        break;

                    case 1:
                        RecalculateComponentsStacking_FngrPrntR();
                        _compoundChanged[(int) categoryID] = false;
                        break;

                    case 2:
                        RecalculateComponentsStacking_HighFreqR();
                        _compoundChanged[(int) categoryID] = false;
                        break;
                }
            }

            // Runs even when nothing was stale, refreshing the range that GetDynamicRange later
            // reads from the cache.
            DynamicRange_Recalculate((int)categoryID);

            if (_stackedCompound != null && _stackedCompound.TryGetValue(category, out var compound))
            {
                return compound;
            }

            return null;
        }

        /// <summary>
        /// Computes a range only when none is cached for rangeID. A cached range is returned as is
        /// until a reset in SpectraDataChanged clears the cache or GetStackedCompound recomputes
        /// it. An unknown rangeID stores nothing and yields null.
        /// </summary>
        public Tuple<double, double> GetDynamicRange(int rangeID)
        {
            if (_dynamicRange == null || !_dynamicRange.ContainsKey(rangeID))
            {
                DynamicRange_Recalculate(rangeID);
            }

            if (_dynamicRange != null && _dynamicRange.TryGetValue(rangeID, out var range))
                return new Tuple<double, double>(range[0], range[1]);

            return null;
        }

        public static int? GetRegionIDfromCategory(int categoryID)
        {
            int? RegionID = null;
            if (Enum.IsDefined(typeof(SpectrumSeriesCategory), categoryID))
            {
                RegionID = GetRegionIDfromCategory((SpectrumSeriesCategory)categoryID);
            }

            return RegionID;
        }

        public static int? GetRegionIDfromCategory(SpectrumSeriesCategory category)
        {
            int? RegionID = null;

            // Categories not listed, such as the Fitted ones, map to no region and give null.
            switch (category)
            {
                case SpectrumSeriesCategory.Measured:
                case SpectrumSeriesCategory.ComponentFirst:
                case SpectrumSeriesCategory.ComponentSecond:
                case SpectrumSeriesCategory.ComponentThird:
                case SpectrumSeriesCategory.ComponentFourth:
                case SpectrumSeriesCategory.WithBaseline:
                    RegionID = 0;
                    break;

                case SpectrumSeriesCategory.MeasuredFngrPrntR:
                case SpectrumSeriesCategory.ComponentFirstFngrPrntR:
                case SpectrumSeriesCategory.ComponentSecondFngrPrntR:
                case SpectrumSeriesCategory.ComponentThirdFngrPrntR:
                case SpectrumSeriesCategory.ComponentFourthFngrPrntR:
                case SpectrumSeriesCategory.WithBaselineFngrPrntR:
                    RegionID = 1;
                    break;

                case SpectrumSeriesCategory.MeasuredHighFreqR:
                case SpectrumSeriesCategory.ComponentFirstHighFreqR:
                case SpectrumSeriesCategory.ComponentSecondHighFreqR:
                case SpectrumSeriesCategory.ComponentThirdHighFreqR:
                case SpectrumSeriesCategory.ComponentFourthHighFreqR:
                case SpectrumSeriesCategory.WithBaselineHighFreqR:
                    RegionID = 2;
                    break;
            }

            return RegionID;
        }

        #endregion Community Import/Export Method

        #region Stacked components Methods
        // Recalculate the components stacking
        private void SetStackedCompound_RemoveSingle(int categoryID)
        {
            if (_stackedCompound == null || _stackedCompound.Count == 0)
                return;

            _stackedCompound.Remove(categoryID);
        }

        /// <summary>
        /// Stores the running sum for catNext. It uses the series' own points when catPrev is
        /// negative or has no stored sum, and otherwise adds this series to the previous sum at
        /// keys both share. Keys found in only one are dropped: previous {1: 2, 2: 3} and next {1:
        /// 5, 3: 1} give {1: 7}. A missing series stores nothing, so the next category's sum starts
        /// over from its own data. Any exception leaves this category without a new entry.
        /// </summary>
        private void SetStackedCompound_AddSingle(int catNext, int catPrev = -1)
        {
            try
            {
                var idxNext = _spectraData.GetItemIndexByTag(catNext);
                if (idxNext < 0)
                    return;

                // Copied into a new dictionary, so storing or summing never changes the series'
                // own dataset.
                var dataNext = _spectraData[idxNext].Dataset.ToDictionary(pair => pair.Key, pair => pair.Value);

                Dictionary<double, double> dataStacked;

                if (catPrev >= 0 && _stackedCompound != null && _stackedCompound.TryGetValue(catPrev, out var dataPrev))
                {
                    dataStacked = new Dictionary<double, double>();

                    foreach (var key in dataPrev.Keys.Intersect(dataNext.Keys))
                    {
                        dataStacked.Add(key, dataPrev[key] + dataNext[key]);
                    }
                }
                else
                {
                    dataStacked = dataNext;
                }

                if (_stackedCompound == null)
                {
                    // When the map does not exist yet, no previous sum can have been found, so
                    // dataNext is the same as dataStacked here.
                    _stackedCompound = new Dictionary<int, Dictionary<double, double>>
                    {
                        {catNext, dataNext}
                    };
                }
                else
                {
                    if (_stackedCompound.ContainsKey(catNext))
                    {
                        _stackedCompound[catNext] = dataStacked;
                    }
                    else
                    {
                        _stackedCompound.Add(catNext, dataStacked);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Clears all four sums before rebuilding, so a component whose series is gone leaves no
        /// old sum for the next one to add to. The order matters because each call reads the sum
        /// stored by the call before it.
        /// </summary>
        private void RecalculateComponentsStacking_Whole()
        {
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentFirst);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentSecond);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentThird);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentFourth);

            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentFirst);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentSecond, (int)SpectrumSeriesCategory.ComponentFirst);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentThird, (int)SpectrumSeriesCategory.ComponentSecond);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentFourth, (int)SpectrumSeriesCategory.ComponentThird);
        }

        /// <summary>
        /// Same clear-then-chain sequence as the whole region, over the FngrPrntR component
        /// categories.
        /// </summary>
        private void RecalculateComponentsStacking_FngrPrntR()
        {
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentFirstFngrPrntR);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentSecondFngrPrntR);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentThirdFngrPrntR);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentFourthFngrPrntR);

            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentFirstFngrPrntR);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentSecondFngrPrntR, (int)SpectrumSeriesCategory.ComponentFirstFngrPrntR);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentThirdFngrPrntR, (int)SpectrumSeriesCategory.ComponentSecondFngrPrntR);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentFourthFngrPrntR, (int)SpectrumSeriesCategory.ComponentThirdFngrPrntR);
        }

        /// <summary>
        /// Same clear-then-chain sequence, over the HighFreqR component categories.
        /// </summary>
        private void RecalculateComponentsStacking_HighFreqR()
        {
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentFirstHighFreqR);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentSecondHighFreqR);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentThirdHighFreqR);
            SetStackedCompound_RemoveSingle((int)SpectrumSeriesCategory.ComponentFourthHighFreqR);

            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentFirstHighFreqR);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentSecondHighFreqR, (int)SpectrumSeriesCategory.ComponentFirstHighFreqR);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentThirdHighFreqR, (int)SpectrumSeriesCategory.ComponentSecondHighFreqR);
            SetStackedCompound_AddSingle((int)SpectrumSeriesCategory.ComponentFourthHighFreqR, (int)SpectrumSeriesCategory.ComponentThirdHighFreqR);
        }

        #endregion Stacked components Methods

        #region Transpose methods
        // Recalculate the transpose SpectraData dataset

        private void Transpose_AllCurvesOnChart()
        {
            // Re-adds every shown curve by the tag at each position after the table was dropped,
            // so all rows are rebuilt from the current series. Each single add catches its own
            // failures, so one bad tag does not stop the rest.
            try
            {
                for (var i = 0; i < Curves.Count; i++)
                {
                    Transpose_AddedSingleCurveOnChart(Curves.GetTag(i));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes the category from every row, and rows left empty keep their key. It iterates the
        /// export view, whose rows are the same dictionaries as _transpose, so the removal edits
        /// the live table. Reading Transpose here may rebuild the export first, which works because
        /// the lock is re-entrant.
        /// </summary>
        private void Transpose_RemovedSingleCurveOnChart(int categoryID)
        {
            lock (_transposeLock)
            {
                if (_transpose != null)
                {
                    bool changed = false;
                    foreach (Dictionary<int, double> dataset in Transpose.Values)
                    {
                        changed |= dataset.Remove(categoryID);
                    }
                    _transposeChanged |= changed;
                }
            }
        }

        /// <summary>
        /// Upserts each point of the series tagged categoryID into its row and creates rows for new
        /// keys. For example, tag 7 with points {500: 1.2} puts 7 -&gt; 1.2 into row 500. A tag
        /// with no series makes GetItemByTag throw, and the catch leaves the table unchanged. A
        /// series with a null Dataset is skipped.
        /// </summary>
        private void Transpose_AddedSingleCurveOnChart(int categoryID)
        {
            try
            {
                var dataset = _spectraData.GetItemByTag(categoryID)?.Dataset;
                if (dataset == null)
                {
                    return;
                }

                lock (_transposeLock)
                {
                    if (_transpose == null)
                    {
                        _transpose = new Dictionary<double, Dictionary<int, double>>();
                        _transposeChanged = true;
                    }

                    foreach (var pair in dataset)
                    {
                        if (_transpose.TryGetValue(pair.Key, out var dataTransposed))
                        {
                            if (dataTransposed.ContainsKey(categoryID))
                            {
                                dataTransposed[categoryID] = pair.Value;
                            }
                            else
                            {
                                dataTransposed.Add(categoryID, pair.Value);
                            }
                        }
                        else
                        {
                            _transpose.Add(pair.Key, new Dictionary<int, double> { { categoryID, pair.Value } });
                        }
                        if (!_transposeChanged)
                        {
                            _transposeChanged = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #endregion Transpose methods

        #region Dynamic range
        // Recalculate the dynamic range

        private void DynamicRange_Recalculate(int rangeID)
        {
            // Both sequences are seeded with 0 so Min and Max always have a value. The seed also
            // pulls the range to include 0 unless it is replaced below.
            int idxMeasured;
            IEnumerable<double> dynRgMin = new double[] { 0 };
            IEnumerable<double> dynRgMax = new double[] { 0 };

            try
            {
                switch (rangeID)
                {
                    // Region 0 collects the measured and baseline series of all three regions into
                    // dynRgMin and the fitted series of all three into dynRgMax, each appended to
                    // the 0 seed.
                    case 0:
                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.Measured);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.Fitted);
                        if (idxMeasured >= 0)
                        {
                            dynRgMax = dynRgMax.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.MeasuredFngrPrntR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.FittedFngrPrntR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMax = dynRgMax.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.MeasuredHighFreqR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.FittedHighFreqR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMax = dynRgMax.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.WithBaseline);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.WithBaselineFngrPrntR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.WithBaselineHighFreqR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        break;

                    // Regions 1 and 2 replace the seed with their own measured and fitted series,
                    // so 0 stays in only when that series is missing. For example, measured [2, 5]
                    // and fitted [3, 9] give a range of 2 to 9 here, but 0 to 9 in region 0.
                    case 1:
                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.MeasuredFngrPrntR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = _spectraData[idxMeasured].Intensities;
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.FittedFngrPrntR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMax = _spectraData[idxMeasured].Intensities;
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.WithBaselineFngrPrntR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        break;

                    case 2:
                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.MeasuredHighFreqR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = _spectraData[idxMeasured].Intensities;
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.FittedHighFreqR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMax = _spectraData[idxMeasured].Intensities;
                        }

                        idxMeasured = _spectraData.GetItemIndexByTag((int)SpectrumSeriesCategory.WithBaselineHighFreqR);
                        if (idxMeasured >= 0)
                        {
                            dynRgMin = dynRgMin.Concat(_spectraData[idxMeasured].Intensities);
                        }

                        break;

                    // An unknown rangeID returns before touching the cache.
                    default:
                        return;
                }
            }
            catch
            {
                // A failed lookup also keeps whatever range was cached before.
                return;
            }
            // An empty intensity sequence is treated as the zero seed, so Min and Max do not throw.
            var dynMin = Math.Min(dynRgMin?.DefaultIfEmpty(0).Min() ?? double.MaxValue,
                dynRgMax?.DefaultIfEmpty(0).Min() ?? double.MaxValue);
            // Both sequences feed both bounds. The names only say which series were collected, so
            // a fitted value below every measured one still sets the minimum.
            var dynMax = Math.Max(dynRgMin?.DefaultIfEmpty(0).Max() ?? double.MinValue,
                dynRgMax?.DefaultIfEmpty(0).Max() ?? double.MinValue);

            var dynRange = new[] { dynMin, dynMax };
            // Created lazily. SpectraDataChanged sets it back to null on a reset.
            if (_dynamicRange == null)
            {
                _dynamicRange = new Dictionary<int, double[]>();
            }

            if (_dynamicRange.ContainsKey(rangeID))
            {
                _dynamicRange[rangeID] = dynRange;
            }
            else
            {
                _dynamicRange.Add(rangeID, dynRange);
            }
        }

        #endregion Dynamic range

        #region SimpleCollection change management

        /// <summary>
        /// Ignores events during an update batch, and the EndUpdate event, carrying tag -1, then
        /// resets everything once. A reset or an emptied collection drops ranges and sums and marks
        /// all regions stale. A single change marks only its category's region stale and leaves
        /// cached ranges in place. The event is then forwarded unchanged to this object's
        /// subscribers.
        /// </summary>
        private void SpectraDataChanged(object sender, SimpleCollectionChangedEventArgs e)
        {
            if (_spectraData == null || _spectraData.IsUpdating)
                return;

            var tagChanged = e.TagChanged;

            if (_spectraData.Count == 0 || tagChanged < 0)
            {
                _dynamicRange = null;
                _stackedCompound = null;
                _compoundChanged = new bool[] {true, true, true};
            }
            else
            {
                // Categories with no region, such as the Fitted ones, mark nothing stale.
                var categoryID = GetRegionIDfromCategory(tagChanged);
                if (categoryID != null)
                    _compoundChanged.SetValue(true, (int)categoryID);
            }
            OnPropertyChanged(e);
        }

        /// <summary>
        /// Removals arrive as index -1 with the removed tag. Any other index with a tag means the
        /// curve was added or replaced, and its points are written again from SpectraData.
        /// </summary>
        private void CurvesOnChartChanged(object sender, SimpleCollectionChangedEventArgs e)
        {
            if (Curves == null || Curves.IsUpdating)
                return;

            var itemIndex = e.ItemChanged;
            var tag = e.TagChanged;

            // A clear, or an EndUpdate with tag -1, drops the whole table. It is then rebuilt from
            // the curves still on the chart.
            if (Curves.Count == 0 || tag < 0)
            {
                lock (_transposeLock)
                {
                    _transpose = null;
                    _transposeChanged = true;
                }
                Transpose_AllCurvesOnChart();
                return;
            }

            if (itemIndex < 0)
            {
                Transpose_RemovedSingleCurveOnChart(tag);
            }
            else
            {
                Transpose_AddedSingleCurveOnChart(tag);
            }
        }

        #endregion SimpleCollection change management

        #region Events

        public event SimpleCollectionChangedEventHandler SimpleCollectionChanged;

        #endregion Events

        #region private methods

        protected void OnPropertyChanged(SimpleCollectionChangedEventArgs e)
        {
            if (SimpleCollectionChanged != null)
                SimpleCollectionChanged(this, e);
        }

        #endregion private methods
    }
}
