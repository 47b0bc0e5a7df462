#region usings
using System;
using System.ComponentModel;
using LanbeDex.BraleLor.Raytracer;
#endregion

namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// Represents a cylinder.
	/// </summary>
	[Serializable]
	public class Cylinder : Shape, ICloneable {
		private enum IntersectionArea {
			OuterSide, InnerSide, Base, Cap, None
		}

		#region Member Fields
		private float m_height = 1;
		private float m_radius = 1;
		private Vector3f m_axis = new Vector3f( 0, 1, 0 );
		private bool m_capped = false;
		#endregion

		#region Private Data
		/// <summary>
		/// Precomputed stuff to save time
		/// </summary>
		[NonSerialized]
		private Vector3f m_topPos, m_inverseAxis; 
		[NonSerialized]
		private float m_tolerance = .001f;
		[NonSerialized]
        private float m_radiusSquared = 1;
        [NonSerialized]
        private float m_topDist = 0;
        [NonSerialized]
        private float m_bottomDist = 0;
		[NonSerialized]
		private float m_distanceTop = 0;
		[NonSerialized]
		private float m_distanceBottom = 0;
		[NonSerialized]
		private Disc m_topCap;
		[NonSerialized]
		private Disc m_baseCap;
		[NonSerialized]
		private IntersectionArea m_intersect = IntersectionArea.None;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public Cylinder() {

		}

		/// <summary>
		/// Specifies position, height, and radius of cylinder
		/// </summary>
		/// <param name="Position">Cylinder's position in space</param>
		/// <param name="Height">Cylinder's height (from base)</param>
		/// <param name="Radius">Cylinder's radius</param>
		public Cylinder( Vector3f Position, float Height, float Radius ) {
			m_position = Position;
			m_height = Height;
			m_radius = Radius;
		}

		/// <summary>
		/// Specifies position, axis vector, height, radius
		/// </summary>
		/// <param name="Position">Cylinder's position in space</param>
		/// <param name="Axis">Cylinder's axis vector</param>
		/// <param name="Height">Cylinder's height (from base)</param>
		/// <param name="Radius">Cylinder's radius</param>
		public Cylinder( Vector3f Position, Vector3f Axis, float Height, float Radius ) {
			m_position = Position;
			m_axis = Axis;
			m_height = Height;
			m_radius = Radius;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Unit vector running perpendicular to the cylinder's base
		/// </summary>
		[CategoryAttribute("Cylinder"), Editable,DescriptionAttribute("Unit axis vector")]
		public Vector3f Axis {
			get {
				return m_axis;
			}
			set {
				m_axis = value;
				m_axis.Normalize();
			}
		}

		/// <summary>
		/// Cylinder's height
		/// </summary>
		[CategoryAttribute("Cylinder"), Editable,DescriptionAttribute("Height of cylinder from base")]
		public float Height {
			get {
				return m_height;
			}
			set {
				m_height = value;
				if( m_height < 0 ) {
					m_height = 0;
				}
			}
		}

		/// <summary>
		/// Cylinder's radius
		/// </summary>
		[CategoryAttribute("Cylinder"), Editable, DescriptionAttribute("Radius of cylinder.")]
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
		/// Specifies whether the cylinder has caps on the ends
		/// </summary>
		[CategoryAttribute("Cylinder"), Editable, DescriptionAttribute("Specifies whether the cylinder has caps on the ends")]
		public bool Capped {
			get {
				return m_capped;
			}
			set {
				m_capped = value;
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Must be called after the desired properties are set by the scene loader
		/// Does some precomputing that will be used in the ray intersection algorithm
		/// </summary>
		public override void DoPreRenderCalculations() {
			if( m_radius < 0 ) {
				throw new BadlyFormedObjectException( m_name, "A cylinder cannot have negative radiu" );
			}

			// A negative height flips the axis so the cylinder still spans the same segment with a
			// positive height.
			if( m_height < 0 ) {
				m_axis.Multiply( -1 );
				m_height *= -1;
			}
			m_axis.Normalize();
			m_inverseAxis = m_axis * -1;
			// Top centre is the base position plus the axis scaled by the height.
			m_topPos = m_axis * m_height;
			m_topPos.Add( m_position );
			m_distanceTop = Vector3f.Dot( m_topPos, m_axis );
			m_distanceBottom = Vector3f.Dot( m_position, m_axis * -1 );
			m_topDist = Vector3f.Dot( m_topPos, m_axis );

			m_radiusSquared = m_radius * m_radius;
			Vector3f boundingSpherePos = m_axis * (m_height/2) + m_position;
			// The sphere reaches the rims, centre to rim, with 5% slack. For example, height 4 and
			// radius 1 give radius 2.35.
			float boundingSphereRadius = (float)Math.Sqrt( m_height * m_height / 4 + m_radius * m_radius ) * 1.05f;
			m_boundingSphere = new Sphere( boundingSpherePos, boundingSphereRadius );
			m_boundingSphere.DoPreRenderCalculations();

			if( m_capped ) {
				// Caps are 1% wider than the cylinder so no gap opens at the rim. They are rebuilt
				// only when Capped is set at this point.
				m_topCap = new Disc( m_topPos, m_axis, m_radius * 1.01f );
				m_topCap.Material = this.m_material;
				m_topCap.DoPreRenderCalculations();
				m_baseCap = new Disc( m_position, m_inverseAxis, m_radius * 1.01f );
				m_baseCap.Material = this.m_material;
				m_baseCap.DoPreRenderCalculations();
			}
		}

		/// <summary>
		/// Tests a Ray with the cylinder, returns the distance to the first point of intersection
		/// </summary>
		/// <param name="ray">Ray to be intersected with the cylinder</param>
		/// <returns>Distance from the ray's origin to the first intersection, or -1 if it missed</returns>
		public override float DistanceToHit( Ray ray ) {

			// DistanceToHit needs DoPreRenderCalculations to have run first, since
			// m_boundingSphere is null until then.
			if( m_boundingSphere.DistanceToHit( ray ) < 0 ) {
				return -1;
			}

			float capDist = -1, baseDist = -1;
			float distance;

			Vector3f tempVec = (Vector3f)ray.Start.Clone();
			tempVec.Subtract( m_position );

			float dirScalar = Vector3f.Dot( m_axis, ray.Direction );
			float tempScalar = Vector3f.Dot( m_axis, tempVec );
			float dirTempScalar = Vector3f.Dot( tempVec, ray.Direction );
			// a, b and c are the quadratic terms for the distance from the ray to the axis, with
			// tempVec being the ray start relative to the base.
			float a = 2 * ( dirTempScalar - tempScalar * dirScalar );
			float b = 1.0f - dirScalar * dirScalar;
			float c = ( tempVec.MagnitudeSquared - tempScalar * tempScalar - m_radiusSquared ); 


			float			intostart;

			intostart = a*a - 4*b*(c);
			// Near-tangent rays within m_tolerance are treated as misses.
			if( (intostart-m_tolerance) < 0 ) {
				return -1; //Missed the cylinder altogether.
			}
			distance = (float)Math.Sqrt(intostart);

			baseDist = (-a-distance)/(2*b);	//The nearer of the two roots; the farther one is only solved
											//if this one doesn't work.

			IntersectionArea intersect = IntersectionArea.None;

			// Now test it for closeness
			Vector3f closePoint = ray.Direction * (baseDist * 0.999f);	//Multiplied by .999 so it's not exactly 0.0
			closePoint.Add( ray.Start );
			closePoint.Subtract( m_position );
				
			float pointAngle = Vector3f.Dot( m_axis, closePoint );

			// The hit must lie ahead of the ray start, and its height along the axis in 0 to
			// m_height, with tolerance, for it to count as the outer wall.
			if( baseDist > 0 && pointAngle  >= -m_tolerance && pointAngle <= m_height + m_tolerance ) {
				//We actually hit it, yippee!
				intersect = IntersectionArea.OuterSide;
			} else {
				// Not capped, or starting inside, which means this ray might have hit the inside of
				// the cylinder
				if( !m_capped || baseDist <= 0 ) {
					// Without caps, the far root can hit the inside wall through an open end; a ray
					// starting inside meets the inside wall there too.
					float t1 = (-a+distance)/(b+b);

					// Now test it for closeness
					closePoint = ray.Direction * (t1 * 0.999f);	//Multiplied by .999 so it's not exactly 0.0
					closePoint.Add( ray.Start );
					closePoint.Subtract( m_position );
				
					pointAngle = Vector3f.Dot( m_axis, closePoint );
					if( pointAngle >= 0 && pointAngle <= m_height ) {
						//We actually hit it, yippee!
						baseDist = t1;
						intersect = IntersectionArea.InnerSide;
					} else {
						//Not close enough, it's a bad hit.
						baseDist = -1;
						intersect = IntersectionArea.None;
					}
				} else {
					//Not close enough, it's a bad hit.
					baseDist = -1;
					intersect = IntersectionArea.None;
				}
			}

			if( m_capped ) {
				capDist = m_topCap.DistanceToHit( ray );
				// m_intersect records which surface won so NormalAtPoint can answer later. It is
				// instance state, so calls from more than one thread at once would clash.
				m_intersect = IntersectionArea.Cap;
				 
				m_bottomDist = m_baseCap.DistanceToHit( ray );
				if( capDist < 0 || ( m_bottomDist < capDist && m_bottomDist > 0 ) ) {
					capDist = m_bottomDist;
					m_intersect = IntersectionArea.Base;
				}
			}

			// The wall hit wins only when it is positive and nearer than any cap hit.
			if( capDist < 0 || ( baseDist < capDist && baseDist > 0 ) ) {
				m_intersect = intersect;
				return baseDist;
			}

            return capDist;
		}

		/// <summary>
		/// Tests whether a ray has hit the cylinder.  Not much faster than DistanceToHit(),
		/// but it does skip the overhead of requesting the (unused) distance.
		/// </summary>
		/// <param name="ray">Ray to intersect with cylinder</param>
		/// <returns>True if ray hit, false otherwise</returns>
		public override bool IsHit( Ray ray ) {
			if( !m_boundingSphere.IsHit( ray ) ) {
				return false;
			}
			
			if( DistanceToHit( ray ) >= 0 ) {
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns the surface normal at the point Point.  Should only be called when Point is
		/// known to be on the surface of the cylinder (Point was already passed into DistanceToHit)
		/// </summary>
		/// <param name="Point">Point on the surface of the cylinder to find the normal for</param>
		/// <returns></returns>
		public override Vector3f NormalAtPoint( Vector3f Point ) {
			Vector3f result = null;
			if( m_intersect == IntersectionArea.OuterSide ) {
				result = (Vector3f)Point.Clone();
				result.Subtract( m_position );

				float ab = Vector3f.Dot(m_axis, result);
				result.Subtract( m_axis * ab );

				// Removing the axial part leaves the radial offset; dividing by the radius makes
				// it unit length.
				result.Divide( m_radius );
			} else if( m_intersect == IntersectionArea.InnerSide ) {
				// For the inner side, the normal is negated.
				result = (Vector3f)Point.Clone();
				result.Subtract( m_position );

				float ab = Vector3f.Dot(m_axis, result);
				result.Subtract( m_axis * ab );

				result.Divide( -m_radius );
			} else if( m_intersect == IntersectionArea.Cap ) {
				// If the last DistanceToHit missed, m_intersect can still hold an earlier surface;
				// None gives null.
				result = m_topCap.Normal;
			} else if( m_intersect == IntersectionArea.Base ) {
				result = m_baseCap.Normal;
			}
			return result;
		}
		#endregion



		#region ICloneable Members
		public object Clone() {
			Cylinder result = new Cylinder();
			result.Capped = Capped;
			result.Axis = (Vector3f)Axis.Clone();
			result.Position = (Vector3f)Position.Clone();
			result.Radius = Radius;
			result.Height = Height;
			// Material and Name are shared with the original, not copied.
			result.Material = Material;
			result.Name = Name;
			result.Folder = Folder;
			return result;
		}
		#endregion

	}
}
