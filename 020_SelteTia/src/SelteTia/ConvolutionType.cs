/*
 * Convolution output modes, numbered explicitly from 0 to 3.
 */
namespace SelteTia
{
public enum ConvolutionType {
  Same = 0,
  Fast = 1,
  Full = 2,
  CenterAtFirstPoint = 3,
};
}
