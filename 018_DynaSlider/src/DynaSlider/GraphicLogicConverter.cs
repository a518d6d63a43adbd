namespace DynaSlider
{
	/// <summary>
	/// Maps slider values to pixel positions along the track and back; ScreenBegin and ScreenEnd
	/// bound the track and the allowed values bound the range.
	/// </summary>
	public abstract class GraphicLogicConverter
	{
		public abstract uint GetScreenPosition(double value);
		public abstract double GetValue(uint thumbPosition);
		double minAllowedValue;
		double maxAllowedValue;
		int screenBegin;// The begining inset of the screen
		int screenEnd; // The end inset of the screen
		/// <summary>
		/// Kept alongside the user setting; ProgressiveConverter only reads it for its debug
		/// output.
		/// </summary>
		double zoomFactor; // For zooming the scrollbar, 2 equals to 2x 
		/// <summary>
		/// ProgressiveConverter raises anything below 1 to 1 before using it.
		/// </summary>
		double zoomFactorByUser; // For zooming the scrollbar, It is set by user indicates the number of iterations to zoom. e.g. 2 means two iterations of zoom
		public double MinAllowedValue
		{
			get
			{
				return minAllowedValue;
			}
			set
			{
				minAllowedValue = value;
			}
		}
		public double MaxAllowedValue
		{
			get
			{
				return maxAllowedValue;
			}
			set
			{
				maxAllowedValue = value;
			}
		}

		public int ScreenBegin
		{
			get
			{
				return screenBegin;
			}
			set
			{
				screenBegin = value;
			}
		}
		public int ScreenEnd
		{
			get
			{
				return screenEnd;
			}
			set
			{
				screenEnd = value;
			}
		}
		public double ZoomFactor
		{
			get
			{
				return zoomFactor;
			}
			set
			{
				zoomFactor = value;
			}
		}
		public double ZoomFactorByUser
		{
			get
			{
				return zoomFactorByUser;
			}
			set
			{
				zoomFactorByUser = value;
			}
		}
	}
}
