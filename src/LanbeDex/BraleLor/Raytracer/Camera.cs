/*
 * Holds a camera position, a LookAt vector and a normalized view direction in m_view, which only
 * the constructors fill in. The tracer reads only Position, as the start of every primary ray.
 */
using System;

namespace LanbeDex.BraleLor.Raytracer
{
	#region Camera
	/// <summary>
	/// Camera class
	/// </summary>
	[System.Serializable()]
	public class Camera
	{
		#region Data members

		protected Vector3f	m_position;
		protected Vector3f	m_view;
		protected Vector3f	m_lookat;

		#endregion

		#region Properties
		[Editable]
		public Vector3f Position
		{
			get
			{
				return m_position;
			}
			set
			{
				m_position = value;
			}
		}
	
		[Editable]
		public Vector3f LookAt
		{
			get
			{
				return m_lookat;
			}
			set
			{
				m_lookat = value;
			}
		}
	
		#endregion

		#region Construction

		public Camera()
		{
		}

		public Camera(Vector3f Position)
		{
			this.Position = Position;

			// With no target given, the camera is aimed toward the origin.
			LookAt = m_view = new Vector3f(0, 0, 0);
			m_view -= m_position;

			m_view.Normalize();
		}
		
		public Camera(Vector3f Position, Vector3f LookAt)
		{
			this.Position = Position;

			this.LookAt = m_view = LookAt - Position;
			m_view.Normalize();
		}
		#endregion

	}
	#endregion

}
