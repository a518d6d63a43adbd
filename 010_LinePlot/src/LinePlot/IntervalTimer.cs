namespace LinePlot {
    internal class IntervalTimer {
        private long m_current;
        private long m_last;
        private double m_timerFrequency;

        public double GetFrequency() {
            // Timer frequency divided by ticks between the last two readings gives events per
            // second; equal readings divide by zero.
            return (this.m_timerFrequency / ((double)(this.m_current - this.m_last)));
        }
    }
}
