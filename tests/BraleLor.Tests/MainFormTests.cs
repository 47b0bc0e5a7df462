/*
 * Drives the main window end to end with xUnit. Each test starts a form through Program.Start and
 * reaches its controls and private fields by name with Program.Get. It invokes handlers with
 * Program.Call and answers each dialog a call will raise by registering a handler with
 * Program.OnDialog before the call. Renders go through Program.Render, and ChooseSmallImage picks
 * 320 x 240. Files written go to the temporary folder and are deleted in the test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;
using System.Windows.Forms;
using LanbeDex.BraleLor;
using LanbeDex.BraleLor.Forms;
using LanbeDex.BraleLor.Primitives;
using LanbeDex.BraleLor.Raytracer;
using Xunit;

namespace LanbeDex.BraleLor.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void StartShowsTheDefaultSceneInTheTree()
		{
			// Each test works on its own form, disposed when the test ends.
			using (MainForm form = Program.Start())
			{
				TreeNodeCollection nodes = Program.Get<TreeView>(form, "treeViewScene").Nodes;

				// Top-level nodes come in a fixed order: camera, lights, shapes, then the ambient
				// light and the background colour as text.
				Assert.Equal(new string[] { "Camera", "Lights", "Shapes", "Ambient Light: 1.0 1.0 1.0]", "Background Color: 0.0 0.2 0.2]" },
					new string[] { nodes[0].Text, nodes[1].Text, nodes[2].Text, nodes[3].Text, nodes[4].Text });
				// The default scene holds two lights and three shapes, listed as sphere,
				// checkerboard, polygon.
				Assert.Equal(2, nodes[1].Nodes.Count);
				Assert.Equal("Sphere: ", nodes[2].Nodes[0].Text);
				Assert.Equal("Checkerboard: ", nodes[2].Nodes[1].Text);
				Assert.Equal("Polygon: ", nodes[2].Nodes[2].Text);
			}
		}

		[Fact]
		public void RenderDrawsTheSphereWhereItStandsAndTheBackgroundElsewhere()
		{
			using (MainForm form = Program.Start())
			{
				// The title, the picture and the status bar change on the window's own thread
				Thread window = Thread.CurrentThread;
				// Set if the title or the picture box changes on any thread but this one; it must
				// still be false after the render.
				bool elsewhere = false;
				form.TextChanged += delegate { elsewhere |= Thread.CurrentThread != window; };
				Program.Get<PictureBox>(form, "pictureBox1").Paint += delegate { elsewhere |= Thread.CurrentThread != window; };

				Program.Render(form);
				Assert.False(elsewhere);
				Bitmap bmp = Program.Get<Bitmap>(form, "bmp");

				// The sphere at (0, 0, 2) seen from (0, 1, -5) covers the middle of the picture just
				// below its centre; the top of the picture is sky.
				Assert.Equal(new Size(640, 480), bmp.Size);
				// Row 309 is 69 below the centre row 240 of the 480-high image. Blue must be more
				// than twice red and green, and the colour is printed if the check does not hold.
				Color sphere = bmp.GetPixel(320, 309);
				Assert.True(sphere.B > 2 * sphere.R && sphere.B > 2 * sphere.G, sphere.ToString());
				// The top row is the background colour: 0.2 of 255 is 51 for green and blue.
				Assert.Equal(Color.FromArgb(0, 51, 51), bmp.GetPixel(320, 0));
				Assert.Equal("Ready", Program.Get<StatusBarPanel>(form, "statusBarPanelGeneral").Text);
				// Once the render is done, the status bar is back to Ready and the statistics box
				// reports an elapsed time.
				Assert.Contains("Elapsed Time: ", Program.Get<RichTextBox>(form, "richTextBoxStats").Text);

				// Render > Stop ends a render that has just begun
				Program.Call(form, "StartRendering");
				// Stop comes right after start. Join waits at most 10 seconds for the thread, and
				// fewer than 480 traced lines shows the 640 x 480 render ended before its last
				// row.
				Program.Call(form, "StopRendering");
				Assert.True(Program.Get<Thread>(form, "renderThread").Join(10000));
				Assert.True(Stats.NumberOfLinesTraced < 480);
				Assert.False(Program.Get<bool>(form, "bRendering"));
			}
		}

		[Fact]
		public void TheChosenImageSizeIsTheNextRendersSize()
		{
			using (MainForm form = Program.Start())
			{
				ComboBox sizes = Program.Get<ComboBox>(form, "comboBoxImageSize");
				Assert.Equal("640 x 480", sizes.Text);

				Program.ChooseSmallImage(form);
				Program.Render(form);

				Assert.Equal("320 x 240", sizes.Text);
				// The combo keeps the chosen size after the render, and the bitmap is built at
				// that size.
				Assert.Equal(new Size(320, 240), Program.Get<Bitmap>(form, "bmp").Size);
			}
		}

		[Fact]
		public void SaveOutputWritesTheRenderInTheChosenFormat()
		{
			using (MainForm form = Program.Start())
			{
				Program.ChooseSmallImage(form);
				Program.Render(form);
				// Set straight in the settings so the save dialog should open on index 3, which
				// the last assert shows is PNG.
				Program.Get<global::BraleLor.Settings>(form, "m_settings").Program.DefaultExportTypeIndex = 3;
				global::BraleLor.ImageFormatInfo[] formats = Program.Get<global::BraleLor.ImageFormatInfo[]>(form, "imageFormats");

				// One save per format, each answered by a handler registered before SaveOutput
				// raises the dialog.
				for (int n = 0; n < formats.Length; n++)
				{
					// The name has no extension; the program appends the chosen format's
					// extension, which is added below to find the written file.
					string file = Path.Combine(Path.GetTempPath(), "BraleLorOutput");
					int opensOn = -1;
					Program.OnDialog("DialogForm", delegate(Form dialog)
					{
						// The format list is found as a combo box in drop-down-list style.
						ComboBox type = Program.Find<ComboBox>(dialog, delegate(ComboBox c) { return c.DropDownStyle == ComboBoxStyle.DropDownList; });
						// Read before changing it, to check which choice the dialog opened on.
						opensOn = type.SelectedIndex;
						type.SelectedIndex = n;
						Program.ChooseFile(dialog, file);
					});
					Program.Call(form, "SaveOutput");

					// The dialog opens on the default export type, and adds the chosen one's extension
					Assert.Equal(3, opensOn);
					file += "." + formats[n].Extension;
					// Image.FromFile keeps the file locked until the image is disposed, so the
					// using block must end before File.Delete.
					using (Image saved = Image.FromFile(file))
					{
						// RawFormat reflects the encoding actually written, not just the file's
						// extension.
						Assert.Equal(formats[n].Format.Guid, saved.RawFormat.Guid);
						Assert.Equal(new Size(320, 240), saved.Size);
					}
					File.Delete(file);
				}
				Assert.Equal("PNG", formats[3].DisplayName);
			}
		}

		[Fact]
		public void HelpAboutShowsTheVersionAndClosesWithOK()
		{
			using (MainForm form = Program.Start())
			{
				string shown = null;
				Program.OnDialog("AboutForm", delegate(Form about)
				{
					// Collects each control's text followed by a bar; shown starts null, and null
					// plus a string gives that string.
					foreach (Control c in about.Controls)
						shown += c.Text + "|";
					((Button)about.AcceptButton).PerformClick();
				});
				Program.Call(form, "menuItemAbout_Click", form, EventArgs.Empty);

				Assert.Contains("BraleLor|", shown);
				// Must match the text AboutForm builds from the assembly version.
				Assert.Contains("Version " + typeof(MainForm).Assembly.GetName().Version + "|", shown);
			}
		}

		[Fact]
		public void AntiAliasingAveragesTheSubpixelRays()
		{
			using (MainForm form = Program.Start())
			{
				Program.ChooseSmallImage(form);
				Program.Render(form);
				// Cloned so the comparison uses a copy of the first render that the form does not
				// hold.
				Bitmap plain = (Bitmap)Program.Get<Bitmap>(form, "bmp").Clone();

				ToolBarButton button = Program.Get<ToolBarButton>(form, "toolBarButtonAntiAlias");
				button.Pushed = true;
				// The button is pushed before the handler runs, as it would be after a click; the
				// subpixel list then becomes usable.
				Program.Call(form, "toolBar1_ButtonClick", form, new ToolBarButtonClickEventArgs(button));
				Assert.True(Program.Get<ComboBox>(form, "comboBoxSubpixels").Enabled);
				Program.Render(form);
				Bitmap smooth = Program.Get<Bitmap>(form, "bmp");

				// The sky stays as it was; the edges take the average of their subpixels
				Assert.Equal(plain.GetPixel(160, 0), smooth.GetPixel(160, 0));
				int changed = 0;
				// Row 154 is row 309 of the 480-high image halved, just below the sphere's centre;
				// at least one pixel along it must change.
				for (int x = 0; x < 320; x++)
					if (plain.GetPixel(x, 154) != smooth.GetPixel(x, 154))
						changed++;
				Assert.NotEqual(0, changed);
			}
		}

		[Fact]
		public void TraceDepthZeroDropsTheReflectionAndANonIntegerIsRefused()
		{
			using (MainForm form = Program.Start())
			{
				Program.ChooseSmallImage(form);
				ComboBox depth = Program.Get<ComboBox>(form, "comboBoxDepth");
				RayTraceSettings settings = Program.Get<RayTraceSettings>(form, "traceSettings");

				// The handler is called directly after setting the text so the new depth takes
				// effect at once.
				depth.Text = "0";
				Program.Call(form, "OnDepthChanged", depth, EventArgs.Empty);
				Program.Render(form);
				// Point (160, 178) lies on the lower half of the sphere.
				Color flat = Program.Get<Bitmap>(form, "bmp").GetPixel(160, 178);

				depth.Text = "1";
				Program.Call(form, "OnDepthChanged", depth, EventArgs.Empty);
				Program.Render(form);
				Color mirrored = Program.Get<Bitmap>(form, "bmp").GetPixel(160, 178);

				// The lower half of the blue sphere mirrors the red and green checkerboard
				Assert.True(flat.R == 0 && flat.G == 0, flat.ToString());
				Assert.True(mirrored.R + mirrored.G > 0, mirrored.ToString());

				bool refused = false;
				Program.OnDialog("MessageBoxForm", delegate(Form box) { refused = true; Program.Press(box, "OK"); });
				depth.Text = "two";
				Program.Call(form, "OnDepthChanged", depth, EventArgs.Empty);
				Assert.True(refused);
				// The rejected text leaves the last valid depth of 1 in place.
				Assert.Equal(1, settings.TraceLevels);
			}
		}

		[Fact]
		public void TheChosenRenderPriorityIsCheckedAloneAndStartsTheRenderThread()
		{
			using (MainForm form = Program.Start())
			{
				Program.ChooseSmallImage(form);
				Program.Call(form, "OnRenderPriorityChanged", Program.Get<MenuItem>(form, "menuItemRenderPriorityLow"), EventArgs.Empty);

				// Exactly one of the five priority items is checked: Low.
				foreach (string item in new string[] { "High", "AboveNormal", "Normal", "BelowNormal", "Low" })
					Assert.Equal(item == "Low", Program.Get<MenuItem>(form, "menuItemRenderPriority" + item).Checked);

				Program.Call(form, "StartRendering");
				Thread render = Program.Get<Thread>(form, "renderThread");
				// Captured before waiting; the menu's Low shows up as the thread's Lowest.
				ThreadPriority priority = render.Priority;
				// Waits up to 60 seconds for the small render to finish.
				Assert.True(render.Join(60000));
				Assert.Equal(ThreadPriority.Lowest, priority);
			}
		}

		[Fact]
		public void NewSceneIsBlankAndAsksFirstWhenTheSceneHasChanged()
		{
			using (MainForm form = Program.Start())
			{
				// Nothing has changed yet, so no dialog handler is registered and none is
				// expected.
				Program.Call(form, "menuItemNewScene_Click", form, EventArgs.Empty);
				Scene scene = Program.Get<Scene>(form, "m_scene");
				TreeNodeCollection nodes = Program.Get<TreeView>(form, "treeViewScene").Nodes;

				// A new scene keeps the camera at (0, 1, -5) and one light with no shapes, and the
				// tree mirrors these counts.
				Assert.Equal("[0.0 1.0 -5.0]", scene.Camera.Position.ToString());
				Assert.Equal(1, scene.Lights.Count);
				Assert.Equal(0, scene.NumShapes);
				Assert.Equal(1, nodes[1].Nodes.Count);
				Assert.Equal(0, nodes[2].Nodes.Count);

				// With unsaved changes: Cancel keeps the scene, No drops it
				Program.AddShape(form, typeof(Sphere));
				// A trailing " *" in the title marks unsaved changes.
				Assert.EndsWith(" *", form.Text);
				Program.OnDialog("MessageBoxForm", delegate(Form box) { Program.Press(box, "Cancel"); });
				Program.Call(form, "menuItemNewScene_Click", form, EventArgs.Empty);
				Assert.Same(scene, Program.Get<Scene>(form, "m_scene"));

				// Yes, where the file cannot be written: the error, and the scene stays
				scene = Program.Get<Scene>(form, "m_scene");
				// A folder under the temp path that is not there, so writing the scene cannot
				// succeed.
				scene.Filename = Path.Combine(Path.GetTempPath(), "BraleLor.Tests.NoSuchFolder", "scene.bray");
				bool told = false;
				Program.OnDialog("MessageBoxForm", delegate(Form box)
				{
					// Registered inside the first handler because the error box appears only while
					// Yes is being pressed.
					Program.OnDialog("MessageBoxForm", delegate(Form error) { told = true; Program.Press(error, "OK"); });
					Program.Press(box, "Yes");
				});
				Program.Call(form, "menuItemNewScene_Click", form, EventArgs.Empty);
				Assert.True(told);
				Assert.Same(scene, Program.Get<Scene>(form, "m_scene"));
				Assert.EndsWith(" *", form.Text);

				Program.OnDialog("MessageBoxForm", delegate(Form box) { Program.Press(box, "No"); });
				Program.Call(form, "menuItemNewScene_Click", form, EventArgs.Empty);
				Assert.Equal(0, Program.Get<Scene>(form, "m_scene").NumShapes);
				// After No, the title returns to the untitled form with no marker.
				Assert.Equal("BraleLor - Untitled Scene", form.Text);
			}
		}

		[Fact]
		public void ASavedSceneOpensAgainWithAllItHeldAndRendersTheSame()
		{
			string file = Path.Combine(Path.GetTempPath(), "BraleLor.Tests.bray");
			using (MainForm form = Program.Start())
			using (MainForm unsaved = Program.Start())
			{
				Scene saved = Program.Get<Scene>(form, "m_scene");
				Program.OnDialog("DialogForm", delegate(Form dialog) { Program.ChooseFile(dialog, file); });
				Program.Call(form, "menuItemSaveSceneAs_Click", form, EventArgs.Empty);
				Assert.Equal("BraleLor - " + file, form.Text);

				// The scene was just saved, so New asks nothing.
				Program.Call(form, "menuItemNewScene_Click", form, EventArgs.Empty);
				Program.OnDialog("DialogForm", delegate(Form dialog) { Program.ChooseFile(dialog, file); });
				Program.Call(form, "menuItemOpenScene_Click", form, EventArgs.Empty);
				Scene opened = Program.Get<Scene>(form, "m_scene");
				// Deleting is fine here since the scene has already been read into memory.
				File.Delete(file);

				Assert.NotSame(saved, opened);
				Assert.Equal(file, opened.Filename);
				Assert.Equal(saved.Camera.Position.ToString(), opened.Camera.Position.ToString());
				Assert.Equal(2, opened.Lights.Count);
				Assert.Equal(((Light)saved.Lights[1]).Position.ToString(), ((Light)opened.Lights[1]).Position.ToString());
				Assert.Equal(3, opened.NumShapes);
				Assert.Equal("0.0 0.0 1.0]", ((Sphere)opened.Shapes[0]).Material.DiffuseColor.ToString());
				Assert.Equal("1.0 0.0 0.0]", ((Checkerboard)opened.Shapes[1]).TileMaterial.DiffuseColor.ToString());
				Assert.Equal("Polygon: ", Program.Get<TreeView>(form, "treeViewScene").Nodes[2].Nodes[2].Text);

				// The opened scene renders as the same scene, never saved, does
				Program.ChooseSmallImage(form);
				Program.ChooseSmallImage(unsaved);
				Program.Render(form);
				Program.Render(unsaved);
				Bitmap before = Program.Get<Bitmap>(unsaved, "bmp");
				Bitmap after = Program.Get<Bitmap>(form, "bmp");
				// Checks every third pixel both ways: 107 columns (0 to 318) by 80 rows (0 to
				// 237), 8560 pixels in all.
				for (int y = 0; y < 240; y += 3)
					for (int x = 0; x < 320; x += 3)
						Assert.Equal(before.GetPixel(x, y), after.GetPixel(x, y));

				// A file that holds a type other than the program's own is refused, and the scene stays
				Scene foreign = new Scene();
				// System.Uri is not one of the program's own types, so opening this file must be
				// refused.
				foreign.Shapes.Add(new Uri(file));
				using (Stream stream = File.Create(file))
					new SoapFormatter().Serialize(stream, foreign);
				string told = null;
				Program.OnDialog("DialogForm", delegate(Form dialog) { Program.ChooseFile(dialog, file); });
				// told is set only if the message box has content; pressing OK closes it.
				Program.OnDialog("MessageBoxForm", delegate(Form box) { told = box.Controls.Count > 0 ? "told" : null; Program.Press(box, "OK"); });
				Program.Call(form, "menuItemOpenScene_Click", form, EventArgs.Empty);
				File.Delete(file);
				Assert.Equal("told", told);
				Assert.Same(opened, Program.Get<Scene>(form, "m_scene"));
			}
		}

		[Fact]
		public void ClosingAsksAboutUnsavedChangesAndWritesThePreferences()
		{
			using (MainForm form = Program.Start())
			{
				// The preferences file path, which the form writes when it closes.
				string file = Program.Get<global::BraleLor.Settings>(form, "m_settings").SettingsFile;
				System.ComponentModel.CancelEventArgs close = new System.ComponentModel.CancelEventArgs();

				Program.AddShape(form, typeof(Sphere));
				bool asked = false;
				Program.OnDialog("MessageBoxForm", delegate(Form box) { asked = true; Program.Press(box, "Cancel"); });
				Program.Call(form, "OnMainFormClosing", form, close);
				Assert.True(asked);
				// Cancel on the question sets Cancel on the event, so the window stays open.
				Assert.True(close.Cancel);

				Program.OnDialog("MessageBoxForm", delegate(Form box) { Program.Press(box, "No"); });
				close = new System.ComponentModel.CancelEventArgs();
				Program.Call(form, "OnMainFormClosing", form, close);
				Assert.False(close.Cancel);
				// The preferences file is written even though the scene changes were dropped.
				Assert.True(File.Exists(file));
				File.Delete(file);

				// Nothing unsaved: it closes without a question
				close = new System.ComponentModel.CancelEventArgs();
				Program.Call(form, "OnMainFormClosing", form, close);
				Assert.False(close.Cancel);
				// File.Delete does not throw when the file is absent, so this cleans up whether or
				// not this close wrote it.
				File.Delete(file);
			}
		}
	}
}
