#region usings
using System;
using System.ComponentModel;
using LanbeDex.BraleLor.Raytracer;
#endregion


namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// A plane is a surface of infinite extent defined by a point and a normal vector.
	/// </summary>
	[Serializable]
	public class Plane : Shape, ICloneable {
		#region Member Fields
		private Vector3f m_normal;
		#endregion

		
		#region Constructors
		/// <summary>
		/// Default Constructor. Creates a plane with position (0,0,0) and normal (0,1,0)
		/// </summary>
		public Plane() {

			m_normal = new Vector3f( 0, 1, 0 );
			m_position = new Vector3f( 0, 0, 0 );
		}

		/// <summary>
		/// Specifies plane origin and normal
		/// </summary>
		/// <param name="Origin">Plane's origin</param>
		/// <param name="Normal">Plane surface normal</param>
		public Plane( Vector3f Origin, Vector3f Normal ) {
			m_position = Origin;
			m_normal = Normal;
		}

		#endregion

		#region Properties
		/// <summary>
		/// The plane's surface normal
		/// </summary>
		[CategoryAttribute("Plane"), Editable, DescriptionAttribute("Surface normal of plane")]
		public Vector3f Normal {
			get {
				return m_normal;
			}
			set {
				m_normal = value;
				// Normalized on set so the dot products in DistanceToHit give true distances.
				m_normal.Normalize();
			}
		}

		/// <summary>
		/// The plane's origin (just sets m_position).
		/// I made this to make the UI make more sense, you can ignore it.
		/// </summary>
		[CategoryAttribute("Plane"), Editable,DescriptionAttribute("Origin of plane")]
		public Vector3f Origin {
			get {
				return m_position;
			}
			set {
				m_position = value;
				// Keeps m_distance in step with the new origin, using the normal as it stands now.
				m_distance = Vector3f.Dot( m_position, m_normal );
			}
		}
		#endregion

		#region Private Data
		/// <summary>
		/// Stores some mathematical info that we can precompute instead of
		/// having to compute it every time we test for a hit.
		/// </summary>
		[NonSerialized]
		private float m_distance = 0;
		#endregion

		#region Public Member Methods

		/// <summary>
		/// Must be called after the normal and origin are set.  Does some
		/// precomputing that will save time while rendering.
		/// </summary>
		public override void DoPreRenderCalculations() {
			//Just in case the user supplied an unnormalized vector, we normalize/
            m_normal.Normalize();

			//m_distance is the distance from the origin to the plane.
			m_distance = Vector3f.Dot( m_position, m_normal );
		}
		#endregion

		#region SceneryBase Interface Implementation
		/// <summary>
		/// Tests the ray for intersection with the plane
		/// </summary>
		/// <param name="ray">Ray to be intersected with the plane</param>
		/// <returns>Distance from the ray's origin, or -1 if the ray missed the plane</returns>
		public override float DistanceToHit( Ray ray ) {
			// Solves dot(start + t*dir, n) = m_distance for t. A ray parallel to the plane divides
			// by zero, and its infinity or NaN is a miss.
			float result = ( Vector3f.Dot( ray.Start, m_normal ) - m_distance )
					/ -Vector3f.Dot( m_normal, ray.Direction );
			if( float.IsNaN( result ) || float.IsInfinity( result ) ) {
				return -1;
			}
			return result;
		}

		/// <summary>
		/// Tests the ray for intersection with the plane.
		/// </summary>
		/// <param name="ray">Ray to be intersected with the plane</param>
		/// <returns>True if ray hits plane, false if ray misses plane.</returns>
		public override bool IsHit( Ray ray ) {
			// A negative distance means the plane lies behind the ray start, so it counts as a
			// miss.
			if( DistanceToHit( ray ) >= 0 ) {
				return true;
			} else {
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Returns the shape's surface normal at the point.  Note that we can
		/// ignore the Point param because a plane's normal is the same at
		/// every point - same for all planes.
		/// </summary>
		/// <param name="Point">Point on the shape.</param>
		/// <returns>Surface normal.</returns>
		public override Vector3f NormalAtPoint( Vector3f Point ) {
			return m_normal;
		}

		#region ICloneable Members
		/// <summary>
		/// Deep copies a plane and returns the result
		/// </summary>
		/// <returns>Copy of the plane</returns>
		public object Clone() {
			Plane result = new Plane();
			result.m_position = (Vector3f)m_position.Clone();
			result.m_normal = (Vector3f)m_normal.Clone();
			result.m_material = (Material)m_material.Clone();
			// m_distance is NonSerialized, so it is copied here to keep the clone usable without
			// another DoPreRenderCalculations.
			result.m_distance = m_distance;
			result.m_name = (string)m_name.Clone();
			return result;
		}
		#endregion



	}
}
