/*
 * Resamples an array trace through a temporary trace buffer in the native library. Each derived
 * operation takes the last buffer index and copies the input spectrum there with
 * CopySpectrumToFTSLib. It then resamples that buffer in place by start index and interval, by a
 * scale factor, or onto a template's x values. CopyBackDataFromFTSLib resizes the input trace to
 * the result, loads the result into it and clears the buffer. The result is written back into the
 * input trace object obtained from GetInputAsArray.
 */
using System;
using System.Collections.Generic;

using SelteTia;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public abstract class SpectrumResampling : UnaryOperatorOnISpectrum, IArrayOutputOperation
    {
        protected SpectrumResampling() : base()
        {
            // Each DoMathWithArrayInput reassigns this index before it touches the buffer.
            this._indexOfTemporaryBuffer = 0;
        }

        public override string Name { get { return "Resample"; } }

        public override bool IsScalar { get { return false; } }

        public override bool IsFunction { get { return false; } }

        protected void CopySpectrumToFTSLib(SpectrumBase spectrum)
        {
            // The spectrum data is copied into the library buffer at _indexOfTemporaryBuffer, so
            // that index has to be set before this call.
            OperationResult result = LibraryTrace.CopySpectrumToTraceBuffer(_indexOfTemporaryBuffer, spectrum.ViewData());

            if (result.Failure)
            {
                LibraryTrace.Clear(_indexOfTemporaryBuffer);
                throw new CalculationFailureFromFTSLibException("Resampling failed, could not allocate a temporary spectrum.", result);
            }
        }

        protected void CopyBackDataFromFTSLib(TraceDataWithArray inputTrace)
        {
            TraceSpectrumStruct tempSpectrum = LibraryTrace.GetTrace(_indexOfTemporaryBuffer);
            /* Make sure our input trace has allocated an array for the length the operation return. */
            inputTrace.Resize(tempSpectrum.Length, tempSpectrum.XAxisValuesInArray, tempSpectrum.PhiValuesInArray);

            inputTrace.SetData(SpectrumFactory.CreateSpectrum(tempSpectrum));

            // The buffer is cleared only after its contents have been turned into a spectrum for
            // the trace.
            LibraryTrace.Clear(_indexOfTemporaryBuffer);
        }

        protected UInt32 _indexOfTemporaryBuffer;
    }
    
   
    
    /// <summary>
    /// Passes a start index and an interval to MathLib.ResampleSpectrum.
    /// </summary>
    public sealed class SpectrumResamplingUsingDataPicking : SpectrumResampling
    {
        public SpectrumResamplingUsingDataPicking(int startIndex, int dataInterval)
            : base()
        {
            // Negative values are refused here, while zero passes both checks and reaches the
            // library as given.
            if (startIndex < 0)
            {
                throw new ArgumentException("Cannot resample a spectrum starting at a negative index.", "startIndex");
            }
            if (dataInterval < 0)
            {
                throw new ArgumentException("Cannot resample a spectrum using a negative step.", "dataInterval");
            }

            this._startIndex = startIndex;
            this._dataInterval = dataInterval;
        }

        protected override void DoMathWithArrayInput()
        {   
            TraceDataWithArray argument = GetInputAsArray();
            SpectrumBase spectrum = argument.GetSpectrum() as SpectrumBase;

            // The last of the library's trace buffers serves as scratch space.
            this._indexOfTemporaryBuffer = LibraryTrace.NumberOfTraceBuffers()-1;

            this.CopySpectrumToFTSLib(spectrum);

            // The resample runs on the buffer in place, and CopyBackDataFromFTSLib fetches the
            // buffer's trace again afterwards.
            OperationResult result = MathLib.ResampleSpectrum(LibraryTrace.GetTrace(this._indexOfTemporaryBuffer), this._startIndex, this._dataInterval);

            if (result.Failure)
            {
                LibraryTrace.Clear(_indexOfTemporaryBuffer);
                throw new CalculationFailureFromFTSLibException("Resampling failed", result);
            }

            this.CopyBackDataFromFTSLib(argument);
        }

        int _startIndex;

        int _dataInterval;
    }
    
    public sealed class SpectrumResamplingUsingScaling : SpectrumResampling
    {
        public SpectrumResamplingUsingScaling(double scaleFactor)
            : base()
        {
            // Only negative factors are refused, so a factor of zero reaches the library.
            if (scaleFactor < 0.0)
            {
                throw new ArgumentException("Cannot scale a trace using a negative scale factor.", "scaleFactor");
            }

            this._factor = scaleFactor;
        }

        protected override void DoMathWithArrayInput()
        {  
            TraceDataWithArray argument = GetInputAsArray();
            SpectrumBase spectrum = argument.GetSpectrum() as SpectrumBase;

            this._indexOfTemporaryBuffer = LibraryTrace.NumberOfTraceBuffers()-1;

            this.CopySpectrumToFTSLib(spectrum);

            OperationResult result = MathLib.ResampleSpectrum(LibraryTrace.GetTrace(this._indexOfTemporaryBuffer), this._factor);

            if (result.Failure)
            {
                LibraryTrace.Clear(_indexOfTemporaryBuffer);
                throw new CalculationFailureFromFTSLibException("Resampling failed.", result);
            }

            // A call that reports no failure but leaves zero points is still treated as a failure.
            if (LibraryTrace.GetTrace(this._indexOfTemporaryBuffer).Length == 0)
            {
                throw new CalculationFailureFromFTSLibException("Resampling failed. This might be caused by your input parameters.", result);
            }

            this.CopyBackDataFromFTSLib(argument);
        }

        double _factor;
    }
    


    public sealed class SpectrumResamplingUsingTemplateSpectrum : SpectrumResampling
    {
        public SpectrumResamplingUsingTemplateSpectrum(ISpectrum model)
            : base()
        {
            // A null or empty model is refused at construction, so DoMathWithArrayInput works with
            // a model that has points.
            if (model == null)
            {
                throw new ArgumentNullException("model", "Cannot resample a trace to the same data as in a null spectrum.");
            }
            if (model.Length == 0)
            {
                throw new ArgumentException("Cannot resample a trace to the same data as in an empty spectrum.", "model");
            }

            this._modelSpectrum = model;
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray arrayInput = GetInputAsArray();
            SpectrumBase thisSpectrum = arrayInput.GetSpectrum() as SpectrumBase;

            // The model is stored as ISpectrum and cast here, because ResampleUsingFTSLib reads
            // xValueFormat and X through SpectrumBase.
            SpectrumBase templateSpectrum = this._modelSpectrum as SpectrumBase;

            this._indexOfTemporaryBuffer = LibraryTrace.NumberOfTraceBuffers()-1;

            this.CopySpectrumToFTSLib(thisSpectrum);

            OperationResult result = this.ResampleUsingFTSLib(templateSpectrum);

            if (result.Failure)
            {
                LibraryTrace.Clear(_indexOfTemporaryBuffer);
                throw new CalculationFailureFromFTSLibException("Resampling failed", result);
            }

            CopyBackDataFromFTSLib(arrayInput);
        }

        private OperationResult ResampleUsingFTSLib(SpectrumBase modelSpectrumBase)
        {
            TraceSpectrumStruct resampledSpectrum = LibraryTrace.GetTrace(this._indexOfTemporaryBuffer);

            // When the model stores its x values as an array, that array is passed directly.
            if (modelSpectrumBase.xValueFormat == ValueFormat.Array)
            {
                return MathLib.ResampleSpectrum(resampledSpectrum, modelSpectrumBase.X);
            }

            // Otherwise each x is computed with GetXAtIndex into a list of the model's length, so
            // a 3-point model gives a 3-element list.
            List<double> doubledXValues = new List<double>((int)modelSpectrumBase.Length);

            for (int index = 0; index < modelSpectrumBase.Length; ++index)
            {
                doubledXValues.Add(modelSpectrumBase.GetXAtIndex(index));
            }

            return MathLib.ResampleSpectrum(resampledSpectrum, doubledXValues);
        }

        ISpectrum _modelSpectrum;
    }
}
