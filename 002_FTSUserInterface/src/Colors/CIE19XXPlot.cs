/*
 * Holds the layout settings shared by the CIE plot subclasses and turns their label data into
 * CIE19XXNmPlot objects. A subclass constructor assigns the plain properties and passes three
 * parallel arrays through setNmToPlot, setXAxisPosition and setYAxisPosition. It then allocates
 * the result array with setCIE19XXNmPlot and calls createCIE19NmPlot to fill it. Consumers read
 * the finished labels through getCIE19XXNmPlot and the gray line corner points through
 * getGrayLinePoint. The setters keep references to the arrays they receive, so later changes to a
 * passed array show up here.
 */
using System;
using System.Linq;
using System.Windows;

namespace FTSUserInterface.Colors
{
    public abstract class CIE19XXPlot
    {
        #region Properties
        private int _nrOfVerticalLines;
        public int NrOfVerticalLines
        {
            get { return _nrOfVerticalLines; }
            set { _nrOfVerticalLines = value; }
        }

        private int _nrOfHorizontalLines;
        public int NrOfHorizontalLines
        {
            get { return _nrOfHorizontalLines; }
            set { _nrOfHorizontalLines = value; }
        }

        private double _distanceBetweenVerticalLines;
        public double DistanceBetweenVerticalLines
        {
            get {return _distanceBetweenVerticalLines;}
            // The setter takes a total extent and stores the spacing between lines instead. For
            // example, with NrOfVerticalLines at 6, setting 700 stores 700 / 7 = 100, leaving
            // seven equal gaps. NrOfVerticalLines must therefore be assigned before this property.
            set { _distanceBetweenVerticalLines = value / (NrOfVerticalLines + 1);}
        }

        private double _distanceBetweenHorizontalLines;
        public double DistanceBetweenHorizontalLines
        {
            get { return _distanceBetweenHorizontalLines; }
            // Same division for horizontal lines: with NrOfHorizontalLines at 3, setting 400
            // stores 100. Reading the property back returns the spacing, not the value that was
            // set.
            set { _distanceBetweenHorizontalLines = value / (NrOfHorizontalLines + 1); }
        }


        private double _maxXAxis;
        public double MaxXAxis
        {
            get { return _maxXAxis; }
            set { _maxXAxis = value; }
        }

        private double _maxYAxis;
        public double MaxYAxis
        {
            get { return _maxYAxis;}
            set { _maxYAxis = value; }
        }

        private int[] _NmToPlot;
        private double[] _XAxisPosition;
        private double[] _YAxisPosition;
        private CIE19XXNmPlot[] _CIE19XXNmPlot;
        public CIE19XXNmPlot[] getCIE19XXNmPlot()
        {
            return _CIE19XXNmPlot;
        }
        public void setCIE19XXNmPlot(CIE19XXNmPlot[] inCIE19XXNmPlot)
        {
            _CIE19XXNmPlot = inCIE19XXNmPlot;
        }
        /// <summary>
        /// Fills the array given to setCIE19XXNmPlot with one entry per label value, pairing index
        /// i of the three input arrays. That array must already be allocated with at least as many
        /// slots as NmToPlot, and both position arrays must be at least that long; otherwise the
        /// indexing throws.
        /// </summary>
        protected void createCIE19NmPlot()
        {
            // If any input array is missing, the method returns without touching the result array.
            if (_NmToPlot == null || _XAxisPosition == null || _YAxisPosition == null) return;

            for (int i = 0; i < _NmToPlot.Count(); i++)
            {
                CIE19XXNmPlot newCIE19XXNmPlot = new CIE19XXNmPlot(_NmToPlot[i], _XAxisPosition[i], _YAxisPosition[i]);
                _CIE19XXNmPlot[i] = newCIE19XXNmPlot;
            }
        }
        public int[] getNmToPlot()
        {
            return _NmToPlot;
        }
        public void setNmToPlot(int[] inputNmToPlot)
        {
            _NmToPlot = inputNmToPlot;
        }
        public double[] getXAxisPosition()
        {
            return _XAxisPosition;
        }
        public void setXAxisPosition(double[] inputXAxisPosition)
        {
            _XAxisPosition = inputXAxisPosition;
        }
        public double[] getYAxisPosition()
        {
            return _YAxisPosition;
        }
        public void setYAxisPosition(double[] inputYAxisPosition)
        {
            _YAxisPosition = inputYAxisPosition;
        }
        
        private double _backgroundImageOffsetWidth;
        public double BackgroundImageOffsetWidth
        {
            get { return _backgroundImageOffsetWidth; }
            set { _backgroundImageOffsetWidth = value; }
        }

        private double _backgroundImageOffsetHeight;
        public double BackgroundImageOffsetHeight
        {
            get { return _backgroundImageOffsetHeight; }
            set { _backgroundImageOffsetHeight = value; }
        }

        private double _XAxisOffset;
        public double XAxisOffset
        {
            get { return _XAxisOffset; }
            set { _XAxisOffset = value; }
        }

        private double _YAxisOffset;
        public double YAxisOffset
        {
            get { return _YAxisOffset; }
            set { _YAxisOffset = value; }
        }

        private double _grayLineHeight;
        public double GrayLineHeight
        {
            get { return _grayLineHeight; }
            set { _grayLineHeight = value; }
        }

        private double _grayLineWidth;
        public double GrayLineWidth
        {
            get { return _grayLineWidth; }
            set { _grayLineWidth = value; }
        }

        private double _grayLineCanvasLeft;
        public double GrayLineCanvasLeft
        {
            get { return _grayLineCanvasLeft; }
            set { _grayLineCanvasLeft = value; }
        }

        private double _grayLineCanvasTop;
        public double GrayLineCanvasTop
        {
            get { return _grayLineCanvasTop; }
            set { _grayLineCanvasTop = value; }
        }

        /// <summary>
        /// Corner points for the gray line; each CIE subclass passes four.
        /// </summary>
        private Point[] _grayLinePoint;
        public Point[] getGrayLinePoint()
        {
            return _grayLinePoint;
        }
        public void setGrayLinePoint(Point[] inputGrayLinePoint)
        {
            _grayLinePoint = inputGrayLinePoint;
        }


        #endregion
    }
}
