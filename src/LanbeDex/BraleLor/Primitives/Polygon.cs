using System;
using System.ComponentModel;
using LanbeDex.BraleLor.Raytracer; 

namespace LanbeDex.BraleLor.Primitives
{
	/// <summary>
	/// The Polygon primitive is a general, N-sided flat shape.  Though the shape is "flat"
	/// the polygon's vertices can be oriented in 3D space in any configuration.
	/// </summary>
	[Serializable]
	public class Polygon : Shape, ICloneable {
		#region Static Data
		[NonSerialized]
		static float MATCH_FACTOR = 0.999f;
		[NonSerialized]
		static float m_maxAngle = MATCH_FACTOR * (float)( 2 * Math.PI );
		#endregion

		#region Properties
		/// <summary>
		/// List of vertices as listed in counter-clockwise order.
		/// </summary>
		[CategoryAttribute("Polygon"),DescriptionAttribute("Vertices in counter-clockwise order that make up polygon")]
		public Vector3f[] Vertices {
			get {
				return m_vertices;
			}
			set {
				m_vertices = value;
				// The first vertex becomes the position and the plane anchor; an empty array
				// throws here.
				m_position = value[0];
			}
		}

		/// <summary>
		/// Number of vertices
		/// </summary>
		[CategoryAttribute("Polygon"),DescriptionAttribute("Number of vertices in polygon")]
		public int NumVertices {
			get {
				if( m_vertices == null ) {
					return 0;
				} else {
					return m_vertices.Length;
				}
			}
		}

		/// <summary>
		/// Specifies whether or not the polygon's vertices are planar
		/// .. i.e. they are all coplanar.
		/// </summary>
		[CategoryAttribute("Polygon"), DescriptionAttribute("Indicates if set of vertices are coplanar")]
		public bool IsPlanar {
			get {
				if( null == m_vertices ) {
					return false;
				}
				if( m_vertices.Length <= 3 ) {
					return true; // For anything with 3 vertices, they are by definition coplanar.
				}

				// Now we have to test to see whether the vertices are coplanar.
				// The way we do this is to first calculate the normal to the
				// first three vertices.
				Vector3f normal = Vector3f.Normal( m_vertices[0], m_vertices[1], m_vertices[2] );

				// Now we shift up one vertex, calculating the normal to the next three
				// vertices.  If that normal is different, the polygon is non-planar, and we
				// can stop calculating at this point (save time).
				// Intervals are checked at nNumSides - 2 so that we don't try to compare past
				// the bounds of the array
				for( int i = 1; i < m_vertices.Length - 2;  ++i) {
					Vector3f newNormal = Vector3f.Normal( m_vertices[i],
						m_vertices[i+1], m_vertices[i+2] );

					// The normals are compared with !=, which holds only if Vector3f overloads
					// equality; otherwise this compares references.
					if( newNormal != normal ) {
						return false; // Not Planar
					}
				}
				return true; // This rock is planar
			}
		}
		#endregion

		#region Private data
		private Vector3f[] m_vertices = new Vector3f[0];
		private Vector3f m_normal = null;

		/// <summary>
		/// Stores some mathematical info that we can precompute instead of
		/// having to compute it every time we test for a hit.
		/// </summary>
		[NonSerialized]
		private float m_distance = 0;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public Polygon()
		{

		}

		/// <summary>
		/// Specifies an array of vertices; the first vertex is the polygon's position
		/// </summary>
		/// <param name="Vertices">An array of vertices listed in counter-clockwise order</param>
		public Polygon( Vector3f[] Vertices	) {
			m_vertices = Vertices;
			// Needs at least three vertices, or indexing throws.
			CalcNormal();
			m_position = m_vertices[0];
			m_distance = Vector3f.Dot( m_position, m_normal );
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Must be called after the user is done setting parameters, does some gruntwork so
		/// rendering will move right along.
		/// </summary>
		public override void DoPreRenderCalculations() {
			if( m_vertices == null || m_vertices.Length < 3 ) {
				throw new BadlyFormedObjectException( m_name, "Polygons must have at least 3 vertices." );
			}
			CalcNormal();
			m_distance = Vector3f.Dot( m_position, m_normal );
		}

		/// <summary>
		/// Tests a ray for intersection with the polygon.  Returns the ray's distance to the
		/// polygon, or -1 if it missed.
		/// </summary>
		/// <param name="ray">Ray to intersect with polygon</param>
		/// <returns>Distance to the polygon from ray.Start, or, -1 if ray missed</returns>
		public override float DistanceToHit( Ray ray )
		{
			// First test for collision against the plane on which the polygon lies
			float result = ( Vector3f.Dot( ray.Start, m_normal ) - m_distance )
					/ -Vector3f.Dot( m_normal, ray.Direction );
			// A ray parallel to the plane, or starting in it, gives no finite distance above 0.
			if( float.IsNaN( result ) || float.IsInfinity( result ) || result <= 0 ) {
				return -1; //Didn't hit the plane in which the polygon lies, no chance of hitting the poly.
			}

			// Now we test whether the plane hit occurred inside the polygon
			// because we know that if it did, the ray must have hit the polygon as well.
			// Way cool.
			// The hit point is a new vector, so the ray's direction stays as it was.
			Vector3f hit = ray.Direction * result;
			hit.Add( ray.Start );
			if( PointIsInPolygon( hit ) ) {
				return result;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Returns the surface normal at the given point (if Point is on the polygon)
		/// </summary>
		/// <param name="Point">Point to be tested for surface normal</param>
		/// <returns>A normalized vector indicating the surface normal.</returns>
		public override Vector3f NormalAtPoint( Vector3f Point ) {
			//	The normal will be the normal to the plane that the polygon lies in.  Should be
			//  flat (all vertices have same normal).
			return m_normal;
		}

		/// <summary>
		/// Tests whether the ray hit the polygon or not.  A bit faster than DistanceToHit().
		/// </summary>
		/// <param name="ray">Ray to intersect with polygon</param>
		/// <returns>True if ray hit, false if didn't hit</returns>
		public override bool IsHit( Ray ray ) {
			// First test for collision against the plane on which the polygon lies
			if( DistanceToHit( ray ) >= 0 ) {
				return true;
			} else {
				return false;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Calculates the surface normal for the polygon.
		/// </summary>
		private void CalcNormal() {
			m_normal = Vector3f.Normal( m_vertices[0], m_vertices[1], m_vertices[2] );
		}


		/// <summary>
		/// Tests whether a point is within the polygon.
		/// </summary>
		/// <param name="point"></param>
		/// <returns>True if point is in the polygon, false if not.</returns>
		private bool PointIsInPolygon( Vector3f point ) {
			double totalangle = 0;

			Vector3f v0 = m_vertices[0] - point;

			Vector3f v1 = v0;

			for(int i = 0; i < m_vertices.Length; ++i) {
				v1 = m_vertices[(i+1)%m_vertices.Length] - point; 
				// The angles that each edge subtends at the point add up to 2*PI only when the
				// point lies inside, and m_maxAngle allows 0.1% slack.
				totalangle += Vector3f.AngleRadians(v0, v1); 
				v0 = v1;
			}

			/* return answer, note: 2*PI = 360 degrees */ 
			if(totalangle >= m_maxAngle) {
				return true;
			}
			return false;
		}
		#endregion

		public object Clone() {
			Polygon result = new Polygon();
			if( m_vertices != null && m_vertices.Length > 0 ) {
				int size = m_vertices.Length;
				Vector3f[] newVertices = new Vector3f[size];
				for( int i = 0; i < size; i++ ) {
					newVertices[i] = (Vector3f)m_vertices[i].Clone();
				}
				// Goes through the Vertices setter so the position follows the first copied
				// vertex.
				result.Vertices = newVertices;
			}
			result.Name = m_name;
			result.Folder = m_folder;
			result.Material = (Material)m_material.Clone();
			return result;
		}
	} //end class Polygon
} //end namespace
