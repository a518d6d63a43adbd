/*
 * Variant of AnalysisResultMonitor for controllers that produce one result per channel; it samples
 * only the result at ChannelIndex.
 */
using System;
using RalleLin.Analysis;
using RalleLin.LongTermTracking.Parameters;

namespace RalleLin.LongTermTracking
{
    public class AnalysisResultMonitorWithChannel : AnalysisResultMonitor, IParameterMonitorWithChannelIndex
    {
        public int ChannelIndex{ get; set; }
        /// <summary>
        /// Hides the base controller field with the multi-channel type; the same controller is also
        /// passed to the base constructor.
        /// </summary>
        private IMultipleChannelAnalysisController _ourController;


        public AnalysisResultMonitorWithChannel(IAnalysisResult result, IMultipleChannelAnalysisController sourceController, int channelIndex, bool includeDebugParameters)
            : base(result, sourceController, includeDebugParameters)
        {
            ChannelIndex = channelIndex;
            _ourController = sourceController;
        }

        /// <summary>
        /// The result comes from LastResults[ChannelIndex] when the controller supports channels,
        /// and from LastResult otherwise. Example: with two results and ChannelIndex 2, the index
        /// is past the end, the result becomes null and no sample is taken. Unlike the base Update,
        /// this does not replace the stored result that ToString uses. Reading errors are logged as
        /// warnings and drop the sample.
        /// </summary>
        public override void Update(IAnalysisController updatedController)
        {
            if (_ourController != null && updatedController != _ourController)
                return;

            IAnalysisResult updatedResult = updatedController.LastResult;

            
            if(updatedController is IMultipleChannelAnalysisController)
            {
                IMultipleChannelAnalysisController mController = updatedController as IMultipleChannelAnalysisController;
                if(mController.LastResults.Length > ChannelIndex)
                {
                    updatedResult = mController.LastResults[ChannelIndex];
                }
                else
                {
                    updatedResult = null;
                }
            }

            if (updatedResult == null) return;

            if (!ShouldUpdateNow(updatedResult.TimeStamp))
                return;

            try
            {
                // Gather current value of parameters
                ParameterIdentifyer[] parameters = GetMonitoredParameters();
                object[] dataArray = new object[parameters.Length];
                for (int index = 0; index < parameters.Length; index++)
                {
                    dataArray[index] = GetParameterValue(updatedResult, parameters[index]);
                }
                // Store data immobily
                AppendData(dataArray, updatedResult.TimeStamp, updatedController.Options.ExcitationWavelength);


            }
            catch (Exception e)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, e.ToString());
            }
        }


    }
}
