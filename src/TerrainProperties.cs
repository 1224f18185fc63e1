/*
 * Shows five terrain values of a BF1942Map in number boxes and writes changed ones back on OK. The
 * constructor and the OK click share Clamp, which fits a map value into a box's range and decimal
 * places; OK writes a box back only when it differs from the clamped map value, so a box left
 * alone never rounds the map's value. Nothing is written before OK, so Cancel leaves the map
 * unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace HeightmapEditor
{
	/// <summary>
	/// Map Properties > Terrain.con: shows the map's terrain properties and writes them back to the
	/// map when OK is pressed; Cancel changes nothing.
	/// </summary>
	public class TerrainProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label world_size_label;
		private System.Windows.Forms.Label y_scale_label;
		private System.Windows.Forms.Label water_level_label;
		private System.Windows.Forms.Label texture_x_offset_label;
		private System.Windows.Forms.Label texture_y_offset_label;
		private System.Windows.Forms.NumericUpDown world_size_box;
		private System.Windows.Forms.NumericUpDown y_scale_box;
		private System.Windows.Forms.NumericUpDown water_level_box;
		private System.Windows.Forms.NumericUpDown texture_x_offset_box;
		private System.Windows.Forms.NumericUpDown texture_y_offset_box;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		private System.ComponentModel.Container components = null;
		private BF1942Map map;

		public TerrainProperties(BF1942Map map)
		{
			InitializeComponent();

			this.map = map;

			// Each value is brought into its box's range; a NumericUpDown throws on a value
			// outside it.
			world_size_box.Value       = Clamp(map.WorldSize, world_size_box);
			y_scale_box.Value          = Clamp(map.yScale, y_scale_box);
			water_level_box.Value      = Clamp(map.WaterLevel, water_level_box);
			texture_x_offset_box.Value = Clamp(map.TextureXOffset, texture_x_offset_box);
			texture_y_offset_box.Value = Clamp(map.TextureYOffset, texture_y_offset_box);
		}

		/// <summary>
		/// NaN is sent to Minimum first, since every comparison with NaN is false and casting it to
		/// decimal throws. Values in range are rounded to the box's DecimalPlaces: a world size of
		/// 1000.6 gives 1001, a water level of 12.3456 gives 12.35, and a height scale of 0.004 is
		/// raised to 0.01.
		/// </summary>
		private static decimal Clamp(double value, System.Windows.Forms.NumericUpDown box)
		{
			if (double.IsNaN(value) || value < (double)box.Minimum) {
				return box.Minimum;
			}
			if (value > (double)box.Maximum) {
				return box.Maximum;
			}
			return Math.Round((decimal)value, box.DecimalPlaces);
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
			this.world_size_label = new System.Windows.Forms.Label();
			this.y_scale_label = new System.Windows.Forms.Label();
			this.water_level_label = new System.Windows.Forms.Label();
			this.texture_x_offset_label = new System.Windows.Forms.Label();
			this.texture_y_offset_label = new System.Windows.Forms.Label();
			this.world_size_box = new System.Windows.Forms.NumericUpDown();
			this.y_scale_box = new System.Windows.Forms.NumericUpDown();
			this.water_level_box = new System.Windows.Forms.NumericUpDown();
			this.texture_x_offset_box = new System.Windows.Forms.NumericUpDown();
			this.texture_y_offset_box = new System.Windows.Forms.NumericUpDown();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.world_size_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.y_scale_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.water_level_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.texture_x_offset_box)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.texture_y_offset_box)).BeginInit();
			this.SuspendLayout();
			//
			// labels, one a row
			//
			this.world_size_label.Location = new System.Drawing.Point(8, 8);
			this.world_size_label.Name = "world_size_label";
			this.world_size_label.Size = new System.Drawing.Size(112, 20);
			this.world_size_label.TabIndex = 7;
			this.world_size_label.Text = "World Size:";
			this.world_size_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.y_scale_label.Location = new System.Drawing.Point(8, 36);
			this.y_scale_label.Name = "y_scale_label";
			this.y_scale_label.Size = new System.Drawing.Size(112, 20);
			this.y_scale_label.TabIndex = 8;
			this.y_scale_label.Text = "Height Scale:";
			this.y_scale_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.water_level_label.Location = new System.Drawing.Point(8, 64);
			this.water_level_label.Name = "water_level_label";
			this.water_level_label.Size = new System.Drawing.Size(112, 20);
			this.water_level_label.TabIndex = 9;
			this.water_level_label.Text = "Water Level:";
			this.water_level_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.texture_x_offset_label.Location = new System.Drawing.Point(8, 92);
			this.texture_x_offset_label.Name = "texture_x_offset_label";
			this.texture_x_offset_label.Size = new System.Drawing.Size(112, 20);
			this.texture_x_offset_label.TabIndex = 10;
			this.texture_x_offset_label.Text = "Texture X Offset:";
			this.texture_x_offset_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.texture_y_offset_label.Location = new System.Drawing.Point(8, 120);
			this.texture_y_offset_label.Name = "texture_y_offset_label";
			this.texture_y_offset_label.Size = new System.Drawing.Size(112, 20);
			this.texture_y_offset_label.TabIndex = 11;
			this.texture_y_offset_label.Text = "Texture Y Offset:";
			this.texture_y_offset_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// world_size_box
			//
			this.world_size_box.Increment = new decimal(64);
			this.world_size_box.Location = new System.Drawing.Point(120, 8);
			this.world_size_box.Maximum = new decimal(65536);
			this.world_size_box.Minimum = new decimal(64);
			this.world_size_box.Name = "world_size_box";
			this.world_size_box.Size = new System.Drawing.Size(104, 20);
			this.world_size_box.TabIndex = 0;
			this.world_size_box.Value = new decimal(1024);
			//
			// y_scale_box
			//
			this.y_scale_box.DecimalPlaces = 2;
			this.y_scale_box.Location = new System.Drawing.Point(120, 36);
			this.y_scale_box.Maximum = new decimal(100000);
			this.y_scale_box.Minimum = new decimal(1, 0, 0, false, 2);		// 0.01
			this.y_scale_box.Name = "y_scale_box";
			this.y_scale_box.Size = new System.Drawing.Size(104, 20);
			this.y_scale_box.TabIndex = 1;
			this.y_scale_box.Value = new decimal(256);
			//
			// water_level_box
			//
			this.water_level_box.DecimalPlaces = 2;
			this.water_level_box.Location = new System.Drawing.Point(120, 64);
			this.water_level_box.Maximum = new decimal(100000);
			this.water_level_box.Minimum = new decimal(0);
			this.water_level_box.Name = "water_level_box";
			this.water_level_box.Size = new System.Drawing.Size(104, 20);
			this.water_level_box.TabIndex = 2;
			//
			// texture_x_offset_box
			//
			this.texture_x_offset_box.Location = new System.Drawing.Point(120, 92);
			this.texture_x_offset_box.Maximum = new decimal(99);
			this.texture_x_offset_box.Minimum = new decimal(0);
			this.texture_x_offset_box.Name = "texture_x_offset_box";
			this.texture_x_offset_box.Size = new System.Drawing.Size(104, 20);
			this.texture_x_offset_box.TabIndex = 3;
			//
			// texture_y_offset_box
			//
			this.texture_y_offset_box.Location = new System.Drawing.Point(120, 120);
			this.texture_y_offset_box.Maximum = new decimal(99);
			this.texture_y_offset_box.Minimum = new decimal(0);
			this.texture_y_offset_box.Name = "texture_y_offset_box";
			this.texture_y_offset_box.Size = new System.Drawing.Size(104, 20);
			this.texture_y_offset_box.TabIndex = 4;
			//
			// ok_button
			//
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(88, 152);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(64, 24);
			this.ok_button.TabIndex = 5;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			//
			// cancel_button
			//
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(160, 152);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(64, 24);
			this.cancel_button.TabIndex = 6;
			this.cancel_button.Text = "Cancel";
			//
			// TerrainProperties
			//
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(232, 184);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																  this.cancel_button,
																  this.ok_button,
																  this.texture_y_offset_box,
																  this.texture_x_offset_box,
																  this.water_level_box,
																  this.y_scale_box,
																  this.world_size_box,
																  this.texture_y_offset_label,
																  this.texture_x_offset_label,
																  this.water_level_label,
																  this.y_scale_label,
																  this.world_size_label});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TerrainProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Terrain.con";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.texture_y_offset_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.texture_x_offset_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.water_level_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.y_scale_box)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.world_size_box)).EndInit();
			this.ResumeLayout(false);

		}

		private void ok_button_Click(object sender, System.EventArgs e)
		{
			// ok_button has DialogResult OK; nothing is written to the map before this, so Cancel
			// leaves it as it was. A box still showing the map's value leaves that value exact.
			if (world_size_box.Value != Clamp(map.WorldSize, world_size_box)) map.WorldSize = (int)world_size_box.Value;
			if (y_scale_box.Value != Clamp(map.yScale, y_scale_box)) map.yScale = (double)y_scale_box.Value;
			// With a water level of 12.3456 the box shows 12.35; left alone, both sides match and
			// the map keeps 12.3456, while typing 13 writes 13.
			if (water_level_box.Value != Clamp(map.WaterLevel, water_level_box)) map.WaterLevel = (float)water_level_box.Value;
			if (texture_x_offset_box.Value != Clamp(map.TextureXOffset, texture_x_offset_box)) map.TextureXOffset = (int)texture_x_offset_box.Value;
			if (texture_y_offset_box.Value != Clamp(map.TextureYOffset, texture_y_offset_box)) map.TextureYOffset = (int)texture_y_offset_box.Value;
		}
	}
}
