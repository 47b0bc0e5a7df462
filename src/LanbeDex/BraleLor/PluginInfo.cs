using System;
using System.Drawing;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace LanbeDex.BraleLor
{
	/// <summary>
	/// Summary description for SceneNodeInfo.
	/// </summary>
	public class SceneNodeInfo
	{
		/// <summary>
		/// Display name paired with an arbitrary payload object.
		/// </summary>
		public string				Name;
		public object				Data;

		public SceneNodeInfo()
		{

		}
	}

	/// <summary>
	/// Summary description for EditorInfo.
	/// </summary>
	public class EditorInfo
	{
		/// <summary>
		/// Type of the form used to edit this kind of node, and the colour it is drawn with.
		/// </summary>
		public Type					EditorFormType;
		public Color				NodeColor;

		public EditorInfo()
		{

		}
	}
}
