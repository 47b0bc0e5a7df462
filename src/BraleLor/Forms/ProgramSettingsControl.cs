/*
 * Shows a ProgramSettings object's node colour, default export type and start-maximized flag in a
 * user control, and writes them back. The constructor fills the export list from the given formats
 * and copies the settings into the controls. The colour button's click handler changes only the
 * button. Nothing reaches the settings object until SaveSettings runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanbeDex.BraleLor;

namespace BraleLor.Forms {
	internal class ProgramSettingsControl : System.Windows.Forms.UserControl {
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonNodeColor;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxExportType;
		private System.Windows.Forms.CheckBox checkBoxStartMaximized;
		/// <summary>
		/// The caller's own object; SaveSettings overwrites its fields in place rather than
		/// building a new one.
		/// </summary>
		private ProgramSettings m_settings;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Copies S into the controls. SaveSettings later writes back into this same object, so the
		/// caller sees the changes with no return value. Formats must be in the order that
		/// DefaultExportTypeIndex counts.
		/// </summary>
		public ProgramSettingsControl(ProgramSettings S, ImageFormatInfo[] Formats) {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_settings = S;
			// Items go in array order, so a combo index is also an index into Formats; with three
			// formats the only valid stored indexes are 0 to 2.
			for(int c=0;c < Formats.Length;c++) {
				this.comboBoxExportType.Items.Add(Formats[c].DisplayName);
			}
			// An index outside -1 to Items.Count - 1 makes this setter throw
			// ArgumentOutOfRangeException.
			this.comboBoxExportType.SelectedIndex = m_settings.DefaultExportTypeIndex;
			// The button's colour is the node colour that SaveSettings stores.
			this.buttonNodeColor.BackColor = m_settings.DefaultSceneTreeNodeColor;
			this.checkBoxStartMaximized.Checked = m_settings.StartMaximized;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// When disposing is false, as from a finalizer, the components container is left
			// alone; only an explicit Dispose releases it.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonNodeColor = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxExportType = new System.Windows.Forms.ComboBox();
			this.checkBoxStartMaximized = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.buttonNodeColor);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(352, 56);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Scene tree";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Default node color:";
			// 
			// buttonNodeColor
			// 
			this.buttonNodeColor.Location = new System.Drawing.Point(128, 19);
			this.buttonNodeColor.Name = "buttonNodeColor";
			this.buttonNodeColor.Size = new System.Drawing.Size(48, 23);
			this.buttonNodeColor.TabIndex = 1;
			this.buttonNodeColor.Click += new System.EventHandler(this.buttonNodeColor_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.comboBoxExportType);
			this.groupBox2.Location = new System.Drawing.Point(0, 64);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(352, 56);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Export";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 23);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Default export type:";
			// 
			// comboBoxExportType
			// 
			this.comboBoxExportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxExportType.Location = new System.Drawing.Point(128, 20);
			this.comboBoxExportType.Name = "comboBoxExportType";
			this.comboBoxExportType.Size = new System.Drawing.Size(136, 21);
			this.comboBoxExportType.TabIndex = 1;
			// 
			// checkBoxStartMaximized
			// 
			this.checkBoxStartMaximized.Location = new System.Drawing.Point(8, 128);
			this.checkBoxStartMaximized.Name = "checkBoxStartMaximized";
			this.checkBoxStartMaximized.Size = new System.Drawing.Size(200, 24);
			this.checkBoxStartMaximized.TabIndex = 2;
			this.checkBoxStartMaximized.Text = "&Start maximized";
			// 
			// ProgramSettingsControl
			// 
			this.Controls.Add(this.checkBoxStartMaximized);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "ProgramSettingsControl";
			this.Size = new System.Drawing.Size(360, 248);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Opens the colour picker on the button's current colour; Cancel leaves the button as it
		/// was, and the settings object is untouched either way.
		/// </summary>
		private void buttonNodeColor_Click(object sender, System.EventArgs e) {
			ColorDialog dlg = new ColorDialog();
			dlg.Color = this.buttonNodeColor.BackColor;
			if(dlg.ShowDialog(this) == DialogResult.OK) {
				this.buttonNodeColor.BackColor = dlg.Color;
			}
		}

		#region Public API

		public void SaveSettings() {
			// Converts the button's Color back to Color4f, the reverse of the assignment the
			// constructor makes.
			m_settings.DefaultSceneTreeNodeColor = (Color4f)this.buttonNodeColor.BackColor;
			// Stores -1 if no item is selected.
			m_settings.DefaultExportTypeIndex = this.comboBoxExportType.SelectedIndex;
			m_settings.StartMaximized = this.checkBoxStartMaximized.Checked;
		}

		#endregion

	}
}
