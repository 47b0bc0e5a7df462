/*
 * Describes a point light: a position, a color that defaults to white, and a name, each exposed as
 * an editable property.
 */
using System;

namespace LanbeDex.BraleLor.Raytracer
{
	#region Light
	/// <summary>
	/// Light source
	/// </summary>
	[System.Serializable()]
	public class Light : ICloneable
	{
		#region Data members
		protected Vector3f		m_position;
		/// <summary>
		/// White by default, so when the tracer multiplies by this color, lit surfaces keep their
		/// own diffuse color.
		/// </summary>
		protected Color4f		m_color = new Color4f(1,1,1);
		protected string		m_name = "";
		#endregion

		#region Properties

		[Editable]
		public Color4f Color
		{
			get
			{
				return this.m_color;
			}
			set
			{
				this.m_color = value;
			}
		}

		[Editable]
		public string Name 
		{ 
			get 
			{ 
				return this.m_name; 
			} 
			set 
			{ 
				this.m_name = value; 
			} 
		}
	
		[Editable]
		public Vector3f Position
		{
			get
			{
				return this.m_position;
			}
			set
			{
				this.m_position = value;
			}
		}
		#endregion

		#region Constructors
		public Light()
		{
			m_position = new Vector3f(0,0,0);
		}

		public Light(Vector3f Position)
		{
			// Only the position is set; the color and the name keep their defaults.
			this.m_position = Position;
		}
		#endregion
	
		#region ICloneable Members

		public object Clone()
		{
			Light	Light	= new Light();
			Light.m_color		= this.m_color;
			// The position is cloned, so moving the copy leaves this light where it was.
			Light.m_position	= (Vector3f)this.m_position.Clone();

			return Light;
		}

		#endregion
	}
	#endregion

}
