/*
 * A preferences dialog that shows one of three settings pages beside a list of page names and
 * saves them all on OK. The constructor fills the list, builds the program, ray trace and render
 * pages hidden and docked in contentPanel, then selects the initial list item. That selection's
 * event shows the matching page. List positions 0, 1 and 2 stand for the program, ray trace and
 * render pages throughout. On OK each page is saved, and when one rejects its input, closeCanceled
 * keeps the dialog open for correction.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanbeDex.BraleLor;

namespace BraleLor.Forms {
	internal class SettingsForm : Form {
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.IContainer components;
		private RayTraceSettingsControl traceCtrl;
		private ProgramSettingsControl progCtrl;
		private RenderSettingsControl renderCtrl;
		private System.Windows.Forms.ListView tocListView;
		private System.Windows.Forms.ImageList tocImageList;
		private Settings m_settings;
		private System.Windows.Forms.Panel contentPanel;
		/// <summary>
		/// The page currently shown, or null before the first selection. It is hidden when another
		/// item is picked.
		/// </summary>
		private Control visibleForm;
		/// <summary>
		/// Set by a failed OK so that the close which follows the OK button's DialogResult is
		/// canceled.
		/// </summary>
		private bool closeCanceled;

		public SettingsForm(Settings S, ImageSize[] ImageSizes, ImageFormatInfo[] ImageFormats, SettingsType InitialPage) {
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Must run before the switch below, which selects items by position.
			InitializeListbox();
			m_settings = S;
			traceCtrl = new RayTraceSettingsControl(S.RayTracing);
			traceCtrl.Hide();
			traceCtrl.Dock = DockStyle.Fill;
			progCtrl = new ProgramSettingsControl(S.Program, ImageFormats);
			progCtrl.Hide();
			progCtrl.Dock = DockStyle.Fill;
			renderCtrl = new RenderSettingsControl(S.RenderSettings, ImageSizes);
			renderCtrl.Hide();
			renderCtrl.Dock = DockStyle.Fill;
			contentPanel.Controls.Add(traceCtrl);
			contentPanel.Controls.Add(progCtrl);
			contentPanel.Controls.Add(renderCtrl);

			// Selecting an item runs OnPrefIndexSelected, which needs the pages created above. All
			// three enum values are covered, so the default case only throws for values cast from
			// other integers.
			switch(InitialPage) {
				case SettingsType.Program: this.tocListView.Items[0].Selected = true; break;
				case SettingsType.RayTracing: this.tocListView.Items[1].Selected = true; break;
				case SettingsType.Rendering: this.tocListView.Items[2].Selected = true; break;
				default: throw new InvalidOperationException("Bad SettingsType for Preferences");
			}
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SettingsForm));
			this.tocListView = new System.Windows.Forms.ListView();
			this.tocImageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// tocListView
			// 
			this.tocListView.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
			this.tocListView.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left;
			this.tocListView.BackColor = System.Drawing.SystemColors.Window;
			this.tocListView.HideSelection = false;
			this.tocListView.LabelWrap = false;
			this.tocListView.LargeImageList = this.tocImageList;
			this.tocListView.Location = new System.Drawing.Point(8, 16);
			this.tocListView.MultiSelect = false;
			this.tocListView.Name = "tocListView";
			this.tocListView.Size = new System.Drawing.Size(121, 296);
			this.tocListView.TabIndex = 0;
			this.tocListView.SelectedIndexChanged += new System.EventHandler(this.OnPrefIndexSelected);
			// 
			// tocImageList
			// 
			this.tocImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.tocImageList.ImageSize = new System.Drawing.Size(48, 48);
			this.tocImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tocImageList.ImageStream")));
			this.tocImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(328, 296);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(408, 296);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// contentPanel
			// 
			this.contentPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.contentPanel.Location = new System.Drawing.Point(136, 8);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(344, 280);
			this.contentPanel.TabIndex = 3;
			// 
			// SettingsForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(504, 326);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tocListView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsForm";
			this.ShowInTaskbar = false;
			this.Text = "Preferences";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.ResumeLayout(false);

		}
		#endregion

		private void InitializeListbox() {
			this.tocListView.Items.Add("Program", 0);
			this.tocListView.Items.Add("Ray Trace", 1);
			this.tocListView.Items.Add("Render", 2);
		}

		private void buttonOK_Click(object sender, System.EventArgs e) {
			if(!SaveSettings()) {
				this.closeCanceled = true;
				return;
			}
			// Cleared so that the close triggered by OK's DialogResult goes ahead.
			this.closeCanceled = false;
		}

		/// <summary>
		/// Saves program, ray tracing and render settings in that order and stops at the first
		/// ArgumentException, whose page it selects. Pages saved before the failure keep their new
		/// values.
		/// </summary>
		private bool SaveSettings() {
			string strMsg = null;
			bool failed = false;

			// Only ArgumentException is caught here. Any other exception propagates out of
			// SaveSettings.
			try {
				progCtrl.SaveSettings();
			} catch(ArgumentException ex) {
				// Selecting the item switches to the failing page, so the message that follows
				// refers to the page on screen.
				this.tocListView.Items[0].Selected = true;
				strMsg = ex.Message;
				failed = true;
			}
			if(!failed) {
				try {
					traceCtrl.SaveSettings();
				} catch(ArgumentException ex) {
					this.tocListView.Items[1].Selected = true;
					strMsg = ex.Message;
					failed = true;
				}
			}
			if(!failed) {
				try {
					renderCtrl.SaveSettings();
				} catch(ArgumentException ex) {
					this.tocListView.Items[2].Selected = true;
					strMsg = ex.Message;
					failed = true;
				}
			}
			if(!failed) return true;

			MessageBoxOptions options = 0;
			// The message text reads right to left when the form itself does.
			if(this.RightToLeft == RightToLeft.Yes) options |= MessageBoxOptions.RtlReading;
			MessageBox.Show(this, strMsg, "Settings error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, options);
			return false;
		}

		private void OnPrefIndexSelected(object sender, System.EventArgs e) {
			// A pass with nothing selected, as when the old item is deselected, is ignored and
			// keeps the current page.
			if(this.tocListView.SelectedIndices.Count > 0) {
				if(this.visibleForm != null) this.visibleForm.Hide();
				int selectedIndex = this.tocListView.SelectedIndices[0];
				// Each known index shows its page, records it and returns.
				switch(selectedIndex) {
					case 0: 
						this.progCtrl.Show();
						this.visibleForm = this.progCtrl;
						return;
					case 1: 
						this.traceCtrl.Show();
						this.visibleForm = this.traceCtrl;
						return;
					case 2: 
						this.renderCtrl.Show();
						this.visibleForm = this.renderCtrl;
						return;
				}
				this.visibleForm.Show();
			}
		}

		/// <summary>
		/// Cancels the close that follows a failed OK, and that one only, so the close box can
		/// still close the dialog.
		/// </summary>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e) {
			e.Cancel = this.closeCanceled;
			this.closeCanceled = false;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e) {
			// Ensures the Cancel button's close is never blocked by a flag left from an earlier
			// failed OK.
			this.closeCanceled = false;
		}
	}
}
