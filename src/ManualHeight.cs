/*
 * A small modal dialog that asks for one height from 0 to 1,000,000 with two decimals. The
 * constructor clamps and rounds the caller's default into the box, and the OK click copies the box
 * into terrain_height, which TerrainHeight hands back once the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace HeightmapEditor
{
	/// <summary>
	/// Asks for the height that Flatten All Terrain sets every sample to.
	/// </summary>
	public class ManualHeight : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label height_label;
		private System.Windows.Forms.NumericUpDown height_box;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		private System.ComponentModel.Container components = null;
		private float terrain_height;

		public ManualHeight(float default_height)
		{
			InitializeComponent();

			// Keeps the start value inside the box's range, which would otherwise throw.
			decimal start = (decimal)Math.Max(0f, Math.Min(default_height, 1000000f));
			// Rounds to the box's two decimal places, so 12.3456 shows as 12.35; before that, -5
			// becomes 0 and 2,000,000 becomes 1,000,000.
			height_box.Value = Math.Round(start, 2);
			// Set here as well, so TerrainHeight returns the shown start value when OK is never
			// pressed.
			terrain_height = (float)height_box.Value;
		}

		/// <summary>
		/// The height shown when OK was pressed.
		/// </summary>
		public float TerrainHeight
		{
			get { return terrain_height; }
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
			this.height_box = new System.Windows.Forms.NumericUpDown();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.height_box)).BeginInit();
			this.SuspendLayout();
			this.height_label.Location = new System.Drawing.Point(8, 8);
			this.height_label.Name = "height_label";
			this.height_label.Size = new System.Drawing.Size(48, 20);
			this.height_label.TabIndex = 2;
			this.height_label.Text = "Height:";
			this.height_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.height_box.DecimalPlaces = 2;
			this.height_box.Location = new System.Drawing.Point(56, 8);
			this.height_box.Maximum = new decimal(1000000);
			this.height_box.Minimum = new decimal(0);
			this.height_box.Name = "height_box";
			this.height_box.Size = new System.Drawing.Size(136, 20);
			this.height_box.TabIndex = 0;
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(56, 40);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(64, 24);
			this.ok_button.TabIndex = 1;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(128, 40);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(64, 24);
			this.cancel_button.TabIndex = 3;
			this.cancel_button.Text = "Cancel";
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(200, 72);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																  this.cancel_button,
																  this.ok_button,
																  this.height_box,
																  this.height_label});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManualHeight";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Flatten All Terrain";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.height_box)).EndInit();
			this.ResumeLayout(false);

		}

		private void ok_button_Click(object sender, System.EventArgs e)
		{
			// ok_button has DialogResult OK, so the caller sees OK and then reads TerrainHeight.
			terrain_height = (float)height_box.Value;
		}
	}
}
