/*
 * Runs the raytracer's main window: a scene tree and property grid for editing a Scene, menus and
 * a toolbar for files and rendering, and a picture box that shows the result. The constructor
 * builds lookup tables and menus, then applies saved settings and loads a demo scene. Rendering
 * runs on a background thread that traces the image row by row into a shared Bitmap under
 * sceneLock and bmpLock, and posts display updates back to the UI thread with BeginInvoke. Scenes
 * and settings are stored with BinaryFormatter, and m_isDirty drives the save prompts and the
 * asterisk in the title bar.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BraleLor.Raytracer;
using BraleLor.Materials;
using BraleLor.Primitives;
using BraleLor.Transforms;
using System.Text;
using System.Globalization;

namespace BraleLor.Forms
{
	/// <summary>
	/// This is the main application form.  It contains everything that has
	/// to do with the form, as well as with rendering.
	/// </summary>
	internal class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemFileExit;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPageScene;
		private System.Windows.Forms.TabPage tabPageStats;
		private System.Windows.Forms.ToolBarButton toolBarButtonNewScene;
		private System.Windows.Forms.TreeView treeViewScene;
		private System.Windows.Forms.ToolBarButton toolBarButtonSave;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItemRenderStart;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItemRenderPreferences;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItemRenderPriorityHigh;
		private System.Windows.Forms.MenuItem menuItemRenderPriorityAboveNormal;
		private System.Windows.Forms.MenuItem menuItemRenderPriorityNormal;
		private System.Windows.Forms.MenuItem menuItemRenderPriorityBelowNormal;
		private System.Windows.Forms.MenuItem menuItemRenderPriorityLow;
		private MenuItem menuItemRenderStop;
		private System.Windows.Forms.ToolBarButton toolBarButtonStart;
		private System.Windows.Forms.ToolBarButton toolBarButtonStop;
		private System.Windows.Forms.StatusBarPanel statusBarPanelGeneral;
		private System.Windows.Forms.StatusBarPanel statusBarPanelElapsedTime;
		private System.Windows.Forms.StatusBarPanel statusBarPanelRaysPerSecond;
		private System.Windows.Forms.StatusBarPanel statusBarPanelPixelsPerSecond;
		private System.Windows.Forms.StatusBarPanel statusBarPanelRaysTraced;
		private System.Windows.Forms.ComboBox comboBoxImageSize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolBarButton toolBarButtonAntiAlias;
		private System.Windows.Forms.ToolBarButton seperator1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSaveOutput;
		private System.Windows.Forms.ToolBarButton seperator2;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.ToolBarButton toolBarButtonOpenScene;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxDepth;
		private System.Windows.Forms.ContextMenu contextMenuShapeCollection;
		private System.Windows.Forms.MenuItem menuItemRemoveAllShapes;
		private System.Windows.Forms.ImageList imageListSceneTree;
		private System.Windows.Forms.ContextMenu contextMenuSceneObject;
		private System.Windows.Forms.MenuItem menuItemRemoveSceneObject;
		private System.Windows.Forms.ContextMenu contextMenuLights;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemRemoveAllLights;
		private System.Windows.Forms.MenuItem menuItemNewScene;
		private System.Windows.Forms.MenuItem menuItemOpenScene;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItemSaveScene;
		private System.Windows.Forms.MenuItem menuItemSaveSceneAs;
		private System.Windows.Forms.RichTextBox richTextBoxStats;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBoxSubpixels;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PropertyGrid sceneProperties;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItemFilePreferences;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItemEditCopy;
		private System.Windows.Forms.MenuItem menuItemEditCut;
		private System.Windows.Forms.MenuItem menuItemEditPaste;
		private System.Windows.Forms.MenuItem menuItemLightRemoveAll;
		private System.Windows.Forms.MenuItem menuItemShapesRemoveAll;
		private System.Windows.Forms.ContextMenu contextMenuMaterials;
		private System.Windows.Forms.MenuItem menuItemMaterialsAddMaterial;
		private System.Windows.Forms.MenuItem menuItemMaterialsRemoveAllMaterials;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem mainMenuItemShapes;
		private TreeNode shapesNode;
		private TreeNode lightsNode;
		private TreeNode cameraNode;
		private TreeNode materialsNode;
		private MenuItem menuItemRemoveSelectedSceneObject;
		/// <summary>
		/// Maps each generated "Add shape" MenuItem, both the main-menu original and its
		/// context-menu clone, to the Shape type it creates; OnAddNewShape reads it through
		/// GetShapeTypeFromMenuItem.
		/// </summary>
		private Hashtable menuShapes = new Hashtable();
		/// <summary>
		/// Same mapping as menuShapes, but for the light menu items that OnAddLight handles.
		/// </summary>
		private Hashtable menuLights = new Hashtable();
		private MenuItem mainMenuItemLightAdd;
		/// <summary>
		/// True once the scene has changed since it was loaded or saved; CloseScene prompts to save
		/// only while it is set, and UpdateTitleBar appends " *".
		/// </summary>
		private bool m_isDirty = false;
		/// <summary>
		/// SaveOutput indexes this by the save dialog's filter position, so it must keep the same
		/// order as the entries in m_imageFilters.
		/// </summary>
		private ImageFormatInfo[] imageFormats = null;
		private Hashtable typeEditors = new Hashtable();

		/// <summary>
		/// Keeps track of all the types of objects that can be added to a scene
		/// </summary>
		private Hashtable sceneObjectInfo = new Hashtable();

		/// <summary>
		/// Positions in imageListToolbar; the designer gives the buttons ImageIndex 0 to 6 in this
		/// same order, and the anti-alias button switches between the last two.
		/// </summary>
		private enum ToolBarImages
		{
			NewFile,
			OpenFile,
			SaveFile,
			ExportPicture,
			StartRender,
			StopRender,
			AntiAliasDisabled,
			AntiAliasEnabled
		}

		/// <summary>
		/// Both events get a handler in the constructor, so StartRendering and StopRendering raise
		/// them without a null check.
		/// </summary>
		public event EventHandler RenderStarted;
		public event EventHandler RenderFinished;

		// Settings
		private Settings m_settings = new Settings();
		/// <summary>
		/// Indexed by the saved default size index in LoadSettings, so it must be filled before
		/// LoadSettings runs.
		/// </summary>
		private ImageSize[] imageSizes = null;

		// The actual raytraced picture
		private Scene m_scene = null;
		/// <summary>
		/// The rendered image, written by the render thread and drawn by OnPicturePaint; every
		/// access goes through bmpLock because RenderProc disposes it and swaps in a new one.
		/// </summary>
		private Bitmap bmp = null;
		private Object bmpLock = new Object();
		/// <summary>
		/// Guards m_scene while the render thread traces a row, so edits and loads on the UI thread
		/// wait for that row to finish.
		/// </summary>
		private Object sceneLock = new Object();
		private Tracer tracer = null;

		/// <summary>
		/// Set on the UI thread by MainForm_RenderStarted and cleared by StopRendering or
		/// MainForm_RenderFinished; RenderProc checks it before each row, so clearing it ends the
		/// render at the next row boundary.
		/// </summary>
		private bool bRendering = false;
		/// <summary>
		/// Signaled when RenderProc ends; StopRendering waits on it before deciding whether to
		/// abort the thread.
		/// </summary>
		private ManualResetEvent renderProcDone = new ManualResetEvent(false);
		private Thread renderThread = null;

		private Object currentObject = null;

		int newMaterialCounter = 0;


		/// <summary>
		/// Used twice in the scene file dialog filter built by the constructor.
		/// </summary>
		private string m_fileExtension = "bray";
		private string m_sceneFilenameFilter = null;
		/// <summary>
		/// Filter string for the image export dialog; SaveOutput relies on its entries following
		/// imageFormats order.
		/// </summary>
		private string m_imageFilters = null;

		/// <summary>
		/// The list of scene objects selected from the tree.  The current implementation
		/// only allows a single selection from the tree.
		/// </summary>
		private ArrayList m_selectedSceneObjects = new ArrayList();

		#region Form construction/destruction

		/// <summary>
		/// The order of these calls matters: the menus are built from the types
		/// RegisterSceneObjects records, and LoadSettings indexes imageSizes and sets the
		/// image-size combo box, so BuildImageSizes must run before it.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			// With "bray" this yields "BraleLor files (*.bray)|*.bray|All files (*.*)|*.*".
			m_sceneFilenameFilter =
				String.Format(
				"BraleLor files (*.{0})|*.{1}|All files (*.*)|*.*",
				m_fileExtension,
				m_fileExtension
				);

			BuildImageSizes();
			RegisterSceneObjects();
			BuildImageExporters();
			BuildMenus();

			LoadSettings();
			LoadDefaultScene();

			// Sets up the internal events
			RenderStarted += new EventHandler(MainForm_RenderStarted);
			// Subscribed last, so nothing raised during construction reaches these handlers.
			RenderFinished += new EventHandler(MainForm_RenderFinished);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}

			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanelGeneral = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelElapsedTime = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelRaysTraced = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelRaysPerSecond = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelPixelsPerSecond = new System.Windows.Forms.StatusBarPanel();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButtonNewScene = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonOpenScene = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonSaveOutput = new System.Windows.Forms.ToolBarButton();
			this.seperator1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStart = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
			this.seperator2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAntiAlias = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemNewScene = new System.Windows.Forms.MenuItem();
			this.menuItemOpenScene = new System.Windows.Forms.MenuItem();
			this.menuItemSaveScene = new System.Windows.Forms.MenuItem();
			this.menuItemSaveSceneAs = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItemFilePreferences = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItemFileExit = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemEditCopy = new System.Windows.Forms.MenuItem();
			this.menuItemEditCut = new System.Windows.Forms.MenuItem();
			this.menuItemEditPaste = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mainMenuItemShapes = new System.Windows.Forms.MenuItem();
			this.mainMenuItemLightAdd = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoveSelectedSceneObject = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.menuItemShapesRemoveAll = new System.Windows.Forms.MenuItem();
			this.menuItemLightRemoveAll = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemRenderStart = new System.Windows.Forms.MenuItem();
			this.menuItemRenderStop = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItemRenderPreferences = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItemRenderPriorityHigh = new System.Windows.Forms.MenuItem();
			this.menuItemRenderPriorityAboveNormal = new System.Windows.Forms.MenuItem();
			this.menuItemRenderPriorityNormal = new System.Windows.Forms.MenuItem();
			this.menuItemRenderPriorityBelowNormal = new System.Windows.Forms.MenuItem();
			this.menuItemRenderPriorityLow = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageScene = new System.Windows.Forms.TabPage();
			this.treeViewScene = new System.Windows.Forms.TreeView();
			this.imageListSceneTree = new System.Windows.Forms.ImageList(this.components);
			this.tabPageStats = new System.Windows.Forms.TabPage();
			this.richTextBoxStats = new System.Windows.Forms.RichTextBox();
			this.comboBoxImageSize = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxDepth = new System.Windows.Forms.ComboBox();
			this.contextMenuShapeCollection = new System.Windows.Forms.ContextMenu();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoveAllShapes = new System.Windows.Forms.MenuItem();
			this.contextMenuSceneObject = new System.Windows.Forms.ContextMenu();
			this.menuItemRemoveSceneObject = new System.Windows.Forms.MenuItem();
			this.contextMenuLights = new System.Windows.Forms.ContextMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemRemoveAllLights = new System.Windows.Forms.MenuItem();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxSubpixels = new System.Windows.Forms.ComboBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.sceneProperties = new System.Windows.Forms.PropertyGrid();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.contextMenuMaterials = new System.Windows.Forms.ContextMenu();
			this.menuItemMaterialsAddMaterial = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItemMaterialsRemoveAllMaterials = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelGeneral)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelElapsedTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRaysTraced)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRaysPerSecond)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelPixelsPerSecond)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPageScene.SuspendLayout();
			this.tabPageStats.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 547);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statusBarPanelGeneral,
																						  this.statusBarPanelElapsedTime,
																						  this.statusBarPanelRaysTraced,
																						  this.statusBarPanelRaysPerSecond,
																						  this.statusBarPanelPixelsPerSecond});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 8;
			this.statusBar1.Text = "statusBar1";
			// 
			// statusBarPanelGeneral
			// 
			this.statusBarPanelGeneral.Text = "Ready";
			this.statusBarPanelGeneral.ToolTipText = "Status";
			// 
			// statusBarPanelElapsedTime
			// 
			this.statusBarPanelElapsedTime.ToolTipText = "Elapased Time";
			this.statusBarPanelElapsedTime.Width = 130;
			// 
			// statusBarPanelRaysTraced
			// 
			this.statusBarPanelRaysTraced.ToolTipText = "Number of rays traced";
			this.statusBarPanelRaysTraced.Width = 130;
			// 
			// statusBarPanelRaysPerSecond
			// 
			this.statusBarPanelRaysPerSecond.ToolTipText = "Rays per second";
			this.statusBarPanelRaysPerSecond.Width = 130;
			// 
			// statusBarPanelPixelsPerSecond
			// 
			this.statusBarPanelPixelsPerSecond.ToolTipText = "Pixels per second";
			this.statusBarPanelPixelsPerSecond.Width = 130;
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.toolBarButtonNewScene,
																						this.toolBarButtonOpenScene,
																						this.toolBarButtonSave,
																						this.toolBarButtonSaveOutput,
																						this.seperator1,
																						this.toolBarButtonStart,
																						this.toolBarButtonStop,
																						this.seperator2,
																						this.toolBarButtonAntiAlias});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageListToolbar;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(792, 44);
			this.toolBar1.TabIndex = 0;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButtonNewScene
			// 
			this.toolBarButtonNewScene.ImageIndex = 0;
			this.toolBarButtonNewScene.ToolTipText = "Create a New Scene";
			// 
			// toolBarButtonOpenScene
			// 
			this.toolBarButtonOpenScene.ImageIndex = 1;
			this.toolBarButtonOpenScene.ToolTipText = "Open a scene from an existing file";
			// 
			// toolBarButtonSave
			// 
			this.toolBarButtonSave.ImageIndex = 2;
			this.toolBarButtonSave.ToolTipText = "Save this scene to a file";
			// 
			// toolBarButtonSaveOutput
			// 
			this.toolBarButtonSaveOutput.ImageIndex = 3;
			this.toolBarButtonSaveOutput.ToolTipText = "Save output to an image file";
			// 
			// seperator1
			// 
			this.seperator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonStart
			// 
			this.toolBarButtonStart.ImageIndex = 4;
			this.toolBarButtonStart.ToolTipText = "Start Rendering";
			// 
			// toolBarButtonStop
			// 
			this.toolBarButtonStop.Enabled = false;
			this.toolBarButtonStop.ImageIndex = 5;
			this.toolBarButtonStop.ToolTipText = "Stop rendering";
			// 
			// seperator2
			// 
			this.seperator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonAntiAlias
			// 
			this.toolBarButtonAntiAlias.ImageIndex = 6;
			this.toolBarButtonAntiAlias.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.toolBarButtonAntiAlias.ToolTipText = "Toggle Antialiasing";
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.White;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem1,
																					   this.menuItem3,
																					   this.menuItem4,
																					   this.menuItem6,
																					   this.menuItem5});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemNewScene,
																					   this.menuItemOpenScene,
																					   this.menuItemSaveScene,
																					   this.menuItemSaveSceneAs,
																					   this.menuItem7,
																					   this.menuItemFilePreferences,
																					   this.menuItem15,
																					   this.menuItemFileExit});
			this.menuItem1.Text = "&File";
			// 
			// menuItemNewScene
			// 
			this.menuItemNewScene.Index = 0;
			this.menuItemNewScene.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItemNewScene.Text = "&New Scene";
			this.menuItemNewScene.Click += new System.EventHandler(this.menuItemNewScene_Click);
			// 
			// menuItemOpenScene
			// 
			this.menuItemOpenScene.Index = 1;
			this.menuItemOpenScene.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItemOpenScene.Text = "&Open Scene...";
			this.menuItemOpenScene.Click += new System.EventHandler(this.menuItemOpenScene_Click);
			// 
			// menuItemSaveScene
			// 
			this.menuItemSaveScene.Index = 2;
			this.menuItemSaveScene.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItemSaveScene.Text = "&Save Scene";
			this.menuItemSaveScene.Click += new System.EventHandler(this.menuItemSaveScene_Click);
			// 
			// menuItemSaveSceneAs
			// 
			this.menuItemSaveSceneAs.Index = 3;
			this.menuItemSaveSceneAs.Shortcut = System.Windows.Forms.Shortcut.CtrlK;
			this.menuItemSaveSceneAs.Text = "S&ave Scene as...";
			this.menuItemSaveSceneAs.Click += new System.EventHandler(this.menuItemSaveSceneAs_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 4;
			this.menuItem7.Text = "-";
			// 
			// menuItemFilePreferences
			// 
			this.menuItemFilePreferences.Index = 5;
			this.menuItemFilePreferences.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.menuItemFilePreferences.Text = "P&references...";
			this.menuItemFilePreferences.Click += new System.EventHandler(this.menuItemFilePreferences_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 6;
			this.menuItem15.Text = "-";
			// 
			// menuItemFileExit
			// 
			this.menuItemFileExit.Index = 7;
			this.menuItemFileExit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menuItemFileExit.Text = "E&xit";
			this.menuItemFileExit.Click += new System.EventHandler(this.menuItemFileExit_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemEditCopy,
																					   this.menuItemEditCut,
																					   this.menuItemEditPaste});
			this.menuItem3.Text = "&Edit";
			this.menuItem3.Popup += new System.EventHandler(this.OnEditMenuPopup);
			// 
			// menuItemEditCopy
			// 
			this.menuItemEditCopy.Index = 0;
			this.menuItemEditCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemEditCopy.Text = "&Copy";
			// 
			// menuItemEditCut
			// 
			this.menuItemEditCut.Index = 1;
			this.menuItemEditCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuItemEditCut.Text = "C&ut";
			// 
			// menuItemEditPaste
			// 
			this.menuItemEditPaste.Index = 2;
			this.menuItemEditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuItemEditPaste.Text = "&Paste";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mainMenuItemShapes,
																					   this.mainMenuItemLightAdd,
																					   this.menuItem17,
																					   this.menuItem12,
																					   this.menuItemRemoveSelectedSceneObject,
																					   this.menuItem20,
																					   this.menuItemShapesRemoveAll,
																					   this.menuItemLightRemoveAll,
																					   this.menuItem19});
			this.menuItem4.Text = "&Scene";
			this.menuItem4.Popup += new System.EventHandler(this.OnSceneMenuPopup);
			// 
			// mainMenuItemShapes
			// 
			this.mainMenuItemShapes.Index = 0;
			this.mainMenuItemShapes.Text = "Add &Shape";
			// 
			// mainMenuItemLightAdd
			// 
			this.mainMenuItemLightAdd.Index = 1;
			this.mainMenuItemLightAdd.Text = "Add &Light";
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 2;
			this.menuItem17.Text = "Add &Material";
			this.menuItem17.Click += new System.EventHandler(this.OnAddMaterial);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 3;
			this.menuItem12.Text = "-";
			// 
			// menuItemRemoveSelectedSceneObject
			// 
			this.menuItemRemoveSelectedSceneObject.Index = 4;
			this.menuItemRemoveSelectedSceneObject.Text = "&Remove Selected Object";
			this.menuItemRemoveSelectedSceneObject.Click += new System.EventHandler(this.OnRemoveSceneObject);
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 5;
			this.menuItem20.Text = "-";
			// 
			// menuItemShapesRemoveAll
			// 
			this.menuItemShapesRemoveAll.Index = 6;
			this.menuItemShapesRemoveAll.Text = "Remove &All Shapes";
			this.menuItemShapesRemoveAll.Click += new System.EventHandler(this.OnRemoveAllShapes);
			// 
			// menuItemLightRemoveAll
			// 
			this.menuItemLightRemoveAll.Index = 7;
			this.menuItemLightRemoveAll.Text = "Remove &All Lights";
			this.menuItemLightRemoveAll.Click += new System.EventHandler(this.OnRemoveAllLights);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 8;
			this.menuItem19.Text = "Remove &All Materials";
			this.menuItem19.Click += new System.EventHandler(this.OnRemoveAllMaterials);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 3;
			this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemRenderStart,
																					   this.menuItemRenderStop,
																					   this.menuItem8,
																					   this.menuItemRenderPreferences,
																					   this.menuItem9,
																					   this.menuItem10});
			this.menuItem6.Text = "&Render";
			// 
			// menuItemRenderStart
			// 
			this.menuItemRenderStart.Index = 0;
			this.menuItemRenderStart.Text = "&Start";
			this.menuItemRenderStart.Click += new System.EventHandler(this.menuItemRenderStart_Click);
			// 
			// menuItemRenderStop
			// 
			this.menuItemRenderStop.Enabled = false;
			this.menuItemRenderStop.Index = 1;
			this.menuItemRenderStop.Text = "S&top";
			this.menuItemRenderStop.Click += new System.EventHandler(this.menuItemRenderStop_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = "-";
			// 
			// menuItemRenderPreferences
			// 
			this.menuItemRenderPreferences.Index = 3;
			this.menuItemRenderPreferences.Text = "Render &Preferences...";
			this.menuItemRenderPreferences.Click += new System.EventHandler(this.menuItemRenderPreferences_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 4;
			this.menuItem9.Text = "-";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemRenderPriorityHigh,
																						this.menuItemRenderPriorityAboveNormal,
																						this.menuItemRenderPriorityNormal,
																						this.menuItemRenderPriorityBelowNormal,
																						this.menuItemRenderPriorityLow});
			this.menuItem10.Text = "&Render Priority";
			// 
			// menuItemRenderPriorityHigh
			// 
			this.menuItemRenderPriorityHigh.Index = 0;
			this.menuItemRenderPriorityHigh.RadioCheck = true;
			this.menuItemRenderPriorityHigh.Text = "&High";
			this.menuItemRenderPriorityHigh.Click += new System.EventHandler(this.OnRenderPriorityChanged);
			// 
			// menuItemRenderPriorityAboveNormal
			// 
			this.menuItemRenderPriorityAboveNormal.Index = 1;
			this.menuItemRenderPriorityAboveNormal.RadioCheck = true;
			this.menuItemRenderPriorityAboveNormal.Text = "&Above Normal";
			this.menuItemRenderPriorityAboveNormal.Click += new System.EventHandler(this.OnRenderPriorityChanged);
			// 
			// menuItemRenderPriorityNormal
			// 
			this.menuItemRenderPriorityNormal.Index = 2;
			this.menuItemRenderPriorityNormal.RadioCheck = true;
			this.menuItemRenderPriorityNormal.Text = "&Normal";
			this.menuItemRenderPriorityNormal.Click += new System.EventHandler(this.OnRenderPriorityChanged);
			// 
			// menuItemRenderPriorityBelowNormal
			// 
			this.menuItemRenderPriorityBelowNormal.Index = 3;
			this.menuItemRenderPriorityBelowNormal.RadioCheck = true;
			this.menuItemRenderPriorityBelowNormal.Text = "&Below Normal";
			this.menuItemRenderPriorityBelowNormal.Click += new System.EventHandler(this.OnRenderPriorityChanged);
			// 
			// menuItemRenderPriorityLow
			// 
			this.menuItemRenderPriorityLow.Index = 4;
			this.menuItemRenderPriorityLow.RadioCheck = true;
			this.menuItemRenderPriorityLow.Text = "&Low";
			this.menuItemRenderPriorityLow.Click += new System.EventHandler(this.OnRenderPriorityChanged);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 4;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemAbout});
			this.menuItem5.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageScene);
			this.tabControl1.Controls.Add(this.tabPageStats);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(252, 240);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPageScene
			// 
			this.tabPageScene.Controls.Add(this.treeViewScene);
			this.tabPageScene.Location = new System.Drawing.Point(4, 22);
			this.tabPageScene.Name = "tabPageScene";
			this.tabPageScene.Size = new System.Drawing.Size(244, 214);
			this.tabPageScene.TabIndex = 0;
			this.tabPageScene.Text = "Scene";
			// 
			// treeViewScene
			// 
			this.treeViewScene.BackColor = System.Drawing.Color.WhiteSmoke;
			this.treeViewScene.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewScene.HideSelection = false;
			this.treeViewScene.ImageList = this.imageListSceneTree;
			this.treeViewScene.Location = new System.Drawing.Point(0, 0);
			this.treeViewScene.Name = "treeViewScene";
			this.treeViewScene.Size = new System.Drawing.Size(244, 214);
			this.treeViewScene.TabIndex = 0;
			this.treeViewScene.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnSceneTree_MouseUp);
			this.treeViewScene.DoubleClick += new System.EventHandler(this.OnSceneTreeDoubleClick);
			this.treeViewScene.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnSelectedObjectChanged);
			// 
			// imageListSceneTree
			// 
			this.imageListSceneTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.imageListSceneTree.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListSceneTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSceneTree.ImageStream")));
			this.imageListSceneTree.TransparentColor = System.Drawing.Color.White;
			// 
			// tabPageStats
			// 
			this.tabPageStats.Controls.Add(this.richTextBoxStats);
			this.tabPageStats.Location = new System.Drawing.Point(4, 22);
			this.tabPageStats.Name = "tabPageStats";
			this.tabPageStats.Size = new System.Drawing.Size(244, 214);
			this.tabPageStats.TabIndex = 1;
			this.tabPageStats.Text = "Statistics";
			// 
			// richTextBoxStats
			// 
			this.richTextBoxStats.AcceptsTab = true;
			this.richTextBoxStats.AutoSize = true;
			this.richTextBoxStats.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBoxStats.Location = new System.Drawing.Point(0, 0);
			this.richTextBoxStats.Name = "richTextBoxStats";
			this.richTextBoxStats.Size = new System.Drawing.Size(244, 214);
			this.richTextBoxStats.TabIndex = 0;
			this.richTextBoxStats.Text = "Sample Text";
			// 
			// comboBoxImageSize
			// 
			this.comboBoxImageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxImageSize.Location = new System.Drawing.Point(608, 16);
			this.comboBoxImageSize.Name = "comboBoxImageSize";
			this.comboBoxImageSize.Size = new System.Drawing.Size(104, 21);
			this.comboBoxImageSize.TabIndex = 7;
			this.comboBoxImageSize.SelectionChangeCommitted += new System.EventHandler(this.OnImageSizeSelectionChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(544, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Image size:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(416, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Trace Depth:";
			// 
			// comboBoxDepth
			// 
			this.comboBoxDepth.Items.AddRange(new object[] {
															   "1",
															   "2",
															   "4",
															   "8",
															   "10",
															   "20",
															   "50",
															   "100",
															   "500",
															   "1000"});
			this.comboBoxDepth.Location = new System.Drawing.Point(488, 16);
			this.comboBoxDepth.Name = "comboBoxDepth";
			this.comboBoxDepth.Size = new System.Drawing.Size(48, 21);
			this.comboBoxDepth.TabIndex = 4;
			this.comboBoxDepth.Text = "13";
			this.comboBoxDepth.SelectedIndexChanged += new System.EventHandler(this.OnDepthChanged);
			this.comboBoxDepth.Leave += new System.EventHandler(this.OnDepthChanged);
			this.comboBoxDepth.SelectionChangeCommitted += new System.EventHandler(this.OnDepthChanged);
			// 
			// contextMenuShapeCollection
			// 
			this.contextMenuShapeCollection.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									   this.menuItem11,
																									   this.menuItemRemoveAllShapes});
			this.contextMenuShapeCollection.Popup += new System.EventHandler(this.OnEditMenuPopup);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 0;
			this.menuItem11.Text = "-";
			// 
			// menuItemRemoveAllShapes
			// 
			this.menuItemRemoveAllShapes.Index = 1;
			this.menuItemRemoveAllShapes.Text = "Remove &All Shapes";
			this.menuItemRemoveAllShapes.Click += new System.EventHandler(this.OnRemoveAllShapes);
			// 
			// contextMenuSceneObject
			// 
			this.contextMenuSceneObject.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									this.menuItemRemoveSceneObject});
			this.contextMenuSceneObject.Popup += new System.EventHandler(this.OnEditMenuPopup);
			// 
			// menuItemRemoveSceneObject
			// 
			this.menuItemRemoveSceneObject.Index = 0;
			this.menuItemRemoveSceneObject.Text = "&Remove";
			this.menuItemRemoveSceneObject.Click += new System.EventHandler(this.OnRemoveSceneObject);
			// 
			// contextMenuLights
			// 
			this.contextMenuLights.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.menuItem2,
																							   this.menuItemRemoveAllLights});
			this.contextMenuLights.Popup += new System.EventHandler(this.OnEditMenuPopup);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "-";
			// 
			// menuItemRemoveAllLights
			// 
			this.menuItemRemoveAllLights.Index = 1;
			this.menuItemRemoveAllLights.Text = "&Remove All Lights";
			this.menuItemRemoveAllLights.Click += new System.EventHandler(this.OnRemoveAllLights);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(296, 18);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "Subpixels:";
			// 
			// comboBoxSubpixels
			// 
			this.comboBoxSubpixels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSubpixels.Enabled = false;
			this.comboBoxSubpixels.Items.AddRange(new object[] {
																  "4",
																  "9",
																  "16",
																  "25",
																  "64",
																  "100",
																  "256"});
			this.comboBoxSubpixels.Location = new System.Drawing.Point(352, 16);
			this.comboBoxSubpixels.Name = "comboBoxSubpixels";
			this.comboBoxSubpixels.Size = new System.Drawing.Size(56, 21);
			this.comboBoxSubpixels.TabIndex = 2;
			this.comboBoxSubpixels.SelectedIndexChanged += new System.EventHandler(this.OnSubpixelsChanged);
			this.comboBoxSubpixels.Leave += new System.EventHandler(this.OnSubpixelsChanged);
			this.comboBoxSubpixels.SelectionChangeCommitted += new System.EventHandler(this.OnSubpixelsChanged);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.sceneProperties);
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.tabControl1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 44);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(256, 503);
			this.panel1.TabIndex = 11;
			// 
			// sceneProperties
			// 
			this.sceneProperties.BackColor = System.Drawing.SystemColors.Control;
			this.sceneProperties.CommandsVisibleIfAvailable = true;
			this.sceneProperties.Cursor = System.Windows.Forms.Cursors.Default;
			this.sceneProperties.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sceneProperties.HelpBackColor = System.Drawing.Color.WhiteSmoke;
			this.sceneProperties.LargeButtons = false;
			this.sceneProperties.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.sceneProperties.Location = new System.Drawing.Point(0, 248);
			this.sceneProperties.Name = "sceneProperties";
			this.sceneProperties.Size = new System.Drawing.Size(252, 251);
			this.sceneProperties.TabIndex = 2;
			this.sceneProperties.Text = "PropertyGrid";
			this.sceneProperties.ViewBackColor = System.Drawing.Color.WhiteSmoke;
			this.sceneProperties.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.sceneProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnSceneObjectPropertyChanged);
			this.sceneProperties.Leave += new System.EventHandler(this.OnScenePropertyLeaveFocus);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 240);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(252, 8);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(256, 44);
			this.splitter2.MinExtra = 5;
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(4, 503);
			this.splitter2.TabIndex = 12;
			this.splitter2.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.pictureBox1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(260, 44);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(532, 503);
			this.panel2.TabIndex = 9;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(528, 499);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPicturePaint);
			// 
			// contextMenuMaterials
			// 
			this.contextMenuMaterials.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.menuItemMaterialsAddMaterial,
																								  this.menuItem14,
																								  this.menuItemMaterialsRemoveAllMaterials});
			this.contextMenuMaterials.Popup += new System.EventHandler(this.OnEditMenuPopup);
			// 
			// menuItemMaterialsAddMaterial
			// 
			this.menuItemMaterialsAddMaterial.Index = 0;
			this.menuItemMaterialsAddMaterial.Text = "&Add Material";
			this.menuItemMaterialsAddMaterial.Click += new System.EventHandler(this.OnAddMaterial);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 1;
			this.menuItem14.Text = "-";
			// 
			// menuItemMaterialsRemoveAllMaterials
			// 
			this.menuItemMaterialsRemoveAllMaterials.Index = 2;
			this.menuItemMaterialsRemoveAllMaterials.Text = "&Remove All Materials";
			this.menuItemMaterialsRemoveAllMaterials.Click += new System.EventHandler(this.OnRemoveAllMaterials);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 569);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.comboBoxSubpixels);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxDepth);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxImageSize);
			this.Controls.Add(this.toolBar1);
			this.Controls.Add(this.statusBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "BraleLor";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnMainFormClosing);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelGeneral)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelElapsedTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRaysTraced)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRaysPerSecond)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelPixelsPerSecond)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabPageScene.ResumeLayout(false);
			this.tabPageStats.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Application Entry Point
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Visual styles must be enabled before any control is created, which is why this comes
			// before the form is constructed.
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run( new MainForm() );
		}
		#endregion

		#region Initialization

		/// <summary>
		/// Starts from defaults and replaces them with the deserialized settings file when one can
		/// be read; a missing file or directory, or a file that does not deserialize, quietly keeps
		/// the defaults, while a permission error also shows a message. The loaded values are then
		/// pushed into the toolbar, combo boxes and priority menu.
		/// </summary>
		private void LoadSettings()
		{
			m_settings.LoadDefaults();

			// Try to load the settings file
			Stream stream = null;

			try
			{
				// File.OpenRead throws rather than returning null, so the null check below is
				// always passed when the call succeeds.
				stream = File.OpenRead( m_settings.SettingsFile );
				if (stream != null)
				{
					IFormatter formatter = new BinaryFormatter();

					lock (this)
					{
						m_settings = (Settings)formatter.Deserialize(stream);
					}
				}
			}
			catch (FileNotFoundException)
			{
			}
			catch (DirectoryNotFoundException)
			{
			}
			catch (SerializationException)
			{
				// A file that is not a settings file of this version leaves the defaults
			}
			catch (UnauthorizedAccessException)
			{
				MessageBox.Show("You do not have permission to read from your user-settings directory. Contact your administrator. BraleLor will use default settings.");
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			// Must load this, as it's never saved..
			m_settings.InitFileName();

			// Deal with the user settings.

			bool aaEnabled = m_settings.RayTracing.AntiAliasDefault;

			// Set Antialiasing
			toolBarButtonAntiAlias.Pushed = aaEnabled;
			// Subpixel count only matters when anti-aliasing is on, so the combo box follows the
			// button state.
			comboBoxSubpixels.Enabled = aaEnabled;
			m_settings.RayTracing.AntiAlias = aaEnabled;
			toolBarButtonAntiAlias.ImageIndex = (int)(aaEnabled ? ToolBarImages.AntiAliasEnabled : ToolBarImages.AntiAliasDisabled);

			// Set Image Size
			int sizeIndex = m_settings.RenderSettings.DefaultImageSizeIndex;
			// The saved index selects both the tracer size and the initial bitmap, so an index
			// beyond imageSizes would throw here.
			m_settings.RayTracing.ImageWidth = imageSizes[sizeIndex].Width;
			m_settings.RayTracing.ImageHeight = imageSizes[sizeIndex].Height;
			bmp = new Bitmap( imageSizes[sizeIndex].Width, imageSizes[sizeIndex].Height );
			// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so
			// OnImageSizeSelectionChanged is not called; the width and height are set directly
			// above instead.
			comboBoxImageSize.SelectedIndex = sizeIndex;

			// Set the subpixel number
			comboBoxSubpixels.Text = m_settings.RayTracing.SubPixelsDefault.ToString();

			// Set the trace depth
			comboBoxDepth.Text = m_settings.RayTracing.TraceLevelsDefault.ToString();

			// Set the render priority
			switch (m_settings.RenderSettings.RenderPriority)
			{
				// Only these five ThreadPriority values are mapped; any other value leaves every
				// priority item unchecked.
				case ThreadPriority.Lowest:
					menuItemRenderPriorityLow.Checked = true;
					break;

				case ThreadPriority.BelowNormal:
					menuItemRenderPriorityBelowNormal.Checked = true;
					break;

				case ThreadPriority.Normal:
					menuItemRenderPriorityNormal.Checked = true;
					break;

				case ThreadPriority.AboveNormal:
					menuItemRenderPriorityAboveNormal.Checked = true;
					break;

				case ThreadPriority.Highest:
					menuItemRenderPriorityHigh.Checked = true;
					break;
			}

			// Maximize?  Must do this after initializing the window to
			// the rest of its data
			if (m_settings.Program.StartMaximized)
			{
				WindowState = FormWindowState.Maximized;
			}
		}

		/// <summary>
		/// Creates the settings directory if needed and overwrites the settings file with the whole
		/// Settings object; a permission error gets its own message, and any other failure shows
		/// the exception text, so closing the form never fails here.
		/// </summary>
		private void SaveSettings()
		{
			Stream stream = null;

			try
			{
				// Make sure the directory exists
				Directory.CreateDirectory(m_settings.SettingsPath);

				// Save out the settings
				stream = File.Create(m_settings.SettingsFile);

				IFormatter formatter = new BinaryFormatter();

				lock (this)
				{
					formatter.Serialize(stream, m_settings);
				}
			}
			catch (UnauthorizedAccessException)
			{
				MessageBox.Show("You do not have permission to write to your user-settings directory. Contact your administrator. BraleLor will not save settings.");
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Fills sceneObjectInfo with a display name, category and tree-node color per type.
		/// Lookups use the exact runtime type, so a subclass not listed here falls back to the
		/// default node color and gets no add-menu entry.
		/// </summary>
		private void RegisterSceneObjects()
		{
			Color shapeColor = Color.SteelBlue;
			Color lightColor = Color.Black;
			Color cameraColor = Color.DarkRed;
			// Colors for Raytracing primitives
			Color rgbColor = Color.DarkBlue;
			Color vecColor = Color.DarkBlue;
			Color matColor = Color.DarkGreen;
			Color transformColor = Color.Black;

			// Primitives - Shapes

			sceneObjectInfo[typeof(Box)] =
				new SceneObjectInfo("Box", SceneObjectType.Primitive, shapeColor);

			// Display names double as menu text and as sort keys in BuildMenus, so each Primitive
			// or Light name must be unique.
			sceneObjectInfo[typeof(Sphere)] =
				new SceneObjectInfo("Sphere", SceneObjectType.Primitive, shapeColor);

			sceneObjectInfo[typeof(Cone)] =
				new SceneObjectInfo("Cone", SceneObjectType.Primitive, shapeColor);

			sceneObjectInfo[typeof(Disc)] =
				new SceneObjectInfo("Disc", SceneObjectType.Primitive, shapeColor);

			sceneObjectInfo[typeof(Polygon)] =
				new SceneObjectInfo("Polygon", SceneObjectType.Primitive, shapeColor);

			sceneObjectInfo[typeof(Plane)] =
				new SceneObjectInfo("Plane", SceneObjectType.Primitive, shapeColor);

			sceneObjectInfo[typeof(Checkerboard)] =
				new SceneObjectInfo("Checkerboard", SceneObjectType.Primitive, shapeColor);

			sceneObjectInfo[typeof(PolygonMesh)] =
				new SceneObjectInfo("Polygon Mesh", SceneObjectType.Primitive, shapeColor);

			// Raytracer - Lights

			sceneObjectInfo[typeof(Light)] =
				new SceneObjectInfo("Point Light", SceneObjectType.Light, lightColor);

			sceneObjectInfo[typeof(DirectedLight)] =
				new SceneObjectInfo("Directed Light", SceneObjectType.Light, lightColor);

			// Raytracer - The camera
			sceneObjectInfo[typeof(Camera)] =
				new SceneObjectInfo("Camera", SceneObjectType.Camera, cameraColor);

			// Raytracing Primitives

			sceneObjectInfo[typeof(Vector3f)] =
				new SceneObjectInfo("Vector", SceneObjectType.Component, vecColor);

			sceneObjectInfo[typeof(Color4f)] =
				new SceneObjectInfo("Color", SceneObjectType.Component, rgbColor);

			sceneObjectInfo[typeof(Material)] =
				new SceneObjectInfo("Material", SceneObjectType.Component, matColor);

			sceneObjectInfo[typeof(TransformStack)] =
				new SceneObjectInfo("Transforms", SceneObjectType.Component, transformColor);
		}


		/// <summary>
		/// Builds the add-shape and add-light submenus from sceneObjectInfo, sorted alphabetically
		/// by display name, and puts a clone of each item in the matching tree context menu. Only
		/// Primitive and Light entries produce items; Camera and Component entries are skipped.
		/// </summary>
		private void BuildMenus()
		{
			// SortedList orders the items by display name; its Add throws on a duplicate key, so
			// two types sharing a display name would fail here.
			SortedList shapeMenus = new SortedList(sceneObjectInfo.Count);
			SortedList lightMenus = new SortedList(sceneObjectInfo.Count);

			EventHandler shapeClickEventhandler = new EventHandler(OnAddNewShape);
			EventHandler lightClickEventhandler = new EventHandler(OnAddLight);

			foreach (DictionaryEntry ent in sceneObjectInfo)
			{
				SceneObjectInfo info = (SceneObjectInfo)ent.Value;
				Type type = (Type)ent.Key;

				if (info.ObjectType == SceneObjectType.Primitive)
				{
					string text = String.Format("Add &{0}...", info.DisplayName);
					MenuItem item = new MenuItem(text, shapeClickEventhandler);
					shapeMenus.Add(info.DisplayName, item);

					// The type is recorded per MenuItem instance, since the click handler receives
					// only the sender.
					menuShapes[item] = type;
				}

				else if (info.ObjectType == SceneObjectType.Light)
				{
					string text = String.Format("Add &{0}...", info.DisplayName);
					MenuItem item = new MenuItem(text, lightClickEventhandler);
					lightMenus.Add(info.DisplayName, item);

					menuLights[item] = type;
				}
			}


			// Merge the sorted list into this menu.  Since the MenuItem
			// functions expect this operation to move the menu items (and
			// there is no 'copy' function), we have to create brand new
			// menus for the arrays, as well as copy the event-handler
			// where we can.

			int shapeMenuLoc = 0;
			foreach (DictionaryEntry shapeMenu in shapeMenus)
			{
				MenuItem orig = (MenuItem)shapeMenu.Value;
				// A MenuItem can sit in only one menu at a time, so the context menu gets a clone,
				// which keeps the Click handler, and the clone is mapped to the same type.
				MenuItem clone = orig.CloneMenu();

				// Record the type as associating with the clone
				menuShapes[clone] = menuShapes[orig];

				// Inserting at 0, 1, 2 and so on keeps the alphabetical order and places the
				// generated items before the separator and "Remove All" items the designer already
				// put in the context menus.
				mainMenuItemShapes.MenuItems.Add(shapeMenuLoc, orig);
				contextMenuShapeCollection.MenuItems.Add(shapeMenuLoc, clone);

				shapeMenuLoc++;
			}

			int lightMenuLoc = 0;
			foreach (DictionaryEntry lightMenu in lightMenus)
			{
				MenuItem orig = (MenuItem)lightMenu.Value;
				MenuItem clone = orig.CloneMenu();

				// Record the type as associating with the clone
				menuLights[clone] = menuLights[orig];

				mainMenuItemLightAdd.MenuItems.Add(lightMenuLoc, orig);
				contextMenuLights.MenuItems.Add(lightMenuLoc, clone);

				lightMenuLoc++;
			}
		}

		private Type GetShapeTypeFromMenuItem(MenuItem Menu)
		{
			if (Menu == null)
				return null;

			// A Hashtable returns null for an unknown key, so a menu item not created by
			// BuildMenus yields null.
			return (Type)menuShapes[Menu];
		}

		private Type GetLightTypeFromMenuItem(MenuItem Menu)
		{
			if (Menu == null)
				return null;

			return (Type)menuLights[Menu];
		}

		/// <summary>
		/// Returns the color associated with this type name of object
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private Color GetTypeColor(Object obj)
		{
			// Looks up the exact runtime type; for example, a Sphere gets SteelBlue, while any
			// type not in sceneObjectInfo gets the default color from the program settings.
			Type type = obj.GetType();
			Object colorObject = sceneObjectInfo[type];

			// Default color
			if (colorObject == null)
			{
				return m_settings.Program.DefaultSceneTreeNodeColor;
			}
			else
			{
				return ((SceneObjectInfo)colorObject).NodeColor;
			}
		}

		/// <summary>
		/// Builds the demo scene under sceneLock: eight columns on a circle, a checkerboard floor,
		/// a capstone, four marble balls, one light and a camera, then clears the dirty flag and
		/// rebuilds the tree.
		/// </summary>
		private void LoadDefaultScene()
		{
			// Create a column-test scene
			lock (sceneLock)
			{
				m_scene = new Scene();

				float radius = 1.0f;
				float height = 10.0f;
				float width = 10.0f;

				// Create the material for the columns
				float diffuse = 0.4f;
				float specular = 2.0f;
				float reflection = 1f;

				Material columnMaterial = new Material(
					Color.Magenta,
					diffuse,
					specular,
					reflection
					);

				columnMaterial.Name = "Column material";

				m_scene.AddMaterial(columnMaterial);

				// Create the columns
				Cone[] cones = new Cone[8];
				// Both are 10 × cos 45° = 10 × sin 45° ≈ 7.07, so together with the axis positions
				// the eight columns sit every 45 degrees on a circle of radius 10 around the y
				// axis.
				float widthXZ = width * (float)System.Math.Cos(Math.PI/4);
				float widthX = width * (float)System.Math.Sin(Math.PI/4);

				// Equal radii at both ends make each cone a cylinder from y = 0 to y = 10.
				cones[0] = new Cone(new Vector3f(0, 0, width), radius, new Vector3f(0, height, width), radius);
				cones[1] = new Cone(new Vector3f(widthXZ, 0, widthX), radius, new Vector3f(widthXZ, height, widthX), radius);
				cones[2] = new Cone(new Vector3f(width, 0, 0), radius, new Vector3f(width, height, 0), radius);
				cones[3] = new Cone(new Vector3f(widthXZ, 0, -widthX), radius, new Vector3f(widthXZ, height, -widthX), radius);
				cones[4] = new Cone(new Vector3f(0, 0, -width), radius, new Vector3f(0, height, -width), radius);
				cones[5] = new Cone(new Vector3f(-widthXZ, 0, -widthX), radius, new Vector3f(-widthXZ, height, -widthX), radius);
				cones[6] = new Cone(new Vector3f(-width, 0, 0), radius, new Vector3f(-width, height, 0), radius);
				cones[7] = new Cone(new Vector3f(-widthXZ, 0, widthX), radius, new Vector3f(-widthXZ, height, widthX), radius);

				for (int i = 0; i < 8; i++)
				{
					cones[i].Material = columnMaterial;
					cones[i].Name = "Column " + i.ToString();

					m_scene.AddShape(cones[i]);
				}

				// Materials for the floor

				Material groundMat1 = new Material(
					Color.RoyalBlue,
					0.6f,
					10,
					10
					);
				groundMat1.Name = "Floor Mat 1";

				Material groundMat2 = new Material(
					Color.Gold,
					0.6f,
					10.0f,
					10.0f
					);
				groundMat2.Name = "Floor Mat 2";

				// Create the floor
				Checkerboard floor = new Checkerboard(
					new Vector3f(0, 0, 0),
					new Vector3f(0, 1, 0),
					1.0f);

				floor.Material = groundMat1;
				floor.TileMaterial = groundMat2;

				// Add materials to the scene
				m_scene.AddMaterial(groundMat1);
				m_scene.AddMaterial(groundMat2);

				m_scene.AddShape(floor);

				// Add the column capstones
				Cone cap = new Cone(new Vector3f(0, height - 2, 0), 0, new Vector3f(0, height, 0), width + 1);
				// The cap runs from radius 0 at y = 8 to radius 11 at y = 10, one unit wider than
				// the column circle so it covers all of them.
				cap.Name = "Cap";
				cap.Material = groundMat2;
				m_scene.AddShape(cap);


				// Add a camera
				Vector3f cameraFrom = new Vector3f(3.5f, 7, -11);
				Vector3f cameraTo = new Vector3f(0, 3, 0);
				Vector3f cameraUpDir = new Vector3f(0, 1, 0);
				m_scene.Camera = new Camera( cameraFrom, cameraTo, cameraUpDir);

				// Add balls
				Material ballMaterial = new Material(
					Color.LightSteelBlue,
					0.3f, 10.0f, 10.0f);
				ballMaterial.Name = "Ball Mat";
				ballMaterial.SolidTexture = new Marble();

				m_scene.AddMaterial(ballMaterial);

				Sphere[] balls = new Sphere[4];

				// The heights work out to y = 2, 5, 8 and 6.
				balls[0] = new Sphere(new Vector3f(3, 8 - 6, -4), 1.0f);
				balls[1] = new Sphere(new Vector3f(2, 11 - 6, 5), 1f);
				balls[2] = new Sphere(new Vector3f(-5, 14 - 6, 1), 1f);
				balls[3] = new Sphere(new Vector3f(-2, 12 - 6, -5), 1.0f);

				for (int i = 0; i < 4; i++)
				{
					balls[i].Material = ballMaterial;
					balls[i].Name = "Ball " + i.ToString();
					m_scene.AddShape(balls[i]);
				}

				// Add Sky
				 
				Material skyMat = new Material(
					Color.SkyBlue,
					0.0f, 0, 0);
				skyMat.Name = "Sky Material";
				skyMat.Color = Color.SkyBlue;
				Cloud cloud = new Cloud();
				cloud.SkyHue = Color.SkyBlue.GetHue()/360;
				cloud.Seed = 1313;
				cloud.TurbulenceSize = 128;
				skyMat.SolidTexture = cloud;

				Box skyBox = new Box(new Vector3f(0, 2, 0), 10, 4, 2);
				skyBox.Material = skyMat;


				// Add the light
				Light light = new Light(
					new Vector3f(0, height - 2.50f, 0));
				light.Color = Color.White;

				m_scene.AddLight(light);

				m_scene.BackgroundColor = Color.SkyBlue;

				// A freshly built scene counts as unchanged, so closing it does not prompt to
				// save.
				m_isDirty = false;
			}

			SceneTree_LoadScene(m_scene);
			UpdateTitleBar();
		}

		/// <summary>
		/// Loads a scene with only an ambient light, a default light and a camera.
		/// </summary>
		private void LoadBlankScene()
		{
			// Builds a minimal scene with white ambient light, a camera and one light; CloseScene
			// uses it as the scene that replaces the closed one.
			lock (sceneLock)
			{
				m_scene = new Scene();

				// Add a camera
				m_scene.AmbientLight = Color.White;
				m_scene.Camera = new Camera(new Vector3f(0f, 1f, -5f));
				m_scene.AddLight(new Light(new Vector3f(-5f, 5f, -5f)));

				m_isDirty = false;
			}

			SceneTree_LoadScene(m_scene);

			UpdateTitleBar();
		}

		/// <summary>
		/// Rebuilds the whole tree from a scene and stores the Lights, Shapes and Materials group
		/// nodes in fields; the right-click menu and the add and remove handlers identify those
		/// groups by reference, so they must be refreshed after each call.
		/// </summary>
		private void SceneTree_LoadScene(Scene S)
		{
			lock (sceneLock)
			{
				// Old nodes hold SceneNodeInfo for the previous scene's objects, so the tree is
				// cleared rather than merged.
				treeViewScene.Nodes.Clear();

				// The camera, ambient light and background color go on the root level; only
				// lights, shapes and materials get group nodes.
				cameraNode = SceneTree_AddNode(S.Camera, "Camera", null, -1);

				cameraNode.ImageIndex = 1;
				cameraNode.SelectedImageIndex = 1;
				cameraNode.Expand();

				// The lights
				lightsNode = new TreeNode("Lights");
				// The numbers are positions in imageListSceneTree: 1 camera, 2 lights, 3 shape, 4
				// shape group and material.
				lightsNode.ImageIndex = 2;
				lightsNode.SelectedImageIndex = 2;
				treeViewScene.Nodes.Add(lightsNode);

				foreach (Light light in m_scene.Lights)
				{
					SceneTree_AddNode(light, "Light", lightsNode, -1);
				}

				lightsNode.Expand();


				// The shapes
				shapesNode = new TreeNode("Shapes");
				shapesNode.ImageIndex = 4;
				shapesNode.SelectedImageIndex = 4;
				treeViewScene.Nodes.Add(shapesNode);

				foreach (Shape shape in S.Shapes)
				{
					SceneTree_AddNode(shape, shape.GetType().Name, shapesNode, -1);
				}

				shapesNode.Expand();

				// The materials

				materialsNode = new TreeNode("Materials");
				materialsNode.ImageIndex = 4;
				materialsNode.SelectedImageIndex = 4;

				treeViewScene.Nodes.Add(materialsNode);

				// An empty name is passed because material nodes take their text from
				// Material.Name in SceneTree_AddNode.
				foreach (Material Material in S.Materials)
				{
					SceneTree_AddNode(Material, "", materialsNode, -1);
				}

				// Ambient light must be added to the root node
				SceneTree_AddNode(S.AmbientLight, "Ambient Light", null, -1);

				// same with background color
				SceneTree_AddNode(S.BackgroundColor, "Background Color", null, -1);
			}
		}

		/// <summary>
		/// Adds a node of data to the scene tree
		/// </summary>
		/// <param name="obj">The object to add</param>
		/// <param name="Name">Named tag (ie, shape object)</param>
		/// <param name="Parent">The parent in the tree</param>
		/// <returns></returns>
		private TreeNode SceneTree_AddNode(Object obj, String Name, TreeNode Parent, int index)
		{
			// Creates a node for obj, attaches it under Parent or at the root, appends it when
			// index is negative and otherwise inserts it at that position, then recurses into
			// obj's public instance properties marked Editable or Viewable. It returns the node so
			// callers can select it.
			TreeNode NewNode = new TreeNode(obj.GetType().Name);
			NewNode.ForeColor = GetTypeColor(obj);

			// The insert form lets OnScenePropertyLeaveFocus put a rebuilt node back at the old
			// node's position.
			if (Parent == null)
			{
				if (index < 0)
				{
					treeViewScene.Nodes.Add(NewNode);
				}
				else
				{
					treeViewScene.Nodes.Insert(index, NewNode);
				}
			}
			else
			{
				if (index < 0)
				{
					Parent.Nodes.Add(NewNode);
				}
				else
				{
					Parent.Nodes.Insert(index, NewNode);
				}
			}

			// SceneNodeInfo is a value type, so this copy is boxed into Tag; the handlers read
			// Data and Name back by unboxing.
			SceneNodeInfo NewInfo;
			NewInfo.Data = obj;
			NewInfo.Name = Name;

			NewNode.Tag = NewInfo;

			// Shapes and lights show as "tag: object name"; for example, a Sphere named "Ball 0"
			// added with tag "Sphere" reads "Sphere: Ball 0".
			if(obj is Shape)
			{
				Shape S = (Shape)obj;

				NewNode.Text = Name + ": " + S.Name;
				NewNode.ImageIndex = 3;
				NewNode.SelectedImageIndex = 3;
			}
			else if (obj is Light)
			{
				Light light = (Light)obj;

				NewNode.Text = Name + ": " + light.Name;
				NewNode.ImageIndex = 2;
				NewNode.SelectedImageIndex = 2;
			}
			else if (obj is Camera)
			{
				NewNode.Text = Name;
				NewNode.ImageIndex = 1;
				NewNode.SelectedImageIndex = 1;
			}
			else if (obj is Material)
			{
				Material Material = (Material)obj;

				NewNode.Text = Material.Name;
				NewNode.ImageIndex = 4;
				NewNode.SelectedImageIndex = 4;
			}
			else
			{
				NewNode.Text = Name + ": " + obj.ToString();
			}

			// Now add any components this object may need, using reflection

			PropertyInfo[] properties =
				obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

			// Each matching property value becomes a child node named by the property, so nested
			// components such as a shape's material or vectors show under the shape.
			foreach (PropertyInfo info in properties)
			{
				// Only editable shapes
				if (info.IsDefined(typeof(EditableAttribute), true))
				{
					object subObject = info.GetValue(obj, null);
					// Editable properties whose value is null get no child node.
					if (subObject != null)
					{
						SceneTree_AddNode(subObject, info.Name, NewNode, -1);
					}
				}
				else if (info.IsDefined(typeof(ViewableAttribute), true))
				{
					object subObject = info.GetValue(obj, null);
					SceneTree_AddNode(subObject, info.Name, NewNode, -1);
				}
			}

			return NewNode;
		}

		#endregion

		#region Actions

		private void OnPicturePaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The render thread swaps and writes bmp under this same lock, so painting never sees
			// a disposed or half-replaced bitmap.
			lock (bmpLock)
			{
				e.Graphics.DrawImage(bmp, 0, 0);
			}
		}

		private void menuItemNewScene_Click(object sender, System.EventArgs e)
		{
			NewScene();
		}

		private void menuItemOpenScene_Click(object sender, System.EventArgs e)
		{
			OpenScene();
		}


		private void menuItemSaveScene_Click(object sender, System.EventArgs e)
		{
			SaveScene();
		}

		private void menuItemSaveSceneAs_Click(object sender, System.EventArgs e)
		{
			SaveSceneAs();
		}

		private void menuItemFilePreferences_Click(object sender, System.EventArgs e)
		{
			// The settings dialog receives the live Settings object together with the size and
			// format tables.
			SettingsForm settings = new SettingsForm(m_settings, imageSizes, imageFormats, SettingsType.Program);
			settings.ShowDialog();
		}

		private void menuItemRenderPreferences_Click(object sender, EventArgs e)
		{
			SettingsForm settings = new SettingsForm(m_settings, imageSizes, imageFormats, SettingsType.Rendering);
			settings.ShowDialog();
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == toolBarButtonNewScene)
			{
				NewScene();
			}
			else if (e.Button == toolBarButtonSave)
			{
				SaveScene();
			}
			else if (e.Button == toolBarButtonOpenScene)
			{
				OpenScene();
			}
			else if (e.Button == toolBarButtonStart)
			{
				StartRendering();
			}
			else if (e.Button == toolBarButtonStop)
			{
				StopRendering();
			}
			else if (e.Button == toolBarButtonAntiAlias)
			{
				// A toggle button has already changed Pushed by the time ButtonClick fires, so its
				// new state is copied straight into the settings.
				m_settings.RayTracing.AntiAlias = toolBarButtonAntiAlias.Pushed;

				if (m_settings.RayTracing.AntiAlias)
				{
					toolBarButtonAntiAlias.ImageIndex = (int)ToolBarImages.AntiAliasEnabled;
					comboBoxSubpixels.Enabled = true;
				}
				else
				{
					toolBarButtonAntiAlias.ImageIndex = (int)ToolBarImages.AntiAliasDisabled;
					comboBoxSubpixels.Enabled = false;
				}
			}
			else if (e.Button == toolBarButtonSaveOutput)
			{
				SaveOutput();
			}
		}


		#endregion

		#region Scene Management


		/// <summary>
		/// Stops any render first, then lets CloseScene ask about saving and replace the scene with
		/// a blank one; a cancel keeps the current scene.
		/// </summary>
		private void NewScene()
		{
			if (bRendering)
			{
				StopRendering();
			}

			CloseScene();
		}

		private bool SaveScene()
		{
			// A scene that was never saved has no file name, so this falls through to the Save As
			// dialog.
			if (m_scene.Filename == null)
			{
				return SaveSceneAs();
			}

			// Save it!
			return Save();
		}

		private bool SaveSceneAs()
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.FileName = "New Scene";
			sfd.Filter = m_sceneFilenameFilter;

			if (sfd.ShowDialog() == DialogResult.OK)
			{
				// The file name is kept even if the write then fails, so a later Save goes to the
				// same path without asking.
				m_scene.Filename = sfd.FileName;
				// Must save to avoid confusion from user (and avoid
				// the cancel option from showing next time)
				return Save();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Closes the scene, optionally prompting the user to save it
		/// </summary>
		/// <returns>
		/// <code>true</code> if the scene was saved/not saved, <code>false</code> if the user clicked cancel
		/// </returns>
		private bool CloseScene()
		{
			// Returns false only when the user cancels the prompt or when the save fails; in every
			// other path the scene is replaced by LoadBlankScene.
			bool retVal = true;

			if (m_isDirty)
			{
				DialogResult result = MessageBox.Show(
					"Do you want to save the current file?",
					"BraleLor",
					MessageBoxButtons.YesNoCancel);

				switch (result)
				{
					// The blank scene is loaded only after a successful save, so a failed or
					// cancelled save leaves the current scene open and returns false.
					case DialogResult.Yes:
					{
						bool bResult = SaveScene();

						if (bResult)
						{
							LoadBlankScene();
						}

						return bResult;
					}

					case DialogResult.No:
					{
						LoadBlankScene();
						retVal = true;
						break;
					}

					case DialogResult.Cancel:
					{
						retVal = false;
						break;
					}
				}
			}
			else
			{
				// An unchanged scene that has a file is still saved once before it is closed; an
				// unchanged scene without a file is simply replaced.
				if (m_scene.Filename != null && m_scene.Filename.Length > 0)
				{
					bool bResult = SaveScene();

					if (bResult)
					{
						LoadBlankScene();
					}

					return bResult;
				}
				else
				{
					LoadBlankScene();
					return true;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Writes the scene to its file; false, after a message, when it could not be written.
		/// </summary>
		private bool Save()
		{
			Stream stream = null;

			try
			{
				// File.Create truncates an existing file, so a failed serialization can leave the
				// old file partly overwritten.
				stream = File.Create(m_scene.Filename);

				IFormatter formatter = new BinaryFormatter();

				// The scene is serialized under sceneLock so it is not read while another thread
				// holds the scene; the dirty flag clears only after a successful write.
				lock (sceneLock)
				{
					formatter.Serialize(stream, m_scene);

					stream.Close();
					m_isDirty = false;
				}
				UpdateTitleBar();
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		/// <summary>
		/// Stops any render, offers to save a changed scene, then loads the chosen file; any
		/// failure shows its message and keeps the scene that was open, because m_scene is replaced
		/// only after Deserialize succeeds.
		/// </summary>
		private void OpenScene()
		{
			Stream stream = null;

			try
			{
				// Free up the rendering thread if it's hogging the scene lock
				if (bRendering)
				{
					StopRendering();
				}

				// If closing the first scene (originally with the program) was cancelled, don't open the scene
				if (m_isDirty && !CloseScene())
				{
					return;
				}

				OpenFileDialog ofd = new OpenFileDialog();

				ofd.Filter = m_sceneFilenameFilter;

				if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					stream = File.OpenRead(ofd.FileName);

					IFormatter formatter = new BinaryFormatter();
					// The binder decides which types the serialized type names in the file resolve
					// to during Deserialize.
					formatter.Binder = new SceneBinder();

					lock (sceneLock)
					{
						// The path is stored after loading, so Save writes back to the file that
						// was opened.
						m_scene = (Scene)formatter.Deserialize(stream);
						m_scene.Filename = ofd.FileName;

						m_isDirty = false;

						SceneTree_LoadScene(m_scene);

						UpdateTitleBar();
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		private void SaveOutput()
		{
			SaveFileDialog sfd = new SaveFileDialog();

			sfd.Filter = m_imageFilters;
			sfd.FileName = "New Snapshot";
			// Dialog filter indexes start at 1, so the export code below subtracts 1 to reach the
			// matching imageFormats entry.
			sfd.FilterIndex = m_settings.Program.DefaultExportTypeIndex;

			if (sfd.ShowDialog() == DialogResult.OK)
			{
				lock (bmpLock)
				{
					// Held under bmpLock so a render in progress cannot replace the bitmap while
					// it is being written to disk.
					bmp.Save(
						sfd.FileName,
						imageFormats[sfd.FilterIndex - 1].Format
						);
				}
			}
		}


		#endregion

		#region Tracer Management

		/// <summary>
		/// Handles three events of the depth combo box, so one change can run it more than once;
		/// any parse failure shows a message and returns focus without changing TraceLevels.
		/// </summary>
		private void OnDepthChanged(object sender, System.EventArgs e)
		{
			string str = comboBoxDepth.Text;

			try
			{
				int i = int.Parse(str);

				m_settings.RayTracing.TraceLevels = i;
			}
			catch
			{
				MessageBox.Show("You must enter a valid integer value for the depth");
				comboBoxDepth.Focus();
			}
		}

		private void OnSubpixelsChanged(object sender, System.EventArgs e)
		{
			string str = comboBoxSubpixels.Text;

			try
			{
				// A new NumberFormatInfo uses invariant formatting, so parsing does not depend on
				// the user's culture.
				NumberFormatInfo provider = new NumberFormatInfo();

				int i = int.Parse(str, provider);

				if (i < 0) // Avoid floating point conversion
					throw new OverflowException();

				// Zero is accepted; with anti-aliasing on, RenderProc then takes no samples and
				// leaves each pixel's red, green and blue at zero.
				m_settings.RayTracing.SubPixels = i;
			}
			catch (FormatException)
			{
				MessageBox.Show("You must enter a valid integer value for the number of subpixels");
				comboBoxSubpixels.Focus();
			}
			catch (ArgumentNullException)
			{
				MessageBox.Show("You must enter a valid integer value for the number of subpixels");
				comboBoxSubpixels.Focus();
			}
			catch (OverflowException)
			{
				MessageBox.Show(String.Format("The number you entered was too big or too small. Numbers should be in the range 0 to {0}", int.MaxValue));
				comboBoxSubpixels.Focus();
			}
		}

		private void OnImageSizeSelectionChanged(object sender, System.EventArgs e)
		{
			// Reads the size array from the combo box's Tag, so the Tag's array must match the
			// combo items one for one.
			ImageSize[] fromSizes = (ImageSize[])comboBoxImageSize.Tag;
			ImageSize tracerSize = fromSizes[comboBoxImageSize.SelectedIndex];

			m_settings.RayTracing.ImageWidth = tracerSize.Width;
			m_settings.RayTracing.ImageHeight = tracerSize.Height;
		}

		private void menuItemFileExit_Click(object sender, System.EventArgs e)
		{
			if (bRendering)
			{
				StopRendering();
			}

			// The application exits only when CloseScene does not report a cancel or failed save.
			if (CloseScene())
			{
				Application.Exit();
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm about = new AboutForm();
			about.ShowDialog();
		}

		private void OnRenderPriorityChanged(object sender, EventArgs e)
		{
			// Clears all five items so that exactly the clicked one ends up checked, acting as a
			// radio group.
			menuItemRenderPriorityHigh.Checked
				= menuItemRenderPriorityAboveNormal.Checked
				= menuItemRenderPriorityNormal.Checked
				= menuItemRenderPriorityBelowNormal.Checked
				= menuItemRenderPriorityLow.Checked = false;

			if (sender == menuItemRenderPriorityHigh)
			{
				m_settings.RenderSettings.RenderPriority = ThreadPriority.Highest;
				menuItemRenderPriorityHigh.Checked = true;
			}
			else if (sender == menuItemRenderPriorityAboveNormal)
			{
				m_settings.RenderSettings.RenderPriority = ThreadPriority.AboveNormal;
				menuItemRenderPriorityAboveNormal.Checked = true;
			}

			else if (sender == menuItemRenderPriorityNormal)
			{
				m_settings.RenderSettings.RenderPriority = ThreadPriority.Normal;
				menuItemRenderPriorityNormal.Checked = true;
			}
			else if (sender == menuItemRenderPriorityBelowNormal)
			{
				m_settings.RenderSettings.RenderPriority = ThreadPriority.BelowNormal;
				menuItemRenderPriorityBelowNormal.Checked = true;
			}
			else if (sender == menuItemRenderPriorityLow)
			{
				m_settings.RenderSettings.RenderPriority = ThreadPriority.Lowest;
				menuItemRenderPriorityLow.Checked = true;
			}

			// If rendering, update that too
			if (bRendering)
			{
				// A render in progress picks up the new priority at once; otherwise it applies at
				// the next StartRendering.
				renderThread.Priority = m_settings.RenderSettings.RenderPriority;
			}
		}

		private void menuItemRenderStart_Click(object sender, System.EventArgs e)
		{
			StartRendering();
		}

		private void menuItemRenderStop_Click(object sender, EventArgs e)
		{
			StopRendering();
		}

		/// <summary>
		/// Shared by the Edit menu and all four tree context menus: while rendering every item is
		/// disabled, otherwise every item is enabled.
		/// </summary>
		private void OnEditMenuPopup(object sender, EventArgs e)
		{
			Menu menu = (Menu)sender;

			if (bRendering)
			{
				for (int i = 0; i < menu.MenuItems.Count; i++)
				{
					menu.MenuItems[i].Enabled = false;
				}
			}
			else
			{
				for (int i = 0; i < menu.MenuItems.Count; i++)
				{
					menu.MenuItems[i].Enabled = true;
				}
			}
		}

		/// <summary>
		/// Allows editing a scene, but not the camera or ambient light
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSceneMenuPopup(object sender, EventArgs e)
		{
			Menu menu = (Menu)sender;

			if (bRendering)
			{
				for (int i = 0; i < menu.MenuItems.Count; i++)
				{
					menu.MenuItems[i].Enabled = false;
				}
			}
			else
			{
				// Allow modification
				for (int i = 0; i < menu.MenuItems.Count; i++)
				{
					menu.MenuItems[i].Enabled = true;
				}

				// If a shape or light is selected, "Remove Selected Shape/Light", make
				// sure it's enabled

				menuItemRemoveSelectedSceneObject.Enabled = false;

				// "Remove Selected Object" is enabled only when the selected node holds a shape,
				// light or material, the kinds OnRemoveSceneObject can remove.
				TreeNode node = treeViewScene.SelectedNode;

				if (node != null && node.Tag != null)
				{
					SceneNodeInfo info = (SceneNodeInfo)node.Tag;

					if ((info.Data is Shape) || (info.Data is Light) || (info.Data is Material))
					{
						menuItemRemoveSelectedSceneObject.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Start the rendering process
		/// </summary>
		private void StartRendering()
		{
			// Kill old processes...
			if (bRendering)
			{
				StopRendering();
			}

			// A background thread does not keep the process alive, so closing the app does not
			// wait for an unfinished render.
			renderThread = new Thread(new ThreadStart(RenderProc));
			renderThread.IsBackground = true;
			renderThread.Priority = m_settings.RenderSettings.RenderPriority;
			// Raised synchronously, so MainForm_RenderStarted sets bRendering to true before the
			// thread starts; RenderProc would otherwise skip every row.
			RenderStarted(this, EventArgs.Empty);

			// The tracer takes the scene and the current ray-tracing settings before the thread
			// starts.
			tracer = new Tracer(m_scene, m_settings.RayTracing);

			// Reset here, not in the thread, so a Stop at once waits for this render
			renderProcDone.Reset();
			renderThread.Start();
		}

		/// <summary>
		/// Stop rendering, aborting the rendering thread if it doesn't finish in time
		/// </summary>
		private void StopRendering()
		{
			// Clearing the flag makes RenderProc leave its row loop after the current row.
			bRendering = false;

			// Wait 10 seconds for it to close
			bool result = renderProcDone.WaitOne(10000, false);

			// After 10 seconds without a signal the thread is aborted, and RenderFinished is
			// raised here because RenderProc may not get to raise it.
			if (!result)
			{
				renderThread.Abort();
				RenderFinished(this, EventArgs.Empty);
			}

			// With this cleared, the next StartRendering builds a new tracer.
			tracer = null;
		}

		/// <summary>
		/// This function is basically the 'boot'
		/// of the thread... it should never end
		/// normally... It leaves the window's controls to the window's own
		/// thread, through BeginInvoke.
		/// </summary>
		private void RenderProc()
		{
			// Create a new bitmap of the proper size, and free the last one
			int width = m_settings.RayTracing.ImageWidth;
			// The size is read from the settings when the thread starts, so size changes made
			// during a render apply to the next one.
			int height = m_settings.RayTracing.ImageHeight;

			// The old bitmap is disposed under bmpLock, so OnPicturePaint never draws a disposed
			// image.
			lock (bmpLock)
			{
				if (bmp != null)
					bmp.Dispose();
				bmp = new Bitmap(width, height);
			}

			// Set again after Stats.Reset below, so the reset cannot lose it.
			Stats.NumberOfPixels = width * height;

			// Prepare the scene for run-time raytracing
			lock (sceneLock)
			{
				try
				{
					// Runs under sceneLock so the scene cannot change while the tracer prepares
					// it.
					tracer.DoPreRenderCalculations();
				}
				catch (BadlyFormedObjectException ex)
				{
					string message = string.Format(
						"An object has some errors in it:\n\nObject name: {0}\n\nMessage: {1}",
						ex.ObjectName,
						ex.Message);

					MessageBox.Show(message, "Scene error");

					// A badly formed object stops the render before any row is traced, because the
					// row loop checks this flag.
					bRendering = false;
				}
			}

			Stats.Reset();

			Stats.NumberOfPixels = width * height;
			Stats.TotalLines = height;
			Stats.StartTime = DateTime.Now;

			// For the antialiasing
			int rootSubPixel = (int)Math.Sqrt(m_settings.RayTracing.SubPixels);
			// Each pixel is split into a rootSubPixel × rootSubPixel grid; with 16 subpixels that
			// is 4 × 4 samples, each adding a sixteenth of its color.
			int numSubPixels = m_settings.RayTracing.SubPixels;

			// Each pixel color
			Color4f color = new Color4f();

			// Precalculate everything possible to increase performance
			bool bAntiAliasing = m_settings.RayTracing.AntiAlias;

			try
			{
				// The flag is checked only between rows, so a stop request finishes the current
				// row first.
				for (int y = 0; y < height && bRendering; y++)
				{
					// Locks are taken per row and in the order sceneLock, then bmpLock, which lets
					// the UI thread get in between rows to paint or edit.
					lock (sceneLock)
					{
						lock (bmpLock)
						{
							for (int x = 0; x < width; x++)
							{
								// Setup a ray for this pixel
								// Be sure to lock the scene...

								if (bAntiAliasing)
								{
									// Combine new color based on divided subpixel "colors"
									color.Red = color.Green = color.Blue = 0;

									for (int v = 0; v < rootSubPixel; v++)
									{
										for (int u = 0; u < rootSubPixel; u++)
										{
											Ray ray = tracer.GetRayFromPixelAA(
												x, y, u, v
												);

											Color4f subPixelColor = tracer.GetColorOfRay(ray);

											// A ray that hits nothing gives null and takes the
											// scene's background color.
											if (subPixelColor == null)
											{
												subPixelColor = m_scene.BackgroundColor;
											}

											// For example, with 4 subpixels each sample adds a
											// quarter of its color, so the four samples add up to
											// their average.
											color += subPixelColor / numSubPixels;
										}
									}
								}
								else
								{
									Ray ray = tracer.GetRayFromPixel(x, y);

									// Get the (new) color for this pixel
									color = tracer.GetColorOfRay(ray);

									if (color == null)
									{
										color = m_scene.BackgroundColor;
									}

								}

								// SetPixel is called directly here because bmpLock is held for the
								// whole row.
								bmp.SetPixel(x, y, color);
							}
						}
					}

					// UpdateTitleBar reads this count for its percent-complete figure.
					Stats.NumberOfLinesTraced++;

					// Update the screen

					if (
						m_settings.RenderSettings.DisplayUpdateFrequency > 0
						&&
						(y % m_settings.RenderSettings.DisplayUpdateFrequency) == 0)
					{
						// The controls belong to the UI thread, so refresh, stats and title are
						// posted with BeginInvoke. The update runs when the row index is a
						// multiple of DisplayUpdateFrequency; with 10 that is rows 0, 10, 20 and
						// so on, and 0 turns updates off.
						BeginInvoke(new MethodInvoker(pictureBox1.Refresh));

						Stats.FinishTime = DateTime.Now;
						BeginInvoke(new MethodInvoker(DisplayStats));

						BeginInvoke(new MethodInvoker(UpdateTitleBar));
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Render error");
			}
			catch
			{
			}

			Stats.FinishTime = DateTime.Now;

			// Signaled before RenderFinished is posted, so StopRendering's wait succeeds even
			// though the form's handler runs later.
			renderProcDone.Set();
			// Posted to the UI thread; MainForm_RenderFinished guards against a form that is
			// already disposed.
			BeginInvoke(RenderFinished, this, EventArgs.Empty);
		}

		/// <summary>
		/// Happens when RenderStarted gets fired
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_RenderStarted(object sender, System.EventArgs e)
		{
			// Disables every control that would change the scene, file or render settings while
			// the thread is tracing.
			toolBarButtonStop.Enabled = true;
			toolBarButtonStart.Enabled = false;
			toolBarButtonAntiAlias.Enabled = false;
			toolBarButtonNewScene.Enabled = false;
			toolBarButtonOpenScene.Enabled = false;
			toolBarButtonSaveOutput.Enabled = false;

			comboBoxSubpixels.Enabled = false;
			comboBoxImageSize.Enabled = false;
			comboBoxDepth.Enabled = false;

			sceneProperties.Enabled = false;

			menuItemNewScene.Enabled = false;
			menuItemOpenScene.Enabled = false;

			menuItemRenderStart.Enabled = false;
			menuItemRenderStop.Enabled = true;

			menuItemRenderPreferences.Enabled = false;

			statusBarPanelGeneral.Text = "Rendering...";

			Cursor = Cursors.AppStarting;

			// Setting the flag here, and not in RenderProc, is what makes it true before the
			// thread's first row check.
			bRendering = true;
		}

		/// <summary>
		/// Happens when RenderFinished gets fired
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_RenderFinished(object sender, System.EventArgs e)
		{
			// The posted call can arrive after the form is closed, and touching disposed controls
			// would throw.
			if (IsDisposed)
				return;

			toolBarButtonStop.Enabled = false;
			toolBarButtonStart.Enabled = true;
			toolBarButtonAntiAlias.Enabled = true;
			toolBarButtonNewScene.Enabled = true;
			toolBarButtonOpenScene.Enabled = true;
			toolBarButtonSaveOutput.Enabled = true;

			comboBoxImageSize.Enabled = true;
			// The subpixel box stays disabled when anti-aliasing is off, as in LoadSettings and
			// the toolbar handler.
			comboBoxSubpixels.Enabled = m_settings.RayTracing.AntiAlias;
			comboBoxDepth.Enabled = true;

			sceneProperties.Enabled = true;

			if (sceneProperties.SelectedObject != null)
			{
				// Assigning the same object again makes the property grid reload its values.
				sceneProperties.SelectedObject = sceneProperties.SelectedObject;
			}

			menuItemNewScene.Enabled = true;
			menuItemOpenScene.Enabled = true;

			menuItemRenderStart.Enabled = true;
			menuItemRenderStop.Enabled = false;

			menuItemRenderPreferences.Enabled = true;

			// Cleared before the title is refreshed, so the title drops its rendering progress
			// text.
			bRendering = false;

			Cursor = Cursors.Default;
			statusBarPanelGeneral.Text = "Ready";

			pictureBox1.Refresh();
			DisplayStats();
			UpdateTitleBar();
		}

		private void DisplayStats()
		{
			// Called through BeginInvoke from the render thread, so the form may already be
			// disposed.
			if (IsDisposed)
				return;

			statusBarPanelElapsedTime.Text =
				String.Format("{0}h {1}m {2}s",
				Stats.ElapsedTime.Hours,
				Stats.ElapsedTime.Minutes,
				Stats.ElapsedTime.Seconds
				);

			// Divides the image's full pixel count by the elapsed seconds.
			statusBarPanelPixelsPerSecond.Text =
				String.Format("{0:n2} pixels/sec",
				(float)Stats.NumberOfPixels / (float)Stats.ElapsedTime.TotalSeconds
				);

			statusBarPanelRaysPerSecond.Text =
				String.Format("{0:n2} rays/sec",
				Stats.RaysPerSecond
				);

			statusBarPanelRaysTraced.Text =
				String.Format("{0:n0} rays total",
				Stats.NumberOfRaysTraced
				);
		}

		private void DisplayFullStats()
		{
			if (IsDisposed)
				return;

			// Appends only the elapsed time to the statistics box.
			Font normalFont = new Font("Times New Roman", 12);
			Font boldFont = new Font("Times New Roman", 12, FontStyle.Bold);

			string timeString =
				String.Format("{0}h {1}m {2}s",
				Stats.ElapsedTime.Hours,
				Stats.ElapsedTime.Minutes,
				Stats.ElapsedTime.Seconds
				);

			richTextBoxStats.AppendText("\nElapsed Time: ");
			richTextBoxStats.AppendText(timeString);
		}

		private void UpdateTitleBar()
		{
			// Builds "BraleLor - " plus the file name or "Untitled Scene", an asterisk when dirty,
			// and progress while rendering.
			StringBuilder Title = new StringBuilder();
			Title.Append("BraleLor - ");

			if (m_scene.Filename == null)
			{
				Title.Append("Untitled Scene");
			}
			else
			{
				Title.Append(m_scene.Filename);
			}

			if (m_isDirty)
			{
				Title.Append(" *");
			}

			if (bRendering)
			{
				// For example, 120 traced lines out of 480 gives 25.0, shown as "(Rendering -
				// 25.0% complete)".
				float percent = (float)Stats.NumberOfLinesTraced / (float)Stats.TotalLines * 100.0f;

				Title.Append(" (Rendering - ");
				Title.Append(percent.ToString("F1"));
				Title.Append("% complete)");
			}

			Text = Title.ToString();
		}

		#endregion

		#region Scene Tree

		/// <summary>
		/// Signals to show/hide further information about the selected node
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSceneTreeDoubleClick(object sender, EventArgs e)
		{
			TreeNode node = treeViewScene.SelectedNode;
			if (node == null)
			{
				return;
			}

			// Expands or collapses the double-clicked node.
			node.Toggle();
		}

		private void OnSelectedObjectChanged(object sender, TreeViewEventArgs e)
		{
			// Shows the selected node's object in the property grid; group nodes have no Tag and
			// clear the grid.
			TreeNode newNode = e.Node;
			if (newNode != null)
			{
				if (newNode.Tag != null)
				{
					SceneNodeInfo Info = (SceneNodeInfo)newNode.Tag;

					sceneProperties.SelectedObject = Info.Data;
					currentObject = Info.Data;

					// Only shapes and lights enable the context menu's Remove item here.
					bool shouldRemove = (Info.Data is Shape) || (Info.Data is Light);

					menuItemRemoveSceneObject.Enabled = shouldRemove;
				}
				else
				{
					sceneProperties.SelectedObject = null;
					currentObject = null;
				}
			}
			else
			{
				sceneProperties.SelectedObject = null;
			}

			// The selection list is cleared on every selection change.
			m_selectedSceneObjects.Clear();
		}

		private void OnSceneTree_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				// Select this node in the tree
				TreeNode nodeUnder = treeViewScene.GetNodeAt(e.X, e.Y);
				// Right-clicking moves the selection to the node under the cursor, so Remove acts
				// on that node and not the previous selection.
				treeViewScene.SelectedNode = nodeUnder;

				if (nodeUnder == null)
				{
					return;
				}

				// Group nodes are compared by reference to the fields set in SceneTree_LoadScene;
				// any other node gets a context menu only when it holds a shape, light or
				// material.
				if (nodeUnder == shapesNode)
				{
					contextMenuShapeCollection.Show(treeViewScene, new Point(e.X, e.Y));
				}
				else if (nodeUnder == lightsNode)
				{
					contextMenuLights.Show(treeViewScene, new Point(e.X, e.Y));
				}
				else if (nodeUnder == materialsNode)
				{
					contextMenuMaterials.Show(treeViewScene, new Point(e.X, e.Y));
				}
				else if (nodeUnder.Tag != null)
				{
					SceneNodeInfo info = (SceneNodeInfo)nodeUnder.Tag;

					if (
						(info.Data is Shape) || (info.Data is Light)
						||
						(info.Data is Material)
						)
					{
						contextMenuSceneObject.Show(treeViewScene, new Point(e.X, e.Y));
					}
				}

			}
		}

		private void OnAddLight(object sender, EventArgs e)
		{
			Type type = GetLightTypeFromMenuItem((MenuItem)sender);
			// The type comes from menuLights and must have a public parameterless constructor for
			// Activator.CreateInstance.
			Light light = (Light)Activator.CreateInstance(type);
			m_scene.AddLight(light);
			TreeNode node = SceneTree_AddNode(light, type.Name, lightsNode, -1);
			treeViewScene.SelectedNode = node;
			sceneProperties.Focus();

			// Dirty scene
			m_isDirty = true;
			UpdateTitleBar();
		}


		private void OnRemoveAllShapes(object sender, EventArgs e)
		{
			if (
				MessageBox.Show("Are you sure you want to remove all shapes?", "BraleLor",
				MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// The scene's list is cleared under sceneLock and the tree children afterward, so
				// both are empty when the title updates.
				lock (sceneLock)
				{
					m_scene.Shapes.Clear();
				}

				// Remove non-arraylist data
				shapesNode.Nodes.Clear();

				// Dirty scene
				m_isDirty = true;
				UpdateTitleBar();
			}
		}

		private void OnRemoveAllLights(object sender, EventArgs e)
		{
			if (
				MessageBox.Show("Are you sure you want to remove all lights?", "BraleLor",
				MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				lock (sceneLock)
				{
					m_scene.Lights.Clear();
				}

				// Remove non-arraylist data
				lightsNode.Nodes.Clear();

				// Dirty scene
				m_isDirty = true;
				UpdateTitleBar();
			}
		}

		private void OnAddNewShape(object sender, EventArgs e)
		{
			Type type = GetShapeTypeFromMenuItem((MenuItem)sender);

			// Same pattern as OnAddLight: the menu item gives the type and the new shape gets a
			// tree node, selection and focus in the property grid.
			Shape shape = (Shape)Activator.CreateInstance(type);

			m_scene.AddShape(shape);

			TreeNode node = SceneTree_AddNode(shape, shape.GetType().Name, shapesNode, -1);
			treeViewScene.SelectedNode = node;

			sceneProperties.Focus();

			// Dirty scene
			m_isDirty = true;
			UpdateTitleBar();
		}


		/// <summary>
		/// <para>
		/// This function can be used to remove a Light, Shape or a Material,
		/// as long as the context-sensitive menu has been invoked
		/// </para>
		/// <para>
		/// Note: This function has three lock events inside, as the data tree
		/// structures use the Scene lock
		/// </para>
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">Event Args</param>
		private void OnRemoveSceneObject(object sender, EventArgs e)
		{
			// Removes the selected shape, light or material from both the scene and the tree,
			// taking sceneLock for whichever kind it is.
			TreeNode node = treeViewScene.SelectedNode;

			if (node != null)
			{
				SceneNodeInfo info = (SceneNodeInfo)node.Tag;

				if (info.Data is Shape)
				{
					lock (sceneLock)
					{
						m_scene.RemoveShape((Shape)info.Data);
						node.Remove();
						// Dirty scene
						m_isDirty = true;
						UpdateTitleBar();
					}
				}
				else if (info.Data is Light)
				{
					lock (sceneLock)
					{
						m_scene.RemoveLight((Light)info.Data);
						node.Remove();
						// Dirty scene
						m_isDirty = true;
						UpdateTitleBar();
					}
				}
				else if (info.Data is Material)
				{
					lock (sceneLock)
					{
						// The default material is compared by reference and always stays in the
						// scene.
						if (((Material)info.Data) == Material.DefaultMaterial)
						{
							MessageBox.Show(this, "You may not remove the default material", "BraleLor", MessageBoxButtons.OK);
						}
						else
						{
							m_scene.RemoveMaterial((Material)info.Data);
							node.Remove();

							// Dirty scene
							m_isDirty = true;
							UpdateTitleBar();
						}
					}
				}
			}
		}

		/// <summary>
		/// This function is used for when the user has modified an object, and
		/// the treeview must be notified to update.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		private void OnSceneObjectPropertyChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Dirty scene
			m_isDirty = true;
			// Every property edit marks the scene dirty; the tree text is refreshed separately
			// when the grid loses focus.
			UpdateTitleBar();
		}

		private void OnScenePropertyLeaveFocus(object sender, EventArgs e)
		{
			TreeNode node = treeViewScene.SelectedNode;

			if (node != null && node.Tag != null)
			{
				TreeNode parent = node.Parent;
				int index = node.Index;
				SceneNodeInfo info = (SceneNodeInfo)node.Tag;

				// BeginUpdate and EndUpdate stop the tree from redrawing while the node is
				// swapped.
				treeViewScene.BeginUpdate();
				// The new node is inserted at the old node's index before the old one is removed:
				// with the node at index 2, the new one goes to 2, the old one moves to 3 and is
				// removed, which leaves the new node in place with fresh text and children.
				TreeNode newNode = SceneTree_AddNode(info.Data, info.Name, parent, index);
				node.Remove();
				treeViewScene.SelectedNode = newNode;
				treeViewScene.EndUpdate();
			}
		}

		#endregion

		#region Material Management

		/// <summary>
		/// Adds a new, sequentially named material to the scene
		/// </summary>
		private void AddNewMaterial()
		{
			// Each new material starts as a copy of the default material, so edits do not change
			// the default.
			Material Material = (Material)Material.DefaultMaterial.Clone();
			// The counter never resets, so names run "New Material0", "New Material1" and so on
			// across all scenes in one session.
			Material.Name = "New Material" + (newMaterialCounter++).ToString();
			m_scene.AddMaterial(Material);
			TreeNode node = SceneTree_AddNode(Material, Material.Name, materialsNode, -1);
			treeViewScene.SelectedNode = node;

			sceneProperties.Focus();

			// Dirty scene
			m_isDirty = true;
			UpdateTitleBar();
		}

		private void OnAddMaterial(object sender, EventArgs e)
		{
			AddNewMaterial();
		}

		private void RemoveAllMaterials()
		{
			m_scene.Materials.Clear();

			materialsNode.Nodes.Clear();

			// The default material is put back at once, so after this call the scene always holds
			// exactly that one material.
			m_scene.Materials.Add(Material.DefaultMaterial);
			SceneTree_AddNode(Material.DefaultMaterial, Material.DefaultMaterial.Name, materialsNode, -1);

			// Dirty scene
			m_isDirty = true;
			UpdateTitleBar();
		}

		private void OnRemoveAllMaterials(object sender, EventArgs e)
		{
			if (MessageBox.Show(this,
				"Are you sure you want to remove all materials from the scene?\n\n(The default material will be assigned to all shapes.)",
				"BraleLor", MessageBoxButtons.YesNo)
				== DialogResult.Yes)
			{
				RemoveAllMaterials();
			}
		}

		#endregion

		#region Other

		private void OnMainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Must stop rendering, if applicable
			if (bRendering)
			{
				StopRendering();
			}

			// will prompt user to save their file
			if (!CloseScene())
			{
				// stop closing the app
				e.Cancel = true;
			}

			// Settings are saved even when the user cancels closing.
			SaveSettings();
		}

		#endregion
	}
}
