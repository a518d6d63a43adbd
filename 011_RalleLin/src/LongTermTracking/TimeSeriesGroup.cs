/*
 * Bundles a fixed number of time series that receive their samples together, with one timestamp
 * series shared by all of them. AddTimeSeries fills the slots until the group is full. Each Append
 * then passes one value to every series in slot order and records the timestamp once, so the
 * series and the timestamps grow by one row per call. TimeOffset and TimeStamp read from the
 * shared timestamps.
 */
namespace RalleLin.LongTermTracking
{
    using System;

    public class TimeSeriesGroup
    {
        TimeStampSeries _time;
        ITimeSeries[] _data;

        public TimeSeriesGroup(int groupSize)
        {
            // Slots start null and are filled in order by AddTimeSeries.
            _data = new ITimeSeries[groupSize];
            _time = new TimeStampSeries();
        }

        public void Clear()
        {
            _time.Clear();
            foreach (ITimeSeries series in _data)
                if (series != null)
                    series.Clear();
        }

        public void AddTimeSeries(ITimeSeries newSeries)
        {
            // Takes the first empty slot; once all groupSize slots are filled, further calls
            // throw.
            for (int i = 0; i < _data.Length; ++i)
            {
                if (_data[i] == null)
                {
                    _data[i] = newSeries;
                    return;
                }
            }
            throw new InvalidOperationException(String.Format("{0:S} is already filled with {1:D} members.", GetType().Name, _data.Length));
        }

        public void Append(System.Object[] values, System.DateTime TimeStamp, double excitationWavelength)
        {
            // values needs exactly one entry per slot, and values[i] goes to slot i; every slot
            // must be filled before Append is called.
            if (values.Length != _data.Length)
            {
                throw new ArgumentException("Number of parameters pass to TimeSeriesGroup.Append does not match size of group. ", "values");
            }
            int i = 0;
            foreach (ITimeSeries series in _data)
                series.Append(values[i++], excitationWavelength);
            _time.Append(TimeStamp);
        }

        public ITimeSeries[] GetTimeSeriesData()
        {
            return _data;
        }

        /// <param name="seriesDataPoint">Line number of time series</param>
        public virtual double TimeOffset(uint seriesDataPoint)
        {
            // Follows TimeStampSeries: 0 for row 0 or an empty group, and the last row's offset
            // for any index past the end.
            return _time.SecondsSinceStart(seriesDataPoint);
        }

        public virtual System.DateTime TimeStamp(uint seriesDataPoint)
        {
            return _time.TimeStamp(seriesDataPoint);
        }
    }
}
