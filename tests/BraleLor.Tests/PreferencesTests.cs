/*
 * Checks the preferences dialog and the settings file. The dialog's OK writes every page back into
 * the form's settings, while Cancel and a page that cannot save leave them alone. Values saved by
 * one form are what the next form starts with. Describe turns the nine checked settings into one
 * string so each case is a single comparison.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LanbeDex.BraleLor.Forms;
using Xunit;
using Settings = global::BraleLor.Settings;

namespace LanbeDex.BraleLor.Tests
{
	public class PreferencesTests
	{
		/// <summary>
		/// Changes a value on each of the dialog's pages.
		/// </summary>
		private static void ChangeEveryPage(Form dialog)
		{
			// Every value set here differs from its default, as the two Describe strings in the
			// first test show.
			Control program = Program.Get<Control>(dialog, "progCtrl");
			Program.Get<Button>(program, "buttonNodeColor").BackColor = Color.Yellow;
			Program.Get<ComboBox>(program, "comboBoxExportType").SelectedIndex = 3;
			Program.Get<CheckBox>(program, "checkBoxStartMaximized").Checked = false;

			Control trace = Program.Get<Control>(dialog, "traceCtrl");
			Program.Get<CheckBox>(trace, "checkBoxAntiAlias").Checked = true;
			// Index 1 of the subpixel list is 9.
			Program.Get<ComboBox>(trace, "comboBoxSubpixels").SelectedIndex = 1;
			Program.Get<NumericUpDown>(trace, "numericUpDownTraceDepth").Value = 4;

			Control render = Program.Get<Control>(dialog, "renderCtrl");
			Program.Get<ComboBox>(render, "comboBoxImageSize").SelectedIndex = 2;
			// The High radio button is stored as ThreadPriority.Highest.
			Program.Get<RadioButton>(render, "radioButtonRenderHigh").Checked = true;
			Program.Get<NumericUpDown>(render, "numericUpDownUpdateFrequency").Value = 0;
		}

		/// <summary>
		/// Opens the dialog through that menu handler, changes every page and presses the button;
		/// returns the page the dialog opened on.
		/// </summary>
		private static string ChangeEveryPageAndClose(MainForm form, string menu, string button)
		{
			string page = null;
			Program.OnDialog("SettingsForm", delegate(Form dialog)
			{
				// visibleForm names the page that is showing when the dialog opens.
				page = Program.Get<Control>(dialog, "visibleForm").Name;
				ChangeEveryPage(dialog);
				Program.Press(dialog, button);
			});
			Program.Call(form, menu, form, EventArgs.Empty);
			return page;
		}

		private static string Describe(Settings s)
		{
			// The colour goes through Color4f and back, so it is an unnamed Color whose Name is
			// its ARGB hex; yellow gives ffffff00.
			return string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8}",
				((Color)s.Program.DefaultSceneTreeNodeColor).Name, s.Program.DefaultExportTypeIndex, s.Program.StartMaximized,
				s.RayTracing.AntiAlias, s.RayTracing.SubPixels, s.RayTracing.TraceLevels,
				s.RenderSettings.DefaultImageSizeIndex, s.RenderSettings.RenderPriority, s.RenderSettings.DisplayUpdateFrequency);
		}

		[Fact]
		public void PreferencesOKWritesEveryPageBackAndCancelChangesNothing()
		{
			using (MainForm form = Program.Start())
			{
				Settings settings = Program.Get<Settings>(form, "m_settings");
				// The File menu opens on the program page, and Cancel leaves every default in
				// place.
				Assert.Equal("ProgramSettingsControl", ChangeEveryPageAndClose(form, "menuItemFilePreferences_Click", "Cancel"));
				Assert.Equal("ff800080 0 True False 4 10 1 Normal 5", Describe(settings));

				// The Render menu opens on the render page, and OK also saves the pages that were
				// not showing.
				Assert.Equal("RenderSettingsControl", ChangeEveryPageAndClose(form, "menuItemRenderPreferences_Click", "OK"));
				Assert.Equal("ffffff00 3 False True 9 4 2 Highest 0", Describe(settings));
			}
		}

		[Fact]
		public void AFailedOKShowsTheFailingPageAlone()
		{
			using (MainForm form = Program.Start())
			{
				string error = null, shown = null;
				Program.OnDialog("SettingsForm", delegate(Form dialog)
				{
					Control program = Program.Get<Control>(dialog, "progCtrl"), trace = Program.Get<Control>(dialog, "traceCtrl");
					// No subpixel count chosen: the Ray Trace page cannot save
					Program.Get<ComboBox>(trace, "comboBoxSubpixels").SelectedIndex = -1;
					Program.OnDialog("MessageBoxForm", delegate(Form box) { error = box.Text; Program.Press(box, "OK"); });
					Program.Press(dialog, "OK");
					// Read after the error box closes; the page that could not save is the only
					// one visible.
					shown = program.Visible + " " + trace.Visible + " " + Program.Get<Control>(dialog, "visibleForm").Name;
				});
				Program.Call(form, "menuItemFilePreferences_Click", form, EventArgs.Empty);

				Assert.Equal("Settings error", error);
				Assert.Equal("False True RayTraceSettingsControl", shown);
			}
		}

		[Fact]
		public void SavedPreferencesAreWhatTheNextStartShows()
		{
			// Null until the first form reports its path, so finally deletes only a known file.
			string file = null;
			try
			{
				using (MainForm first = Program.Start())
				{
					Settings s = Program.Get<Settings>(first, "m_settings");
					file = s.SettingsFile;
					s.Program.DefaultSceneTreeNodeColor = (Color4f)Color.Yellow;
					s.Program.DefaultExportTypeIndex = 3;
					s.Program.StartMaximized = false;
					s.RayTracing.AntiAlias = true;
					s.RayTracing.SubPixels = 9;
					s.RayTracing.TraceLevels = 4;
					s.RenderSettings.DefaultImageSizeIndex = 2;
					s.RenderSettings.RenderPriority = ThreadPriority.Highest;
					s.RenderSettings.DisplayUpdateFrequency = 0;
					// Writes the file that the next Program.Start reads.
					Program.Call(first, "SaveSettings");
				}

				using (MainForm next = Program.Start())
				{
					Assert.Equal("ffffff00 3 False True 9 4 2 Highest 0", Describe(Program.Get<Settings>(next, "m_settings")));

					RayTraceSettings trace = Program.Get<RayTraceSettings>(next, "traceSettings");
					// Size index 2 is 800 x 600, and the trace settings take their width and
					// height from it.
					Assert.Equal("True 9 4 800 600", string.Format("{0} {1} {2} {3} {4}", trace.AntiAlias, trace.SubPixels, trace.TraceLevels, trace.ImageWidth, trace.ImageHeight));
					Assert.True(Program.Get<ToolBarButton>(next, "toolBarButtonAntiAlias").Pushed);
					Assert.True(Program.Get<ComboBox>(next, "comboBoxSubpixels").Enabled);
					Assert.Equal("9", Program.Get<ComboBox>(next, "comboBoxSubpixels").Text);
					Assert.Equal("4", Program.Get<ComboBox>(next, "comboBoxDepth").Text);
					Assert.Equal("800 x 600", Program.Get<ComboBox>(next, "comboBoxImageSize").Text);
					Assert.True(Program.Get<MenuItem>(next, "menuItemRenderPriorityHigh").Checked);
					Assert.False(Program.Get<MenuItem>(next, "menuItemRenderPriorityNormal").Checked);
					// A StartMaximized of false means a normal window.
					Assert.Equal(FormWindowState.Normal, next.WindowState);
				}

				// A file that is not a settings file: the defaults
				File.WriteAllText(file, "not a settings file");
				using (MainForm next = Program.Start())
					Assert.Equal("ff800080 0 True False 4 10 1 Normal 5", Describe(Program.Get<Settings>(next, "m_settings")));
			}
			finally
			{
				if (file != null)
					File.Delete(file);
			}
		}
	}
}
