using System;

namespace LanbeDex.BraleLor
{
	/// <summary>
	/// Summary description for BadlyFormedObjectException.
	/// </summary>
	public class BadlyFormedObjectException : System.Exception
	{
		// Data
		private		string		m_name = null;

		// Properties
		public string ObjectName
		{
			get
			{
				return m_name;
			}
		}
		
		public BadlyFormedObjectException(string Name, string Message) : base(Message)
		{
			m_name = Name;
		}
	}
}
