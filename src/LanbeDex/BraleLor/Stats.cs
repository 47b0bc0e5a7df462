/*
 * Keeps render counters and timings in static fields that any code can read and write. Set
 * StartTime before FinishTime, because the FinishTime setter computes ElapsedTime from the stored
 * start.
 */
using System;

namespace LanbeDex.BraleLor
{
	#region Stats

	/// <summary>
	/// Summary description for Stats. Static information about
	/// status as raytracer works.
	/// </summary>
	public struct Stats
	{
		public static int		NumberOfRaysTraced;
		public static int		NumberOfLinesTraced;
		public static int		NumberOfPixels;
		public static int		TotalLines;

		private static System.DateTime 	m_startTime;
		private static System.DateTime 	m_endTime;
		private static System.TimeSpan 	m_elapsedTime;
		
		
		public static System.DateTime 	StartTime 
		{ 
			get 
			{ 
				return m_startTime; 
			} 

			set 
			{ 
				m_startTime = value; 
			} 
		}

		public static System.DateTime 	FinishTime
		{ 
			get 
			{ 
				return m_endTime; 
			} 

			set 
			{ 
				m_endTime = value;
				m_elapsedTime	= m_endTime - m_startTime;
			} 
		}

		public static System.TimeSpan ElapsedTime
		{ 
			get 
			{ 
				return m_elapsedTime; 
			} 
		}

		public static float RaysPerSecond
		{
			get
			{
				// An elapsed time of zero gives Infinity or NaN here rather than an exception.
				return NumberOfRaysTraced / (float)ElapsedTime.TotalSeconds;
			}
		}

		/// <summary>
		/// NumberOfPixels and the stored times are left as they were.
		/// </summary>
		public static void Reset()
		{
			NumberOfRaysTraced = 0;
			NumberOfLinesTraced = 0;
			TotalLines = 0;
		}
	}
	#endregion

}
