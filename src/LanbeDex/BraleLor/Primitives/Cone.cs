#region usings
using System;

using LanbeDex.BraleLor.Raytracer;

#endregion

namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// Represents a Cone.  Surface Area and Volume aren't taken into account, it's used
	/// as a light boundary, or as some sort of fancy lampshade that lights cannot penetrate.
	/// </summary>
	public class Cone : Shape {
		#region Member Fields
		private Vector3f m_baseNormal = new Vector3f( 0.0f, 1.0f, 0.0f );
		private float m_height = 2.0f;
		private float m_radius = 1.0f;

		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public Cone() {

		}

		public Cone( float Radius, float Height ) {
			m_radius = Radius;
			m_height = Height;
		}

		/// <summary>
		/// Specifies the cone's Position, and radius and height
		/// </summary>
		/// <param name="Position">Position of the cone</param>
		/// <param name="Radius">Base radius of the cone</param>
		/// <param name="Height">Height of the cone</param>
		public Cone( Vector3f Position, float Radius, float Height ) {
			m_position = Position;
			m_radius = Radius;
			m_height = Height;
		}

		/// <summary>
		/// Specifies the cone's position, "up" direction, radius, and height
		/// </summary>
		/// <param name="Position">Position of the cone</param>
		/// <param name="Up">Axis vector running through the cone</param>
		/// <param name="Radius">Base radius of the cone</param>
		/// <param name="Height">Height of the cone</param>
		public Cone( Vector3f Position, Vector3f Up, float Radius, float Height ) {
			m_position = Position;
			m_baseNormal = Up;
			m_baseNormal.Normalize( );
			m_radius = Radius;
			m_height = Height;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The cone's height (distance from base to apex)
		/// </summary>
		public float Height {
			get {
				return m_height;
			}
			set {
				m_height = value;
			}
		}

		/// <summary>
		/// Normalized vector running from the base, through the apex of the base
		/// </summary>
		public Vector3f Up {
			get {
				return m_baseNormal;
			}
			set {
				m_baseNormal = value;
				m_baseNormal.Normalize();
			}
		}

		/// <summary>
		/// The cone's radius (base)
		/// </summary>
		public float Radius {
			get {
				return m_radius;
			}
			set {
				m_radius = value;
			}
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Called after all the properties are set to do any mathematical optimizations possible
		/// </summary>
		public override void DoPreRenderCalculations() {

		}

		/// <summary>
		/// Test a Ray against the cone, returns distance from Ray's origin to the cone, or -1 if it missed.
		/// </summary>
		/// <param name="ray">Ray to test against cone</param>
		/// <returns>Distance to the cone from ray, or -1 if it missed</returns>
		public override float DistanceToHit( Ray ray ) {
			// Cosine of the angle sweeping out the cone (angle between the cone's axis and its
			// surface), from the base radius and the height; it is squared to give cos squared.
			float cosSquared = (float) Math.Cos( Math.Atan2( m_radius, m_height ) );
			cosSquared *= cosSquared;

			Vector3f axis = (Vector3f)m_baseNormal.Clone();

			Vector3f e = ray.Direction;
			// The start is taken relative to the apex, which lies the height along the axis from
			// the base's centre at m_position.
			Vector3f f = ray.Start - ( m_position + axis * m_height );
			// The axis is unit length after construction through the Up setter or the
			// four-argument constructor. A point p is on the (double) cone when
			// (p.axis)^2 = cos squared * |p|^2; r, s and t are that quadratic's terms.
			float a_term = Vector3f.Dot( e, axis ), b_term = Vector3f.Dot( f, axis );

			float r = a_term * a_term - (e.X * e.X + e.Y * e.Y + e.Z * e.Z) * cosSquared;
			float s = a_term * b_term - (e.X * f.X + e.Y * f.Y + e.Z * f.Z) * cosSquared;
			float t = b_term * b_term - (f.X * f.X + f.Y * f.Y + f.Z * f.Z) * cosSquared;

			float m1 = 0.0f, m2 = 0.0f;
			if( r != 0 ) {
				float delta = s * s - t * r;
				if( delta > 0.0f ) {
					delta = (float) Math.Sqrt( delta );
					m1 = ( -s + delta ) / r;
					m2 = ( -s - delta ) / r;
					if( m2 < m1 ) {
						float nearer = m2;
						m2 = m1;
						m1 = nearer;
					}
					// Only roots with positive distance and a hit point between the base and the
					// apex count; the nearer root m1 is tried first.
					float z = Vector3f.Dot( ray.Start + e * m1 - m_position, axis );

					if( m1 > 0 && z >= 0 && z <= m_height ) {
						return m1;
					}
					z = Vector3f.Dot( ray.Start + e * m2 - m_position, axis );
					if( m2 > 0 && z >= 0 && z <= m_height ) {
						return m2;
					}
				}
			}
			return -1.0f;
		}
		#endregion

		#region ShapeBase Interface Implementation
		/// <summary>
		/// Tests the ray for intersection with the cone.
		/// </summary>
		/// <param name="ray">Ray to be intersected with the cone</param>
		/// <returns>True if ray hits cone, false if ray misses cone.</returns>
		public override bool IsHit( Ray ray ) {
			if( DistanceToHit( ray ) >= 0.0f ) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns the surface normal of the cone at the given point
		/// </summary>
		/// <param name="Point">Point on the cone</param>
		/// <returns>Normal</returns>
		public override Vector3f NormalAtPoint( Vector3f Point ) {
			// From the apex to the point, less the part along the axis that makes it square to
			// the surface.
			Vector3f fromApex = Point - ( m_position + m_baseNormal * m_height );
			Vector3f normal = fromApex - m_baseNormal * ( fromApex.MagnitudeSquared / Vector3f.Dot( fromApex, m_baseNormal ) );
			normal.Normalize();
			return normal;
		}
		#endregion
	}
}
