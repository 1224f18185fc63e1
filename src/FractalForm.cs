/*
 * Two numeric boxes take values from 0 to 1 in steps of 0.05, both starting at 0.50. The public
 * fields hold those starting values from construction, and OK copies the boxes into them, so a
 * caller reads them after ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace HeightmapEditor
{
	/// <summary>
	/// Asks for the two factors of Fractal All Terrain, each from 0 to 1.
	/// </summary>
	public class FractalForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label height_label;
		private System.Windows.Forms.Label hilliness_label;
		private System.Windows.Forms.NumericUpDown height_box;
		private System.Windows.Forms.NumericUpDown hilliness_box;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		private System.ComponentModel.Container components = null;
		private HeightmapEditor main_form;
		/// <summary>
		/// Passed on as the height factor of Fractal All Terrain, from 0 to 1.
		/// </summary>
		public  float height_factor;		// scales the fractal terrain
		/// <summary>
		/// Passed on as the hilliness factor, from 0 to 1.
		/// </summary>
		public  float hilliness_factor;		// its roughness

		public FractalForm(HeightmapEditor parent)
		{
			InitializeComponent();

			main_form = parent;

			// The dialog's defaults, replaced by the boxes' values when OK is pressed.
			height_factor    = (float)height_box.Value;
			hilliness_factor = (float)hilliness_box.Value;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.height_label = new System.Windows.Forms.Label();
			this.hilliness_label = new System.Windows.Forms.Label();
			this.height_box = new System.Windows.Forms.NumericUpDown();
			this.hilliness_box = new System.Windows.Forms.NumericUpDown();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.height_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.hilliness_box)).BeginInit();
			this.SuspendLayout();
			this.height_label.Location = new System.Drawing.Point(8, 8);
			this.height_label.Name = "height_label";
			this.height_label.Size = new System.Drawing.Size(64, 20);
			this.height_label.TabIndex = 4;
			this.height_label.Text = "Height:";
			this.height_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.height_box.DecimalPlaces = 2;
			this.height_box.Increment = new decimal(5, 0, 0, false, 2);		// 0.05
			this.height_box.Location = new System.Drawing.Point(72, 8);
			this.height_box.Maximum = new decimal(1);
			this.height_box.Minimum = new decimal(0);
			this.height_box.Name = "height_box";
			this.height_box.Size = new System.Drawing.Size(136, 20);
			this.height_box.TabIndex = 0;
			this.height_box.Value = new decimal(50, 0, 0, false, 2);		// 0.50
			this.hilliness_label.Location = new System.Drawing.Point(8, 36);
			this.hilliness_label.Name = "hilliness_label";
			this.hilliness_label.Size = new System.Drawing.Size(64, 20);
			this.hilliness_label.TabIndex = 5;
			this.hilliness_label.Text = "Hilliness:";
			this.hilliness_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.hilliness_box.DecimalPlaces = 2;
			this.hilliness_box.Increment = new decimal(5, 0, 0, false, 2);
			this.hilliness_box.Location = new System.Drawing.Point(72, 36);
			this.hilliness_box.Maximum = new decimal(1);
			this.hilliness_box.Minimum = new decimal(0);
			this.hilliness_box.Name = "hilliness_box";
			this.hilliness_box.Size = new System.Drawing.Size(136, 20);
			this.hilliness_box.TabIndex = 1;
			this.hilliness_box.Value = new decimal(50, 0, 0, false, 2);
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(72, 68);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(64, 24);
			this.ok_button.TabIndex = 2;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(144, 68);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(64, 24);
			this.cancel_button.TabIndex = 3;
			this.cancel_button.Text = "Cancel";
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 100);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																  this.cancel_button,
																  this.ok_button,
																  this.hilliness_box,
																  this.hilliness_label,
																  this.height_box,
																  this.height_label});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FractalForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Fractal All Terrain";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.hilliness_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.height_box)).EndInit();
			this.ResumeLayout(false);

		}

		private void ok_button_Click(object sender, System.EventArgs e)
		{
			// ok_button has DialogResult OK, so the caller sees OK and then reads the factors.
			height_factor    = (float)height_box.Value;
			hilliness_factor = (float)hilliness_box.Value;
		}
	}
}
