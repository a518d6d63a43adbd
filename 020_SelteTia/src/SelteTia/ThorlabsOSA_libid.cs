/*
 * Defines the plain result types that analysis and device calls return, most deriving from
 * OperationResult and taking the native return code in their constructor. Peak, valley and OSNR
 * results are per-item records gathered into arrays on their track or analysis result, while ORR
 * results hold levels, line segments and points. LibraryTrace forwards trace-buffer work to native
 * calls and turns each return code into an OperationResult, treating zero as success when it
 * chains steps.
 */
namespace SelteTia
{
   public class OSADeviceStatistics
    {
        /// <summary>
        /// Sets every counter and total to zero, so a new instance starts a fresh tally.
        /// </summary>
        public OSADeviceStatistics()
        {
            totalTimeoutNum = 0;
            consecutiveTimeoutNum = 0;
            totalInterferogramsAcquired = 0;
            totalInterferogramAcquisitionTime_s = 0;
            totalDataAcquired_MBytes = 0;
        }

        public uint totalTimeoutNum;

        public uint consecutiveTimeoutNum;

        public uint totalInterferogramsAcquired;

        public double totalInterferogramAcquisitionTime_s;

        public double totalDataAcquired_MBytes;
    }
}

namespace SelteTia
{
   /// <summary>
   /// Adds the colour figures as public fields to the base result; each is zero until the analysis
   /// fills it.
   /// </summary>
   public class ColorAnalysisResult : OperationResult
   {
      public double x;

      public double y;

      public double z;

      public double mainWavelength;

      public double colorPurity;

      public double correlatedColorTemperature;

      public ColorAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
   public class PowerAnalysisResult : OperationResult
   {
      /// <summary>
      /// A plain int code with no mapping to a unit here.
      /// </summary>
      public double powerValue;

      public int powerUnit;

      public bool isResolutionLimited;

      public PowerAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
   public class OSNRPeakAnalysisResult
   {
      public double Noise;

      public double Power;

      public double OSNR;

      public double NoisePositionLeft;

      public double NoisePositionRight;

      public double NoiseLevelLeft;

      public double NoiseLevelRight;

      public OSNRPeakAnalysisResult()
      {
      }
   }
}

namespace SelteTia
{
   public class OSNRAnalysisResult : OperationResult
   {
      /// <summary>
      /// The constructor does not allocate this array, so it stays null until a caller assigns it.
      /// </summary>
      public OSNRPeakAnalysisResult[] data;

      public OSNRAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
   public class orr_line
   {
      public double start;

      public double stop;

      public double intensity;

      public orr_line()
      {
      }
   }
}

namespace SelteTia
{
   public class orr_point
   {
      public double x;

      public double y;

      public orr_point()
      {
      }
   }
}

namespace SelteTia
{
   public class ORRAnalysisResult : OperationResult
   {
       public float[] Levels
       {
           get
           {
               return this.m_levels;
           }
           set
           {
               this.m_levels = value;
           }
       }
       public orr_line[] Plotlines
       {
           get
           {
               return this.m_plotlines;
           }
           set
           {
               this.m_plotlines = value;
           }
       }
       public orr_point[] Plotpoints
       {
           get
           {
               return this.m_plotpoints;
           }
           set
           {
               this.m_plotpoints = value;
           }
       }


        /// <summary>
        /// Starts the three backing arrays empty rather than null, so Levels, Plotlines and
        /// Plotpoints can be enumerated at once; the public data field is not set and stays null.
        /// </summary>
        public ORRAnalysisResult(int returnCode) : base(returnCode)
        {
            this.m_levels = new float[0];
            this.m_plotlines = new orr_line[0];
            this.m_plotpoints = new orr_point[0];
        }

        public ORRAnalysisResult[] data;

        private float[] m_levels;
        private orr_line[] m_plotlines;
        private orr_point[] m_plotpoints;
    }
}

namespace SelteTia
{
   public class PeakAnalysisResult
   {
      public double centroidPosition;

      public double peakPosition;

      public double centroidLevel;

      public double peakLevel;

      public double baselineLevel;

      public double Width;

      public double LeftPt;

      public double RightPt;

      public double FWHM;

      public double LeftPt_3dB;

      public double RightPt_3dB;

      public PeakAnalysisResult()
      {
      }
   }
}

namespace SelteTia
{
   public class PeakTrackAnalysisResult : OperationResult
   {
      /// <summary>
      /// No code here ties this to data.Length, so the two can differ unless whoever fills the
      /// result keeps them in step.
      /// </summary>
      public int Number;

      public double Resolution;

      public PeakAnalysisResult[] data;

      public PeakTrackAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
   public class ValleyAnalysisResult
   {
      public double minimumLocation;

      public double minimumLevel;

      public double centroidLocation;

      public double centroidLevel;

      public double baselineLevel;

      public double leftBaselinePoint;

      public double rightBaselinePoint;

      public double leftBaselineLevel;

      public double rightBaselineLevel;

      public double Width;

      public double depth;

      public double depth_dB;

      public double halfWidth;

      public double LeftPt;

      public double RightPt;

      public double LeftPt_3dB;

      public double RightPt_3dB;

      public ValleyAnalysisResult()
      {
      }
   }
}

namespace SelteTia
{
   public class ValleyTrackAnalysisResult : OperationResult
   {
      public int Number;

      public ValleyAnalysisResult[] data;

      public ValleyTrackAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
   public class WavelengthMeterAnalysisResult : OperationResult
   {
      public double wavenumber;

      public double waveNumberError;

      public int numberOfCyclesInInterferogram;

      public uint indexOfTrace;

      public WavelengthMeterAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
   public class CoherenceLengthAnalysisResult : OperationResult
   {
      public double coherenceLength;

      public double coherenceLengthError;

      public CoherenceLengthAnalysisResult(int returnCode) : base(returnCode)
      {
      }
   }
}

namespace SelteTia
{
    public partial class LibraryAnalysis : IAnalysisInterface
    {
    }
}

namespace SelteTia
{
   public static partial class LibraryTrace
    {
        public static uint NumberOfTraceBuffers()
        {
            return 64;
        }

        /// <summary>
        /// Allocates trace buffer index in up to three native steps and stops at the first nonzero
        /// code: allocate with length and the optional X array, resize to add the phase array when
        /// addPhiArray is set, then size the log data when logSize is above zero. The code returned
        /// is that of the last step run, e.g. allocate gives 0, addPhiArray is false and logSize is
        /// 0, so 0 is returned.
        /// </summary>
        public static OperationResult AllocateTrace(uint index, uint length, bool addXArray, bool addPhiArray, uint logSize)
        {
            int returnCode = Module1.FTS_Trace_Allocate(index, length, addXArray);
            if (returnCode != 0)
            {
                return new OperationResult(returnCode);
            }
            if (addPhiArray)
            {
                // Runs only after a successful allocation, passing the same length and addXArray
                // again alongside addPhiArray.
                returnCode = Module1.FTS_Trace_Resize(index, length, addXArray, addPhiArray);
                if (returnCode != 0)
                {
                    return new OperationResult(returnCode);
                }
            }
            if (logSize > 0U)
            {
                // No check follows; this code becomes the result as it stands.
                returnCode = Module1.FTS_Trace_ResizeLogData(index, logSize);
            }
            return new OperationResult(returnCode);
        }
        /// <summary>
        /// Single-step form: allocation only, with no phase array and no log data.
        /// </summary>
        public static OperationResult AllocateTrace(uint index, uint length, bool addXArray)
        {
            return new OperationResult(Module1.FTS_Trace_Allocate(index, length, addXArray));
        }

        public static void Clear(uint index)
        {
            Module1.FTS_Trace_Clear(index);
        }

        /// <summary>
        /// Builds a new TraceSpectrumStruct from the index alone; no native call is made here.
        /// </summary>
        public static TraceSpectrumStruct GetTrace(uint index)
        {
            return new TraceSpectrumStruct(index);
        }

        /// <summary>
        /// Argument order matters: the destination's contents go first and the source's second, as
        /// the native call receives them.
        /// </summary>
        public static unsafe OperationResult CopySpectrumProperties(SpectrumStruct destination, SpectrumStruct source)
        {
            return new OperationResult(Module1.FTS_CopySpectrumProperties(destination.Contents(), source.Contents()));
        }
    }
}
