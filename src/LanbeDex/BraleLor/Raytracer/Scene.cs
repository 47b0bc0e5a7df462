using System;
using System.Collections;

using LanbeDex.BraleLor.Primitives;
using LanbeDex.BraleLor.Raytracer;

using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;


namespace LanbeDex.BraleLor.Raytracer
{
	#region Scene
	/// <summary>
	/// Class representing a scene. A scene contains shapes (objects), lights,
	/// a single camera, background color of scene, as well as ambient color of
	/// light which is gives to shape (improving contrast/detail).
	/// </summary>
	[System.Serializable]
	public class Scene : IEnumerable
	{
		#region Data members

		/// <summary>
		/// Holds shapes in insertion order. GetQuickColorOfRay returns the first shape in this
		/// order that is hit, not the nearest.
		/// </summary>
		private ArrayList	m_shapes		= new ArrayList();
		private ArrayList	m_lights 		= new ArrayList();
		/// <summary>
		/// Returned by reference for rays that miss everything, so a caller that changes the
		/// returned colour changes the scene.
		/// </summary>
		private	  Color4f	m_backgroundColor	= new Color4f(0.0f, 0.2f, 0.2f);
		private	  Color4f	m_ambientLight	= new Color4f(0.5f, 0.5f, 0.5f);
		/// <summary>
		/// There is no default camera. The tracer reads Camera.Position, so it must be set before
		/// rendering.
		/// </summary>
		private	  Camera	m_camera;

		/// <summary>
		/// Not saved with the scene; it only records where the scene was loaded from or saved to.
		/// </summary>
		[NonSerialized]
		private string		m_filename;

		#endregion

		#region Properties

		/// <summary>
		/// Camera in scene.
		/// </summary>
		public Camera Camera
		{
			get
			{
				return m_camera;
			}
			set
			{
				m_camera = value;
			}
		}

		public int NumShapes
		{
			get
			{
				return m_shapes.Count;
			}
		}
	
		public string Filename
		{
			get
			{
				return m_filename;
			}
			set
			{
				m_filename = value;
			}
		}
	

		/// <summary>
		/// Background color
		/// </summary>
		public Color4f BackgroundColor
		{
			get
			{
				return m_backgroundColor;
			}
			set
			{
				m_backgroundColor = value;
			}
		}

		/// <summary>
		/// Ambient light
		/// </summary>
		public Color4f AmbientLight
		{
			get
			{
				return m_ambientLight;
			}
			set
			{
				m_ambientLight = value;
			}
		}

		/// <summary>
		/// System.Collections.ArrayList of lights in scene.
		/// </summary>
		public ArrayList Lights
		{
			get
			{
				return m_lights;
			}
		}

		/// <summary>
		/// System.Collections.ArrayList of shapes (objects) in scene.
		/// </summary>
		public ArrayList Shapes
		{
			get
			{
				return m_shapes;
			}
		}


		#endregion

		#region Constructors

		public Scene()
		{
		}

		#endregion

		#region Shape handling
		
		#region IEnumerable Members

		/// <summary>
		/// Enumerates shapes only, not lights.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_shapes.GetEnumerator();
		}
		#endregion

		#region Shape Methods
		
		public void AddShape(Shape NewShape)
		{
			m_shapes.Add(NewShape);
		}

		/// <summary>
		/// ArrayList.Remove removes the first match and does nothing if the item is absent.
		/// </summary>
		public void RemoveShape(Shape ShapeToRemove)
		{
			m_shapes.Remove(ShapeToRemove);
		}
		#endregion
		#endregion

		#region Light handling
		
		#region Light Methods
		
		public void AddLight(Light NewLight)
		{
			m_lights.Add(NewLight);
		}

		public void RemoveLight(Light LightToRemove)
		{
			m_lights.Remove(LightToRemove);
		}
		#endregion
	
		#endregion

	}
	#endregion

}
