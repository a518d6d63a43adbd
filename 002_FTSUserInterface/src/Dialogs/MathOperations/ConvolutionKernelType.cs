/*
 * Names the two convolution kernel shapes: Gaussian and sinc.
 */
namespace FTSUserInterface.Dialogs.MathOperations
{
    public enum ConvolutionKernelType
    {
        Gauss,
        Sinc
    }
}
