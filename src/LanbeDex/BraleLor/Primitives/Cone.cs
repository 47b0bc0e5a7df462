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
			float covAngleDegrees = 25;		// Angle sweeping out the cone (angle between the cone's axis and its surface)
			// Math.Cos takes radians, so the value 25 is used as radians here; the result is
			// squared to give cos squared.
			float covAngle = (float) Math.Cos((double)covAngleDegrees );
			covAngle *= covAngle;

			Vector3f axis = (Vector3f)m_baseNormal.Clone();
			// The axis is unit length after construction through the Up setter or the
			// four-argument constructor, so this sum is 1 minus cos squared.
			float a_term = axis.X * axis.X + axis.Y * axis.Y + axis.Z * axis.Z - covAngle; 		// taking out - covAngle makes it a double cone

			Vector3f e = ray.Direction;
			// The start is offset by a fixed (0, 1, 0), not by m_position.
			Vector3f f = ray.Start - new Vector3f(0.0f, 1.0f, 0.0f);

			float r = (e.X * e.X + e.Y * e.Y + e.Z * e.Z) * a_term;
			float s = (e.X * f.X + e.Y * f.Y + e.Z * f.Z) * a_term;
			float t = (f.X * f.X + f.Y * f.Y + f.Z * f.Z) * a_term;

			float m1 = 0.0f, m2 = 0.0f;
			if( r != 0 ) {
				float delta = s * s - t * r;
				if( delta > 0.0f ) {
					delta = (float) Math.Sqrt( delta );
					m1 = ( -s + delta ) / r;
					// Only roots with positive distance and a hit point at z of zero or more
					// count; the nearer root m1 is tried first.
					float z = ray.Start.Z + ray.Direction.Z * m1;

					if( m1 > 0 && z >= 0 ) {
						return m1;
					}
					m2 = ( -s - delta ) / r;
					z = ray.Start.Z + ray.Direction.Z * m2;
					if( m2 > 0 && z >= 0 ) {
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
			// Every point reports the same upward normal, whatever the axis.
			return new Vector3f(0.0f, 1.0f, 0.0f);
		}
		#endregion
	}
}
