using System;
using System.Drawing;

using LanbeDex.BraleLor.Raytracer;

namespace LanbeDex.BraleLor.Primitives
{
	#region Sphere
	/// <summary>
	/// Summary description for Sphere.
	/// </summary>
	[System.Serializable]
	public class Sphere : Shape, ICloneable
	{
		#region Data Members

		/// <summary>
		/// The radius of the sphere.
		/// Radius must always be nonnegative!
		/// </summary>
		protected float	m_radius			= 1.0f;
		/// <summary>
		/// Cached square of the radius used by the hit tests. It is only refreshed in
		/// DoPreRenderCalculations, so it can lag behind Radius until that runs.
		/// </summary>
		protected float m_radiusSquared		= 1.0f;


		#endregion

		#region Properties

		[System.ComponentModel.Category("Sphere")]
		[System.ComponentModel.Description("Radius of sphere")]
		[Editable]
		public float Radius
		{
			get
			{
				return m_radius;
			}
			// Negative values are clamped to zero here, so a sphere built through this setter
			// never reaches the negative-radius check at render time.
			set
			{
				m_radius = value;
				if (m_radius < 0)
				{
					m_radius = 0;
				}
			}
		}

		#endregion

		#region Constructors

		public Sphere()
		{
		}

		public Sphere(float Radius)
		{
			this.m_radius = Radius;
		}

		public Sphere(Vector3f Position, float Radius)
		{
			this.m_position = Position;
			this.m_radius = Radius;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the distance along the ray to the nearer surface point ahead of the start (the far
		/// one for a start inside), or -1 when the sphere is missed or its centre lies behind the
		/// ray start. The direction must be unit length for the distance to be correct.
		/// </summary>
		public override float DistanceToHit(Ray ray)
		{
			// Ray-sphere intersection that assumes
			// the input ray is normalized

			Vector3f	eMinusC = m_position - ray.Start;

			float	v = Vector3f.Dot(eMinusC, ray.Direction);

			// The centre is behind the ray origin, so the sphere is treated as missed. A ray
			// starting inside the sphere is rejected here too.
			if (v < 0)
			{
				return -1;
			}

			float	cs = eMinusC.MagnitudeSquared;
			// Squared distance from the centre to the ray line. For example, cs 25 and v 4 give
			// disc 9, which is a hit when the radius squared is at least 9.
			float	disc = cs - v * v;

			if (disc > m_radiusSquared)
			{
				return -1;
			}

			// A ray starting inside the sphere, with the centre ahead, meets it on the way out,
			// at the far root, as IsHit says.
			if (cs < m_radiusSquared)
			{
				return (v + (float)Math.Sqrt((m_radiusSquared - disc)));
			}

			return (v - (float)Math.Sqrt((m_radiusSquared - disc)));
		}

		/// <summary>
		/// Dividing by the radius gives a unit normal only when the point lies on the surface. A
		/// radius of zero divides by zero.
		/// </summary>
		public override Vector3f NormalAtPoint(Vector3f Point)
		{
			Vector3f Normal = Point - m_position;
			Normal.Divide(m_radius);

			return Normal;
		}

		/// <summary>
		/// Quick rendering, no lighting calculations or tracing
		/// </summary>
		public override bool IsHit(Ray ray)
		{
			// Ray-sphere intersection that assumes
			// the input ray is normalized

			Vector3f	eMinusC = m_position - ray.Start;

			float	v = Vector3f.Dot(eMinusC, ray.Direction);

			if (v < 0)
			{
				return false;
			}

			float	cs = eMinusC.MagnitudeSquared;
			float	disc = cs - v * v;

			if (disc > m_radiusSquared)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Must run before any hit test, because the tests read only the cached square.
		/// </summary>
		public override void DoPreRenderCalculations()
		{
			if (m_radius < 0)
			{
				throw new BadlyFormedObjectException(m_name, "A sphere cannot have a negative radius");
			}
			m_radiusSquared = m_radius * m_radius;
		}


		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clone leaves m_radiusSquared at its default of 1, so DoPreRenderCalculations must run on
		/// the copy before it is traced.
		/// </summary>
		public object Clone()
		{
			Sphere	Sphere			= new Sphere();
			Sphere.m_position		= (Vector3f)this.m_position.Clone();
			Sphere.m_radius			= this.m_radius;
			Sphere.m_material		= (Material)this.m_material.Clone();
			Sphere.m_name			= (string)this.m_name.Clone();

			return Sphere;
		}
		#endregion
	}
	#endregion
}
