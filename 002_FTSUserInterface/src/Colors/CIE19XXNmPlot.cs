/*
 * Holds one plot label: an integer value plus the x and y position where it is placed.
 * CIE19XXPlot.createCIE19NmPlot builds one of these per entry from three parallel arrays, and all
 * three properties stay settable afterwards.
 */
namespace FTSUserInterface.Colors
{
    public class CIE19XXNmPlot
    {
        public CIE19XXNmPlot(int nm, double nmX, double nmY)
        {
            _Nm = nm;
            _NmXposition = nmX;
            _NmYposition = nmY;
        }

        private int _Nm;
        public int Nm
        {
            get { return _Nm; }
            set { _Nm = value; }
        }

        private double _NmXposition;
        public double NmXposition
        {
            get { return _NmXposition; }
            set { _NmXposition = value; }
        }
        private double _NmYposition;
        public double NmYposition
        {
            get { return _NmYposition; }
            set { _NmYposition = value; }
        }
    }
}
