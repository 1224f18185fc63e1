using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace HeightmapEditor
{
	/// <summary>
	/// Asks for the side of a square heightmap (New, Open, Import 8-bit Raw). The vertex-buffer
	/// code cuts the map into 64-cell segments, so the side is a multiple of 64 from 64 to 4096.
	/// </summary>
	public class MapSize : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label size_label;
		private System.Windows.Forms.NumericUpDown size_box;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		private System.ComponentModel.Container components = null;
		public  int  selected_size;

		private const int segment_size = 64;
		private const int min_size = 64;
		private const int max_size = 4096;

		public MapSize(int default_size)
		{
			InitializeComponent();

			selected_size = 0;		// indicates that the user did not pick a size

			// Start at the given size, replacing the "1024" set by InitializeComponent.
			size_box.Value = ToValidSize(default_size);
		}

		/// <summary>
		/// Rounds a side down to a multiple of 64 within 64..4096.
		/// </summary>
		private static int ToValidSize(decimal size)
		{
			if (size < min_size) {
				return min_size;
			}
			if (size > max_size) {
				return max_size;
			}
			// 1000 becomes 960, 100 becomes 64.
			return ((int)size / segment_size) * segment_size;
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
			this.size_label = new System.Windows.Forms.Label();
			this.size_box = new System.Windows.Forms.NumericUpDown();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.size_box)).BeginInit();
			this.SuspendLayout();
			this.size_label.Location = new System.Drawing.Point(8, 8);
			this.size_label.Name = "size_label";
			this.size_label.Size = new System.Drawing.Size(104, 20);
			this.size_label.TabIndex = 3;
			this.size_label.Text = "Width and Height:";
			this.size_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.size_box.Increment = new decimal(64);
			this.size_box.Location = new System.Drawing.Point(112, 8);
			this.size_box.Maximum = new decimal(4096);
			this.size_box.Minimum = new decimal(64);
			this.size_box.Name = "size_box";
			this.size_box.Size = new System.Drawing.Size(72, 20);
			this.size_box.TabIndex = 0;
			this.size_box.Value = new decimal(1024);
			this.size_box.ValueChanged += new System.EventHandler(this.size_box_ValueChanged);
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(48, 40);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(64, 24);
			this.ok_button.TabIndex = 1;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(120, 40);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(64, 24);
			this.cancel_button.TabIndex = 2;
			this.cancel_button.Text = "Cancel";
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(192, 72);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																  this.cancel_button,
																  this.ok_button,
																  this.size_box,
																  this.size_label});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MapSize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Heightmap Size";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.size_box)).EndInit();
			this.ResumeLayout(false);

		}

		private void size_box_ValueChanged(object sender, System.EventArgs e)
		{
			// A typed value such as 1000 is put back on a multiple of 64. Assigning Value here
			// raises ValueChanged again, with a value that is already valid.
			int size = ToValidSize(size_box.Value);
			if (size_box.Value != size) {
				size_box.Value = size;
			}
		}

		private void ok_button_Click(object sender, System.EventArgs e)
		{
			// ok_button has DialogResult OK, so the caller sees OK and then reads selected_size.
			selected_size = ToValidSize(size_box.Value);
		}
	}
}
