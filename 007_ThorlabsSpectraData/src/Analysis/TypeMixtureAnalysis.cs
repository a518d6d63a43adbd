namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Type of mixture analysis
    /// </summary>
    public enum TypeMixtureAnalysis
    {
        /// <summary>NotDefined</summary>
        NotDefined = 0,

        /// <summary>Fingerprint range processed by Threshold algorithm</summary>
        SingleRangeThreshold = 1101,

        /// <summary>Fingerprint range processed by Similarity algorithm</summary>
        SingleRangeSimilarity = 1110,

        /// <summary>Fingerprint range processed by both Similarity and Threshold algorithms</summary>
        SingleRangeSimilarityThreshold = 1111,

        /// <summary>Fingerprint range processed by both Similarity and Threshold algorithms with baseline</summary>
        SingleRangeThreshold_WithBaseline = 1201,

        /// <summary>Fingerprint range processed by both Similarity and Threshold algorithms with baseline</summary>
        SingleRangeSimilarity_WithBaseline = 1210,

        /// <summary>Fingerprint range processed by both Similarity and Threshold algorithms with baseline</summary>
        SingleRangeSimilarityThreshold_WithBaseline = 1211,

        /// <summary>Fingerprint+HighFreq range processed by EverythingKeep algorithm with all 4 subresults</summary>
        DoubleRangeEverythingKeep = 2201,

        /// <summary>Fingerprint+HighFreq range processed by CollectionControl algorithm with just dropped-thresholded mix</summary>
        DoubleRangeCollectionControl = 2210,

        /// <summary>Fingerprint+HighFreq range processed by CollectionControl algorithm with both residual and dropped-thresholded mix</summary>
        DoubleRangeCollectionControlKeep = 2211,

        /// <summary>Fingerprint+HighFreq range processed by CollectionSimilarityThreshold algorithm</summary>
        DoubleRangeCollectionSimilarityThreshold = 2220
    }
}
