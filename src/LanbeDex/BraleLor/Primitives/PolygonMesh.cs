#region usings
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using LanbeDex.BraleLor.Raytracer;
#endregion


namespace LanbeDex.BraleLor.Primitives {
	/// <summary>
	/// A polygon mesh defines some 3D geometry composed of triangular polygons.
	/// Polygon Meshes are loaded from .d files.
	/// </summary>
	[Serializable]
    public class PolygonMesh : Shape {
		#region Private Data
		[NonSerialized]
		private Polygon[] m_polygons = null;
		[NonSerialized]
		private Vector3f[] m_vertices = null;
		[NonSerialized]
		private bool m_loaded = false;
		/// <summary>
		/// The last polygon that was hit to the closest point found to the origin.
		/// Kept around here so we can come back and get the surface normal later
		/// after we have found the point of intersection (if it exists).
		/// </summary>
		[NonSerialized]
		private Polygon m_closestPolygon = null;
		private string m_originalFilename = null;
		#endregion

		#region Properties
		/// <summary>
		/// The filename that the mesh was loaded from (.d file format)
		/// </summary>
		[CategoryAttribute("Polygon Mesh"), EditorAttribute(typeof(SelectFilePropertyGridEditor),
			 typeof(System.Drawing.Design.UITypeEditor)),
		 DescriptionAttribute("Where the mesh was loaded from")]
		public string OriginalFilename {
			get {
				return m_originalFilename;
			}
			set {
				LoadFromFile( value );
			}
		}

		/// <summary>
		/// Number of polygons in the mesh
		/// </summary>
		[CategoryAttribute("Polygon Mesh"), DescriptionAttribute("Number of polygons in the mesh")]
		public int NumPolygons {
			get {
				if( m_polygons == null ) {
					return 0;
				} else {
					return m_polygons.Length;
				}
			}
		}

		/// <summary>
		/// Number of vertices in the mesh
		/// </summary>
		[CategoryAttribute("Polygon Mesh"), DescriptionAttribute("Number of vertices in the mesh")]
		public int NumVertices {
			get {
				if( m_vertices == null ) {
					return 0;
				} else {
					return m_vertices.Length;
				}
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public PolygonMesh()
		{
		}
		#endregion

		#region Public Member Methods
		/// <summary>
		/// Loads the polygon mesh with the geometry specified by the .d file
		/// passed in by filename.
		/// </summary>
		/// <param name="filename">File to load the mesh from</param>
		/// <returns>True if successful, false if unsuccessful</returns>
		public bool LoadFromFile( string filename ) {
			float minX = Single.MaxValue, maxX = Single.MinValue,
				minY = Single.MaxValue, maxY = Single.MinValue,
				minZ = Single.MaxValue, maxZ = Single.MinValue;
			// File.OpenRead throws rather than returning null.
			FileStream fstream = File.OpenRead( filename );
			if( fstream == null ) {
				return false;
			}
			string[] strs;
			StreamReader reader = new StreamReader( fstream );

			try {
			//Read in # polys, points
			string line = reader.ReadLine();
			strs = line.Split( ' ', '\t' );
			strs = RemoveEmpty( strs );
			int numVertices = 0, numPolys = 0;
			if( strs.Length == 2 ) {
				numVertices = int.Parse( strs[0] );
				numPolys = int.Parse( strs[1] );
			} else if( strs.Length == 3 ) {
				numVertices = int.Parse( strs[1] );
				numPolys = int.Parse( strs[2] );
			} else {
				return false;
			}

			//Read in vertices
			m_vertices = new Vector3f[numVertices];
			for( int i = 0; i < numVertices; i++ ) {
				line = reader.ReadLine();
				strs = line.Split( ' ', '\t' );
				strs = RemoveEmpty( strs );
				Vector3f newVec = new Vector3f();
				newVec.X = float.Parse( strs[0], CultureInfo.InvariantCulture );
				newVec.Y = float.Parse( strs[1], CultureInfo.InvariantCulture );
				newVec.Z = float.Parse( strs[2], CultureInfo.InvariantCulture );

				if( newVec.X < minX ) {
					minX = newVec.X;
				}
				if( newVec.X > maxX ) {
					maxX = newVec.X;
				}
				if( newVec.Y < minY ) {
					minY = newVec.Y;
				}
				if( newVec.Y > maxY ) {
					maxY = newVec.Y;
				}
				if( newVec.Z < minZ ) {
					minZ = newVec.Z;
				}
				if( newVec.Z > maxZ ) {
					maxZ = newVec.Z;
				}

				m_vertices[i] = newVec;
			}

			//Read in polygons
			m_polygons = new Polygon[numPolys];
			for( int i = 0; i < numPolys; i++ ) {
				line = reader.ReadLine();
				strs = line.Split( ' ', '\t' );
				strs = RemoveEmpty( strs );
				int numPolyVertices = int.Parse( strs[0] );
				Vector3f[] verts = new Vector3f[numPolyVertices];

				//For each vertex index in the polygon...
				for( int j = 0, k=strs.Length-1; j < numPolyVertices && k > 0; j++,k-- ) {
					int index = int.Parse( strs[k] ) - 1;
					verts[j] = m_vertices[index];					
				}
				Polygon newPoly = new Polygon( verts );
				m_polygons[i] = newPoly;
			}
			// The sphere is centred on the box and its radius is half the box diagonal. For
			// example, a 2 by 2 by 1 box gives radius 1.5.
			Vector3f sphereposition = new Vector3f((minX + maxX)/2, (minY + maxY)/2,  (minZ + maxZ)/2);
			float dx = Math.Abs(maxX - minX);
			float dy = Math.Abs(maxY- minY);
			float dz = Math.Abs(maxZ - minZ);
			float radius = (float) Math.Sqrt(dx * dx + dy * dy + dz * dz) / 2; 

			m_boundingSphere = new Sphere(sphereposition, radius);
			m_boundingSphere.DoPreRenderCalculations();
			m_originalFilename = filename;
			return true;
			} catch( Exception ) {
				return false;
			} finally {
				reader.Close(); 
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Removes the empty strings from a string array and returns a new string array
		/// with the empty removed.
		/// </summary>
		/// <param name="strs">Array to remove empties from</param>
		/// <returns>New array with empties removed</returns>
		private string[] RemoveEmpty( string[] strs ) {
			int length = 0;
			int i;
			for( i = 0; i < strs.Length; i++ ) {
				if( strs[i] != null && strs[i].Length > 0 ) {
					length++;
				}
			}

			string[] result = new string[length];
			i = 0;
			int j = 0;
			for( ; i < strs.Length; i++ ) {
				if( strs[i] != null && strs[i].Length > 0 ) {
					result[j] = strs[i];
					j++;
				}
			}
			return result;
		}
		#endregion


		#region IPrimitive Interface Implementation
		public override void DoPreRenderCalculations( ) {
			if( m_originalFilename == null || m_originalFilename.Length == 0 ) {
				throw new BadlyFormedObjectException( m_name, "There is no file associated with this mesh" );
			}
			if( !m_loaded ) {
				// m_loaded is never set to true, so this reload runs every time. A file that is gone
				// or that does not read as a mesh is a scene error.
				if( !File.Exists( m_originalFilename ) || !LoadFromFile( m_originalFilename ) ) {
					throw new BadlyFormedObjectException( m_name, "The mesh file " + m_originalFilename + " cannot be read" );
				}
			}
			foreach( Polygon poly in m_polygons ) {
				poly.DoPreRenderCalculations();
			}
		}


		/// <summary>
		/// Test the ray for intersection with the mesh.
		/// Returns the distance to the intersection, or -1 if it missed.
		/// </summary>
		/// <param name="ray">Ray to test for intersection</param>
		/// <returns>Distance to the first intersection of ray and mesh</returns>
		public override float DistanceToHit( Ray ray ) {
            // Test against the bounding sphere first to possibly avoid a massive slowdown
            if(m_boundingSphere.DistanceToHit(ray) < 0) {
                return -1;
            }

			Polygon closestPoly = null;		//for normal at point later on
			float result = Single.MaxValue;
			for( int i = 0; i < m_polygons.Length; i++ ) {
				Polygon poly = m_polygons[i];
				float thisResult = poly.DistanceToHit( ray );
				// Hits at exactly zero distance are skipped.
				if( thisResult > 0 && thisResult < result ) {
					result = thisResult;
					closestPoly = poly;
				}
			}
			if( closestPoly != null ) {
				// Kept for NormalAtPoint, so the normal it gives refers to the last ray that hit
				// the mesh.
				m_closestPolygon = closestPoly;
				return result;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Tests for a ray collision with the mesh.  A little bit faster than
		/// DistanceToHit because it will ignore any closest hits, for closest hits
		/// it must check all 3d polygons to find the closest.  Returns as soon as
		/// something is hit.
		/// </summary>
		/// <param name="ray">Ray to intersect with mesh</param>
		/// <returns>True if ray hit mesh, False if it missed</returns>
		public override bool IsHit( Ray ray ) {
            // Test against the bounding sphere first to possibly avoid a massive slowdown
            if(!m_boundingSphere.IsHit(ray)) {
                return false;
            }

			// Any hit ends the loop; this does not look for the nearest one.
			for( int i = 0; i < m_polygons.Length; i++ ) {
				if( m_polygons[i].IsHit( ray ) ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the surface normal of the mesh at a certain point.  Should only be called when
		/// Point is known to be on the surface of the mesh.
		/// </summary>
		/// <param name="Point">Point to test for surface normal</param>
		/// <returns>Vector indicating the surface normal</returns>
		public override Vector3f NormalAtPoint( Vector3f Point ) {
			if( m_closestPolygon != null ) {
				return m_closestPolygon.NormalAtPoint( Point );
			} else {
				return null;
			}
		}
		#endregion
	}
}
