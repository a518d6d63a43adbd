/*
 * Works out the x-axis range for an analysis from the options' XMin and XMax parameters, and
 * reports which unit those parameters are stored in. The class keeps no state, so each call
 * depends only on its arguments. When the range can't be built because of a ConversionException,
 * the trace's own range is written back into the options and returned in its place.
 */
using System;
using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    public class AnalysisHelperController
    {
        public virtual XAxisRange GetXAxisRangeFromOptions(IAnalysisOptions options, TraceInformation traceInfo)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "An error has occurred in the code, cannot get the x-axis range from a null options. ");
            }

            // Each bound falls back on its own, so options holding only XMin give XMin paired with
            // the trace's high value.
            PhysicalValue xMin;
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out xMin))
            {
                xMin = traceInfo.xAxisRange.LowValue();
            }

            PhysicalValue xMax;
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out xMax))
            {
                xMax = traceInfo.xAxisRange.HighValue();
            }

            try
            {
                return new XAxisRange(xMin, xMax, traceInfo.excitationWavelength);
            }
            catch (ConversionException)
            {
                // Resetting the options to the trace range keeps later reads of XMin and XMax
                // consistent with the range returned here.
                options.UpdateParameter(FTSAnalysisOptions.XMin, traceInfo.xAxisRange.LowValue(), false);
                options.UpdateParameter(FTSAnalysisOptions.XMax, traceInfo.xAxisRange.HighValue(), false);
                return traceInfo.xAxisRange;
            }
        }

        public virtual Unit GetUnitOfXAxisRange(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "An error has occurred in the code, cannot get the range unit from a null options. ");
            }

            PhysicalValue xMin;
            // XMin's unit wins; XMax is read only when XMin is absent, and with neither present
            // the result is a NoUnit.
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out xMin))
            {
                return xMin.unit;
            }

            PhysicalValue xMax;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out xMax))
            {
                return xMax.unit;
            }

            return new NoUnit();
        }
    }
}
