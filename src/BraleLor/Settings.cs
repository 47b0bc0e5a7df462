/*
 * Data types for the program's preferences and scene display. Settings groups three serializable
 * parts: ray tracing, rendering and program settings. It holds the per-user file location in
 * fields marked NonSerialized, so those are not stored and must be rebuilt with InitFileName after
 * loading. LoadDefaults builds fresh parts, fills each with its own defaults and sets the file
 * location. The remaining structs and enums carry format, scene node, editor and scene object
 * information as plain properties with no checks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using LanbeDex.BraleLor;

namespace BraleLor {
	/// <summary>
	/// Pairs a display name and file extension with a GDI+ ImageFormat. A default instance has all
	/// three fields null.
	/// </summary>
	public struct ImageFormatInfo {
		private string m_extension;
		private ImageFormat m_format;
		private string m_displayName;

		public string Extension {
			get { return this.m_extension; }
			set { this.m_extension = value; }
		}
		public ImageFormat Format {
			get { return this.m_format; }
			set { this.m_format = value; }
		}
		public string DisplayName {
			get { return this.m_displayName; }
			set { this.m_displayName = value; }
		}
	
		public ImageFormatInfo(string displayName, string extension, ImageFormat format) {
			this.m_displayName = displayName;
			this.m_extension = extension;
			this.m_format = format;
		}
	}

	/// <summary>
	/// Names a preferences page. SettingsForm maps it to a list position with a switch, so the
	/// numeric values are not relied on there.
	/// </summary>
	internal enum SettingsType {
		Program,
		RayTracing,
		Rendering
	}

	/// <summary>
	/// Pairs a name with an untyped payload. A default instance holds null for both.
	/// </summary>
	internal struct SceneNodeInfo {
		private string m_name;
		private object m_data;
		
		public string Name {
			get { return this.m_name; }
			set { this.m_name = value; }
		}
		public object Data {
			get { return this.m_data; }
			set { this.m_data = value; }
		}
	}


	/// <summary>
	/// class Settings
	/// </summary>
	[Serializable]
	public class Settings {

		/// <summary>
		/// These are not stored when Settings is serialized, so after deserialization they are null
		/// until InitFileName runs.
		/// </summary>
		[NonSerialized]
		private string m_settingsFile;
		[NonSerialized]
		private string m_settingsPath;
		[NonSerialized]
		private string m_fileName;
		[NonSerialized]
		private string m_path;

		/// <summary>
		/// The three parts are serialized with Settings. They are null until LoadDefaults or a
		/// setter assigns them.
		/// </summary>
		private RayTraceSettings m_rayTraceSettings;
		private RenderSettings m_renderSettings;
		private ProgramSettings m_programSettings;

		public string SettingsFile { get { return this.m_settingsFile; } }
		public string SettingsPath { get { return this.m_settingsPath; } }
		public RayTraceSettings RayTracing { get { return this.m_rayTraceSettings; } set { this.m_rayTraceSettings = value; } }
		public RenderSettings RenderSettings { get { return this.m_renderSettings; } set { this.m_renderSettings = value; } }
		public ProgramSettings Program { get { return this.m_programSettings; } set { this.m_programSettings = value; } }

		public void LoadDefaults() {
			this.m_rayTraceSettings = new RayTraceSettings();
			this.m_rayTraceSettings.LoadDefaults();
			this.m_renderSettings = new RenderSettings();
			this.m_renderSettings.LoadDefaults();
			this.m_programSettings = new ProgramSettings();
			this.m_programSettings.LoadDefaults();
			// Runs last, so loading defaults also sets the file location, which serialization does
			// not restore.
			this.InitFileName();
		}

		public void InitFileName() {
			this.m_fileName = "BraleLor.settings.cfg";
			this.m_path = "BraleLor";
			// Gives <ApplicationData>\BraleLor\BraleLor.settings.cfg under the per-user
			// folder. The folder is not created here.
			this.m_settingsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + this.m_path;
			this.m_settingsFile = this.m_settingsPath + "\\" + this.m_fileName;
		}
	}

	/// <summary>
	/// class RenderSettings
	/// </summary>
	[Serializable]
	public class RenderSettings {

		/// <summary>
		/// Copied to and from radio buttons by RenderSettingsControl. Only the five named
		/// ThreadPriority values map to a button.
		/// </summary>
		private ThreadPriority m_renderPriority;

		/// <summary>
		/// The editing page accepts 0 to 9999999 and labels 0 as updating only when complete.
		/// </summary>
		private int m_updateFrequency;
		/// <summary>
		/// Position in the image size array handed to RenderSettingsControl.
		/// </summary>
		private int m_defaultImageSizeIndex;

		public ThreadPriority RenderPriority {
			get { return this.m_renderPriority; }
			set { this.m_renderPriority = value; }
		}
		public int DisplayUpdateFrequency {
			get { return this.m_updateFrequency; }
			set { this.m_updateFrequency = value; }
		}
		public int DefaultImageSizeIndex {
			get { return this.m_defaultImageSizeIndex; }
			set { this.m_defaultImageSizeIndex = value; }
		}

		public void LoadDefaults() {
			this.RenderPriority = ThreadPriority.Normal;
			this.DisplayUpdateFrequency = 5;
			// Index 1 selects the second image size, so the size list needs at least two entries
			// for this default to load into the editor.
			this.DefaultImageSizeIndex = 1;
		}
	}
	
	[Serializable]
	public class ProgramSettings {
		private Color4f m_defaultSceneTreeNodeColor;
		private int m_defaultExportTypeIndex;
		private bool m_startMaximized;

		public Color4f DefaultSceneTreeNodeColor {
			get { return this.m_defaultSceneTreeNodeColor; }
			set { this.m_defaultSceneTreeNodeColor = value; }
		}
		public int DefaultExportTypeIndex {
			get { return this.m_defaultExportTypeIndex; }
			set { this.m_defaultExportTypeIndex = value; }
		}
		public bool StartMaximized {
			get { return m_startMaximized; }
			set { m_startMaximized = value; }
		}
		
		public void LoadDefaults() {
			// Converted from System.Drawing.Color by Color4f's explicit cast.
			this.DefaultSceneTreeNodeColor = (Color4f)Color.Purple;
			this.DefaultExportTypeIndex = 0;
			this.StartMaximized = true;
		}
	}



	public struct EditorInfo {
		private Type m_editorFormType;
		/// <summary>
		/// Stored as Color but exposed as Color4f, so each get and each set converts through the
		/// casts between the two types.
		/// </summary>
		private Color m_nodeColor;

		public Type EditorFormType {
			get { return this.m_editorFormType; }
			set { this.m_editorFormType = value; }
		}
		public Color4f NodeColor {
			get { return (Color4f)this.m_nodeColor; }
			set { this.m_nodeColor = (Color)value; }
		}
	}	
	
	
	public enum SceneObjectType {
		Light,
		Camera,
		Primitive,
		Component,
		None
	}

	/// <summary>
	/// struct SceneObject
	/// </summary>
	public struct SceneObjectInfo  {
		private string m_displayName;
		private Color4f m_nodeColor;
		private SceneObjectType m_objectType;
		
		/// <summary>
		/// Never assigned, so it keeps default values: a null name, a default color and ObjectType
		/// Light, the enum's first member, not None.
		/// </summary>
		public static readonly SceneObjectInfo Empty;
		
		public string DisplayName {
			get { return this.m_displayName; }
			set { this.m_displayName = value; }
		}
		public Color4f NodeColor {
			get { return this.m_nodeColor; }
			set { this.m_nodeColor = value; }
		}
		public SceneObjectType ObjectType {
			get { return this.m_objectType; }
			set { this.m_objectType = value; }
		}
		
		/// <summary>
		/// Takes a System.Drawing.Color and stores it converted to Color4f.
		/// </summary>
		public SceneObjectInfo(string name, SceneObjectType objectType, Color nodeColor) {
			this.m_displayName = name;
			this.m_nodeColor = (Color4f)nodeColor;
			this.m_objectType = objectType;
		}
	}
}
