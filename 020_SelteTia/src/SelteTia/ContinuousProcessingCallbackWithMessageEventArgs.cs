/*
 * Adds a user-facing text message and an integer copy of the status to the base callback event
 * data. The status also goes to the base constructor, so it sits both in Status and inside
 * CallbackMessage.
 */
namespace SelteTia
{
	public class ContinuousProcessingCallbackWithMessageEventArgs : ContinuousProcessingCallbackEventArgs
	{

		private string m_message;

		private int m_status;

		public ContinuousProcessingCallbackWithMessageEventArgs()
		{
		}



		public ContinuousProcessingCallbackWithMessageEventArgs(ushort indexOfSpectrometer, ushort channelIndex, uint updateFlag, ushort typeOfStatus, uint status, string messageForUser) : base(indexOfSpectrometer, channelIndex, updateFlag, status, typeOfStatus)
		{
			Message = messageForUser;
			// The uint status is cast to int, so values above int.MaxValue come out negative in
			// Status.
			Status = (int)status;
		}

		public string Message
		{
			get
			{
				return m_message;
			}
			set
			{
				m_message = value;
			}
		}

		public int Status
		{
			get
			{
				return m_status;
			}
			set
			{
				m_status = value;
			}
		}
	}

}
