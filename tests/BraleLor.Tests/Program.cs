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
			// The preferences file of the tests' own, under a folder of their own
			string folder = Path.Combine(Path.GetTempPath(), "BraleLor.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
		}

		public static MainForm Start()
		{
			return new MainForm();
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
		/// Render > Start, then waits for the render thread to finish.
		/// </summary>
		public static void Render(MainForm form)
		{
			Call(form, "StartRendering");
			Assert.True(Get<Thread>(form, "renderThread").Join(60000));
		}

		/// <summary>
		/// Runs act on the modal dialog of that name once it is open; act must close it.
		/// </summary>
		public static void OnDialog(string name, Action<Form> act)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms[name];
				if (dialog == null)
					return;
				timer.Stop();
				act(dialog);
			};
			timer.Start();
		}
	}
}
