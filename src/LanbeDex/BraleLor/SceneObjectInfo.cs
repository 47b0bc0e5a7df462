/*
 * Pairs a display name and a color with a SceneObjectType. Empty is a shared static value, and the
 * static constructor sets its name to an empty string and its color to Color.Empty.
 */
using System.Drawing;

namespace LanbeDex.BraleLor
{
	public struct SceneObjectInfo
	{
		#region Data members

		public string DisplayName;
		public Color NodeColor;
		public SceneObjectType ObjectType;

		#endregion
	
		#region Methods

		public SceneObjectInfo(string Name, SceneObjectType ObjectType, Color NodeColor)
		{
			this.DisplayName = Name;
			this.NodeColor = NodeColor;
			this.ObjectType = ObjectType;
		}

		#endregion
		/// <summary>
		/// Summary description for SceneObjectInfo.
		/// </summary>
		static SceneObjectInfo()
		{
			SceneObjectInfo.Empty.DisplayName = "";
			SceneObjectInfo.Empty.NodeColor = Color.Empty;
		}

		public static SceneObjectInfo Empty;
	}
}
