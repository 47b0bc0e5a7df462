using System;
using System.Collections;

using LanbeDex.BraleLor.Raytracer;
using LanbeDex.BraleLor.Primitives;

namespace LanbeDex.BraleLor.Raytracer
{
	#region Tracer
	/// <summary>
	/// Summary description for Tracer.
	/// </summary>
	public class Tracer
	{
		#region Data members

		private Scene 	m_scene 		= null;
		private	RayTraceSettings	m_settings	= new RayTraceSettings();
		/// <summary>
		/// Full supersampled resolution. For example, width 640 with 4 subpixels gives 640 * 2 =
		/// 1280. A subpixel count that is not a perfect square is truncated by the square root.
		/// </summary>
		private int		m_widthAA		= 0;
		private int		m_heightAA		= 0;
		
		private int		m_traceLevels	= 999;
		private ArrayList	m_shapes	= null;

		#endregion
	
		private RayTraceSettings Settings
		{
			get
			{
				return m_settings;
			}
			set
			{
				m_settings = value;
				// Recomputed here and in the change handlers, so these values must stay in step
				// with Settings.
				m_widthAA = (m_settings.ImageWidth * (int)Math.Sqrt(m_settings.SubPixels));
				m_heightAA = (m_settings.ImageHeight * (int)Math.Sqrt(m_settings.SubPixels));
				m_traceLevels = m_settings.TraceLevels;	
			}
		}



		public Tracer(RayTraceSettings	Settings, Scene Scene)
		{
			// The tracer shares the caller's settings object, so the handlers below see the changes
			// made to it.
			this.Settings			= Settings;
			m_scene					= Scene;

			m_settings.ImageSizeChanged += new EventHandler(m_settings_ImageSizeChanged);
			m_settings.TraceLevelsChanged += new System.EventHandler(m_settings_TraceLevelsChanged);
			m_settings.SubPixelsChanged += new System.EventHandler(m_settings_SubPixelsChanged);
		}

		/// <summary>
		/// Must run before GetColorOfRay. It filters by centre distance from the camera, so a large
		/// shape whose centre is beyond MaxDepth is dropped even if its surface is closer.
		/// </summary>
		public void DoPreRenderCalculations()
		{
			// Copy shapes in scene and remove any shape that is not
			// within our max depth

			m_shapes = new ArrayList();
			foreach (Shape S in m_scene)
			{
				Vector3f	Dist		= m_scene.Camera.Position - S.Position;
				float		DistMag		= Dist.Magnitude;
				if (DistMag <= m_settings.MaxDepth)
				{
					m_shapes.Add(S);
					S.DoPreRenderCalculations();
				}
			}
		}


		public Color4f GetColorOfRay(Ray	ray)
		{
			return GetColorOfRay(ray, 0);
		}

		private Color4f GetColorOfRay(Ray	ray, int level)
		{
			Stats.NumberOfRaysTraced++;

			int				Count		= m_shapes.Count;
			Shape			Closest		= null;
			float			Distance	= System.Single.MaxValue;


			for (int x=0; x < Count; x++)
			{
				Shape	Shape		= (Shape)m_shapes[x];
				float	D			= Shape.DistanceToHit(ray);
				// A zero distance is rejected, which skips hits exactly at the ray start.
				if (D > 0 && 
					D < Distance) 
				{
					Distance 		= D;
					Closest 		= Shape;
				}
			}

			if (Closest != null)
			{
				// Multiply by 0.999 to avoid severed lines connecting objects

				Vector3f	Point 	= (Vector3f)ray.Start.Clone();
				// The hit point is pulled back slightly toward the ray start, so secondary rays do
				// not immediately hit the same surface.
				Point.Add(ray.Direction * (0.999f * Distance));


				return GetColorOfRayFromLight(Closest, Point, ray.Direction, Distance, level);		
			}
			else
			{
				return m_scene.BackgroundColor;
			}
		}

		/// <summary>
		/// A preview without lighting. It uses the full shape list and returns the first shape hit
		/// in list order, not the nearest.
		/// </summary>
		public Color4f GetQuickColorOfRay(Ray	ray)
		{
			foreach (Shape S in m_scene)
			{
				if (S.IsHit(ray))
				{
					return S.Material.DiffuseColor;
				}
			}

			return m_scene.BackgroundColor;		
		}

		private Color4f GetColorOfRayFromLight(Shape S, Vector3f Point, Vector3f RayDirection, float HitDistance, int level)
		{
			Material		M		= S.GetMaterialAtPoint(Point);
			Color4f			Color	= new Color4f(0.0f, 0.0f, 0.0f);


		
			Vector3f Normal 	= S.NormalAtPoint(Point);
			// The cosine between the incoming ray and the surface normal. The reflection is
			// d + 2(-d·n)n.
			float 	 Cosine		= -Vector3f.Dot(RayDirection, Normal);

			// A copy, so the incoming direction stays as it was for the caller and the refraction
			Vector3f reflectDir	= (Vector3f)RayDirection.Clone();

			reflectDir.Add(Normal * (2.0f * Cosine));


			// Recursion stops once level reaches m_traceLevels. Each reflection adds one level.
			if (M.Reflectivity != 0 && level < m_traceLevels)
			{
				// Compute direction of reflected ray

				// Create a new ray
				Ray		Reflection	= new Ray(Point, reflectDir);

				// Compute color of reflected ray and add it to result

				Color4f	ReflectedColor	= (Color4f)GetColorOfRay(Reflection, level + 1).Clone();

				ReflectedColor.Multiply(M.Reflectivity);
				Color.Add(ReflectedColor);

			}
			
			Vector3f 	LightDir;
			float		NdotL;

			Color4f Result 	= new Color4f(M.DiffuseColor.Red, M.DiffuseColor.Green, M.DiffuseColor.Blue);
			
			Result.Multiply(m_scene.AmbientLight);
			Color4f Intensity = new Color4f();

			foreach (Light L in m_scene.Lights)
			{
				Intensity.Red 	= 0;
				Intensity.Green	= 0;
				Intensity.Blue 	= 0;

				LightDir 		= (Point - L.Position);
				// LightDir points from the light to the surface, so it is negated to get the
				// cosine term.
				NdotL 			= -Vector3f.Dot(LightDir, Normal);

				// Light from behind a surface should not add illumination

				if (NdotL < 0)
				{
					continue;
				}

				float Distance 	= LightDir.Magnitude;
				float Attn 		= 1/Distance;
				LightDir.Normalize();
				// Dividing by the distance turns NdotL into the true cosine, because LightDir was
				// not unit length when the dot product was taken.
				NdotL			/= Distance;

				Ray Displacement = new Ray(Point, LightDir * -1);
				// Shadow test against every scene shape, including those excluded by MaxDepth, up
				// to the light's distance.
				if (!RaySegmentHitsAnything(Displacement, Distance))
				{
					// The diffuse term is cosine times 1/distance. For example, a cosine of 0.5 at
					// distance 2 gives 0.25.
					float	Att2	= NdotL * Attn;

					Intensity.Red 		= M.DiffuseColor.Red * Att2;
					Intensity.Green 	= M.DiffuseColor.Green * Att2;
					Intensity.Blue 		= M.DiffuseColor.Blue * Att2;

					// Compute specular color - if it exists

					if (M.SpecularAmount != 0)
					{
						float	Wr		= -Vector3f.Dot(reflectDir, LightDir);
						
						// Light from behind a surface should not specular
						if (Wr > 0)
						{
							float	SpecularLight	= Wr * Attn * (float)Math.Pow(Wr, M.SpecularCoefficient) * M.SpecularAmount;
							Intensity.Add(SpecularLight);
						}
					}	
					Intensity.Multiply(L.Color);
					Result.Add(Intensity);
				}
			}

			// The local lighting gets the share of the colour that reflection did not take.
			Result.Multiply(1.0f - M.Reflectivity);
			Color.Add(Result);



			// Handle transparency
			if (M.Opacity < 1.0 && level < m_traceLevels)
			{
				// Cheat's transparency algorithm 
				// refractivity == 1.0f

				Color4f	trColor		= new Color4f(0.0f, 0.0f, 0.0f);
				float	refractivity = 1.0f;
				float	newRefractivity = 1.0f;
				float cInd 			= Vector3f.Dot(Normal, RayDirection);
				
				// With both indices equal to 1, refractDir reduces to the incoming direction, so
				// the ray passes straight through.
				float aV 			= 1.0f - (refractivity / newRefractivity) * (refractivity / newRefractivity) * (1.0f - cInd * cInd);
				float sqr 			= (float)Math.Sqrt(aV);
				// A ray leaving the shape runs along the outward normal; the root then takes the
				// other sign, as it would for the normal turned to face the ray.
				if (cInd > 0)
					sqr 			= -sqr;

				Vector3f	refractDir = RayDirection * (refractivity / newRefractivity) - Normal * (sqr + (refractivity / newRefractivity * cInd));
				
				// Undoes the 0.999 pull-back along the incoming ray and nudges the point slightly
				// past the surface, by a ten-thousandth of the hit's distance.
				Ray			ray			= new Ray(Point + RayDirection * (0.0011f * HitDistance), refractDir);
				Color4f		trColor2	= GetColorOfRay(ray, level + 1);

				trColor		= trColor2 * (1.0f - M.Opacity);
				// The result is a linear blend weighted by opacity.
				Color		= Color * M.Opacity + trColor;

			}

			return Color;

		}

		private bool RaySegmentHitsAnything(Ray ray, float Distance)
		{
			ArrayList	Shapes  = m_scene.Shapes;
			int			Count	= Shapes.Count;
			for (int x=0; x < Count; x++)
			{
				Shape	Shape		= (Shape)Shapes[x];
				float	D			= Shape.DistanceToHit(ray);
				// Unlike the primary search, this accepts D equal to 0.
				if (D >= 0 && D < Distance) 
				{
					return true;
				}
			}
			return false;
		}

		public Ray GetRayFromPixel(int X, int Y)
		{
			float	HorizFrac		= (float)X / (float)m_settings.ImageWidth;
			float	VertFrac		= (float)Y / (float)m_settings.ImageHeight;
		
			// Maps the pixel into camera space at z = 1, scaling x by the aspect ratio. The camera
			// looks along +z and LookAt is ignored.
			Vector3f	ImageFrac	= new Vector3f((HorizFrac - 0.5f) * m_settings.AspectRatio, -(VertFrac - 0.5f), 1.0f);
			return new Ray(m_scene.Camera.Position, ImageFrac);
		}

		public Ray GetRayFromPixelAA(int X, int Y, int subX, int subY)
		{
			// The subpixel index is added within the pixel grid. For example, with X 3, subpixel
			// grid 2 and subX 1, the position is 7 / m_widthAA.
			float	HorizFrac		= (float)(X * (int)Math.Sqrt(m_settings.SubPixels) + subX) / (float)m_widthAA;
			float	VertFrac		= (float)(Y * (int)Math.Sqrt(m_settings.SubPixels) + subY) / (float)m_heightAA;
		
			Vector3f	ImageFrac	= new Vector3f((HorizFrac - 0.5f) * m_settings.AspectRatio, -(VertFrac - 0.5f), 1.0f);

			return new Ray(m_scene.Camera.Position, ImageFrac);
		}

		#region Event handlers
		private void m_settings_ImageSizeChanged(object sender, System.EventArgs e)
		{
			m_widthAA = (m_settings.ImageWidth * (int)Math.Sqrt(m_settings.SubPixels));
			m_heightAA = (m_settings.ImageHeight * (int)Math.Sqrt(m_settings.SubPixels));
		}

		private void m_settings_TraceLevelsChanged(object sender, System.EventArgs e)
		{
			m_traceLevels = m_settings.TraceLevels;		
		}

		private void m_settings_SubPixelsChanged(object sender, System.EventArgs e)
		{
			m_widthAA = (m_settings.ImageWidth * (int)Math.Sqrt(m_settings.SubPixels));
			m_heightAA = (m_settings.ImageHeight * (int)Math.Sqrt(m_settings.SubPixels));
		}


		#endregion

	}
	#endregion	

}
