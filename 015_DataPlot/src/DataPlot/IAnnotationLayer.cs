/*
 * Contract for a layer that registers drawable analysis results as symbols and can be cleared.
 */
using RalleLin.Analysis;
using System.Collections.Generic;

namespace DataPlot
{
    public interface IAnnotationLayer
    {
        void RegisterAnalysisSymbols(IEnumerable<IDrawableAnalysisResult> analysisResults);
        void Clear();
    }
}
