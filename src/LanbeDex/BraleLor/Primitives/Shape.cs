#region usings
using System;
using System.ComponentModel;
using LanbeDex.BraleLor.Raytracer;
#endregion

namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// Base class for all shapes that can be ray traced.
	/// </summary>
	[Serializable]
	abstract public class Shape {
		#region Member Fields
		/// <summary>
		/// The position of the shape
		/// </summary>
		protected Vector3f m_position;

		/// <summary>
		/// The material describing the shape's surface properties
		/// </summary>
		protected Material m_material;

        /// <summary>
        /// Bounding sphere so we can occasionally avoid doing a full trace of the object.
        /// This helps a lot on some shapes, like polygon meshes, when the
        /// ray is nowhere near the shape.
        /// </summary>
        [NonSerialized]
        protected Sphere m_boundingSphere = null;

		/// <summary>
		/// Folder the shape is placed in in the hierarchy view
		/// </summary>
		protected string m_folder = "";

		/// <summary>
		/// Name of the shape
		/// </summary>
		protected string m_name = "";
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a shape at the origin with a default material.
		/// </summary>
		protected Shape() {
			m_position = new Vector3f( 0, 0, 0 );
			m_material = new Material();
		}
		#endregion

		#region Abstract Methods
		/// <summary>
		/// Returns the distance along the ray to the nearest hit, or a negative value when the ray
		/// misses; the shapes here use -1 for a miss.
		/// </summary>
		abstract public float DistanceToHit( Ray ray );

		/// <summary>
		/// True when DistanceToHit would be zero or more for this ray.
		/// </summary>
		abstract public bool IsHit( Ray ray );

		/// <summary>
		/// The normal for a point already found by DistanceToHit; some shapes keep state from the
		/// last DistanceToHit call to answer this.
		/// </summary>
		abstract public Vector3f NormalAtPoint( Vector3f Point );

		/// <summary>
		/// Usually, but not always, called after all of the properties have been set.
		/// Anything that can be precomputed to save time while rendering should be
		/// done in this method.
		/// </summary>
		abstract public void DoPreRenderCalculations( );
		#endregion

		#region Properties
		/// <summary>
		/// Folder the shape will be placed in in the hierarchy view
		/// </summary>
		[CategoryAttribute("General"), Viewable]
		public string Folder {
			get { return m_folder; }
			set { m_folder = value; }
		}

		/// <summary>
		/// Name of shape
		/// </summary>
		[CategoryAttribute("General"), Editable]
		public string Name {
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Position of the shape in space
		/// </summary>
		[CategoryAttribute("General"), Editable]
		virtual public Vector3f Position {
			get {
				return m_position;
			}
			set {
                // The offset is taken before m_position changes so the bounding sphere moves by
                // the same amount and stays centred on the shape.
                Vector3f difference = (value - m_position);
				m_position = value;
                // The bounding sphere stays null until a subclass builds it in
                // DoPreRenderCalculations or on load.
                if(m_boundingSphere != null) {
                    m_boundingSphere.Position += difference;
                }
			}
		}

		/// <summary>
		/// The material to use when coloring the shape
		/// </summary>
		[CategoryAttribute("General"), Editable,DescriptionAttribute("The material properties such as transparency and color")]
		public Material Material {
			get {
				return m_material;
			}
			set {
				m_material = value;
			}
		}

		#endregion

		#region Non-Abstract Methods

		/// <summary>
		/// Subclasses may return a different material per point, as Checkerboard does.
		/// </summary>
		virtual public Material GetMaterialAtPoint( Vector3f Point ) {
			return m_material;
		}
		#endregion
	}

}
