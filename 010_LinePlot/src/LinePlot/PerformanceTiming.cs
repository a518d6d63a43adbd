/*
 * Measures elapsed time between Start and Stop with the Stopwatch high-resolution counter.
 */
namespace LinePlot {
    public class PerformanceTiming {
        private long m_start;
        private long m_stop;
        private double frequency_Inv;

        public PerformanceTiming() {
            // Milliseconds per tick of the high-resolution counter.
            this.frequency_Inv = 1000.0 / System.Diagnostics.Stopwatch.Frequency;
        }

        public void Start() {
            this.m_start = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        public void Stop() {
            this.m_stop = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Call Start then Stop first. For example, 3,000,000 ticks at 10 MHz gives 300 ms.
        /// </summary>
        public double GetElapsedMilliseconds() {
            return ((this.m_stop - this.m_start) * this.frequency_Inv);
        }
    }

}
