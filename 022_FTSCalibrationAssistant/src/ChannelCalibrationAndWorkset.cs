/*
 * Models per-channel calibration data and the editable point sets built from it. A WorkSet copies
 * a Calibration's wavelength/coefficient pairs into WorkSetPoints that remember their original
 * index and coordinates, and keeps them sorted by X. It rebuilds a cubic Hermite spline over the
 * points whenever UpdateInterpolation is called. Points are edited through Add, Remove and
 * Reorders, ResetWorkSetToOriginal undoes edits, and ConvertToCalibration or ConverToArray turn
 * the points back into calibration form. ChannelCalibrationAndWorkset pairs a full-power and an
 * attenuated Calibration and WorkSet for one channel, together with its identifier and wavelength
 * range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DortaTo;

namespace FTSCalibrationAssistant
{
    public class ChannelCalibrationAndWorkset
    {
        private int channel;
        private string channelIdentifier;
        private float opticalDensity;
        private string comboBoxabel;
        private Calibration powerCalibrationFull;
        private WorkSet worksetFull;
        private Calibration powerCalibrationAtten;
        private WorkSet worksetAtten;
        private float detectorMinWavelength;
        private float detectorMaxWavelength;

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        public float OpticalDensity
        {
            get { return opticalDensity; }
            set { opticalDensity = value; }
        }

        public string Identifier
        {
            get { return channelIdentifier; }
            set { channelIdentifier = value; }
        }

        public Calibration PowerCalibrationFull
        {
            get { return powerCalibrationFull; }
            set { powerCalibrationFull = value; }
        }

        public Calibration PowerCalibrationAtten
        {
            get { return powerCalibrationAtten; }
            set { powerCalibrationAtten = value; }
        }
        
        public WorkSet WorksetFull
        {
            get { return worksetFull; }
            set { worksetFull=value; }
        }

        public WorkSet WorksetAtten
        {
            get { return worksetAtten; }
            set { worksetAtten = value; }
        }

        public float DetectorMinWavelength
        {
            get { return detectorMinWavelength; }
            set { detectorMinWavelength=value; }
        }

        public float DetectorMaxWavelength
        {
            get { return detectorMaxWavelength; }
            set { detectorMaxWavelength = value; }
        }

        public string PrettyLabel
        {
            get
            {
                string label;
                // A channel of -1 marks an entry labelled as a file. For example, identifier "A"
                // with range 400 to 1000 gives "A: 400-1000 nm", or "A - file" when channel is -1.
                // The numbers are formatted with the current culture.
                if (channel != -1)
                {
                    string allParts = channelIdentifier;
                    float minl;
                    float maxl =DetectorMaxWavelength;
                    minl=DetectorMinWavelength;
                    label =string.Format("{0}: {1}-{2} nm",allParts,minl,maxl);
                }
                else
                {
                    label=channelIdentifier + " - file";
                }

                return label;
            }
        }
    }

    public class WorkSetPoint
    {
        public double X ;
        public double Y;
        public bool isFixed;
        public int originalIdx; //index in the original calibration, if the point was original; -1 otherwise.
        /// <summary>
        /// originalX and originalY keep the loaded coordinates, so Restore and
        /// ResetWorkSetToOriginal can undo moves.
        /// </summary>
        public double originalX;
        public double originalY;
        
        public WorkSetPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public WorkSetPoint() { }

        /// <summary> Restores the current point to its original coordinates</summary>
        public void Restore()
        {
            X = originalX;
            Y = originalY;
        }
    }

    public partial class WorkSet
    {
        /// <summary>
        /// Not carried over by the copy constructor.
        /// </summary>
        public WorkSetPoint m_curActivePoint; //Used by the active GraphAxes object
        public List <WorkSetPoint> m_data;
        /// <summary>
        /// Replaced as a whole by UpdateInterpolation, so it reflects the points only as of the
        /// last call.
        /// </summary>
        public CubicHermiteSpline m_interpolation;
        public float[] m_derivativeX;
        public float[] m_derivativeY;
        /// <summary>
        /// Copied into any Calibration produced by ConvertToCalibration.
        /// </summary>
        public UInt32 powerOffset;

        /// <summary>
        /// Deep-copies every point, so edits to the new set leave the source untouched. The spline
        /// is then rebuilt from the copied points.
        /// </summary>
        public WorkSet(WorkSet inWorkSet)
        {
            m_data = new List<WorkSetPoint>();
            WorkSetPoint pt;
            foreach (WorkSetPoint item in inWorkSet.m_data)
            {
                pt = new WorkSetPoint();
                pt.X = item.X;
                pt.Y = item.Y;
                pt.isFixed = item.isFixed;
                pt.originalIdx = item.originalIdx;
                pt.originalX = item.originalX;
                pt.originalY = item.originalY;
                m_data.Add(pt);
            }
            powerOffset = inWorkSet.powerOffset;
            UpdateInterpolation();
        }

        /// <summary>
        /// Points keep the Calibration's array order and get an originalIdx equal to their
        /// position, which ResetWorkSetToOriginal later sorts by.
        /// </summary>
        public WorkSet(Calibration inputCalibration)
        {
            m_data = new List<WorkSetPoint>();
            WorkSetPoint tmpWorkSetPoint;
            for (UInt32 i = 0; i < inputCalibration.numberOfCoefficients; ++i)
            {
                tmpWorkSetPoint = new WorkSetPoint();
                tmpWorkSetPoint.X = inputCalibration.wavelengths[i];
                tmpWorkSetPoint.Y = inputCalibration.coefficients[i];
                tmpWorkSetPoint.isFixed = false;
                tmpWorkSetPoint.originalIdx = (int)i;
                tmpWorkSetPoint.originalX = inputCalibration.wavelengths[i];
                tmpWorkSetPoint.originalY = inputCalibration.coefficients[i];
                m_data.Add(tmpWorkSetPoint);
            }
            // The offset is copied only when it is positive; otherwise the field keeps its default
            // of 0.
            UInt32 powerOffset = inputCalibration.powerOffset;
            if (powerOffset > 0)
            {
                this.powerOffset = powerOffset;
            }
            UpdateInterpolation();
        }

        public WorkSet()
        {
            m_data = new List<WorkSetPoint>(0);
        }

        public int PointNum
        {
            get { return m_data.Count; }
        }

        /// <summary>
        /// Relies on m_data being sorted by X, so the first point has the smallest X; XMax reads
        /// the last point in the same way. Both return 0 for an empty set.
        /// </summary>
        public float XMin
        {
            get
            {
                if (0 == m_data.Count)
                    return 0;
                else
                    return (float)m_data[0].X;
            }
        }

        public float XMax
        {
            get
            {
                if (0 == m_data.Count)
                    return 0;
                return (float)m_data[m_data.Count-1].X;
            }
        }

        /// <summary>
        /// Returns null for an index past the end instead of throwing. A negative index still
        /// reaches List and throws ArgumentOutOfRangeException.
        /// </summary>
        public WorkSetPoint this[int idx]
        {
            get
            {
                if (idx >= m_data.Count)
                    return null;
                return m_data[idx];
            }
        }

        /// <summary>
        /// Compares references, so it finds the exact instance and not a point with equal
        /// coordinates.
        /// </summary>
        public int IndexOf (WorkSetPoint queryPoint)
        {
            for (int i=0;i<m_data.Count;++i)
            {
                if (queryPoint==m_data[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Inserts before the first point whose X is not less than the new one, which keeps m_data
        /// sorted. For example, with X values 400 and 500, adding 450 counts past 400 and inserts
        /// at index 1; a point with an equal X goes before the existing one. The spline is not
        /// rebuilt here, so UpdateInterpolation must be called afterwards.
        /// </summary>
        public void Add(WorkSetPoint newPoint)
        {
            int idx = 0;
            //locate where in the sorted list we should insert the new point
            foreach (WorkSetPoint curPoint in m_data)
            {
                if (curPoint.X < newPoint.X)
                {
                    idx += 1;
                }
                else
                {
                    // Returning right after the insert is required because m_data is being
                    // enumerated by the foreach.
                    m_data.Insert(idx, newPoint);
                    return;
                }
            }
            //Add the point in the end
            m_data.Add(newPoint);
        }

        /// <summary>
        /// Removes by reference and does nothing if the point is absent. Like Add, it leaves the
        /// spline unchanged until UpdateInterpolation runs.
        /// </summary>
        public void Remove(WorkSetPoint point)
        {
            m_data.Remove(point);
        }

        /// <summary>
        /// Copies the points in list order into the BasisPoints of a new CubicHermiteSpline that
        /// replaces the previous one, then calls UpdateDerivative.
        /// </summary>
        public void UpdateInterpolation()
        {
            //Make a list of basis points and put them to the interpolation
            BasisPoint[] pts = new BasisPoint[this.PointNum];
            int i = 0;
            foreach (WorkSetPoint point in m_data)
            {
                pts[i] = new BasisPoint(point.X, point.Y);
                ++i;
            }
            CubicHermiteSpline inter=new CubicHermiteSpline();
            m_interpolation=inter;
            inter.BasisPoints=pts;

            UpdateDerivative();
        }

        public void ResetWorkSetToOriginal()
        {
            //20141110 Deleting the added points on the reset
            int numDeleted=0;
            int count = this.m_data.Count;

            // Loops over the starting count, while j subtracts the number of points already
            // removed. After each RemoveAt the following point shifts down one slot, and j still
            // lands on it. For example, with [orig0, added, orig1], i=1 removes the added point
            // and i=2 reads j=1, which is orig1.
            for (int i = 0; i < count; i += 1)
            {
                int j = i-numDeleted;
                WorkSetPoint pt = m_data[j];
                if (pt.originalIdx >= 0)
                {
                    pt.X = pt.originalX;
                    pt.Y = pt.originalY;
                }
                else
                {
                    m_data.RemoveAt(j);
                    numDeleted+=1;
                }
            }
            // Moves may have reordered the points, so sorting by originalIdx returns the remaining
            // original points to their loaded order before the spline is rebuilt.
            m_data.Sort((a, b) => a.originalIdx.CompareTo(b.originalIdx));
            UpdateInterpolation();
        }

        /// <summary>Checks if the point has moved to a wrong position. 
        /// If it has, changes its index in the point list and updates the active index</summary>
        /// <param name="index">Index of the point. Index of 0 is meaningful.</param>
        public int Reorders(int index)
        {
            // Called after the point at index has changed its X. The checks below decide whether
            // it now lies outside its neighbours, with -1 marking a missing neighbour at either
            // end of the list.
            double thisX = this.m_data[index].X;
            double prevX;
            double nextX;
            if (index > 0)
            {
                prevX = this.m_data[index - 1].X;
            }
            else
            {
                prevX = -1;
            }
            if (index < this.PointNum - 1)
            {
                nextX = this.m_data[index + 1].X;
            }
            else
            {
                nextX = -1;
            }
            bool needReorder;
            if ((index > 0) && (index < this.PointNum - 1))
            {
                needReorder = thisX < prevX || thisX > nextX;
            }
            else if (index == 0)
            {
                needReorder = thisX > nextX;
            }
            else if (index == this.PointNum - 1)
            {
                needReorder = thisX < prevX;
            }
            else
            {
                throw (new EntryPointNotFoundException("Out of limits index."));
            }

            int newIndex = index;

            if (needReorder)
            {
                // Moves the candidate slot one step left or right until the moved X is neither
                // below its left neighbour nor above its right one. The point stays in the list
                // during the walk, so the slot found is where it belongs once it is removed. For
                // example, with X values 400,500,600,700 and index 1 moved to 650, the walk stops
                // at 2, and remove plus insert at 2 gives 400,600,650,700.
                while (true)
                {
                    if (newIndex > 0)
                    {
                        prevX = this.m_data[newIndex - 1].X;
                    }
                    else
                    {
                        prevX = -1;
                    }
                    if (newIndex < this.PointNum - 1)
                    {
                        nextX = this.m_data[newIndex + 1].X;
                    }
                    else
                    {
                        nextX = -1;
                    }

                    if (thisX < prevX && prevX != -1)
                    {
                        --newIndex;
                    }
                    else if (thisX > nextX && nextX != -1)
                    {
                        ++newIndex;
                    }
                    else
                    {
                        break;
                    }
                }
                WorkSetPoint temp = this.m_data[index];
                this.m_data.RemoveAt(index);
                this.m_data.Insert(newIndex, temp);
                // The spline is rebuilt only when the order changed. The returned index lets the
                // caller keep tracking the moved point.
                this.UpdateInterpolation();
            }
            return newIndex;
        }

        public double HighestCoefficient()
        {
            // Starts from 0, so an empty set, or one with only negative coefficients, yields 0.
            double result = 0;
            for (int i = 0; i < this.m_data.Count; ++i)
            {
                result = Math.Max(result, this.m_data[i].Y);
            }
            return result;
        }

        public double LowestCoefficient()
        {
            // Returns Double.MaxValue for an empty set.
            double result = Double.MaxValue;
            for (int i = 0; i < this.m_data.Count; ++i)
            {
                result = Math.Min(result, this.m_data[i].Y);
            }
            return result;
        }

        /// <summary> Converts the work set points into a Calibration.</summary>
        public Calibration ConvertToCalibration()
        {
            // channelId and opticalDensity are not set here and stay 0.
            Calibration cal = new Calibration();
            int length = this.m_data.Count;
            cal.numberOfCoefficients = (UInt16)length;
            cal.wavelengths = new float[length];
            cal.coefficients = new float[length];
            cal.powerOffset = powerOffset;

            for (int i = 0; i < length; ++i)
            {
                cal.wavelengths[i] = (float)this.m_data[i].X;
                cal.coefficients[i] = (float)this.m_data[i].Y;
            }
            return cal;
        }

        /// <summary>
        /// Produces the two-row layout that the Calibration(float[][], int) constructor reads, with
        /// wavelengths in row 0 and coefficients in row 1, both narrowed from double to float.
        /// </summary>
        public float[][] ConverToArray()
        {
            int sizeTotal = this.m_data.Count;
            float[] wl = new float[sizeTotal];
            float[] coef = new float[sizeTotal];

            int i = 0;
            foreach (WorkSetPoint point in this.m_data)
            {
                wl[i] = (float)point.X;
                coef[i] = (float)point.Y;
                ++i;
            }
            float[][] calibration = new float[2][];
            calibration[0] = new float[1];
            calibration[1] = new float[1];
            calibration[0] = wl;
            calibration[1] = coef;
            return calibration;
        }
    }
    /// <summary>
    /// Pairs a Calibration with an attenuated WorkSet and has no behaviour of its own.
    /// </summary>
    class OneCalibrationAndWorkset
    {
        public Calibration calibrationCoefficients;
        public WorkSet worksetAtten;
    }
}
