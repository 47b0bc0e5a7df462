#region usings
using System;
using System.ComponentModel;
using LanbeDex.BraleLor.Raytracer;
#endregion

namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// A disc is really just a plane, but it's of size limited by the radius provided.
	/// Used for caps in the cylinder primitive class.
	/// </summary>
	[Serializable]
	public class Disc : Shape {
		#region Properties
		/// <summary>
		/// Disc's radius
		/// </summary>
		[CategoryAttribute("Disc"),Viewable,DescriptionAttribute("Radius of disc")]
		public float Radius {
			get {
				return m_radius;
			}
			set {
				m_radius = value;
				if( m_radius < 0 ) {
					m_radius = 0;
				}
			}
		}

		/// <summary>
		/// Disc's normalized surface normal vector
		/// </summary>
		[CategoryAttribute("Disc"), Editable,DescriptionAttribute("Surface normal for disc")]
		public Vector3f Normal {
			get {
				return m_normal;
			}
			set {
				m_normal = value;
				m_normal.Normalize();
			}
		}
		#endregion

		#region Member Fields
		private float m_radius = 1;
		private Vector3f m_normal = new Vector3f( 0, 1, 0 );
		#endregion

		#region Private Data
		/// <summary>
		/// Stores some mathematical info that we can precompute instead of
		/// having to compute it every time we test for a hit.
		/// </summary>
		[NonSerialized]
		private float m_distance = 0;
		[NonSerialized]
		private float m_radiusSquared = 1;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.  Disc will be at position (0, 0, 0) with surface normal (0,1,0).
		/// </summary>
		public Disc() {
			m_position = new Vector3f( 0, 0, 0 );
		}

		/// <summary>
		/// Specifies the disc's position, surface normal, and radius.
		/// </summary>
		/// <param name="Position">Disc's position in space</param>
		/// <param name="Normal">Disc's surface normal</param>
		/// <param name="Radius">The disc's radius</param>
		public Disc( Vector3f Position, Vector3f Normal, float Radius ) {
			m_position = Position;
			m_normal = Normal;
			m_radius = Radius;
		}
		#endregion

		/// <summary>
		/// Must call after setting properties.  Does some annoying math so that the ray/disc
		/// intersection will be faster.
		/// </summary>
		public override void DoPreRenderCalculations() {
			if( m_radius < 0 ) {
				throw new BadlyFormedObjectException( m_name, "A disc cannot have a negative radius" );
			}

			//Just in case the user supplied an unnormalized vector, we normalize/
			m_normal.Normalize();


			//m_distance is the distance from the origin to the plane.
			m_distance = Vector3f.Dot( m_position, m_normal );

			m_radiusSquared = m_radius * m_radius;
		}

		/// <summary>
		/// Tests a Ray for intersection with the disc.  Returns distance to point of hit, or -1 if
		/// the ray missed.
		/// </summary>
		/// <param name="ray">Ray to test for intersection, ray doesn't have to be normalized</param>
		/// <returns>Distance to the hit if it hit, -1 if it missed</returns>
		public override float DistanceToHit( Ray ray ) {
			// Same plane equation as Plane, using this disc's normal and m_distance.
			float dist = ( Vector3f.Dot( ray.Start, m_normal ) - m_distance )
					/ -Vector3f.Dot( m_normal, ray.Direction );
			// A ray parallel to the plane, or starting in it, gives no finite distance above 0.
			if( float.IsNaN( dist ) || float.IsInfinity( dist ) || dist <= 0 ) {
				return -1;
			}
			// hit is a new vector, so the ray's direction stays as it was.
			Vector3f hit = ray.Direction * dist;
			hit.Add( ray.Start );
			hit.Subtract( m_position );
			float hitDist = hit.MagnitudeSquared;

			// Squared distances are compared so no square root is needed.
			if( hitDist <= m_radiusSquared ) {
				return dist;
			} else {
				return -1;
			}			
		}

		/// <summary>
		/// Returns the surface normal of the disc at the given point
		/// </summary>
		/// <param name="Point">Point on the surface of the disc</param>
		/// <returns>A normalized vector indicating the surface normal.</returns>
		public override Vector3f NormalAtPoint( Vector3f Point ) {
			return m_normal;
		}

		/// <summary>
		/// Tests whether the ray hit the disc or not.  A bit faster than DistanceToHit because
		/// it doesn't have to recompute the distance to the hit.
		/// </summary>
		/// <param name="ray">Ray to intersect with the disc</param>
		/// <returns>True if ray hit the disc, false if ray missed the disc</returns>
		public override bool IsHit( Ray ray ) {
			float dist = ( Vector3f.Dot( ray.Start, m_normal ) - m_distance )
					/ -Vector3f.Dot( m_normal, ray.Direction );
			if( float.IsNaN( dist ) || float.IsInfinity( dist ) || dist <= 0 ) {
				return false;
			}
			Vector3f hit = ray.Direction * dist;
			hit.Add( ray.Start );
			hit.Subtract( m_position );
			float hitDist = hit.MagnitudeSquared;

			if( hitDist <= m_radiusSquared ) {
				return true;
			} else {
				return false;
			}
		}
	}
}
