/*
 * Reports a fit: a status code, a pointer to the fitted function, an iteration count,
 * goodness-of-fit figures and a 512-byte inline message buffer.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct FTSFunctionFitResult
    {
        public int returnCode;

        public unsafe FTSFUNC* function;

        public uint iterationCount;

        public double residualSumOfSquares;

        public double RSquare;

        public double AdjustedRSquare;

        public uint residualDegreesOfFreedom;

        public double RootMeanSquareError;

        public unsafe fixed sbyte userMessage[512];
    }
}
