/*
 * Checks the ray tracer's shapes in two ways. Some tests go through the main window: they add
 * shapes from its menu, render, and read back pixels. Others build shapes, or a whole Scene with a
 * Tracer, and ask directly for hit distances, normals, materials and ray colours, calling
 * DoPreRenderCalculations before any hit test. Several tests check that hit tests leave the ray
 * and the shape's own coordinates unchanged. One test saves and reloads a scene through the SOAP
 * formatter.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;
using System.Windows.Forms;
using LanbeDex.BraleLor.Forms;
using LanbeDex.BraleLor.Primitives;
using LanbeDex.BraleLor.Raytracer;
using Xunit;

namespace LanbeDex.BraleLor.Tests
{
	public class ShapeTests
	{
		[Fact]
		public void ATransparentSphereAtTheOriginRenders()
		{
			using (MainForm form = Program.Start())
			{
				Program.Call(form, "NewScene");
				// NewScene leaves no shapes, so the added sphere is the only one. This render
				// keeps the default image size rather than the small one.
				Program.AddShape(form, typeof(Sphere)).Material.Opacity = 0.5f;
				Program.Render(form);

				// The sphere's red, blended with what shows through it
				Color c = Program.Get<Bitmap>(form, "bmp").GetPixel(320, 336);
				Assert.True(c.R > 0 && c.G > 0 && c.R != c.G, c.ToString());
			}
		}

		[Fact]
		public void AFullyTransparentSphereShowsWhatLiesBehindItAndLeavesTheRayAsItWas()
		{
			Scene scene = new Scene();
			scene.Camera = new Camera(new Vector3f(0, 1, -5));
			Sphere sphere = new Sphere(new Vector3f(0, 1, 20), 1);
			sphere.Material.Opacity = 0;
			sphere.Material.Reflectivity = 0;
			Sphere mirror = new Sphere(new Vector3f(5, 1, 20), 1);
			scene.AddShape(sphere);
			scene.AddShape(mirror);
			RayTraceSettings settings = new RayTraceSettings();
			settings.LoadDefaults();
			Tracer tracer = new Tracer(settings, scene);
			tracer.DoPreRenderCalculations();

			// In through the front, out through the back, on a ray running towards the origin
			Assert.Equal(scene.BackgroundColor.ToString(), tracer.GetColorOfRay(new Ray(new Vector3f(0, 1, 40), new Vector3f(0, 0, -1))).ToString());

			// A reflection leaves the direction of the ray that met the shape
			Ray ray = new Ray(new Vector3f(5, 1, -5), new Vector3f(0.01f, 0, 1));
			// The direction is kept as a string before the trace, so the check compares values and
			// does not depend on whether Direction returns the same object.
			string direction = ray.Direction.ToString();
			tracer.GetColorOfRay(ray);
			Assert.Equal(direction, ray.Direction.ToString());
		}

		[Fact]
		public void AConeStandsOnItsBaseAndEndsAtItsApexWhereverItIs()
		{
			// Base of radius 1 centred on (3, 0, 0), apex at (3, 2, 0)
			Cone cone = new Cone(new Vector3f(3, 0, 0), new Vector3f(0, 1, 0), 1, 2);
			// A ray from (3, 1, -5) along +z meets the cone at height 1 of 2, where the radius is
			// 0.5, so at z = -0.5 after 4.5 units. The radius shrinks 1 over a height of 2, so the
			// normal there is (0, 1, -2) normalized.
			cone.DoPreRenderCalculations();

			// Half way up the radius is 0.5: the near side, not the far one
			Assert.Equal(4.5f, cone.DistanceToHit(new Ray(new Vector3f(3, 1, -5), new Vector3f(0, 0, 1))), 3);
			Vector3f normal = cone.NormalAtPoint(new Vector3f(3, 1, -0.5f));
			Assert.Equal(new float[] { 0, 0.447f, -0.894f }, new float[] { normal.X, (float)Math.Round(normal.Y, 3), (float)Math.Round(normal.Z, 3) });

			// Above the apex, and beside the cone
			Assert.Equal(-1, cone.DistanceToHit(new Ray(new Vector3f(3, 2.5f, -5), new Vector3f(0, 0, 1))));
			// At x = 0 the ray passes three units from the axis, well outside the base radius of
			// 1.
			Assert.False(cone.IsHit(new Ray(new Vector3f(0, 1, -5), new Vector3f(0, 0, 1))));
		}

		[Fact]
		public void ARayFromInsideOrAboveMeetsTheSurfaceWhereItStands()
		{
			Sphere sphere = new Sphere();
			sphere.DoPreRenderCalculations();
			Ray fromInside = new Ray(new Vector3f(0, 0, -0.5f), new Vector3f(0, 0, 1));
			Assert.True(sphere.IsHit(fromInside));
			// The default sphere's far side is at z = 1, so a ray from z = -0.5 reaches it after
			// 1.5 units.
			Assert.Equal(1.5f, sphere.DistanceToHit(fromInside), 3);

			// The inner wall of an open cylinder, and its normal facing in
			Cylinder cylinder = new Cylinder();
			cylinder.DoPreRenderCalculations();
			Assert.Equal(1, cylinder.DistanceToHit(new Ray(new Vector3f(0, 0.5f, 0), new Vector3f(1, 0, 0))), 3);
			Assert.Equal(-1, cylinder.NormalAtPoint(new Vector3f(1, 0.5f, 0)).X, 3);

			// The top cap of a capped cylinder stands at its height, not at its base
			cylinder.Capped = true;
			cylinder.DoPreRenderCalculations();
			// The direction (0, -4, 1) has length sqrt(17), so the expected distance puts the hit
			// at (0.5, 1, 0), on a cap one unit above the base.
			Assert.Equal(Math.Sqrt(17), cylinder.DistanceToHit(new Ray(new Vector3f(0.5f, 5, -1), new Vector3f(0, -4, 1))), 3);
		}

		[Fact]
		public void TheCheckerboardsTilesEitherSideOfItsOriginDifferAndOppositeVectorsAreHalfATurnApart()
		{
			Checkerboard board = new Checkerboard();
			board.DoPreRenderCalculations();
			// Points half a unit either side of the origin, along x or along z, fall on
			// neighbouring tiles and get different Material objects.
			Assert.NotSame(board.GetMaterialAtPoint(new Vector3f(-0.5f, 0, 0.5f)), board.GetMaterialAtPoint(new Vector3f(0.5f, 0, 0.5f)));
			Assert.NotSame(board.GetMaterialAtPoint(new Vector3f(0.5f, 0, -0.5f)), board.GetMaterialAtPoint(new Vector3f(0.5f, 0, 0.5f)));

			// Rounding takes the cosine of these just past -1
			Assert.Equal(Math.PI, Vector3f.AngleRadians(new Vector3f(6.4f, 0.3f, 2.5f), new Vector3f(-6.4f, -0.3f, -2.5f)), 5);
		}

		[Fact]
		public void AFlatShapesHitTestKeepsTheRaysDirection()
		{
			Polygon polygon = new Polygon(new Vector3f[] { new Vector3f(-1, 0, -1), new Vector3f(1, 0, -1), new Vector3f(0, 0, 1) });
			Disc disc = new Disc();
			polygon.DoPreRenderCalculations();
			disc.DoPreRenderCalculations();

			// Above the plane, and starting in it
			foreach (float height in new float[] { 1, 0 })
			{
				// This ray runs parallel to the plane, so both shapes answer -1, and afterwards
				// its direction must still read exactly as it was given.
				Ray ray = new Ray(new Vector3f(-5, height, 0), new Vector3f(1, 0, 0));
				Assert.Equal(-1, polygon.DistanceToHit(ray));
				Assert.Equal(-1, disc.DistanceToHit(ray));
				Assert.False(disc.IsHit(ray));
				Assert.Equal("[1.0 0.0 0.0]", ray.Direction.ToString());
			}

			// A ray that meets them, to the last bit
			Ray hit = new Ray(new Vector3f(0.1f, 3, -0.7f), new Vector3f(0.03f, -1, 0.11f));
			float[] direction = { hit.Direction.X, hit.Direction.Y, hit.Direction.Z };
			// Ten repeated hit tests let any change made to the direction accumulate. The exact
			// float comparison after the loop then catches even a last-bit change.
			for (int i = 0; i < 10; i++)
			{
				Assert.True(polygon.DistanceToHit(hit) > 0);
				Assert.True(disc.DistanceToHit(hit) > 0 && disc.IsHit(hit));
			}
			Assert.Equal(direction, new float[] { hit.Direction.X, hit.Direction.Y, hit.Direction.Z });
		}

		[Fact]
		public void AFarHitTestLeavesPolygonVerticesAndSpherePositionExact()
		{
			float[][] vertices = { new float[] { 0.3f, 0, 0.7f }, new float[] { 1.3f, 0, 0.7f }, new float[] { 0.3f, 0, 2.3f } };
			Polygon polygon = new Polygon(Array.ConvertAll(vertices, v => new Vector3f(v[0], v[1], v[2])));
			polygon.DoPreRenderCalculations();
			// Meets the polygon's plane about 1e8 units away
			polygon.DistanceToHit(new Ray(new Vector3f(0, 1, 0), new Vector3f(1, -1e-8f, 0)));
			// Float arrays compare element by element, so any change to a vertex during the far
			// hit test fails here.
			Assert.Equal(vertices, Array.ConvertAll(polygon.Vertices, v => new float[] { v.X, v.Y, v.Z }));

			Sphere sphere = new Sphere();
			sphere.Position = new Vector3f(0.3f, 0.7f, 2.3f);
			sphere.DoPreRenderCalculations();
			// At 1e8 adjacent floats are 8 apart, so any arithmetic done in place on the position
			// would not come back to its exact values.
			Ray far = new Ray(new Vector3f(0.1f, -1, 1e8f), new Vector3f(0, 0, -1));
			sphere.DistanceToHit(far);
			sphere.IsHit(far);
			Assert.Equal(new float[] { 0.3f, 0.7f, 2.3f }, new float[] { sphere.Position.X, sphere.Position.Y, sphere.Position.Z });
		}

		[Fact]
		public void ARayTowardsAMeshCornerHitsIt()
		{
			// A cube from -2 to 2: 8 vertices, 12 triangles, read where the decimal mark is a comma
			string file = Path.GetTempFileName();
			// The first line gives the vertex and polygon counts, then one vertex per line. Each
			// triangle follows as its vertex count and three indices counted from 1.
			File.WriteAllText(file, "8 12\n-2.0 -2 -2\n2.0 -2 -2\n2 2 -2\n-2 2 -2\n-2 -2 2\n2 -2 2\n2 2 2\n-2 2 2\n"
				+ "3 1 2 3\n3 1 3 4\n3 5 7 6\n3 5 8 7\n3 1 4 8\n3 1 8 5\n3 2 6 7\n3 2 7 3\n3 1 5 6\n3 1 6 2\n3 4 3 7\n3 4 7 8\n");
			PolygonMesh mesh = new PolygonMesh();
			// Under de-DE the decimal mark is a comma, so the "2.0" entries test that the mesh
			// reader does not parse by the thread's culture. The finally block restores the
			// culture for later tests.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				mesh.OriginalFilename = file;
				mesh.DoPreRenderCalculations();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			File.Delete(file);
			Assert.Equal(8, mesh.NumVertices);
			Assert.Equal(12, mesh.NumPolygons);

			Ray ray = new Ray(new Vector3f(0, 0, -10), new Vector3f(1.9f, 1.5f, 8));
			// One length of the direction from (0, 0, -10) reaches (1.9, 1.5, -2), on the front
			// face near its (2, 2, -2) corner. That length is therefore the expected distance.
			Assert.Equal(Math.Sqrt(1.9 * 1.9 + 1.5 * 1.5 + 8 * 8), mesh.DistanceToHit(ray), 3);
		}

		[Fact]
		public void ARayTowardsACylindersRimHitsIt()
		{
			Cylinder cylinder = new Cylinder();
			cylinder.DoPreRenderCalculations();

			// From the camera of a new scene to a point of the wall just above the base's rim
			Ray ray = new Ray(new Vector3f(0, 1, -5), new Vector3f(-0.9f, -0.95f, 4.57f));
			float distance = cylinder.DistanceToHit(ray);
			// The range brackets the distance to the aimed-at wall point, so a miss (-1) or a hit
			// on the far wall fails.
			Assert.InRange(distance, 4.5f, 4.76f);
		}

		[Fact]
		public void EachShapeOfTheShapesMenuStandsInSceneAndTreeAndSaves()
		{
			using (MainForm form = Program.Start())
			{
				Program.Call(form, "NewScene");
				Hashtable menuShapes = Program.Get<Hashtable>(form, "menuShapes");
				// Only items that are keys of menuShapes add a shape; any other item of the Shapes
				// menu is skipped.
				foreach (MenuItem item in Program.Get<MenuItem>(form, "mainMenuItemShapes").MenuItems)
					if (menuShapes.Contains(item))
						Program.Call(form, "OnAddNewShape", item, EventArgs.Empty);
				Scene scene = Program.Get<Scene>(form, "m_scene");

				string added = "";
				foreach (TreeNode node in Program.Get<TreeView>(form, "treeViewScene").Nodes[2].Nodes)
					added += node.Text;
				// Each node reads as the type name, a colon and the still empty shape name, in the
				// order the menu lists them.
				Assert.Equal("Checkerboard: Cylinder: Disc: Plane: Polygon: PolygonMesh: Sphere: ", added);
				for (int i = 0; i < scene.NumShapes; i++)
					Assert.Same(scene.Shapes[i], ((SceneNodeInfo)Program.Get<TreeView>(form, "treeViewScene").Nodes[2].Nodes[i].Tag).Data);

				// A polygon without vertices is the render's "Scene error"
				BadlyFormedObjectException error = Assert.Throws<BadlyFormedObjectException>(delegate { new Tracer(Program.Get<RayTraceSettings>(form, "traceSettings"), scene).DoPreRenderCalculations(); });
				// The polygon added from the menu has no vertices, so the tracer's pre-render step
				// throws before any render.
				Assert.Equal("Polygons must have at least 3 vertices.", error.Message);

				// As Save and OpenScene do
				MemoryStream stream = new MemoryStream();
				new SoapFormatter().Serialize(stream, scene);
				stream.Position = 0;
				// The stream is rewound first, and deserializing gives a separate Scene whose
				// shapes are checked by count, order and type against the original.
				Scene loaded = (Scene)new SoapFormatter().Deserialize(stream);

				Assert.Equal(7, loaded.NumShapes);
				for (int i = 0; i < scene.NumShapes; i++)
					Assert.Equal(scene.Shapes[i].GetType(), loaded.Shapes[i].GetType());
			}
		}
	}
}
