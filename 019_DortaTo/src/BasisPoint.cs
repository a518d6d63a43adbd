/*
 * Holds one mutable x,y sample used as a spline basis point.
 */
namespace DortaTo
{
  public class BasisPoint
  {    
    public double X;
    public double Y;

    public BasisPoint(double xVal, double yVal)
    {
      X = xVal;
      Y = yVal;
    }
  }
}
