/*
 * Two implementations of ISpectrumSeries hold a spectrum as wavenumber-to-intensity pairs,
 * alongside a static table of wavenumber ranges. SpectrumDataset owns a dictionary copied at
 * construction and rebuilds it when keys or values are replaced. SpectrumSeries keeps the two
 * sequences separately, zips them into a dictionary only when Dataset is read, and caches the
 * result until either sequence is set again. TypeSpectralRangeScale turns the range constants into
 * inclusive integer scales, building each one on first use, and maps a TypeSpectralRange to the
 * matching scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.SpectraData.Exchange
{
    public class SpectrumDataset : ISpectrumSeries
    {
        /// <summary>
        /// Keyed by wavenumber; its enumeration order is what pairs new keys or values with the
        /// existing entries in the setters.
        /// </summary>
        private Dictionary<double, double> _dataset;

        public Guid SourceID { get; set; }
        public SpectrumSeriesCategory Category { get; set; }

        public IEnumerable<double> Wavenumbers {
            get { return _dataset.Keys; }
            set 
            {
                // The new sequence must have as many items as the dataset, and it is paired with
                // the existing intensities in dictionary enumeration order. ToDictionary throws if
                // two of the new wavenumbers are equal.
                if (value == null || value.Count() != _dataset.Keys.Count())
                    throw new ArgumentException("Assignment size does not match the existing dataset");
                else
                    _dataset = _dataset.Zip(value, (dataset, wavenumber) => new { wavenumber, dataset.Value })
                                       .ToDictionary(pair => pair.wavenumber, pair => pair.Value);
            }
        }

        public IEnumerable<double> Intensities
        {
            get { return _dataset.Values; }
            set
            {
                // Keys stay, and the values are replaced position by position in the same
                // enumeration order.
                if (value == null || value.Count() != _dataset.Keys.Count())
                    throw new ArgumentException("Assignment size does not match the existing dataset");
                else
                    _dataset = _dataset.Zip(value, (dataset, intensity) => new { dataset.Key, intensity })
                                       .ToDictionary(pair => pair.Key, pair => pair.intensity);
            }
        }
        
        public IReadOnlyDictionary<double, double> Dataset { get { return _dataset; } }

        public string Name { get; set; }
        public double Amount { get; set; }
        
        public SpectrumDataset(TypeSpectralRange range, IReadOnlyDictionary<double, double> dataset, Guid guid) : this(range, dataset)
        {
            SourceID = guid;
        }
        public SpectrumDataset(TypeSpectralRange range, IReadOnlyDictionary<double, double> dataset)
        {
            // Only Whole, Fingerprint and HighFrequency set a category; any other range leaves
            // Category at its default value.
            switch (range)
            {
                case TypeSpectralRange.Whole: Category = SpectrumSeriesCategory.Measured; break;
                case TypeSpectralRange.Fingerprint: Category = SpectrumSeriesCategory.MeasuredFngrPrntR; break;
                case TypeSpectralRange.HighFrequency: Category = SpectrumSeriesCategory.MeasuredHighFreqR; break;
            }
            // Stores a copy, so later changes to the caller's dictionary do not reach this object.
            // Amount stays 0 here, unlike the 100.0 that the shorter SpectrumSeries constructors
            // use.
            _dataset = dataset.ToDictionary(pair => pair.Key, pair => pair.Value);
            Name = Category.ToString();
        }
    }


    public class SpectrumSeries : ISpectrumSeries
    {
        private IEnumerable<double> _wavenumbers;
        private IEnumerable<double> _intensities;
        
        /// <summary>
        /// Cache built from the two sequences; either setter resets it to null so the next Dataset
        /// read rebuilds it.
        /// </summary>
        private Dictionary<double, double> _dataset;

        public Guid SourceID { get; set; }
        public SpectrumSeriesCategory Category { get; set; }
        public IEnumerable<double> Wavenumbers
        {
            get { return _wavenumbers; }
            set { _dataset = null; _wavenumbers = value; }
        }
        
        public IEnumerable<double> Intensities
        {
            get { return _intensities; }
            set { _dataset = null; _intensities = value; }
        }

        public IReadOnlyDictionary<double, double> Dataset
        {
            get 
            {
                // Built only when both sequences are set; otherwise null is returned. Zip stops at
                // the shorter sequence, and duplicate wavenumbers make ToDictionary throw.
                if (_dataset == null && _wavenumbers != null && _intensities != null)
                    _dataset = _wavenumbers.Zip(_intensities, (x, y) => new { x, y }).ToDictionary(pair => pair.x, pair => pair.y);

                return _dataset;
            }
        }


        public string Name { get; set; }
        public double Amount { get; set; }

        /// <summary>
        /// Both shorter constructors use an Amount of 100.0, and a null or empty name is stored as
        /// an empty string.
        /// </summary>
        public SpectrumSeries(SpectrumSeriesCategory category) : this(category, null, 100.0)
        {}

        public SpectrumSeries(SpectrumSeriesCategory category, string name) : this(category, name, 100.0)
        {}

        public SpectrumSeries(SpectrumSeriesCategory category, string name, double amount)
        {
            Category = category;
            Name = string.IsNullOrEmpty(name) ? string.Empty : name;
            Amount = amount;
        }
    }

    //wavelengths information based on TRS-2200-01

    public static class TypeSpectralRangeScale
    {
        public const int RangeStart = 400;
        public const int RangeSplit = 2400;
        public const int RangeHFStart = 2600;
        public const int RangeFinish = 4000;

        public const int RangeEffectiveFP_Start = 500;
        public const int RangeEffectiveFP_Finish = 1800;
        public const int RangeEffectiveHF_Start = 2600;
        public const int RangeEffectiveHF_Finish = 3700;

        /// <summary>
        /// Each scale is filled on first read and reused afterward.
        /// </summary>
        private static IEnumerable<int> s_scaleWhole;
        private static IEnumerable<int> s_scaleFingerprint;
        private static IEnumerable<int> s_scaleHighFrequency;
        private static IEnumerable<int> s_scaleFingerprintEffective;
        private static IEnumerable<int> s_scaleHighFrequencyEffective;

        public static IEnumerable<int> ScaleWhole
        {
            get
            {
                if (s_scaleWhole == null) { s_scaleWhole = PopulateScale(RangeStart, RangeFinish); }
                return s_scaleWhole;
            }
        }
        public static IEnumerable<int> ScaleFingerprint
        {
            get
            {
                if (s_scaleFingerprint == null) { s_scaleFingerprint = PopulateScale(RangeStart, RangeSplit - 1); }
                return s_scaleFingerprint;
            }
        }
        public static IEnumerable<int> ScaleHighFrequency
        {
            get
            {
                if (s_scaleHighFrequency == null) { s_scaleHighFrequency = PopulateScale(RangeHFStart, RangeFinish); }
                return s_scaleHighFrequency;
            }
        }
        public static IEnumerable<int> ScaleFingerprintEffective
        {
            get
            {
                if (s_scaleFingerprintEffective == null) { s_scaleFingerprintEffective = PopulateScale(RangeEffectiveFP_Start, RangeEffectiveFP_Finish); }
                return s_scaleFingerprintEffective;
            }
        }
        public static IEnumerable<int> ScaleHighFrequencyEffective
        {
            get
            {
                if (s_scaleHighFrequencyEffective == null) { s_scaleHighFrequencyEffective = PopulateScale(RangeHFStart, RangeEffectiveHF_Finish); }
                return s_scaleHighFrequencyEffective;
            }
        }
        
        /// <summary>
        /// Fingerprint and HighFrequency map to the effective sub-ranges 500–1800 and 2600–3700,
        /// and Wavelengths maps to 400–2399. Whole and any other value map to 400–4000.
        /// </summary>
        public static IEnumerable<int> GetScale(TypeSpectralRange range)
        {
            switch (range)
            {
                case TypeSpectralRange.Whole: return ScaleWhole;
                case TypeSpectralRange.Fingerprint: return ScaleFingerprintEffective;
                case TypeSpectralRange.HighFrequency: return ScaleHighFrequencyEffective;
                case TypeSpectralRange.Wavelengths: return ScaleFingerprint;
                default: return ScaleWhole;
            }
        }

        /// <summary>
        /// Returns every integer from start to finish inclusive as an array; for example, 500 to
        /// 1800 gives 1301 values, and finish = start - 1 gives an empty array.
        /// </summary>
        public static IEnumerable<int> PopulateScale(int start, int finish)
        {
            int size = finish - start + 1;
            int end = start;
            int[] result = new int[size];
            for (int i = 0; i < size; i++)
            {
                result[i] = end;
                end++;
            }
            return result;
        }

        /// <summary>
        /// Covers the same inclusive range as PopulateScale but with double elements.
        /// </summary>
        public static IEnumerable<double> PopulateScale_Double(int start, int finish)
        {
            int size = finish - start + 1;
            int end = start;
            double[] result = new double[size];
            for (int i = 0; i < size; i++)
            {
                result[i] = end;
                end++;
            }
            return result;
        }
    }
}
