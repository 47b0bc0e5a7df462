/*
 * Runs the main window of a ray tracer. It builds a scene of shapes, lights and a camera, mirrors
 * it in a tree view with a property grid for editing, saves and loads it with a SOAP formatter,
 * and renders it on a background thread into a shared bitmap. The constructor fills lookup tables
 * first, then loads settings, then a default scene. The render thread and the UI thread share
 * m_scene and bmp under sceneLock and bmpLock, and the thread hands UI work back through
 * BeginInvoke. The RenderStarted and RenderFinished events enable and disable the controls and set
 * bRendering.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LanbeDex.BraleLor.Raytracer;
using BraleLor;
using BraleLor.Forms;

namespace LanbeDex.BraleLor.Forms
{
	public partial class MainForm : System.Windows.Forms.Form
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
		private System.Windows.Forms.MenuItem menuItemRenderStop;
		private System.Windows.Forms.ToolBarButton toolBarButtonStart;
		private System.Windows.Forms.ToolBarButton toolBarButtonStop;
		private System.Windows.Forms.StatusBarPanel statusBarPanelGeneral;
		private System.Windows.Forms.StatusBarPanel statusBarPanelElapsedTime;
		private System.Windows.Forms.StatusBarPanel statusBarPanelRaysPerSecond;
		private System.Windows.Forms.StatusBarPanel statusBarPanelPixelsPerSecond;
		private System.Windows.Forms.StatusBarPanel statusBarPanelRaysTraced;
		private System.Windows.Forms.ComboBox comboBoxImageSize;
		private System.Windows.Forms.Label label1;

		#region Events
		/// <summary>
		/// Custom accessors keep subscribers in renderStartedHandler so StartRendering can invoke
		/// the delegate directly; the constructor adds the form's own handler, so the field holds
		/// at least that subscriber after construction.
		/// </summary>
		public event EventHandler RenderStarted
		{
			add{ renderStartedHandler		 += value;}
			remove{ renderStartedHandler	 -= value;}
		}
		private EventHandler renderStartedHandler;

		/// <summary>
		/// Backed by renderFinishedHandler, which RenderProc posts to the UI thread with
		/// BeginInvoke and StopRendering invokes directly after aborting a thread that did not
		/// finish in time.
		/// </summary>
		public event EventHandler RenderFinished
		{
			add{ renderFinishedHandler		 += value;}
			remove{ renderFinishedHandler	 -= value;}
		}
		private EventHandler renderFinishedHandler;
		#endregion

		/// <summary>
		/// Maps each generated Add-shape MenuItem, and its context-menu clone, to the shape Type it
		/// creates; OnAddNewShape looks the clicked sender up here.
		/// </summary>
		private Hashtable	menuShapes	= new Hashtable();
		/// <summary>
		/// True after a scene edit that has not been written; Save and the scene loaders clear it,
		/// UpdateTitleBar shows it as a trailing asterisk, and CloseScene asks to save while it is
		/// set.
		/// </summary>
		private bool		m_isDirty	= false;

		#region Construction

		public MainForm()
		{
			InitializeComponent();
			
			// Order matters: RegisterSceneObjects must precede BuildMenus, which reads
			// sceneObjectInfo, and BuildImageSizes must precede LoadSettings, which indexes
			// imageSizes and the image-size combo box.
			BuildImageExporters();
			RegisterSceneObjects();
			BuildImageSizes();
			BuildMenus();

			// LoadDefaultSettings seeds traceSettings and the combo boxes; LoadSettings then
			// overrides them from the saved settings file when that file can be read.
			LoadDefaultSettings();	
			LoadSettings();
			// The default scene comes after the settings because building its tree calls
			// GetTypeColor, which can fall back to a color from m_settings.
			LoadDefaultScene();
						
			RenderStarted	+= new EventHandler(MainForm_RenderStarted);
			RenderFinished	+= new EventHandler(MainForm_RenderFinished);
		}
		#endregion

		#region Overrides
		/// <summary>
		/// The designer container, which owns the two image lists, is disposed only on explicit
		/// disposal; the base call disposes the form and its controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();

			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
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
			this.mainMenuItemLights = new System.Windows.Forms.MenuItem();
			this.menuItemLightAdd = new System.Windows.Forms.MenuItem();
			this.menuItemLightRemoveSelected = new System.Windows.Forms.MenuItem();
			this.menuItemLightRemoveAll = new System.Windows.Forms.MenuItem();
			this.mainMenuItemShapes = new System.Windows.Forms.MenuItem();
			this.menuItemShapesRemoveSelected = new System.Windows.Forms.MenuItem();
			this.menuItemShapesRemoveAll = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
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
			this.menuItemRemoveAllShapes = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.contextMenuSceneObject = new System.Windows.Forms.ContextMenu();
			this.menuItemRemoveSceneObject = new System.Windows.Forms.MenuItem();
			this.contextMenuLights = new System.Windows.Forms.ContextMenu();
			this.menuItemAddLight = new System.Windows.Forms.MenuItem();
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
			this.statusBar1.Location = new System.Drawing.Point(0, 523);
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
																					  this.mainMenuItemLights,
																					  this.mainMenuItemShapes,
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
			this.menuItemEditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.menuItemEditPaste.Text = "&Paste";
			// 
			// mainMenuItemLights
			// 
			this.mainMenuItemLights.Index = 2;
			this.mainMenuItemLights.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.menuItemLightAdd,
																							   this.menuItemLightRemoveSelected,
																							   this.menuItemLightRemoveAll});
			this.mainMenuItemLights.Text = "&Lights";
			// 
			// menuItemLightAdd
			// 
			this.menuItemLightAdd.Index = 0;
			this.menuItemLightAdd.Text = "Add New Light";
			this.menuItemLightAdd.Click += new System.EventHandler(this.OnAddLight);
			// 
			// menuItemLightRemoveSelected
			// 
			this.menuItemLightRemoveSelected.Index = 1;
			this.menuItemLightRemoveSelected.Text = "Remove Selected";
			this.menuItemLightRemoveSelected.Click += new System.EventHandler(this.OnRemoveSceneObject);
			// 
			// menuItemLightRemoveAll
			// 
			this.menuItemLightRemoveAll.Index = 2;
			this.menuItemLightRemoveAll.Text = "Remove All";
			this.menuItemLightRemoveAll.Click += new System.EventHandler(this.OnRemoveAllLights);
			// 
			// mainMenuItemShapes
			// 
			this.mainMenuItemShapes.Index = 3;
			this.mainMenuItemShapes.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.menuItemShapesRemoveSelected,
																							   this.menuItemShapesRemoveAll,
																							   this.menuItem13});
			this.mainMenuItemShapes.Text = "&Shapes";
			// 
			// menuItemShapesRemoveSelected
			// 
			this.menuItemShapesRemoveSelected.Index = 0;
			this.menuItemShapesRemoveSelected.Text = "Remove Selected";
			this.menuItemShapesRemoveSelected.Click += new System.EventHandler(this.OnRemoveSceneObject);
			// 
			// menuItemShapesRemoveAll
			// 
			this.menuItemShapesRemoveAll.Index = 1;
			this.menuItemShapesRemoveAll.Text = "&Remove All";
			this.menuItemShapesRemoveAll.Click += new System.EventHandler(this.OnRemoveAllShapes);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 2;
			this.menuItem13.Text = "-";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 4;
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
			this.menuItemRenderPriorityNormal.Checked = true;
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
			this.menuItem5.Index = 5;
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
			this.tabControl1.Size = new System.Drawing.Size(228, 240);
			this.tabControl1.TabIndex = 6;
			// 
			// tabPageScene
			// 
			this.tabPageScene.Controls.Add(this.treeViewScene);
			this.tabPageScene.Location = new System.Drawing.Point(4, 22);
			this.tabPageScene.Name = "tabPageScene";
			this.tabPageScene.Size = new System.Drawing.Size(220, 214);
			this.tabPageScene.TabIndex = 0;
			this.tabPageScene.Text = "Scene";
			// 
			// treeViewScene
			// 
			this.treeViewScene.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewScene.ImageList = this.imageListSceneTree;
			this.treeViewScene.Location = new System.Drawing.Point(0, 0);
			this.treeViewScene.Name = "treeViewScene";
			this.treeViewScene.Size = new System.Drawing.Size(220, 214);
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
			this.tabPageStats.Size = new System.Drawing.Size(220, 214);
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
			this.richTextBoxStats.Size = new System.Drawing.Size(220, 214);
			this.richTextBoxStats.TabIndex = 0;
			this.richTextBoxStats.Text = "Sample Text";
			// 
			// comboBoxImageSize
			// 
			this.comboBoxImageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxImageSize.Location = new System.Drawing.Point(608, 16);
			this.comboBoxImageSize.Name = "comboBoxImageSize";
			this.comboBoxImageSize.Size = new System.Drawing.Size(104, 21);
			this.comboBoxImageSize.TabIndex = 5;
			this.comboBoxImageSize.SelectionChangeCommitted += new System.EventHandler(this.OnImageSizeSelectionChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(544, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Image size:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(416, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 2;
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
			this.comboBoxDepth.TabIndex = 3;
			this.comboBoxDepth.Text = "10";
			this.comboBoxDepth.SelectedIndexChanged += new System.EventHandler(this.OnDepthChanged);
			this.comboBoxDepth.Leave += new System.EventHandler(this.OnDepthChanged);
			this.comboBoxDepth.SelectionChangeCommitted += new System.EventHandler(this.OnDepthChanged);
			// 
			// contextMenuShapeCollection
			// 
			this.contextMenuShapeCollection.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									   this.menuItemRemoveAllShapes,
																									   this.menuItem11});
			// 
			// menuItemRemoveAllShapes
			// 
			this.menuItemRemoveAllShapes.Index = 0;
			this.menuItemRemoveAllShapes.Text = "Remove all Shapes";
			this.menuItemRemoveAllShapes.Click += new System.EventHandler(this.OnRemoveAllShapes);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 1;
			this.menuItem11.Text = "-";
			// 
			// contextMenuSceneObject
			// 
			this.contextMenuSceneObject.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									this.menuItemRemoveSceneObject});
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
																							  this.menuItemAddLight,
																							  this.menuItem2,
																							  this.menuItemRemoveAllLights});
			// 
			// menuItemAddLight
			// 
			this.menuItemAddLight.Index = 0;
			this.menuItemAddLight.Text = "&Add Light...";
			this.menuItemAddLight.Click += new System.EventHandler(this.OnAddLight);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// menuItemRemoveAllLights
			// 
			this.menuItemRemoveAllLights.Index = 2;
			this.menuItemRemoveAllLights.Text = "&Remove All Lights";
			this.menuItemRemoveAllLights.Click += new System.EventHandler(this.OnRemoveAllLights);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(296, 18);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 9;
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
																   "64",
																   "256",
																   "1024"});
			this.comboBoxSubpixels.Location = new System.Drawing.Point(352, 16);
			this.comboBoxSubpixels.Name = "comboBoxSubpixels";
			this.comboBoxSubpixels.Size = new System.Drawing.Size(56, 21);
			this.comboBoxSubpixels.TabIndex = 10;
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
			this.panel1.Size = new System.Drawing.Size(232, 479);
			this.panel1.TabIndex = 11;
			// 
			// sceneProperties
			// 
			this.sceneProperties.CommandsVisibleIfAvailable = true;
			this.sceneProperties.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sceneProperties.LargeButtons = false;
			this.sceneProperties.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.sceneProperties.Location = new System.Drawing.Point(0, 243);
			this.sceneProperties.Name = "sceneProperties";
			this.sceneProperties.Size = new System.Drawing.Size(228, 232);
			this.sceneProperties.TabIndex = 8;
			this.sceneProperties.Text = "PropertyGrid";
			this.sceneProperties.ViewBackColor = System.Drawing.SystemColors.Window;
			this.sceneProperties.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.sceneProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnSceneObjectPropertyChanged);
			this.sceneProperties.Leave += new System.EventHandler(this.OnScenePropertyLeaveFocus);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 240);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(228, 3);
			this.splitter1.TabIndex = 7;
			this.splitter1.TabStop = false;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(232, 44);
			this.splitter2.MinExtra = 5;
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(4, 479);
			this.splitter2.TabIndex = 12;
			this.splitter2.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.pictureBox1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(236, 44);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(556, 479);
			this.panel2.TabIndex = 13;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(552, 475);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPicturePaint);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 545);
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
		#region Main

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main() 
		{
			// Visual styles must be enabled before any control is created, so this precedes
			// constructing MainForm.
			System.Windows.Forms.Application.EnableVisualStyles(); 
			System.Windows.Forms.Application.DoEvents(); 

			// Runs the message loop on this STA thread until the main form closes or
			// Application.Exit is called.
			System.Windows.Forms.Application.Run(new MainForm() );
		}
		#endregion

		#region Data
		/// <summary>
		/// Export formats in save-dialog order; SaveOutput maps the dialog's 1-based FilterIndex
		/// back to an index here.
		/// </summary>
		private global::BraleLor.ImageFormatInfo[]	imageFormats	= null;
		private Hashtable			typeEditors		= new Hashtable();
		/// <summary>
		/// Keyed by Type; gives each scene object type a display name, a category and a tree-node
		/// color. BuildMenus turns its Primitive entries into add-shape menu items.
		/// </summary>
		private Hashtable			sceneObjectInfo	= new Hashtable();
		/// <summary>
		/// Passed to each new Tracer; the toolbar and combo boxes write image size, trace depth,
		/// subpixels and anti-aliasing into it.
		/// </summary>
		private RayTraceSettings	traceSettings	= new RayTraceSettings();
		/// <summary>
		/// Holds the file-dialog filters built at startup; unlike m_settings it is never written to
		/// disk.
		/// </summary>
		private ProgramSettings		programSettings = new ProgramSettings();
		/// <summary>
		/// Persisted user settings, replaced wholesale by the deserialized copy in LoadSettings and
		/// serialized back by SaveSettings when the form closes.
		/// </summary>
		private Settings			m_settings		= new Settings();
		/// <summary>
		/// Selectable output sizes; the image-size combo box lists them in the same order and also
		/// keeps this array in its Tag.
		/// </summary>
		private ImageSize[]			imageSizes		= null;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.ToolBarButton toolBarButtonOpenScene;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxDepth;
		private System.Windows.Forms.ToolBarButton toolBarButtonAntiAlias;
		private System.Windows.Forms.ToolBarButton seperator1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSaveOutput;
		private System.Windows.Forms.ToolBarButton seperator2;
		private System.Windows.Forms.ContextMenu contextMenuShapeCollection;
		private System.Windows.Forms.MenuItem menuItemRemoveAllShapes;
		private System.Windows.Forms.ImageList imageListSceneTree;
		private System.Windows.Forms.ContextMenu contextMenuSceneObject;
		private System.Windows.Forms.MenuItem menuItemRemoveSceneObject;
		private System.Windows.Forms.ContextMenu contextMenuLights;
		private System.Windows.Forms.MenuItem menuItemAddLight;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemRemoveAllLights;
		private System.Windows.Forms.MenuItem menuItemNewScene;
		private System.Windows.Forms.MenuItem menuItemOpenScene;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItemSaveScene;
		private System.Windows.Forms.MenuItem menuItemSaveSceneAs;
		private System.Windows.Forms.MenuItem mainMenuItemLights;
		private System.Windows.Forms.MenuItem mainMenuItemShapes;
		private System.Windows.Forms.RichTextBox richTextBoxStats;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBoxSubpixels;

		private LanbeDex.BraleLor.Raytracer.Scene	m_scene;						// The scene we are rendering
		/// <summary>
		/// Fixed group nodes of the scene tree, recreated by each SceneTree_LoadScene; the mouse
		/// and add/remove handlers compare against them or add children to them.
		/// </summary>
		private System.Windows.Forms.TreeNode shapesNode;
		private System.Windows.Forms.TreeNode lightsNode;
		private System.Windows.Forms.TreeNode cameraNode;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem13;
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
		private System.Windows.Forms.MenuItem menuItemLightAdd;
		private System.Windows.Forms.MenuItem menuItemLightRemoveSelected;
		private System.Windows.Forms.MenuItem menuItemLightRemoveAll;
		private System.Windows.Forms.MenuItem menuItemShapesRemoveSelected;
		private System.Windows.Forms.MenuItem menuItemShapesRemoveAll;

		/// <summary>
		/// Render target and displayed image; RenderProc replaces it at the start of each render,
		/// and painting, saving and tracing touch it under bmpLock.
		/// </summary>
		private Bitmap				bmp				= null;
		private object				bmpLock			= new object();
		/// <summary>
		/// The render thread holds this for each traced row, so UI handlers that take it wait until
		/// the row is finished.
		/// </summary>
		private object				sceneLock		= new object();

		/// <summary>
		/// Created per render in StartRendering from the current traceSettings and m_scene.
		/// </summary>
		private Tracer				tracer			= null;
		/// <summary>
		/// Set true by the RenderStarted handler and false by StopRendering, a pre-render failure
		/// or RenderFinished; RenderProc's loops test it at every pixel and row, so clearing it
		/// stops the trace.
		/// </summary>
		private bool				bRendering		= false;
		private ManualResetEvent	renderProcDone	= new ManualResetEvent(false);		// The render thread sets this signal when it is finished
		/// <summary>
		/// Created fresh per render as a background thread, so it does not keep the process alive
		/// once the window has closed.
		/// </summary>
		private Thread				renderThread	= null;								// The render thread
		#endregion

		#region Program Intialization
		private void LoadDefaultSettings()
		{
			traceSettings.LoadDefaults();

			// Index 0 selects the first designer entry, 4 subpixels; the depth box shows the
			// default depth as text because it is editable.
			comboBoxSubpixels.SelectedIndex	= 0;
			comboBoxDepth.Text				= traceSettings.TraceLevels.ToString();

			// Display-text and pattern pairs separated by pipes; the first pair is the default in
			// the open and save dialogs.
			programSettings.SceneFilenameFilter	= "BraleLor files (*.bray)|*.bray|All files (*.*)|*.*";
			programSettings.DefaultNodeColor	= Color.DarkGray;
		}

		/// <summary>
		/// Fills imageSizes and the combo box in matching order, so a selected index is also an
		/// index into imageSizes.
		/// </summary>
		private void BuildImageSizes()
		{
			// RenderSettings' default size index of 1 is the 640 x 480 that RayTraceSettings.LoadDefaults uses
			imageSizes		= new ImageSize[] {
									new ImageSize(320, 240),
									new ImageSize(640, 480),
									new ImageSize(800, 600),
									new ImageSize(1024, 768)};

			foreach(ImageSize size in imageSizes)
				comboBoxImageSize.Items.Add(size.ToString());

			// OnImageSizeSelectionChanged reads the array back from Tag rather than from the
			// field.
			comboBoxImageSize.Tag			= imageSizes;
			// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so
			// traceSettings' size is not changed here; LoadSettings calls the handler explicitly.
			comboBoxImageSize.SelectedIndex	= 1;
		}

		private void BuildImageExporters()
		{
			imageFormats	= new global::BraleLor.ImageFormatInfo[] {
									new global::BraleLor.ImageFormatInfo("Bitmap",	"bmp",	System.Drawing.Imaging.ImageFormat.Bmp),
									new global::BraleLor.ImageFormatInfo("JPEG",	"jpg",	System.Drawing.Imaging.ImageFormat.Jpeg),
									new global::BraleLor.ImageFormatInfo("GIF",		"gif",	System.Drawing.Imaging.ImageFormat.Gif),
									new global::BraleLor.ImageFormatInfo("PNG",		"png",	System.Drawing.Imaging.ImageFormat.Png),
									new global::BraleLor.ImageFormatInfo("TIFF",	"tif",	System.Drawing.Imaging.ImageFormat.Tiff)};

			// The n-th filter of the save dialog is imageFormats[n-1]
			System.Text.StringBuilder filters	= new System.Text.StringBuilder();
			foreach(global::BraleLor.ImageFormatInfo info in imageFormats)
			{
				if (filters.Length > 0)
					filters.Append("|");
				// For the first entry this appends "Bitmap (*.bmp)|*.bmp"; the pipe added between
				// entries keeps each format its own filter pair.
				filters.AppendFormat("{0} (*.{1})|*.{1}", info.DisplayName, info.Extension);
			}
			programSettings.ImageFilters	= filters.ToString();
		}

		private void LoadSettings()
		{
			// Defaults are loaded first so a missing or unreadable file leaves a complete settings
			// object; a successful read replaces the object entirely.
			m_settings.LoadDefaults();

			// Try to load the settings file
			System.IO.Stream stream = null;

			try
			{
				stream = System.IO.File.OpenRead(m_settings.SettingsFile);

				IFormatter formatter	= new BinaryFormatter();
				m_settings				= (Settings)formatter.Deserialize(stream);
			}
			catch(System.IO.FileNotFoundException)
			{
			}
			catch(System.IO.DirectoryNotFoundException)
			{
			}
			catch(System.Runtime.Serialization.SerializationException)
			{
				// A file that is not a settings file of this version leaves the defaults
			}
			catch(UnauthorizedAccessException)
			{
				// Only this failure is reported to the user; a missing file or directory, or a
				// file that does not deserialize, silently keeps the defaults.
				System.Windows.Forms.MessageBox.Show("You do not have permission to read from your user-settings directory. Contact your administrator. BraleLor will use default settings.");
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}

			// The file names are never saved
			m_settings.InitFileName();

			// Anti-aliasing
			bool aaEnabled						= m_settings.RayTracing.AntiAlias;
			traceSettings.AntiAlias				= aaEnabled;
			toolBarButtonAntiAlias.Pushed		= aaEnabled;
			// ImageIndex 7 is the pushed anti-alias icon and 6 the unpushed one; the toolbar
			// handler steps between them with ++ and --.
			toolBarButtonAntiAlias.ImageIndex	= aaEnabled ? 7 : 6;
			comboBoxSubpixels.Enabled			= aaEnabled;

			// Image size
			int sizeIndex						= m_settings.RenderSettings.DefaultImageSizeIndex;
			// The saved index must lie within imageSizes, 0 to 3; the bitmap starts at that size
			// so a paint before the first render has something to draw.
			bmp									= new Bitmap(imageSizes[sizeIndex].Width, imageSizes[sizeIndex].Height);
			comboBoxImageSize.SelectedIndex		= sizeIndex;
			// Called directly because the handler is wired only to SelectionChangeCommitted, which
			// the code-driven selection above does not raise.
			OnImageSizeSelectionChanged(comboBoxImageSize, EventArgs.Empty);

			// Subpixels and trace depth
			comboBoxSubpixels.Text				= m_settings.RayTracing.SubPixels.ToString();
			traceSettings.SubPixels				= m_settings.RayTracing.SubPixels;
			comboBoxDepth.Text					= m_settings.RayTracing.TraceLevels.ToString();
			traceSettings.TraceLevels			= m_settings.RayTracing.TraceLevels;

			// Render priority
			MenuItem priorityItem				= menuItemRenderPriorityNormal;
			// Any priority other than the four listed, Normal included, keeps the Normal item
			// chosen above.
			switch(m_settings.RenderSettings.RenderPriority)
			{
				case ThreadPriority.Lowest:			priorityItem = menuItemRenderPriorityLow;			break;
				case ThreadPriority.BelowNormal:	priorityItem = menuItemRenderPriorityBelowNormal;	break;
				case ThreadPriority.AboveNormal:	priorityItem = menuItemRenderPriorityAboveNormal;	break;
				case ThreadPriority.Highest:		priorityItem = menuItemRenderPriorityHigh;			break;
			}
			// Passing the menu item as sender makes the click handler check it and store the
			// priority back into m_settings.
			OnRenderPriorityChanged(priorityItem, EventArgs.Empty);

			if (m_settings.Program.StartMaximized)
				WindowState						= FormWindowState.Maximized;
		}

		/// <summary>
		/// Called from the closing handler; CreateDirectory does nothing when the directory already
		/// exists, and File.Create overwrites the earlier file.
		/// </summary>
		private void SaveSettings()
		{
			System.IO.Stream stream = null;

			try
			{
				// Make sure the directory exists
				System.IO.Directory.CreateDirectory(m_settings.SettingsPath);

				stream					= System.IO.File.Create(m_settings.SettingsFile);

				IFormatter formatter	= new BinaryFormatter();
				formatter.Serialize(stream, m_settings);
			}
			catch(UnauthorizedAccessException)
			{
				System.Windows.Forms.MessageBox.Show("You do not have permission to write to your user-settings directory. Contact your administrator. BraleLor will not save settings.");
			}
			catch(System.Exception e)
			{
				// Any other failure is only shown, so closing goes on even when the settings were
				// not written.
				System.Windows.Forms.MessageBox.Show(e.Message);
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		private void RegisterSceneObjects()
		{
			// Types registered as Primitive become Add menu items; the Light, Camera and Component
			// entries below only supply display names and tree-node colors.
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.Sphere)]		= new SceneObjectInfo("Sphere",			SceneObjectType.Primitive,	Color.Blue);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.Cylinder)]	= new SceneObjectInfo("Cylinder",		SceneObjectType.Primitive,	Color.DarkBlue);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.Disc)]		= new SceneObjectInfo("Disc",			SceneObjectType.Primitive,	Color.LightBlue);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.Polygon)]	= new SceneObjectInfo("Polygon",		SceneObjectType.Primitive,	Color.SlateBlue);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.Plane)]		= new SceneObjectInfo("Plane",			SceneObjectType.Primitive,	Color.SkyBlue);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.Checkerboard)]= new SceneObjectInfo("Checkerboard",	SceneObjectType.Primitive,	Color.SteelBlue);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Primitives.PolygonMesh)]= new SceneObjectInfo("Polygon Mesh",	SceneObjectType.Primitive,	Color.RoyalBlue);

			sceneObjectInfo[typeof(LanbeDex.BraleLor.Raytracer.Light)]		= new SceneObjectInfo("Point Light",	SceneObjectType.Light,		Color.Yellow);
			sceneObjectInfo[typeof(LanbeDex.BraleLor.Raytracer.Camera)]		= new SceneObjectInfo("Camera",			SceneObjectType.Camera,		Color.DarkRed);

			sceneObjectInfo[typeof(Vector3f)]									= new SceneObjectInfo("Vector",			SceneObjectType.Component,	Color.DarkGreen);
			sceneObjectInfo[typeof(Color4f)]									= new SceneObjectInfo("Color",			SceneObjectType.Component,	Color.Magenta);
			sceneObjectInfo[typeof(Material)]									= new SceneObjectInfo("Material",		SceneObjectType.Component,	Color.DarkSalmon);
		}

		/// <summary>
		/// Hashtable enumeration has no fixed order, so the items pass through a SortedList keyed
		/// by display name to reach the menus alphabetically; a repeated display name would make
		/// SortedList.Add throw.
		/// </summary>
		private void BuildMenus()
		{
			// Build the shape menu
			SortedList sortedMenu = new SortedList(sceneObjectInfo.Count);

			EventHandler menuHandler = new EventHandler(OnAddNewShape);

			foreach(DictionaryEntry entry in sceneObjectInfo)
			{
				SceneObjectInfo info	= (SceneObjectInfo)entry.Value;
				Type type				= (Type)entry.Key;
				// Lights, the camera and components are skipped, so only shape types get an Add
				// item.
				if (info.ObjectType != SceneObjectType.Primitive)
					continue;

				string menutext		= String.Format("Add &{0}...", info.DisplayName);

				MenuItem menu		= new MenuItem(menutext, menuHandler);
				sortedMenu.Add(info.DisplayName, menu);

				menuShapes[menu]	= type;
			}

			// Add to menu > 
			foreach(DictionaryEntry entry in sortedMenu)
			{
				MenuItem menu	= (MenuItem)entry.Value;
				// A MenuItem can sit in only one menu, so the context menu gets a clone; the clone
				// keeps the Click handler and is registered in menuShapes so either item resolves
				// to the same type.
				MenuItem clone	= menu.CloneMenu();
				menuShapes[clone]	= menuShapes[menu];

				mainMenuItemShapes.MenuItems.Add(menu);
				contextMenuShapeCollection.MenuItems.Add(clone);
			}		
		}

		/// <summary>
		/// Returns null for a null item or one missing from menuShapes, because the Hashtable
		/// indexer yields null for an absent key.
		/// </summary>
		private Type GetShapeTypeFromMenuItem(MenuItem Menu)
		{
			if (Menu == null)
				return null;

			return (Type)menuShapes[Menu];
		}
		#endregion

		#region Scene Form Initialization
		private Color GetTypeColor(object obj)
		{
			// Looked up by exact runtime type, so a subclass of a registered type gets the default
			// color from m_settings.
			object colorObject = sceneObjectInfo[obj.GetType()];

			if (colorObject == null)
				return m_settings.Program.DefaultSceneTreeNodeColor;

			return ((SceneObjectInfo)colorObject).NodeColor;
		}

		/// <summary>
		/// Initializes the scene to something default.
		/// </summary>
		private void LoadDefaultScene()
		{
			// Load a preset scene
			lock(sceneLock)
			{
			// The new scene is built and swapped in under sceneLock; the tree is rebuilt
			// afterwards, and SceneTree_LoadScene takes the same lock again.
			m_scene					= new Scene();

			LanbeDex.BraleLor.Primitives.Sphere s					= new LanbeDex.BraleLor.Primitives.Sphere(new Vector3f(0.0f, 0.0f, 2.0f), 1.0f);
			s.Material				= new LanbeDex.BraleLor.Raytracer.Material((Color4f)Color.Blue);

			LanbeDex.BraleLor.Primitives.Checkerboard plane			= new LanbeDex.BraleLor.Primitives.Checkerboard(new Vector3f(0.0f, -1.0f, 2.0f), 1.0f);
			plane.TileMaterial		= new LanbeDex.BraleLor.Raytracer.Material(new Color4f(1.0f, 0.0f, 0.0f));
			plane.Material			= new LanbeDex.BraleLor.Raytracer.Material(new Color4f(0.0f, 1.0f, 0.0f));

			Vector3f[] points = new Vector3f[3];
			points[0]	= new Vector3f(2.0f, 0.0f, 0.0f);
			points[1]	= new Vector3f(3.0f, 0.0f, 0.0f);
			points[2]	= new Vector3f(2.5f, 2.0f,-0.5f);
			LanbeDex.BraleLor.Primitives.Polygon poly = new LanbeDex.BraleLor.Primitives.Polygon(points);
			poly.Material			= new LanbeDex.BraleLor.Raytracer.Material((Color4f)Color.Bisque);

			m_scene.AmbientLight	= (Color4f)Color.White;
			m_scene.AddShape(s);
			m_scene.AddShape(plane);
			m_scene.AddShape(poly);

			m_scene.Camera			= new Camera(new Vector3f(0.0f, 1.0f, -5.0f));
			m_scene.AddLight(new Light(new Vector3f(0.0f, 5.0f, 2.0f)));
			m_scene.AddLight(new Light(new Vector3f(-5.0f, 5.0f, 2.0f)));

			// A freshly built scene starts clean, so the title bar shows no asterisk.
			m_isDirty				= false;
			}

			SceneTree_LoadScene(m_scene);
			UpdateTitleBar();
		}

		/// <summary>
		/// A blank scene still gets white ambient light, a camera and one light, so it can be
		/// rendered at once; it is marked clean like the default scene.
		/// </summary>
		private void LoadBlankScene()
		{
			lock(sceneLock)
			{
			m_scene					= new Scene();
			m_scene.AmbientLight	= (Color4f)Color.White;

			m_scene.Camera			= new Camera(new Vector3f(0.0f, 1.0f, -5.0f));
			m_scene.AddLight(new Light(new Vector3f(-5.0f, 5.0f, -5.0f)));

			m_isDirty				= false;
			}

			SceneTree_LoadScene(m_scene);
			UpdateTitleBar();
		}

		/// <summary>
		/// Creates all of the nodes and sets up the tree for a scene.
		/// </summary>
		private void SceneTree_LoadScene(Scene S)
		{
			// Camera, Lights, Shapes, Ambient Light and Background Color become the top-level
			// nodes in that order; the group nodes are kept in fields for later lookups.
			lock(sceneLock)
			{
			// Clear the old tree
			treeViewScene.Nodes.Clear();

			// Add the camera
			cameraNode				= SceneTree_AddNode(S.Camera, "Camera", null, -1);
			cameraNode.ImageIndex	= 1;
			cameraNode.SelectedImageIndex	= 1;
			cameraNode.Expand();

			// Add the lights
			lightsNode				= new TreeNode("Lights");
			lightsNode.ImageIndex	= 2;
			lightsNode.SelectedImageIndex  = 2;
			treeViewScene.Nodes.Add(lightsNode);

			// Lights are read from m_scene while shapes come from S; every caller shown passes
			// m_scene, so both come from the same scene.
			foreach(Light L in m_scene.Lights)
				SceneTree_AddNode(L, "Light", lightsNode, -1);

			lightsNode.Expand();

			// Add the shapes
			shapesNode				= new TreeNode("Shapes");
			shapesNode.ImageIndex	= 4;
			shapesNode.SelectedImageIndex  = 4;
			treeViewScene.Nodes.Add(shapesNode);

			// Enumerating the scene itself yields its shapes, each labelled by its runtime type
			// name.
			foreach(LanbeDex.BraleLor.Primitives.Shape s in S)
				SceneTree_AddNode(s, s.GetType().Name, shapesNode, -1);
			
			shapesNode.Expand();

			// Add the ambient light
			SceneTree_AddNode(S.AmbientLight, "Ambient Light", null, -1);

			// Add the background color
			SceneTree_AddNode(S.BackgroundColor, "Background Color", null, -1);
			}
		}
		#endregion

		#region Tree View Stuff
		/// <summary>
		/// Builds one node for obj, attaches it under Parent or at the root, at index or appended
		/// when index is negative, then recurses into Editable or Viewable properties so nested
		/// values get child nodes. The SceneNodeInfo kept in Tag holds the object and its label, so
		/// OnScenePropertyLeaveFocus can rebuild the node later.
		/// </summary>
		private TreeNode SceneTree_AddNode(object obj, string Name, TreeNode Parent, int index)
		{
			// The type name is only a first text; every branch below replaces it.
			TreeNode node	= new TreeNode(obj.GetType().Name);
			node.ForeColor	= GetTypeColor(obj);

			if (Parent != null)
			{
				if (index < 0)
					Parent.Nodes.Add(node);
				else
					Parent.Nodes.Insert(index, node);
			}
			else
			{
				if (index < 0)
					treeViewScene.Nodes.Add(node);
				else
					treeViewScene.Nodes.Insert(index, node);
			}

			SceneNodeInfo info = new SceneNodeInfo();
			info.Data		= obj;
			info.Name		= Name;

			node.Tag		= info;

			// Set up the text
			if (obj is Primitives.Shape)
			{
				Primitives.Shape s	= (Primitives.Shape)obj;
				node.Text			= Name + ": " + s.Name;
				node.ImageIndex		= 3;
				node.SelectedImageIndex  = 3;
			}
			else if (obj is Light)
			{
				Light L				= (Light)obj;
				node.Text			= Name + ": " + L.Name;
				node.ImageIndex		= 2;
				node.SelectedImageIndex  = 2;
			}
			else if (obj is Camera)
			{
				node.Text			= Name;
				node.ImageIndex		= 1;
				node.SelectedImageIndex  = 1;
			}
			else
			{
				// Values such as vectors and colors show their ToString form after the label, for
				// example "Ambient Light: " followed by the color's text.
				node.Text			= Name + ": " + obj.ToString();
			}

			// Add the child objects of the object
			System.Reflection.PropertyInfo[] props = obj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			foreach(System.Reflection.PropertyInfo prop in props)
			{
				// Editable and Viewable properties get identical child nodes here, labelled with
				// the property name.
				if (prop.IsDefined(typeof(EditableAttribute), true))
				{
					object subObject = prop.GetValue(obj, null);
					SceneTree_AddNode(subObject, prop.Name, node, -1);
				}

				else if (prop.IsDefined(typeof(ViewableAttribute), true))
				{
					object subObject = prop.GetValue(obj, null);
					SceneTree_AddNode(subObject, prop.Name, node, -1);
				}
			}

			return node;
		}
		#endregion

		#region GUI Event Handlers
		/// <summary>
		/// Draws at the bitmap's own size in the top-left corner; bmpLock keeps the render thread
		/// from swapping or writing bmp while it is drawn.
		/// </summary>
		private void OnPicturePaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			lock(bmpLock)
			{					
				if (bmp != null)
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
			// The dialog is handed the live m_settings object along with the size and format
			// tables for its lists.
			SettingsForm settings	= new SettingsForm(m_settings, imageSizes, imageFormats, SettingsType.Program);
			settings.ShowDialog();
		}

		private void menuItemRenderPreferences_Click(object sender, System.EventArgs e)
		{
			SettingsForm settings	= new SettingsForm(m_settings, imageSizes, imageFormats, SettingsType.Rendering);
			settings.ShowDialog();
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatches by comparing e.Button with each button field; clicks on the separators
			// match none of them.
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
				// Anti-aliasing follows the toggle button's Pushed state, and the subpixel box is
				// usable only while it is on.
				this.traceSettings.AntiAlias	= ((ToolBarButton)e.Button).Pushed;
					
				if(this.traceSettings.AntiAlias)
				{
					// Moves between icon 6 (off) and 7 (on), the same indices LoadSettings sets.
					toolBarButtonAntiAlias.ImageIndex++;
					this.comboBoxSubpixels.Enabled = true;
				}
				else
				{
					toolBarButtonAntiAlias.ImageIndex--;
					this.comboBoxSubpixels.Enabled = false;
				}
			}
			else if (e.Button == toolBarButtonSaveOutput)
			{
				SaveOutput();
			}
		}

		private void NewScene()
		{
			// Any running render is stopped before CloseScene, which may save and then replaces
			// m_scene with a blank scene.
			if(this.bRendering)
				StopRendering();

			CloseScene();
		}
		#endregion

		#region File management
		/// <summary>
		/// Saves the curernt scene to a file with the current filename. If the scene has yet to be given a filename,
		/// it is filled in using SaveSceneAs.
		/// </summary>
		private bool SaveScene()
		{
			// Without a filename the Save As dialog is shown; the return value tells callers such
			// as CloseScene whether the scene was written.
			if (m_scene.Filename == null)
				return SaveSceneAs();

			return Save();
		}

		private bool SaveSceneAs()
		{
			System.Windows.Forms.SaveFileDialog dlg	= new System.Windows.Forms.SaveFileDialog();
			dlg.FileName							= "New Scene";
			dlg.Filter = programSettings.SceneFilenameFilter;

			// Cancel returns false and leaves the filename unchanged; OK stores the new name
			// before Save writes to it.
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				m_scene.Filename	= dlg.FileName;

				return Save();
			}
			else
				return false;
		}

		/// <summary>
		/// Returns true when the caller may go on, normally after the current scene has been
		/// replaced by a blank one; false means the user cancelled or the save failed, and the
		/// scene is kept.
		/// </summary>
		private bool CloseScene()
		{
			System.Windows.Forms.DialogResult result;
			if(m_isDirty)
			{
				result = System.Windows.Forms.MessageBox.Show("Do you want to save the current file?", "BraleLor", System.Windows.Forms.MessageBoxButtons.YesNoCancel);
	
				// Yes saves and then blanks, No discards and then blanks, Cancel leaves everything
				// as it is.
				switch(result)
				{
					case System.Windows.Forms.DialogResult.Yes:
					{
						if(SaveScene())
						{
							LoadBlankScene();
							return true;
						}
						return false;
					}
					case System.Windows.Forms.DialogResult.No:
					{
						LoadBlankScene();
						return true;
					}
					case System.Windows.Forms.DialogResult.Cancel:
						return false;
					default:
						return true;
				}
			}
			else
			{
				// A clean scene that has a filename is written again before it is replaced; a
				// clean unnamed scene is replaced without a prompt.
				if(m_scene.Filename != null && m_scene.Filename.Length > 0)
				{
					if(SaveScene())
					{
						LoadBlankScene();
						return true;
					}
					return false;

				}
				else
				{
					LoadBlankScene();
					return true;
				}
			}
		}

		/// <summary>
		/// Writes the scene to its file; false, after a message, when it could not be written.
		/// </summary>
		private bool Save()
		{
			System.IO.Stream				s = null;

			try
			{			
				s = System.IO.File.Create(m_scene.Filename);

				System.Runtime.Serialization.Formatters.Soap.SoapFormatter	sf;

				sf				= new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();

				lock(sceneLock)
				{
					// Held while serializing, so handlers that edit the scene under the same lock
					// cannot change it mid-write.
					sf.Serialize(s, m_scene);
					
					// The stream is closed before the scene is marked clean; the second Close in
					// the finally block has no effect on a stream that is already closed.
					s.Close();

					m_isDirty		= false;
				}

				UpdateTitleBar();

				return true;
			}
			catch(System.Exception e)
			{
				System.Windows.Forms.MessageBox.Show(e.Message);
				return false;
			}
			finally
			{
				if (s != null)
					s.Close();
			}
		}

		private void OpenScene()
		{
			System.IO.Stream s = null;

			try
			{
				if (bRendering)
					StopRendering();

				// CloseScene runs only for a dirty scene, because && stops early; its false, from
				// Cancel or a failed save, aborts the open.
				if (m_isDirty && CloseScene() == false)
					return;

				System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
				dlg.Filter								= programSettings.SceneFilenameFilter;

				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					s	= System.IO.File.OpenRead(dlg.FileName);

					System.Runtime.Serialization.Formatters.Soap.SoapFormatter	sf;
					sf						= new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
					// The binder is given the serialized type names to map to types while the file
					// is read.
					sf.Binder				= new global::BraleLor.SceneBinder();

					lock(sceneLock)
					{
						// A failed Deserialize throws before m_scene is assigned, so the scene
						// already in place stays.
						m_scene					= (Scene)sf.Deserialize(s);
						// The filename comes from the dialog path, so Save writes back to the file
						// just opened.
						m_scene.Filename		= dlg.FileName;

						m_isDirty				= false;

						SceneTree_LoadScene(m_scene);
						UpdateTitleBar();
					}
				}
			}
			catch(System.Exception e)
			{
				System.Windows.Forms.MessageBox.Show(e.Message);
			}
			finally
			{
				if (s != null)
					s.Close();
			}
		}

		private void SaveOutput()
		{
			System.Windows.Forms.SaveFileDialog dlg	= new System.Windows.Forms.SaveFileDialog();
			dlg.Filter								= programSettings.ImageFilters;
			dlg.FileName							= "New Snapshot";
			// FilterIndex is 1-based, so the saved 0-based export index gets +1 here and the
			// chosen filter -1 below; for example PNG is filter 4 and imageFormats[3].
			dlg.FilterIndex							= m_settings.Program.DefaultExportTypeIndex + 1;

			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				lock(bmpLock)
				{
				bmp.Save(dlg.FileName, imageFormats[dlg.FilterIndex-1].Format);
				}
			}
		}
		#endregion

		/// <summary>
		/// Wired to selection changes, commits and Leave, so a typed value is parsed when focus
		/// leaves; text that int.Parse rejects shows a message and returns focus to the box.
		/// </summary>
		private void OnDepthChanged(object sender, System.EventArgs e)
		{
			string val = comboBoxDepth.Text;
			
			try
			{
				int D = int.Parse(val);
				traceSettings.TraceLevels = D;
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show("You must enter a valid integer value for the depth");
				comboBoxDepth.Focus();
			}
		}

		/// <summary>
		/// Parsed like the depth box; RenderProc takes the integer square root of this value as the
		/// sample-grid edge, so 9 gives a 3 by 3 grid.
		/// </summary>
		private void OnSubpixelsChanged(object sender, System.EventArgs e)
		{
			string val = comboBoxSubpixels.Text;
			
			try
			{
				int D = int.Parse(val);
				traceSettings.SubPixels = D;
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show("You must enter a valid integer value for the number of subpixels");
				comboBoxSubpixels.Focus();
			}
		}

		/// <summary>
		/// Only traceSettings changes; the bitmap takes the new size when RenderProc next creates
		/// it.
		/// </summary>
		private void OnImageSizeSelectionChanged(object sender, System.EventArgs e)
		{
			ImageSize[] sizes		= (ImageSize[])comboBoxImageSize.Tag;
			ImageSize S				= sizes[comboBoxImageSize.SelectedIndex];

			traceSettings.ImageWidth	= S.Width;
			traceSettings.ImageHeight	= S.Height;
		}

		private void menuItemFileExit_Click(object sender, System.EventArgs e)
		{
			// Stop rendering
			if(bRendering)
				StopRendering();

			// Close the scene if need be
			if(CloseScene() == true)
				System.Windows.Forms.Application.Exit();
		}

		#region Rendering
		/// <summary>
		/// The RenderStarted handler sets bRendering before the thread starts, which RenderProc's
		/// loops need to run at all.
		/// </summary>
		private void StartRendering()
		{
			if(this.bRendering)
				StopRendering();

			renderThread		= new Thread(new ThreadStart(RenderProc));

			renderThread.IsBackground = true;
			// The priority is read from settings for each new thread, so a menu change also
			// reaches later renders.
			renderThread.Priority	= m_settings.RenderSettings.RenderPriority;

			renderStartedHandler.Invoke(this, EventArgs.Empty);
		
			// A new Tracer per render picks up the current traceSettings and m_scene.
			tracer					= new Tracer(traceSettings, m_scene);			
			// Reset here, not in the thread, so a Stop at once waits for this render
			renderProcDone.Reset();
			renderThread.Start();
		}

		private void StopRendering()
		{
			// Clearing the flag makes RenderProc leave its loops at the next pixel; the wait then
			// allows it up to 10,000 ms to signal renderProcDone.
			this.bRendering		= false;

			// Wait for the render thread to finish
			bool finished		= this.renderProcDone.WaitOne(10000, false);

			// If it's not finished, we kill it
			if (finished == false)
			{
				// Abort ends a thread that did not finish in time; such a thread never posts its
				// finished event, so the handler is invoked here to restore the controls.
				renderThread.Abort();
				renderFinishedHandler.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The render thread. It leaves the window's controls to the window's own thread, through
		/// BeginInvoke.
		/// </summary>
		private void RenderProc()
		{
			// Size is read once, so the bitmap, the loops and the pixel count all use the same
			// width and height for this render.
			int width	= this.traceSettings.ImageWidth;
			int height	= this.traceSettings.ImageHeight;

			// Create a new bitmap, and free the last one
			lock(bmpLock)
			{
				// Disposed and replaced under bmpLock, so a paint never draws a disposed bitmap.
				if (bmp != null)
					bmp.Dispose();
				bmp			= new System.Drawing.Bitmap(width, height);
			}

			// Reset the statistics
			Stats.NumberOfPixels	= width*height;

			// Do precalculations
			lock(sceneLock)
			{
				try
				{
					// A badly formed object shows a message and clears bRendering, so every loop
					// below is skipped and the thread goes straight to its finish signal.
					tracer.DoPreRenderCalculations();
				}
				catch(BadlyFormedObjectException e)
				{
					string msg	= string.Format("An object has some errors in it:\n\nObject name: {0}\n\nMessage: {1}", e.ObjectName, e.Message);
					System.Windows.Forms.MessageBox.Show(msg, "Scene error");
					bRendering	= false;
				}

				// Get the fast trace
				lock(bmpLock)
				{
					// Quick pass: one ray per pixel with GetQuickColorOfRay fills the whole image
					// before the full trace refines it row by row.
					for(int y=0; y<height && bRendering; y++)
						for(int x=0; x<width && bRendering; x++)
						{
							LanbeDex.BraleLor.Raytracer.Ray R	= tracer.GetRayFromPixel(x, y);
							System.Drawing.Color c					= (Color)tracer.GetQuickColorOfRay(R);
							bmp.SetPixel(x, y, c);
						}
				}
			}
			// BeginInvoke posts the refresh to the UI thread without waiting, so the render thread
			// never blocks on the message loop.
			BeginInvoke(new MethodInvoker(pictureBox1.Refresh));

			// Now do the slow trace
			Stats.Reset();
			Stats.NumberOfPixels	= width*height;
			Stats.TotalLines		= height;
			Stats.StartTime			= DateTime.Now;
			// We need to do the square root to get columns per row
			if (this.traceSettings.AntiAlias)
			{
				// Anti aliasing, so we should take Subpixels, find the root, make that our edge size, and do multisampling
				int edge			= (int)Math.Sqrt(this.traceSettings.SubPixels);
				int numSubPixels	= this.traceSettings.SubPixels;

				for(int y=0; y<height && bRendering; y++)
				{
					// Locks are taken per row, so UI handlers that need sceneLock or bmpLock wait
					// at most one row.
					lock(sceneLock)
					{
						lock(bmpLock)
						{
							for(int x=0; x<width && bRendering; x++)
							{
								Color4f SubPixel	= new Color4f();

								for(int SubPixelX=0; SubPixelX<edge; SubPixelX++)
									for(int SubPixelY=0; SubPixelY<edge; SubPixelY++)
									{
										LanbeDex.BraleLor.Raytracer.Ray R	= tracer.GetRayFromPixelAA(x, y, SubPixelY, SubPixelX);
										Color4f c			= tracer.GetColorOfRay(R);
										SubPixel			+= c/(float)numSubPixels;
									}

								bmp.SetPixel(x, y, (Color)SubPixel);

							}
						}
					}

					// The row is counted before posting, so UpdateTitleBar's percent is
					// NumberOfLinesTraced / TotalLines; for example 240 of 480 lines shows 50.0%.
					Stats.NumberOfLinesTraced++;
					// The row index goes to UpdateDisplay on the UI thread, which redraws only on
					// every DisplayUpdateFrequency-th row.
					BeginInvoke(new Action<int>(UpdateDisplay), y);
				}
			}
			else
			{
				// No anti aliasing, so we can just go ahead and do it
				for(int y=0; y<height && bRendering; y++)
				{
					lock(sceneLock)
					{
						lock(bmpLock)
						{
							for(int x=0; x<width && bRendering; x++)
							{
								LanbeDex.BraleLor.Raytracer.Ray R = tracer.GetRayFromPixel(x, y);
								Color			c = (Color)tracer.GetColorOfRay(R);
								bmp.SetPixel(x, y, c);
							}
						}
					}

					Stats.NumberOfLinesTraced++;
					BeginInvoke(new Action<int>(UpdateDisplay), y);
				}
			}
			// One last finish time in case it gets stopped, so we can save the stats
			Stats.FinishTime		= DateTime.Now;

			// Signalled before the finished event is posted, so a StopRendering blocking the UI
			// thread can return without the message loop running.
			renderProcDone.Set();
			// Posted rather than called, so the controls are re-enabled on the UI thread.
			BeginInvoke(renderFinishedHandler, this, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the picture, the stats and the title after line y, every DisplayUpdateFrequency
		/// lines. A frequency of 0 leaves them to the end of the render.
		/// </summary>
		private void UpdateDisplay(int y)
		{
			int frequency	= m_settings.RenderSettings.DisplayUpdateFrequency;
			// With a frequency of 10, rows 0, 10, 20 and so on refresh; row 0 refreshes for any
			// positive frequency, since 0 % n is 0.
			if (frequency > 0 && (y % frequency) == 0)
			{
				pictureBox1.Refresh();

				Stats.FinishTime	= DateTime.Now;

				DisplayStats();
				UpdateTitleBar();
			}
		}

		/// <summary>
		/// Disables everything that could change the scene or the trace settings mid-render, leaves
		/// Stop enabled, and sets bRendering last.
		/// </summary>
		private void MainForm_RenderStarted(object sender, System.EventArgs e)
		{
			this.toolBarButtonStop.Enabled	= true;
			this.toolBarButtonStart.Enabled	= false;
			
			this.toolBarButtonAntiAlias.Enabled	= false;
			this.toolBarButtonNewScene.Enabled	= false;
			this.toolBarButtonOpenScene.Enabled	= false;
			this.toolBarButtonSaveOutput.Enabled	= false;

			comboBoxSubpixels.Enabled		= false;
			comboBoxImageSize.Enabled		= false;
			comboBoxDepth.Enabled			= false;

			treeViewScene.Enabled			= false;
			sceneProperties.Enabled			= false;

			mainMenuItemShapes.Enabled = mainMenuItemLights.Enabled = false;
			menuItemNewScene.Enabled = menuItemOpenScene.Enabled = false;
			menuItemRenderStart.Enabled= false;
			menuItemRenderStop.Enabled= true;
			menuItemRenderPreferences.Enabled= false;

			this.statusBarPanelGeneral.Text	= "Rendering...";

			this.Cursor						= Cursors.AppStarting;
			this.bRendering					= true;
		}

		private void MainForm_RenderFinished(object sender, System.EventArgs e)
		{
			// Returns at once on a disposed form, leaving its controls alone.
			if(base.IsDisposed)
				return;

			this.toolBarButtonStop.Enabled	= false;
			this.toolBarButtonStart.Enabled	= true;

			this.toolBarButtonAntiAlias.Enabled	= true;
			this.toolBarButtonNewScene.Enabled	= true;
			this.toolBarButtonOpenScene.Enabled	= true;
			this.toolBarButtonSaveOutput.Enabled	= true;

			comboBoxImageSize.Enabled		= true;
			// The subpixel box is re-enabled only when anti-aliasing is on, matching the toolbar
			// toggle.
			comboBoxSubpixels.Enabled		= this.traceSettings.AntiAlias;
			comboBoxDepth.Enabled			= true;

			treeViewScene.Enabled			= true;
			sceneProperties.Enabled			= true;

			mainMenuItemShapes.Enabled = mainMenuItemLights.Enabled = true;
			menuItemNewScene.Enabled = menuItemOpenScene.Enabled = true;
			menuItemRenderStart.Enabled= true;
			menuItemRenderStop.Enabled= false;
			menuItemRenderPreferences.Enabled= true;

			this.bRendering					= false;
			this.Cursor						= Cursors.Default;
			this.statusBarPanelGeneral.Text	= "Ready";

			pictureBox1.Refresh();
			// Full stats are appended to the Statistics tab, so each finished render adds another
			// line.
			DisplayFullStats();
			DisplayStats();

			UpdateTitleBar();
		}
		#endregion

		#region Display Stats
		private void DisplayStats()
		{
			// Status panel
			statusBarPanelElapsedTime.Text		= String.Format("{0}h {1}m {2}s",	Stats.ElapsedTime.Hours,	Stats.ElapsedTime.Minutes,	Stats.ElapsedTime.Seconds);
			// Divides the image's total pixel count by elapsed seconds; 640 x 480 = 307,200 pixels
			// over 60 s shows 5,120.00 pixels/sec.
			statusBarPanelPixelsPerSecond.Text	= String.Format("{0:n2} pixels/sec", (float)Stats.NumberOfPixels / (float)Stats.ElapsedTime.TotalSeconds);
			statusBarPanelRaysPerSecond.Text	= String.Format("{0:n2} rays/sec", Stats.RaysPerSecond);
			statusBarPanelRaysTraced.Text		= String.Format("{0:n0} rays total", Stats.NumberOfRaysTraced);
		}

		private void DisplayFullStats()
		{
			// Statistics
			string elapsed		= String.Format("{0}h {1}m {2}s", Stats.ElapsedTime.Hours, Stats.ElapsedTime.Minutes, Stats.ElapsedTime.Seconds);

			// AppendText keeps the lines of earlier renders, and the leading newline puts each on
			// its own line.
			this.richTextBoxStats.AppendText("\nElapsed Time: ");
			this.richTextBoxStats.AppendText(elapsed);
		}
		#endregion

		#region Text Stuff
		/// <summary>
		/// Composes "BraleLor - " and the filename or Untitled Scene, an asterisk when dirty and,
		/// while rendering, the share of traced rows; for example "BraleLor - Untitled Scene *
		/// (Rendering - 25.0% complete)".
		/// </summary>
		private void UpdateTitleBar()
		{
			System.Text.StringBuilder	s = new System.Text.StringBuilder();

			s.Append("BraleLor - ");

			if (m_scene.Filename == null)
				s.Append("Untitled Scene");
			else
				s.Append(m_scene.Filename);

			if (this.m_isDirty)
				s.Append(" *");

			if (this.bRendering)
			{
				float percentDone	= ((float)Stats.NumberOfLinesTraced/(float)Stats.TotalLines) * 100;
				s.Append(" (Rendering - ");
				s.Append(percentDone.ToString("F1"));
				s.Append("% complete)");
			}			
	
			this.Text = s.ToString();
		}
		#endregion

		private void OnSceneTreeDoubleClick(object sender, System.EventArgs e)
		{
			TreeNode activeNode	= treeViewScene.SelectedNode;
			if (activeNode == null)
				return;

			// Toggle expands a collapsed node and collapses an expanded one.
			activeNode.Toggle();
		}

		private void OnSelectedObjectChanged(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Shows the node's object in the property grid; only shapes and lights can be removed,
			// so the remove items are enabled just for them.
			TreeNode selected = e.Node;

			if (selected != null)
			{
				SceneNodeInfo info = (SceneNodeInfo)selected.Tag;
				if (info != null)
				{
					sceneProperties.SelectedObject = info.Data;

					bool ShowRemove = ( (info.Data is Primitives.Shape) || (info.Data is Light));
					menuItemShapesRemoveSelected.Enabled = ShowRemove;
					menuItemRemoveSceneObject.Enabled = ShowRemove;
					return;
				}
			}
			
			// Otherwise disable
			sceneProperties.SelectedObject	= null;
			// Group nodes such as Lights and Shapes have no Tag, so selecting them ends here with
			// an empty grid.
			menuItemShapesRemoveSelected.Enabled = false;
			menuItemRemoveSceneObject.Enabled = false;
		}

		private void OnSceneTree_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Right button
			if (e.Button == MouseButtons.Right)
			{
				// A right-click selects the node under the pointer first, so the remove handlers,
				// which act on SelectedNode, target that node.
				TreeNode nodeUnder	= treeViewScene.GetNodeAt(e.X, e.Y);
				treeViewScene.SelectedNode = nodeUnder;

				if (nodeUnder == null)
					return;

				if (nodeUnder == shapesNode)
					contextMenuShapeCollection.Show(treeViewScene, new Point(e.X, e.Y));

				else if (nodeUnder == lightsNode)
					contextMenuLights.Show(treeViewScene, new Point(e.X, e.Y));

				else
				{
					SceneNodeInfo info	= (SceneNodeInfo)nodeUnder.Tag;
					if (info != null)
						if ( (info.Data is Primitives.Shape) || (info.Data is Light))
							contextMenuSceneObject.Show(treeViewScene, new Point(e.X, e.Y));
				}
			}
		}

		private void AddNewLight()
		{
			Light newLight		= new Light();
			this.m_scene.AddLight(newLight);

			// Selecting the new node shows it in the property grid through
			// OnSelectedObjectChanged, and focus moves to the grid for editing.
			TreeNode node		= SceneTree_AddNode(newLight, newLight.GetType().Name, lightsNode, -1);
			this.treeViewScene.SelectedNode = node;
			this.sceneProperties.Focus();
		}

		#region Event Handlers
		private void OnAddLight(object sender, System.EventArgs e)
		{
			AddNewLight();
			// The light is already added and shown; the scene is then marked unsaved and the title
			// gets its asterisk.
			m_isDirty			= true;
			UpdateTitleBar();

		}

		private void OnRemoveAllShapes(object sender, System.EventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show("Are you sure you want to remove all shapes?", 
				"BraleLor", 
				System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
			{			
				lock(sceneLock)
				{
					this.m_scene.Shapes.Clear();
				}
				// The group node stays and only its children go, matching the emptied shape list.
				this.shapesNode.Nodes.Clear();
				m_isDirty			= true;
				UpdateTitleBar();
			}
		}

		private void OnRemoveAllLights(object sender, System.EventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show("Are you sure you want to remove all lights?", 
				"BraleLor", 
				System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
			{
				lock(sceneLock)
				{
					this.m_scene.Lights.Clear();
				}
				this.lightsNode.Nodes.Clear();
				m_isDirty			= true;
				UpdateTitleBar();
			}
		}

		private void OnAddNewShape(object sender, System.EventArgs e)
		{
			// The sender is the clicked menu item or its clone, both registered in menuShapes;
			// CreateInstance needs a public parameterless constructor on the shape type.
			Type shapeType			= GetShapeTypeFromMenuItem((MenuItem)sender);
			Primitives.Shape shape	= (Primitives.Shape)Activator.CreateInstance(shapeType);

			m_scene.AddShape(shape);

			TreeNode node			= SceneTree_AddNode(shape, shape.GetType().Name, shapesNode, -1);
			this.treeViewScene.SelectedNode = node;
			this.sceneProperties.Focus();

			m_isDirty				= true;
			UpdateTitleBar();
		}

		private void OnRemoveSceneObject(object sender, System.EventArgs e)
		{
			TreeNode selected		= treeViewScene.SelectedNode;
			// Group nodes carry no Tag, so a remove with one of them selected does nothing.
			if (selected == null || selected.Tag == null)
				return;

			SceneNodeInfo info		= (SceneNodeInfo)selected.Tag;

			if (info.Data is Primitives.Shape)
			{
				lock(sceneLock)
				{
					// The scene object and its tree node are removed together under sceneLock, so
					// the tree and the scene's lists stay in step.
					m_scene.RemoveShape((Primitives.Shape)info.Data);
					selected.Remove();
					m_isDirty			= true;
					UpdateTitleBar();
				}
			}
			else if (info.Data is Light)
			{
				lock(sceneLock)
				{
					m_scene.RemoveLight((Light)info.Data);
					selected.Remove();
					m_isDirty			= true;
					UpdateTitleBar();
				}
			}
		}

		private void OnSceneObjectPropertyChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			// Any edit in the property grid marks the scene unsaved; the tree text is refreshed
			// only when the grid loses focus.
			m_isDirty			= true;
			UpdateTitleBar();
		}

		private void OnScenePropertyLeaveFocus(object sender, System.EventArgs e)
		{
			// CANNOT HAVE A TREE NODE COLLECTION OPERATION GOING ON WHILE SceneTree_AddNode IS ACTIVE
			TreeNode activeNode		= treeViewScene.SelectedNode;
			// Rebuilds the selected node from its object at the same parent and index, so changed
			// names and nested values show, then removes the stale node.
			if (activeNode != null && activeNode.Tag != null)
			{
				TreeNode parent = activeNode.Parent;
				int index		= activeNode.Index;
				// Find out the node's information
				SceneNodeInfo info = (SceneNodeInfo)activeNode.Tag;

				// Update it with the tree, and get rid of the old node
				treeViewScene.BeginUpdate();

				// The new node is inserted at the old index, pushing the old one a place down
				// before it is removed.
				SceneTree_AddNode(info.Data, info.Name, parent, index);
				activeNode.Remove();

				// Redrawing was suspended for the swap, so the tree is repainted once with the
				// final nodes.
				treeViewScene.EndUpdate();
			}

		}

		private void OnMainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.bRendering)
				this.StopRendering();
		
			// Cancelling the save prompt, or a failed save, keeps the window open; the settings
			// are saved either way.
			if (this.CloseScene() == false)
				e.Cancel = true;

			SaveSettings();
		}
		#endregion

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm frm	= new AboutForm();
			frm.ShowDialog();
		}

		/// <summary>
		/// Clears all five checks, then checks the sender's item and stores its priority; a sender
		/// that matches none leaves every item unchecked and the priority unchanged.
		/// </summary>
		private void OnRenderPriorityChanged(object sender, System.EventArgs e)
		{
			menuItemRenderPriorityHigh.Checked =
			menuItemRenderPriorityAboveNormal.Checked	=
			menuItemRenderPriorityNormal.Checked		=
			menuItemRenderPriorityBelowNormal.Checked	=
			menuItemRenderPriorityLow.Checked			= 
				false;

			// Set it up
			if (sender == menuItemRenderPriorityHigh)
			{
				m_settings.RenderSettings.RenderPriority		= ThreadPriority.Highest;
				menuItemRenderPriorityHigh.Checked	= true;
			}
			else if (sender == menuItemRenderPriorityAboveNormal)
			{
				m_settings.RenderSettings.RenderPriority		= ThreadPriority.AboveNormal;
				menuItemRenderPriorityAboveNormal.Checked	= true;
			}
			else if (sender == menuItemRenderPriorityNormal)
			{
				m_settings.RenderSettings.RenderPriority		= ThreadPriority.Normal;
				menuItemRenderPriorityNormal.Checked	= true;
			}
			else if (sender == menuItemRenderPriorityBelowNormal)
			{
				m_settings.RenderSettings.RenderPriority		= ThreadPriority.BelowNormal;
				menuItemRenderPriorityBelowNormal.Checked	= true;
			}
			else if (sender == menuItemRenderPriorityLow)
			{
				m_settings.RenderSettings.RenderPriority		= ThreadPriority.Lowest;
				menuItemRenderPriorityLow.Checked	= true;
			}

			// Check for rendering
			if (bRendering)
				renderThread.Priority				= m_settings.RenderSettings.RenderPriority;
		}
		private void menuItemRenderStart_Click(object sender, System.EventArgs e)
		{
			StartRendering();
		}

		private void menuItemRenderStop_Click(object sender, System.EventArgs e)
		{
			StopRendering();
		}
	}
}
