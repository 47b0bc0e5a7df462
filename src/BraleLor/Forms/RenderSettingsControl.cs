/*
 * A settings page that edits a RenderSettings object in place. The constructor copies its render
 * priority, display update frequency and default image size index into five radio buttons, a
 * numeric box and a drop-down. SaveSettings writes the controls back into the object. The
 * drop-down lists the given sizes in array order, so its selected index is stored directly.
 * Nothing is written until SaveSettings is called, so a page that is never saved leaves the object
 * unchanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using LanbeDex.BraleLor;

namespace BraleLor.Forms {
	internal class RenderSettingsControl : System.Windows.Forms.UserControl {
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numericUpDownUpdateFrequency;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// The same object the caller passed in, not a copy, so SaveSettings changes it for every
		/// holder of that reference.
		/// </summary>
		private RenderSettings m_settings;
		private System.Windows.Forms.RadioButton radioButtonRenderNormal;
		private System.Windows.Forms.RadioButton radioButtonRenderHigh;
		private System.Windows.Forms.ComboBox comboBoxImageSize;
		private System.Windows.Forms.RadioButton radioButtonRenderLow;
		private System.Windows.Forms.RadioButton radioButtonRenderBelowNormal;
		private System.Windows.Forms.RadioButton radioButtonRenderAboveNormal;
		/// <summary>
		/// Kept in the order given, so position c in this array is item c in comboBoxImageSize.
		/// </summary>
		private ImageSize[] m_sizes;

		private System.ComponentModel.Container components = null;

		public RenderSettingsControl(RenderSettings S, ImageSize[] Sizes) {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_settings = S;
			m_sizes = Sizes;
			for(int c=0;c < this.m_sizes.Length;c++) {
				this.comboBoxImageSize.Items.Add(this.m_sizes[c].ToString());
			}
			// DefaultImageSizeIndex must be a valid position in Sizes, or setting SelectedIndex
			// throws. For example, the default of 1 needs at least two sizes.
			this.comboBoxImageSize.SelectedIndex = m_settings.DefaultImageSizeIndex;

			// Each of the five ThreadPriority values checks one button. Any other value leaves all
			// of them unchecked, which SaveSettings later stores as Normal.
			switch(m_settings.RenderPriority) {
				case ThreadPriority.Lowest: this.radioButtonRenderLow.Checked = true; break;
				case ThreadPriority.BelowNormal: this.radioButtonRenderBelowNormal.Checked = true; break;
				case ThreadPriority.Normal: this.radioButtonRenderNormal.Checked = true; break;
				case ThreadPriority.AboveNormal: this.radioButtonRenderAboveNormal.Checked = true; break;
				case ThreadPriority.Highest: this.radioButtonRenderHigh.Checked = true; break;
			}
			// The box ranges from 0 to 9999999, so a stored value outside that range makes this
			// assignment throw.
			this.numericUpDownUpdateFrequency.Value = m_settings.DisplayUpdateFrequency;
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
			this.radioButtonRenderHigh = new System.Windows.Forms.RadioButton();
			this.radioButtonRenderAboveNormal = new System.Windows.Forms.RadioButton();
			this.radioButtonRenderNormal = new System.Windows.Forms.RadioButton();
			this.radioButtonRenderBelowNormal = new System.Windows.Forms.RadioButton();
			this.radioButtonRenderLow = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.numericUpDownUpdateFrequency = new System.Windows.Forms.NumericUpDown();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.comboBoxImageSize = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownUpdateFrequency)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButtonRenderHigh);
			this.groupBox1.Controls.Add(this.radioButtonRenderAboveNormal);
			this.groupBox1.Controls.Add(this.radioButtonRenderNormal);
			this.groupBox1.Controls.Add(this.radioButtonRenderBelowNormal);
			this.groupBox1.Controls.Add(this.radioButtonRenderLow);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(120, 144);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Render priority";
			// 
			// radioButtonRenderHigh
			// 
			this.radioButtonRenderHigh.Location = new System.Drawing.Point(8, 16);
			this.radioButtonRenderHigh.Name = "radioButtonRenderHigh";
			this.radioButtonRenderHigh.TabIndex = 4;
			this.radioButtonRenderHigh.Text = "&High";
			// 
			// radioButtonRenderAboveNormal
			// 
			this.radioButtonRenderAboveNormal.Location = new System.Drawing.Point(8, 40);
			this.radioButtonRenderAboveNormal.Name = "radioButtonRenderAboveNormal";
			this.radioButtonRenderAboveNormal.TabIndex = 3;
			this.radioButtonRenderAboveNormal.Text = "&Above Normal";
			// 
			// radioButtonRenderNormal
			// 
			this.radioButtonRenderNormal.Location = new System.Drawing.Point(8, 64);
			this.radioButtonRenderNormal.Name = "radioButtonRenderNormal";
			this.radioButtonRenderNormal.TabIndex = 2;
			this.radioButtonRenderNormal.Text = "&Normal";
			// 
			// radioButtonRenderBelowNormal
			// 
			this.radioButtonRenderBelowNormal.Location = new System.Drawing.Point(8, 88);
			this.radioButtonRenderBelowNormal.Name = "radioButtonRenderBelowNormal";
			this.radioButtonRenderBelowNormal.TabIndex = 1;
			this.radioButtonRenderBelowNormal.Text = "&Below Normal";
			// 
			// radioButtonRenderLow
			// 
			this.radioButtonRenderLow.Location = new System.Drawing.Point(8, 112);
			this.radioButtonRenderLow.Name = "radioButtonRenderLow";
			this.radioButtonRenderLow.TabIndex = 0;
			this.radioButtonRenderLow.Text = "&Low";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Update Frequency:";
			// 
			// numericUpDownUpdateFrequency
			// 
			this.numericUpDownUpdateFrequency.Location = new System.Drawing.Point(112, 17);
			this.numericUpDownUpdateFrequency.Maximum = new System.Decimal(new int[] {
																						 9999999,
																						 0,
																						 0,
																						 0});
			this.numericUpDownUpdateFrequency.Name = "numericUpDownUpdateFrequency";
			this.numericUpDownUpdateFrequency.Size = new System.Drawing.Size(96, 20);
			this.numericUpDownUpdateFrequency.TabIndex = 2;
			this.numericUpDownUpdateFrequency.ThousandsSeparator = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.comboBoxImageSize);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.numericUpDownUpdateFrequency);
			this.groupBox2.Location = new System.Drawing.Point(128, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(224, 144);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Image";
			// 
			// comboBoxImageSize
			// 
			this.comboBoxImageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxImageSize.Location = new System.Drawing.Point(80, 96);
			this.comboBoxImageSize.Name = "comboBoxImageSize";
			this.comboBoxImageSize.Size = new System.Drawing.Size(136, 21);
			this.comboBoxImageSize.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Default image size:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(208, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "(Enter 0 to update only when complete)";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// RenderSettingsControl
			// 
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "RenderSettingsControl";
			this.Size = new System.Drawing.Size(360, 248);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownUpdateFrequency)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public API

		public void SaveSettings() {
			m_settings.DefaultImageSizeIndex = this.comboBoxImageSize.SelectedIndex;
			// The box's maximum of 9999999 keeps this cast within int range.
			m_settings.DisplayUpdateFrequency = (int)this.numericUpDownUpdateFrequency.Value;
			// Checks run from lowest to highest priority. With no button checked, the priority
			// falls back to Normal.
			if(this.radioButtonRenderLow.Checked) m_settings.RenderPriority = ThreadPriority.Lowest;
			else if(radioButtonRenderBelowNormal.Checked) m_settings.RenderPriority = ThreadPriority.BelowNormal;
			else if(radioButtonRenderNormal.Checked) m_settings.RenderPriority = ThreadPriority.Normal;
			else if(radioButtonRenderAboveNormal.Checked) m_settings.RenderPriority = ThreadPriority.AboveNormal;
			else if(radioButtonRenderHigh.Checked) m_settings.RenderPriority = ThreadPriority.Highest;
			else m_settings.RenderPriority = ThreadPriority.Normal;
		}

		#endregion

	}
}
