#region usings
using System;
using System.ComponentModel;
using LanbeDex.BraleLor.Raytracer;

#endregion

namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// The Checkerboard primitive is derived from the Plane primitive.
	/// It is plane that has been "tiled" with two materials with
	/// each material forming a grid-pattern on the surface of the plane
	/// </summary>
	[Serializable]
	public class Checkerboard : Plane {
		#region Member fields
		protected float m_tileSize = 1;
		protected Material m_tileMaterial = null;

		/// <summary>
		/// Default tile color.
		/// </summary>
		protected static Color4f  DefaultTileColor = (Color4f)System.Drawing.Color.Green;
		#endregion

		#region Properties
		/// <summary>
		/// Tile color.  The Material property from Shape is the second
		/// of the two checkerboarded colors.
		/// </summary>
		[CategoryAttribute("Checkerboard"), Editable,DescriptionAttribute("Material 2 (The shape's primary material is Material 1)")]
		public Material TileMaterial {
			get {
				return m_tileMaterial;
			}
			set {
				m_tileMaterial = value;
			}
		}

		/// <summary>
		/// The size of the tiles on the checkerboard
		/// </summary>
		[CategoryAttribute("Checkerboard"), Viewable, DescriptionAttribute("Size of the tiles")]
		public float TileSize {
			get {
				return m_tileSize;
			}
			set {
				m_tileSize = value;
				// Negative sizes are clamped to zero, which DoPreRenderCalculations refuses.
				if( m_tileSize < 0 ) {
					m_tileSize = 0;
				}
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.  The checkerboard will be at position (0, 0, 0).
		/// </summary>
		public Checkerboard() {
			m_tileMaterial = new Material( DefaultTileColor );
		}

		/// <summary>
		/// Specifies the position of the checkerboard
		/// </summary>
		/// <param name="Position">Checkerboard's position in space.</param>
		public Checkerboard( Vector3f Position )
			: base( Position, new Vector3f( 0, 1, 0 ) ) {
			m_tileMaterial = new Material( DefaultTileColor );
		}

		/// <summary>
		/// Specifies position and tile size of checkerboard
		/// </summary>
		/// <param name="Position">Checkerboard's position in space.</param>
		/// <param name="TileSize">Size of tiles on checkerboard.</param>
		public Checkerboard( Vector3f Position, float TileSize )
			: base( Position, new Vector3f( 0, 1, 0 ) ) {
			m_tileSize = TileSize;
			m_tileMaterial = new Material( DefaultTileColor );
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Gets the appropriate material for the point and returns it.
		/// This must only be called once the Point is known to be on the surface of 
		/// the plane (Point has already been tested against DistanceToHit).
		/// </summary>
		/// <param name="Point">The point on the plane's surface to get the color at</param>
		/// <returns>Material to use for rendering</returns>
		public override Material GetMaterialAtPoint( Vector3f Point ) {
			// Math.Floor keeps the two tiles either side of the origin apart, where a cast would
			// truncate both toward zero; DoPreRenderCalculations refuses a tile size of 0.
			int x = (int)Math.Floor( ( Point.X - m_position.X ) / m_tileSize ) + 1;
			int z = (int)Math.Floor( ( Point.Z - m_position.Z ) / m_tileSize ) + 1;

			// Folding negatives keeps the parity of x and z, since -3 % 2 and 3 % 2 only agree
			// after x is made positive.
			if( x < 0 ) {
				x *= -1;
			}
			if( z < 0 ) {
				z *= -1;
			}


			// Alternate the colors for each square
			if( x % 2 == z % 2 ) {
				return m_tileMaterial;
			} else {
				return m_material;
			}
		}


		/// <summary>
		/// Does some pre-computation and error checking before rendering starts.
		/// </summary>
		public override void DoPreRenderCalculations(  ) {
			if( m_tileSize <= 0 ) {
				throw new BadlyFormedObjectException( m_name, "A checkerboard's tile size must be greater than zero" );
			}
			// The base call normalizes the normal and recomputes the plane distance.
			base.DoPreRenderCalculations();
		}
		#endregion
	}
}
