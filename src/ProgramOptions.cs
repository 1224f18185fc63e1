/*
 * Loads seven settings by key from a ConfigurationManager into the controls, raising or lowering
 * each number into its box's range and each 1-based choice into its list's indexes. The two colour
 * buttons open a ColorDialog through PickColor and keep the pick in fields that the buttons show
 * as their background. Only the OK click writes anything back, all seven keys at once, with list
 * indexes turned back into 1-based values, so Cancel leaves the configuration untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace HeightmapEditor
{
	/// <summary>
	/// Shows the editor's seven settings and stores them in the ConfigurationManager when OK is
	/// pressed; Cancel changes nothing.
	/// </summary>
	public class ProgramOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label editing_speed_label;
		private System.Windows.Forms.Label background_color_label;
		private System.Windows.Forms.Label wireframe_color_label;
		private System.Windows.Forms.Label level_of_detail_label;
		private System.Windows.Forms.Label solid_render_mode_label;
		private System.Windows.Forms.Label information_time_label;
		private System.Windows.Forms.Label falloff_label;
		private System.Windows.Forms.NumericUpDown editing_speed_box;
		private System.Windows.Forms.Button background_color_button;
		private System.Windows.Forms.Button wireframe_color_button;
		private System.Windows.Forms.NumericUpDown level_of_detail_box;
		private System.Windows.Forms.ComboBox solid_render_mode_box;
		private System.Windows.Forms.NumericUpDown information_time_box;
		private System.Windows.Forms.ComboBox falloff_box;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		private System.ComponentModel.Container components = null;
		private ConfigurationManager configuration;
		private Color background_color;
		private Color wireframe_color;

		public ProgramOptions(ConfigurationManager configuration)
		{
			// Must come first: the controls are created here, and Clamp and ClampIndex read the
			// ranges and item lists set up in it.
			InitializeComponent();

			this.configuration = configuration;

			// Each value is brought into its control's range; a NumericUpDown throws on a value
			// outside it.
			editing_speed_box.Value = Clamp(Convert.ToDecimal(configuration.GetValue("editing_speed")), editing_speed_box);
			background_color = (Color)configuration.GetValue("background_color");
			wireframe_color  = (Color)configuration.GetValue("wireframe_color");
			// The colour buttons have no text, so their BackColor is the only display of each
			// colour.
			background_color_button.BackColor = background_color;
			wireframe_color_button.BackColor  = wireframe_color;
			// For example, a stored level of detail of 9 shows as 5 and 0 shows as 1.
			level_of_detail_box.Value = Clamp(Convert.ToDecimal(configuration.GetValue("level_of_detail")), level_of_detail_box);
			information_time_box.Value = Clamp(Convert.ToDecimal(configuration.GetValue("information_time")), information_time_box);

			// The combo boxes list the values 1, 2, ... in order, so the index is the value - 1.
			solid_render_mode_box.SelectedIndex = ClampIndex(Convert.ToInt32(configuration.GetValue("solid_render_mode")) - 1, solid_render_mode_box);
			// A falloff_factor of 3 selects index 2, Quadratic; 0 gives -1 and is raised to 0, and
			// 7 gives 6 and is lowered to 2.
			falloff_box.SelectedIndex = ClampIndex(Convert.ToInt32(configuration.GetValue("falloff_factor")) - 1, falloff_box);
		}

		/// <summary>
		/// Limits a value to the box's Minimum..Maximum without rounding it to the box's
		/// DecimalPlaces.
		/// </summary>
		private static decimal Clamp(decimal value, System.Windows.Forms.NumericUpDown box)
		{
			if (value < box.Minimum) {
				return box.Minimum;
			}
			if (value > box.Maximum) {
				return box.Maximum;
			}
			return value;
		}

		/// <summary>
		/// Limits an index to 0..Count-1; on an empty list it returns -1.
		/// </summary>
		private static int ClampIndex(int index, System.Windows.Forms.ComboBox box)
		{
			if (index < 0) {
				return 0;
			}
			if (index >= box.Items.Count) {
				return box.Items.Count - 1;
			}
			return index;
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
			this.editing_speed_label = new System.Windows.Forms.Label();
			this.background_color_label = new System.Windows.Forms.Label();
			this.wireframe_color_label = new System.Windows.Forms.Label();
			this.level_of_detail_label = new System.Windows.Forms.Label();
			this.solid_render_mode_label = new System.Windows.Forms.Label();
			this.information_time_label = new System.Windows.Forms.Label();
			this.falloff_label = new System.Windows.Forms.Label();
			this.editing_speed_box = new System.Windows.Forms.NumericUpDown();
			this.background_color_button = new System.Windows.Forms.Button();
			this.wireframe_color_button = new System.Windows.Forms.Button();
			this.level_of_detail_box = new System.Windows.Forms.NumericUpDown();
			this.solid_render_mode_box = new System.Windows.Forms.ComboBox();
			this.information_time_box = new System.Windows.Forms.NumericUpDown();
			this.falloff_box = new System.Windows.Forms.ComboBox();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.editing_speed_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.level_of_detail_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.information_time_box)).BeginInit();
			this.SuspendLayout();
			//
			// labels, one a row
			//
			this.editing_speed_label.Location = new System.Drawing.Point(8, 8);
			this.editing_speed_label.Name = "editing_speed_label";
			this.editing_speed_label.Size = new System.Drawing.Size(136, 21);
			this.editing_speed_label.TabIndex = 9;
			this.editing_speed_label.Text = "Editing Speed:";
			this.editing_speed_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.background_color_label.Location = new System.Drawing.Point(8, 36);
			this.background_color_label.Name = "background_color_label";
			this.background_color_label.Size = new System.Drawing.Size(136, 21);
			this.background_color_label.TabIndex = 10;
			this.background_color_label.Text = "Background Color:";
			this.background_color_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.wireframe_color_label.Location = new System.Drawing.Point(8, 64);
			this.wireframe_color_label.Name = "wireframe_color_label";
			this.wireframe_color_label.Size = new System.Drawing.Size(136, 21);
			this.wireframe_color_label.TabIndex = 11;
			this.wireframe_color_label.Text = "Wireframe Color:";
			this.wireframe_color_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.level_of_detail_label.Location = new System.Drawing.Point(8, 92);
			this.level_of_detail_label.Name = "level_of_detail_label";
			this.level_of_detail_label.Size = new System.Drawing.Size(136, 21);
			this.level_of_detail_label.TabIndex = 12;
			this.level_of_detail_label.Text = "Level of Detail:";
			this.level_of_detail_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.solid_render_mode_label.Location = new System.Drawing.Point(8, 120);
			this.solid_render_mode_label.Name = "solid_render_mode_label";
			this.solid_render_mode_label.Size = new System.Drawing.Size(136, 21);
			this.solid_render_mode_label.TabIndex = 13;
			this.solid_render_mode_label.Text = "Solid Render Mode:";
			this.solid_render_mode_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.information_time_label.Location = new System.Drawing.Point(8, 148);
			this.information_time_label.Name = "information_time_label";
			this.information_time_label.Size = new System.Drawing.Size(136, 21);
			this.information_time_label.TabIndex = 14;
			this.information_time_label.Text = "Information Time (s):";
			this.information_time_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.falloff_label.Location = new System.Drawing.Point(8, 176);
			this.falloff_label.Name = "falloff_label";
			this.falloff_label.Size = new System.Drawing.Size(136, 21);
			this.falloff_label.TabIndex = 15;
			this.falloff_label.Text = "Falloff:";
			this.falloff_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// editing_speed_box
			//
			this.editing_speed_box.Location = new System.Drawing.Point(144, 8);
			this.editing_speed_box.Maximum = new decimal(100);
			this.editing_speed_box.Minimum = new decimal(1);
			this.editing_speed_box.Name = "editing_speed_box";
			this.editing_speed_box.Size = new System.Drawing.Size(120, 20);
			this.editing_speed_box.TabIndex = 0;
			this.editing_speed_box.Value = new decimal(1);
			//
			// background_color_button
			//
			this.background_color_button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.background_color_button.Location = new System.Drawing.Point(144, 36);
			this.background_color_button.Name = "background_color_button";
			this.background_color_button.Size = new System.Drawing.Size(120, 21);
			this.background_color_button.TabIndex = 1;
			this.background_color_button.Click += new System.EventHandler(this.background_color_button_Click);
			//
			// wireframe_color_button
			//
			this.wireframe_color_button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.wireframe_color_button.Location = new System.Drawing.Point(144, 64);
			this.wireframe_color_button.Name = "wireframe_color_button";
			this.wireframe_color_button.Size = new System.Drawing.Size(120, 21);
			this.wireframe_color_button.TabIndex = 2;
			this.wireframe_color_button.Click += new System.EventHandler(this.wireframe_color_button_Click);
			//
			// level_of_detail_box
			//
			this.level_of_detail_box.Location = new System.Drawing.Point(144, 92);
			this.level_of_detail_box.Maximum = new decimal(5);
			this.level_of_detail_box.Minimum = new decimal(1);
			this.level_of_detail_box.Name = "level_of_detail_box";
			this.level_of_detail_box.Size = new System.Drawing.Size(120, 20);
			this.level_of_detail_box.TabIndex = 3;
			this.level_of_detail_box.Value = new decimal(1);
			//
			// solid_render_mode_box: index 0 is 1 (Textured), index 1 is 2 (Coloured)
			//
			this.solid_render_mode_box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.solid_render_mode_box.Items.AddRange(new object[] {
																	   "Textured",
																	   "Coloured"});
			this.solid_render_mode_box.Location = new System.Drawing.Point(144, 120);
			this.solid_render_mode_box.Name = "solid_render_mode_box";
			this.solid_render_mode_box.Size = new System.Drawing.Size(120, 21);
			this.solid_render_mode_box.TabIndex = 4;
			//
			// information_time_box
			//
			this.information_time_box.DecimalPlaces = 1;
			this.information_time_box.Increment = new decimal(5, 0, 0, false, 1);		// 0.5
			this.information_time_box.Location = new System.Drawing.Point(144, 148);
			this.information_time_box.Maximum = new decimal(60);
			this.information_time_box.Minimum = new decimal(0);
			this.information_time_box.Name = "information_time_box";
			this.information_time_box.Size = new System.Drawing.Size(120, 20);
			this.information_time_box.TabIndex = 5;
			//
			// falloff_box: index 0 is 1 (None), 1 is 2 (Linear), 2 is 3 (Quadratic)
			//
			this.falloff_box.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.falloff_box.Items.AddRange(new object[] {
															 "None",
															 "Linear",
															 "Quadratic"});
			this.falloff_box.Location = new System.Drawing.Point(144, 176);
			this.falloff_box.Name = "falloff_box";
			this.falloff_box.Size = new System.Drawing.Size(120, 21);
			this.falloff_box.TabIndex = 6;
			//
			// ok_button
			//
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(128, 208);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(64, 24);
			this.ok_button.TabIndex = 7;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			//
			// cancel_button
			//
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(200, 208);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(64, 24);
			this.cancel_button.TabIndex = 8;
			this.cancel_button.Text = "Cancel";
			//
			// ProgramOptions
			//
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(272, 240);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																  this.cancel_button,
																  this.ok_button,
																  this.falloff_box,
																  this.information_time_box,
																  this.solid_render_mode_box,
																  this.level_of_detail_box,
																  this.wireframe_color_button,
																  this.background_color_button,
																  this.editing_speed_box,
																  this.falloff_label,
																  this.information_time_label,
																  this.solid_render_mode_label,
																  this.level_of_detail_label,
																  this.wireframe_color_label,
																  this.background_color_label,
																  this.editing_speed_label});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgramOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Program Options";
			((System.ComponentModel.ISupportInitialize)(this.information_time_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.level_of_detail_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.editing_speed_box)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Lets the user pick a colour starting from the given one; returns it unchanged on Cancel.
		/// </summary>
		private Color PickColor(Color color)
		{
			// The using block disposes the colour dialog; ShowDialog(this) makes this form its
			// owner, and FullOpen shows the custom-colour area at once.
			using (System.Windows.Forms.ColorDialog color_dialog = new System.Windows.Forms.ColorDialog()) {
				color_dialog.Color = color;
				color_dialog.FullOpen = true;
				if (color_dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
					return color_dialog.Color;
				}
			}
			return color;
		}

		private void background_color_button_Click(object sender, System.EventArgs e)
		{
			// Only the field and the button change here; the configuration gets the colour when OK
			// is pressed.
			background_color = PickColor(background_color);
			background_color_button.BackColor = background_color;
			// Gives the keyboard back to this dialog once the colour dialog is gone, so Enter and
			// Escape reach OK and Cancel.
			background_color_button.Focus();
		}

		private void wireframe_color_button_Click(object sender, System.EventArgs e)
		{
			wireframe_color = PickColor(wireframe_color);
			wireframe_color_button.BackColor = wireframe_color;
			// Gives the keyboard back to this dialog once the colour dialog is gone, so Enter and
			// Escape reach OK and Cancel.
			wireframe_color_button.Focus();
		}

		private void ok_button_Click(object sender, System.EventArgs e)
		{
			// Nothing is stored before OK, so Cancel leaves the settings as they were.
			configuration.SetValue("editing_speed", (int)editing_speed_box.Value);
			configuration.SetValue("background_color", background_color);
			configuration.SetValue("wireframe_color", wireframe_color);
			configuration.SetValue("level_of_detail", (int)level_of_detail_box.Value);
			// Adding 1 undoes the -1 of the constructor, so Coloured at index 1 is stored as 2.
			configuration.SetValue("solid_render_mode", solid_render_mode_box.SelectedIndex + 1);
			// Stored as a decimal, keeping its tenths, while the editing speed and level of detail
			// are cast to int.
			configuration.SetValue("information_time", information_time_box.Value);
			configuration.SetValue("falloff_factor", falloff_box.SelectedIndex + 1);
		}
	}
}
