/*
 * A small dialog for picking X and Y coordinates. The constructor fills both boxes with the
 * current position. Each box's change handler keeps its text within 0 to its maximum. Go parses
 * both boxes into selected_x and selected_y and then closes the form, so callers read those fields
 * after it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace HeightmapEditor
{
	public class Goto : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label x_label;
		private System.Windows.Forms.Label y_label;
		private System.Windows.Forms.Button go_button;
		private System.Windows.Forms.TextBox x_box;
		private System.Windows.Forms.TextBox y_box;

		private System.ComponentModel.Container components = null; 
		private HeightmapEditor main_form;
		private float   scale_factor; 
		private int  current_x; 
		private int  current_y; 
		private int  max_x; 
		private int  max_y; 
		public  int  selected_x;
		public  int  selected_y; 
		private System.Windows.Forms.Timer select_timer;

		public Goto(HeightmapEditor parent,
		                float scale_factor,
		                int current_x,
		                int current_y,
		                int max_x,
		                int max_y)
		{
			InitializeComponent();

			main_form       = parent;
			this.scale_factor = scale_factor;
			this.current_x    = current_x;
			this.current_y    = current_y;
			this.max_x        = max_x;
			this.max_y        = max_y;

			selected_x = 0;		// indicates that the user did not pick valid coordinates
			selected_y = 0;

			x_box.Text = this.current_x.ToString();
			y_box.Text = this.current_y.ToString();

			//Create a timer that gets activited once when the window opens
			select_timer = new System.Windows.Forms.Timer();
			select_timer.Tick += new EventHandler(OnTick);
			// The 5 ms timer ticks once the window is running, when focusing the X box can take
			// effect. OnTick then disables it, so it runs only once.
			select_timer.Interval = 5;
			select_timer.Enabled = true;
		}

		public void OnTick(object sender, EventArgs e)
		{
			//select and focus x_box, then shutoff timer
			x_box.Focus();
			x_box.SelectAll();
			select_timer.Enabled = false;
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
			this.x_box = new System.Windows.Forms.TextBox();
			this.y_box = new System.Windows.Forms.TextBox();
			this.x_label = new System.Windows.Forms.Label();
			this.y_label = new System.Windows.Forms.Label();
			this.go_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.x_box.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.x_box.Location = new System.Drawing.Point(16, 8);
			this.x_box.Name = "x_box";
			this.x_box.Size = new System.Drawing.Size(32, 20);
			this.x_box.TabIndex = 0;
			this.x_box.Text = "512";
			this.x_box.TextChanged += new System.EventHandler(this.x_box_changed);
			this.x_box.Enter += new EventHandler(this.x_box_Enter);
			this.y_box.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.y_box.Location = new System.Drawing.Point(72, 8);
			this.y_box.Name = "y_box";
			this.y_box.Size = new System.Drawing.Size(32, 20);
			this.y_box.TabIndex = 1;
			this.y_box.Text = "512";
			this.y_box.TextChanged += new System.EventHandler(this.y_box_changed);
			this.y_box.Enter += new EventHandler(this.y_box_Enter);
			this.x_label.Location = new System.Drawing.Point(0, 8);
			this.x_label.Name = "x_label";
			this.x_label.Size = new System.Drawing.Size(16, 20);
			this.x_label.TabIndex = 2;
			this.x_label.Text = "X:";
			this.x_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.y_label.Location = new System.Drawing.Point(56, 8);
			this.y_label.Name = "y_label";
			this.y_label.Size = new System.Drawing.Size(16, 20);
			this.y_label.TabIndex = 3;
			this.y_label.Text = "Y:";
			this.y_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.go_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.go_button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.go_button.Location = new System.Drawing.Point(112, 8);
			this.go_button.Name = "go_button";
			this.go_button.Size = new System.Drawing.Size(40, 20);
			this.go_button.TabIndex = 4;
			this.go_button.Text = "Go";
			this.go_button.Click += new System.EventHandler(this.go_button_Click);
			this.AcceptButton = this.go_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(160, 38);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																  this.go_button,
																  this.y_label,
																  this.x_box,
																  this.x_label,
																  this.y_box});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Goto";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Go To Coordinates";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		private void x_box_changed(object sender, System.EventArgs e)
		{
			StringValueParser value_parser = new StringValueParser();

			// -1 is the parse-failure default, so bad text restores current_x. A typed "-1" is
			// treated the same way, while other negatives such as "-5" fall to the next check.
			int value = value_parser.ParseInt(x_box.Text, -1);

			if (value == -1)				// an error occurred 
			{
				x_box.Text = current_x.ToString();
				x_box.SelectAll();			// user can retype easily
				return;
			}

			if (value < 0)						// a < 0 value
			{
				x_box.Text = "0";			// min value
				x_box.SelectAll();			// user can retype easily
				return;
			}

			// For example, with max_x 1024, typing "2000" sets the text to "1024". Setting Text
			// raises TextChanged again, and that in-range value passes every check.
			if (value > max_x)			// value too large
			{
				x_box.Text = max_x.ToString();		// max x
				x_box.SelectAll();			// user can retype easily
				return;
			}

		}

		/// <summary>
		/// This mirrors x_box_changed, using current_y and max_y.
		/// </summary>
		private void y_box_changed(object sender, System.EventArgs e)
		{
			StringValueParser value_parser = new StringValueParser();

			int value = value_parser.ParseInt(y_box.Text, -1);

			if (value == -1)				// an error occurred 
			{
				y_box.Text = current_y.ToString();
				y_box.SelectAll();			// user can retype easily
				return;
			}

			if (value < 0)						// a < 0 value
			{
				y_box.Text = "0";			// min value
				y_box.SelectAll();			// user can retype easily
				return;
			}

			if (value > max_y)			// value too large
			{
				y_box.Text = max_y.ToString();		// max y
				y_box.SelectAll();			// user can retype easily
				return;
			}
		}

		/// <summary>
		/// go_button is the form's AcceptButton with DialogResult OK, so pressing Enter also runs
		/// this handler.
		/// </summary>
		private void go_button_Click(object sender, System.EventArgs e)
		{
			StringValueParser value_parser = new StringValueParser();

			selected_x = value_parser.ParseInt(x_box.Text);
			selected_y = value_parser.ParseInt(y_box.Text);

			this.Close();
		}

		/// <summary>
		/// Selecting all on entry means typing, or tabbing in and typing, replaces the old value
		/// instead of appending to it.
		/// </summary>
		private void x_box_Enter(object sender, System.EventArgs e)
		{
			x_box.SelectAll();
		}
		private void y_box_Enter(object sender, System.EventArgs e)
		{
			y_box.SelectAll();
		}
	}
}
