using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using LanbeDex.BraleLor;
using LanbeDex.BraleLor.Forms;
using Xunit;

namespace LanbeDex.BraleLor.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void StartShowsTheDefaultSceneInTheTree()
		{
			using (MainForm form = Program.Start())
			{
				TreeNodeCollection nodes = Program.Get<TreeView>(form, "treeViewScene").Nodes;

				Assert.Equal(new string[] { "Camera", "Lights", "Shapes", "Ambient Light: 1.0 1.0 1.0]", "Background Color: 0.0 0.2 0.2]" },
					new string[] { nodes[0].Text, nodes[1].Text, nodes[2].Text, nodes[3].Text, nodes[4].Text });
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
				Program.Render(form);
				Bitmap bmp = Program.Get<Bitmap>(form, "bmp");

				// The sphere at (0, 0, 2) seen from (0, 1, -5) covers the middle of the picture just
				// below its centre; the top of the picture is sky.
				Assert.Equal(new Size(640, 480), bmp.Size);
				Color sphere = bmp.GetPixel(320, 309);
				Assert.True(sphere.B > 2 * sphere.R && sphere.B > 2 * sphere.G, sphere.ToString());
				Assert.Equal(Color.FromArgb(0, 51, 51), bmp.GetPixel(320, 0));
				Assert.Equal("Ready", Program.Get<StatusBarPanel>(form, "statusBarPanelGeneral").Text);
			}
		}

		[Fact]
		public void TheChosenImageSizeIsTheNextRendersSize()
		{
			using (MainForm form = Program.Start())
			{
				ComboBox sizes = Program.Get<ComboBox>(form, "comboBoxImageSize");
				Assert.Equal("640 x 480", sizes.Text);

				sizes.SelectedIndex = 0;
				Program.Call(form, "OnImageSizeSelectionChanged", sizes, EventArgs.Empty);
				Program.Render(form);

				Assert.Equal("320 x 240", sizes.Text);
				Assert.Equal(new Size(320, 240), Program.Get<Bitmap>(form, "bmp").Size);
			}
		}

		[Fact]
		public void EachSaveOutputFilterWritesItsOwnImageFormat()
		{
			using (MainForm form = Program.Start())
			{
				Program.Render(form);
				Bitmap bmp = Program.Get<Bitmap>(form, "bmp");
				ProgramSettings settings = Program.Get<ProgramSettings>(form, "programSettings");
				global::BraleLor.ImageFormatInfo[] formats = Program.Get<global::BraleLor.ImageFormatInfo[]>(form, "imageFormats");

				// SaveOutput writes with imageFormats[FilterIndex - 1]; FilterIndex counts the
				// filter's description and pattern pairs from 1.
				string[] filter = settings.ImageFilters.Split('|');
				Assert.Equal(2 * formats.Length, filter.Length);
				for (int n = 1; n <= formats.Length; n++)
				{
					string file = Path.Combine(Path.GetTempPath(), "BraleLor.Tests" + filter[2 * n - 1].Substring(1));
					bmp.Save(file, formats[n - 1].Format);
					using (Image saved = Image.FromFile(file))
					{
						Assert.Equal(formats[n - 1].Format.Guid, saved.RawFormat.Guid);
						Assert.Equal(bmp.Size, saved.Size);
					}
					File.Delete(file);
				}
				Assert.Equal("PNG (*.png)", filter[6]);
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
					foreach (Control c in about.Controls)
						shown += c.Text + "|";
					((Button)about.AcceptButton).PerformClick();
				});
				Program.Call(form, "menuItemAbout_Click", form, EventArgs.Empty);

				Assert.Contains("BraleLor|", shown);
				Assert.Contains("Version " + typeof(MainForm).Assembly.GetName().Version + "|", shown);
			}
		}
	}
}
