using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanbeDex.BraleLor.Forms;
using LanbeDex.BraleLor.Primitives;
using LanbeDex.BraleLor.Raytracer;
using Xunit;

// The forms share one display, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanbeDex.BraleLor.Tests
{
	/// <summary>
	/// Starts the main window and reaches its fields and handlers as its menus and buttons do.
	/// </summary>
	internal static class Program
	{
		static Program()
		{
			// The tests' own preferences file, in a folder of their own that each run starts anew
			string folder = Path.Combine(Path.GetTempPath(), "BraleLor.Tests.Settings");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
		}

		/// <summary>
		/// The main window, with its handle made as showing it would, so the render thread can
		/// reach it.
		/// </summary>
		public static MainForm Start()
		{
			MainForm form = new MainForm();
			Assert.NotEqual(IntPtr.Zero, form.Handle);
			return form;
		}

		public static T Get<T>(object obj, string name)
		{
			return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		public static object Call(object obj, string name, params object[] args)
		{
			return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
		}

		/// <summary>
		/// Shapes > Add ... for that type of shape; returns the shape it added.
		/// </summary>
		public static Shape AddShape(MainForm form, Type type)
		{
			foreach (DictionaryEntry entry in Get<Hashtable>(form, "menuShapes"))
				if ((Type)entry.Value == type)
				{
					Call(form, "OnAddNewShape", entry.Key, EventArgs.Empty);
					break;
				}
			ArrayList shapes = Get<Scene>(form, "m_scene").Shapes;
			return (Shape)shapes[shapes.Count - 1];
		}

		/// <summary>
		/// Image size 320 x 240, for quicker renders.
		/// </summary>
		public static void ChooseSmallImage(MainForm form)
		{
			Get<ComboBox>(form, "comboBoxImageSize").SelectedIndex = 0;
			Call(form, "OnImageSizeSelectionChanged", form, EventArgs.Empty);
		}

		/// <summary>
		/// Render > Start, then waits for the render thread to finish and for the window to show
		/// what it sent.
		/// </summary>
		public static void Render(MainForm form)
		{
			Call(form, "StartRendering");
			Assert.True(Get<Thread>(form, "renderThread").Join(60000));
			Application.DoEvents();
		}

		/// <summary>
		/// Runs act on the modal dialog of that name or type (a message box is a MessageBoxForm, a
		/// file dialog a DialogForm) once it is open; act must close it.
		/// </summary>
		public static void OnDialog(string name, Action<Form> act)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
					if (dialog.Name == name || dialog.GetType().Name == name)
					{
						timer.Stop();
						act(dialog);
						return;
					}
			};
			timer.Start();
		}

		/// <summary>
		/// Presses the dialog's button of that text.
		/// </summary>
		public static void Press(Control dialog, string text)
		{
			Find<Button>(dialog, delegate(Button b) { return b.Text.Replace("&", "") == text; }).PerformClick();
		}

		/// <summary>
		/// Types the file's name into a file dialog and presses its Open or Save button.
		/// </summary>
		public static void ChooseFile(Form dialog, string file)
		{
			Find<ComboBox>(dialog, delegate(ComboBox c) { return c.DropDownStyle == ComboBoxStyle.DropDown; }).Text = file;
			Find<Button>(dialog, delegate(Button b) { return b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save"; }).PerformClick();
		}

		public static T Find<T>(Control parent, Predicate<T> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T && match((T)c))
					return (T)c;
				T found = Find<T>(c, match);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
