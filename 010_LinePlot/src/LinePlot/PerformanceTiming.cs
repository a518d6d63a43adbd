namespace LinePlot {
    public class PerformanceTiming {
        private long m_start;
        private long m_stop;
        private double frequency_Inv;

        public double GetElapsedMilliseconds() {
            // Ticks between start and stop times the inverse frequency; the result is in
            // milliseconds only if frequency_Inv holds milliseconds per tick.
            return ((this.m_stop - this.m_start) * this.frequency_Inv);
        }
    }

}
