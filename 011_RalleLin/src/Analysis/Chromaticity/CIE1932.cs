/*
 * Gets the CIE chromaticity coordinates of a black-body radiator at a temperature in kelvin from
 * SelteTia.ColorAnalysis and derives z as 1 - x - y; for example, x 0.45 and y 0.41 give z 0.14. A
 * null library result yields default-constructed coordinates.
 */
using SelteTia;

namespace RalleLin.Analysis.Chromaticity
{
    public class CIE1932
	{
        public static CIE1932Coordinates Get1932CoordinatesOfBlackBodyRadiator(double temperature_K)
        {
            var _ColorAnalysis = new SelteTia.ColorAnalysis();
            CIE1932Value CIE1932coordinates = _ColorAnalysis.Get1932XYFromTemperature(temperature_K);
            CIE1932Coordinates coordinates;
            coordinates = new CIE1932Coordinates();

            if (CIE1932coordinates == null)
            {
                return coordinates; 
            }
            else
            {
                coordinates.x = CIE1932coordinates.x;
                coordinates.y = CIE1932coordinates.y;
                coordinates.z = (1 - CIE1932coordinates.x - CIE1932coordinates.y);
            }
            return coordinates;
        }

    }

  

}
