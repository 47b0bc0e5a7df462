/*
 * Holds the parameters a shape is shaded with: diffuse and specular colors, specular amount and
 * coefficient, reflectivity and opacity. The float setters clamp their input: the two specular
 * values have a lower bound of 0, and reflectivity and opacity are held to 0..1. The constructors
 * route those values through the setters, so the limits hold from the start. Colors are stored as
 * given, so a Color4f passed in or read out stays shared with the caller. Clone makes an
 * independent copy, which Sphere.Clone uses.
 */
using System;
using System.ComponentModel;

namespace LanbeDex.BraleLor.Raytracer
{
	#region Material
	/// <summary>
	/// Class describing a material.
	/// </summary>
	[System.Serializable]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Material : ICloneable
	{
		#region Data - Colors

		/// <summary>
		/// Diffuse color
		/// </summary>
		protected Color4f		m_diffuseColor		= new Color4f(1,0,0);
		/// <summary>
		/// The default highlight color is white.
		/// </summary>
		protected Color4f		m_specularColor		= new Color4f(1,1,1);
		#endregion

		#region Data - Attributes

		/// <summary>
		/// Specular amount
		/// </summary>
		protected float 		m_specularAmount		= 10;
		/// <summary>
		/// Specular coefficient
		/// </summary>
		protected float 		m_specularCoefficient	= 10;
		/// <summary>
		/// % Reflectivity
		/// </summary>
		protected float			m_reflectivity			= 0.5f;
		/// <summary>
		/// ToString returns this name, so an unnamed material prints as an empty string.
		/// </summary>
		protected string		m_name					= "";

		/// <summary>
		/// 1 is fully opaque; below 1 the tracer blends in a ray traced through the surface,
		/// weighted by 1 minus Opacity.
		/// </summary>
		protected float 		m_opacity				= 1;

		#endregion

		#region Properties

		/// <summary>
		/// Name of the material.
		/// </summary>
		[Viewable]
		[System.ComponentModel.Description("Name of the material")]
		[System.ComponentModel.Category("General")]

		public string Name 
		{ 
			get 
			{ 
				return m_name; 
			} 

			set 
			{ 
				m_name = value; 
			} 
		}

		[Editable]
		[System.ComponentModel.Description("Main (diffuse) color of object")]
		[System.ComponentModel.Category("Colors")]
		public Color4f DiffuseColor
		{
			get
			{ 
				return m_diffuseColor; 
			}

			set
			{
				m_diffuseColor = value;
			}
		}
		
		[Editable]
		[System.ComponentModel.Category("Colors")]
		[System.ComponentModel.Description("Color of specular highlights")]
		public Color4f SpecularColor
		{
			get
			{ 
				return m_specularColor; 
			}
	
			set
			{
				m_specularColor = value;
			}
		}

		[Editable]
		[System.ComponentModel.Category("Specular")]
		[System.ComponentModel.Description("Amount of specularity (0.0 - infinitity). Higher values increase size of specular area.")]
		public float SpecularAmount
		{
			get 
			{ 
				return m_specularAmount; 
			} 

			set 
			{ 
				m_specularAmount = value; 
				// Negative input is raised to 0, which switches the specular term off in the
				// tracer; there is no upper limit.
				if (m_specularAmount < 0.0f)
				{
					m_specularAmount = 0.0f;
				}
			} 
		}

		[Editable]
		[System.ComponentModel.Category("Specular")]
		[System.ComponentModel.Description("Specular Coefficient (0.0 - infinity). A higher value means the specular highlight is more focused.")]
		public float SpecularCoefficient
		{
			get 
			{ 
				return m_specularCoefficient; 
			} 

			set 
			{ 
				m_specularCoefficient = value; 
				// Only negative input is corrected. The tracer uses this value as the exponent on
				// the highlight cosine, so larger values narrow the highlight.
				if (m_specularCoefficient < 0.0f)
				{
					m_specularCoefficient = 0.0f;
				}
			} 
		}

		[Editable]
		[System.ComponentModel.Category("General")]
		[System.ComponentModel.Description("Amount of reflectivity of material (0.0 - 1.0). A reflectivity of 1.0 is a perfect mirror.")]
		public float Reflectivity
		{ 
			get 
			{ 
				return m_reflectivity; 
			} 

			set 
			{ 
				m_reflectivity = value; 
				// Clamped to 0..1, so 1.5 becomes 1.0 and -0.2 becomes 0. The tracer adds the
				// reflected ray's color times this value, and scales the local shading by 1 minus
				// it.
				if (m_reflectivity > 1.0f)
				{
					m_reflectivity = 1.0f;
				}
				else if (m_reflectivity < 0.0f)
				{
					m_reflectivity = 0.0f;
				}
			} 
		}

		[Editable]
		[System.ComponentModel.Category("General")]
		[System.ComponentModel.Description("Opacity of object (0.0 - 1.0). Opacity of 0.0 is completely transparent.")]
		public float Opacity
		{ 
			get 
			{ 
				return m_opacity; 
			} 

			set 
			{ 
				m_opacity = value; 
				// Clamped the same way; at 0 the tracer shows only the color seen through the
				// surface.
				if (m_opacity > 1.0f)
				{
					m_opacity = 1.0f;
				}
				else if (m_opacity < 0.0f)
				{
					m_opacity = 0.0f;
				}
			} 
		}
		#endregion

		#region Constructors

		public Material()
		{
		}

		public Material(Color4f DiffuseColor)
		{
			// Stored by reference, so changing the passed color later also changes this material.
			this.m_diffuseColor = DiffuseColor;
		}
		
		public Material(Color4f DiffuseColor, Color4f SpecularColor)
		{
			this.m_diffuseColor = DiffuseColor;
			this.m_specularColor = SpecularColor;
		}
		
		public Material(Color4f DiffuseColor, Color4f SpecularColor, float Reflectivity)
		{
			this.m_diffuseColor = DiffuseColor;
			this.m_specularColor = SpecularColor;
			// Assigned through the property, so an out-of-range value is clamped here too.
			this.Reflectivity = Reflectivity;
		}

		/// <summary>
		/// Opacity is not a parameter of any constructor, so it keeps its default of 1.
		/// </summary>
		public Material(	Color4f DiffuseColor, 
							Color4f SpecularColor, 
							float Reflectivity, 
							float SpecularAmount, 
							float SpecularCoefficient)
		{
			this.m_diffuseColor = DiffuseColor;
			this.m_specularColor = SpecularColor;
			this.Reflectivity = Reflectivity;
			this.SpecularAmount = SpecularAmount;
			this.SpecularCoefficient = SpecularCoefficient;
		}

		#endregion

		#region Overridden methods
		public override string ToString()
		{
			return m_name;
		}

		/// <summary>
		/// Returns a deep copy of this material object.
		/// </summary>
		public object Clone()
		{
			// Both colors are cloned, so the copy can be recolored without touching this material;
			// the name reference is copied as is, since strings cannot change.
			Material	Material				= new Material();
			Material.m_diffuseColor				= (Color4f)this.m_diffuseColor.Clone();
			Material.m_reflectivity				= this.m_reflectivity;
			Material.m_specularAmount			= this.m_specularAmount;
			Material.m_specularCoefficient		= this.m_specularCoefficient;
			Material.m_specularColor			= (Color4f)this.m_specularColor.Clone();
			Material.m_opacity					= this.m_opacity;
			Material.m_name						= this.m_name;



			return Material;
		}
		#endregion
	}
	#endregion
}
