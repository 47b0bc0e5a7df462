using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace LanbeDex.BraleLor
{
	/// <summary>
	/// This class contains easily serialized, basic
	/// settings for the application (default values
	/// for rendering, visualization parameters, etc.)
	/// </summary>
	public struct ProgramSettings
	{
		/// <summary>
		/// Filter strings are in the Windows Forms file dialog format of description and pattern
		/// pairs.
		/// </summary>
		public string SceneFilenameFilter;
		public string ImageFilters;
		public Color DefaultNodeColor;
		/// <summary>
		/// Priority given to the thread that runs rendering.
		/// </summary>
		public ThreadPriority RenderPriority;
	}
}
