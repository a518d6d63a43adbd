/*
 * Event data that turns a callback's raw spectrometer index, channel index, update flags, status
 * and status type into one OSACallbackMessage, built once by the parameterised constructor and
 * exposed read-only.
 */
using System;

namespace SelteTia
{
	public class ContinuousProcessingCallbackEventArgs : EventArgs
	{

		private OSACallbackMessage callbackMessage;

		public ContinuousProcessingCallbackEventArgs()
		{
		}



		public ContinuousProcessingCallbackEventArgs(ushort indexOfSpectrometer, ushort channelIndex, uint updateFlag, uint status, ushort typeOfStatus)
		{
			// The parameterless constructor leaves callbackMessage null, so CallbackMessage
			// returns null for instances made that way.
			callbackMessage = new OSACallbackMessage(new LibDeviceInterface((uint)indexOfSpectrometer), (uint)channelIndex, (UpdateFlags)updateFlag, (uint)status, (CallbackMessageStatusType)typeOfStatus);
		}

		public virtual OSACallbackMessage CallbackMessage
		{
			get
			{
				return callbackMessage;
			}
		}
	}

}
