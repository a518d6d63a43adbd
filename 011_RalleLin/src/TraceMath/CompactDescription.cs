using System;
using System.Linq;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// Represents a compact description of a ITraceMath.
	/// 
	/// In chart this is what's displayed in the upper left corner of the graph.
	/// </summary>
	internal class CompactDescription
	{
        /// <param name="rawDescription">the string that contains information of sampling channel of the Kernel.</param>
        /// <param name="serial">a string to identify the Kernel, it is the serial number of the OSA</param>
        /// <param name="channelIdentifier">Index of a sampling channel of the OSA.</param>
        /// <param name="wavelengthLimit">the limit range of wavelength</param>
        /// <param name="averageNo">the number of the averages</param>
        /// <returns> Constructor of CompactDescription class, can be used to create new CompactDescription object.</returns>
		public CompactDescription(string rawDescription, string serial, string channelIdentifier, string wavelengthLimit, int averageNo)
		{
			// A "[" marks the stitched or averaged form, whose split pieces are read at other
			// positions than the plain form.
			if (rawDescription.Contains("["))
			{
				// eg. "Update mode: running from trace 1 (2/5) avgs"
				string[] parts = rawDescription.Split (new char[] {':', ' ', '(', ')', '[', ']', ','});

				// Consecutive separators produce empty entries in the split, so the fixed indices
				// below rely on this exact separator set and message layout; a shorter message
				// throws IndexOutOfRangeException.
				Mode = parts[UpdateMode];
				int avgs;
				// A piece that is not a number gives 0 averages instead of an exception.
				if(int.TryParse(parts[NoAvgStitched], out avgs))
					AverageNo = avgs;
				else
					AverageNo = 0;
				TraceFrom = parts[TraceFromNo];
			}
			else
			{
				// eg. "Update mode: Polling"
				string[] parts = rawDescription.Split(new char[]{':', ' ', '(', ')'});

				Mode = parts[UpdateMode];
			}
			Serial = serial;
			ChannelIdentifier = channelIdentifier;
			WavelengthLimit = wavelengthLimit;
			// Always overwrites the average count parsed above with the averageNo argument.
			AverageNo = averageNo;
		}

        /// <param name="serial">a string to identify the Kernel, it is the serial number of the OSA</param>
        /// <param name="channelIdentifier">Index of a sampling channel of the OSA.</param>
        /// <param name="wavelengthLimit">the limit range of wavelength</param>
        /// <param name="averageNo">the number of the averages</param>
        /// <returns> Constructor of CompactDescription class, can be used to create new CompactDescription object.</returns>
		public CompactDescription(string serial, string channelIdentifier, string wavelengthLimit, int averageNo)
		{
			Serial = serial;
			ChannelIdentifier = channelIdentifier;
			WavelengthLimit = wavelengthLimit;
			AverageNo = averageNo;
		}

        /// <returns> True if every information about sampling channel of the Kernel: Serial of the OSA, Index of a sampling channel and How many averages - is null, otherwise false.</returns>
		public bool IsEmpty()
		{
			// TraceFrom is not checked, so an object with only TraceFrom set still counts as
			// empty.
			return Serial == null && ChannelIdentifier == null && WavelengthLimit == null && Mode == null && AverageNo == 0;
		}

		/// <summary>
		/// Gets / Sets the serial of the OSA
		/// </summary>
		public string Serial { get; set; }
		/// <summary>
		/// Gets / Sets the sampling channel index
		/// </summary>
		public string ChannelIdentifier { get; set; }
		/// <summary>
		/// Gets / Sets the range of the wavelength limit.
		/// </summary>
		public string WavelengthLimit { get; set; }
		/// <summary>
		/// Gets / Sets how many averages were made
		/// </summary>
		public int AverageNo { get; set; }
		/// <summary>
		/// Gets / Sets how the channel should be updated
		/// </summary>
		public string Mode { get; set; }
		/// <summary>
		/// Gets / Sets where the update was started from.
		/// </summary>
		public string TraceFrom { get; set; }

		/// <summary>
		/// Indices into the split description pieces; the separators and the message layout decide
		/// which piece each index reaches.
		/// </summary>
		private const ushort UpdateMode = 0;
        private const ushort Dev = 1;
        private const ushort ChId = 2;
        private const ushort Wavelength = 3;
        private const ushort NoAvg = 5;
		/// <summary>
		/// Number if averages made
		/// </summary>
		private const ushort NoAvgStitched = 3;

		/// <summary>
		/// The trace where the scan was started from. This is only for the stitched case.
		/// </summary>
		private const ushort TraceFromNo = 1;

		/// <summary>
		/// Number ot traces averaged.
		/// </summary>
		private const ushort TraceToAvg = 3;
	}
}
