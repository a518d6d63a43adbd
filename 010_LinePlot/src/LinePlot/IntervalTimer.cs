namespace LinePlot {
    internal class IntervalTimer {
        private long m_current;
        private long m_last;
        private double m_timerFrequency;

        public IntervalTimer() {
            m_timerFrequency = System.Diagnostics.Stopwatch.Frequency;
        }

        /// <summary>
        /// Records the time of an event; the last two records give the rate.
        /// </summary>
        public void Tick() {
            m_last = m_current;
            m_current = System.Diagnostics.Stopwatch.GetTimestamp();
        }

        public double GetFrequency() {
            // Timer frequency divided by ticks between the last two readings gives events per
            // second; equal readings divide by zero.
            return (this.m_timerFrequency / ((double)(this.m_current - this.m_last)));
        }
    }
}
