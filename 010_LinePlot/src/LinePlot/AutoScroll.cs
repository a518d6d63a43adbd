namespace LinePlot
{
	using System;
	using System.Runtime.InteropServices;

	// helper class to keep the auto-scroll functions independent of the
	// plot class so that this can be moved under a common interface if
	// we decide to add a "FnAutoScroll" property to all of the plot class.
	public class AutoScroll
	{
		// drag distance is in device pixels
		protected int m_direction;
		protected int m_iMoveAve;

		protected DateTime m_moveTime;

		// Limit: ... condition to auto-scroll start
		// Limit: ... condition to end autoscroll
		protected float m_ScrollLimit_minDiffTime_sec;
		protected int m_ScrollLimit_minDragDistance;

		public AutoScroll()
		{
			this.m_direction = 0;
			this.m_ScrollLimit_minDiffTime_sec = 0.2f;
			this.m_ScrollLimit_minDragDistance = 8; // device pixels
		}

		public void SetXScale(double xScale)
		{
			this.m_direction = (short)Math.Round(m_iMoveAve / xScale);
		}
		public int ScrollIncrement()
		{
			return this.m_direction;
		}
		
		public void OnDragGraph(int distanceDragged_X)
		{
			DateTime thisMoveTime = DateTime.Now;
			this.m_moveTime = thisMoveTime;
			// A running average that weights the new drag by one quarter, e.g. an average of 8
			// followed by a drag of 20 gives 11 with integer division.
			m_iMoveAve = (m_iMoveAve * 3 + distanceDragged_X) / 4;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool DoStartScroll(int draggedDistance_X)
		{
			DateTime thisMoveTime = DateTime.Now;
			TimeSpan elapsedTime = thisMoveTime.Subtract(this.m_moveTime);

			// Scrolling starts only if the last drag event was under 0.2 seconds ago and both the
			// averaged and current drags exceed 8 pixels.
			return this.IsMovementLargeEnoughToScroll(draggedDistance_X) &&
				elapsedTime.TotalSeconds < m_ScrollLimit_minDiffTime_sec;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool IsMovementLargeEnoughToScroll(int draggedDistance_X)
		{
			int minDragDistance = this.m_ScrollLimit_minDragDistance;
			return Math.Abs(m_iMoveAve) > minDragDistance && Math.Abs(draggedDistance_X) > m_ScrollLimit_minDragDistance;
		}
	}
}
