using System;
using System.Reflection;
using System.Threading;
using LanbeDex.BraleLor.Forms;
using Xunit;

// The forms share one display, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanbeDex.BraleLor.Tests
{
	/// <summary>
	/// Reaches the main window's fields and handlers as its menus and buttons do.
	/// </summary>
	internal static class Program
	{
		public static T Get<T>(object obj, string name)
		{
			return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		public static object Call(object obj, string name, params object[] args)
		{
			return obj.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
		}

		/// <summary>
		/// Render > Start, then waits for the render thread to finish.
		/// </summary>
		public static void Render(MainForm form)
		{
			Call(form, "StartRendering");
			Assert.True(Get<Thread>(form, "renderThread").Join(60000));
		}
	}
}
