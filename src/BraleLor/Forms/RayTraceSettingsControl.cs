/*
 * Shows a RayTraceSettings object's anti-alias flag, subpixel count and trace depth in a user
 * control. SaveSettings writes them back into the same object when it is called.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LanbeDex.BraleLor;

namespace BraleLor.Forms {
	internal class RayTraceSettingsControl : System.Windows.Forms.UserControl {
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxAntiAlias;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxSubpixels;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericUpDownTraceDepth;
		private RayTraceSettings m_settings;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Copies S into the controls. SaveSettings later writes back into this same object, so the
		/// caller sees the changes with no return value.
		/// </summary>
		public RayTraceSettingsControl(RayTraceSettings S) {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_settings = S;
			this.checkBoxAntiAlias.Checked = m_settings.AntiAlias;
			// Matches by string equality against the fixed item list, so a SubPixels of 9 selects
			// the item "9".
			this.comboBoxSubpixels.SelectedItem = m_settings.SubPixels.ToString();
			// NumericUpDown throws ArgumentOutOfRangeException for a value outside its 0 to 1000
			// range.
			this.numericUpDownTraceDepth.Value = m_settings.TraceLevels;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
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
			this.checkBoxAntiAlias = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxSubpixels = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.numericUpDownTraceDepth = new System.Windows.Forms.NumericUpDown();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTraceDepth)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBoxAntiAlias);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.comboBoxSubpixels);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(352, 80);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Anti-aliasing";
			// 
			// checkBoxAntiAlias
			// 
			this.checkBoxAntiAlias.Location = new System.Drawing.Point(8, 16);
			this.checkBoxAntiAlias.Name = "checkBoxAntiAlias";
			this.checkBoxAntiAlias.Size = new System.Drawing.Size(200, 24);
			this.checkBoxAntiAlias.TabIndex = 0;
			this.checkBoxAntiAlias.Text = "&Anti-alias by default";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 51);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Subpixels:";
			// 
			// comboBoxSubpixels
			// 
			this.comboBoxSubpixels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSubpixels.Items.AddRange(new object[] {
																   "4",
																   "9",
																   "16",
																   "64",
																   "256",
																   "1024"});
			this.comboBoxSubpixels.Location = new System.Drawing.Point(80, 48);
			this.comboBoxSubpixels.Name = "comboBoxSubpixels";
			this.comboBoxSubpixels.Size = new System.Drawing.Size(72, 21);
			this.comboBoxSubpixels.TabIndex = 2;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.numericUpDownTraceDepth);
			this.groupBox2.Location = new System.Drawing.Point(0, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(352, 56);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Tracing";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 23);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Trace depth:";
			// 
			// numericUpDownTraceDepth
			// 
			this.numericUpDownTraceDepth.Location = new System.Drawing.Point(80, 21);
			this.numericUpDownTraceDepth.Maximum = new System.Decimal(new int[] {
																					1000,
																					0,
																					0,
																					0});
			this.numericUpDownTraceDepth.Name = "numericUpDownTraceDepth";
			this.numericUpDownTraceDepth.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownTraceDepth.TabIndex = 1;
			// 
			// RayTraceSettingsControl
			// 
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "RayTraceSettingsControl";
			this.Size = new System.Drawing.Size(360, 248);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTraceDepth)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Public API

		public void SaveSettings() {
			m_settings.AntiAlias = this.checkBoxAntiAlias.Checked;
			// With no item selected, SelectedItem is null and int.Parse throws
			// ArgumentNullException, so a caller must be ready for SaveSettings to throw.
			m_settings.SubPixels = int.Parse((string)this.comboBoxSubpixels.SelectedItem);
			// The cast to int drops any fraction, so 4.7 would become 4.
			m_settings.TraceLevels = (int)this.numericUpDownTraceDepth.Value;
		}

		#endregion

	}
}
