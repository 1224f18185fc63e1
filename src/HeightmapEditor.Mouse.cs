using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;

namespace HeightmapEditor {
	/// <summary>
	/// Mouse handling: the right button turns the view, the left button applies the current
	/// terrain or object tool.
	/// </summary>
	public partial class HeightmapEditor : System.Windows.Forms.Form {

		private void mouse_down_handler(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				right_mb_down = true;
				right_mouse_x = e.X;
				right_mouse_y = e.Y;
			} else if (e.Button == MouseButtons.Left) {
				left_mb_down = true;
				// The first edit of each press pushes an undo point.
				set_undopoint = true;
				left_mouse_x = e.X;
				left_mouse_y = e.Y;
				if (current_mode == EditorMode.Terrain) {
					edit_terrain(e.X, e.Y);
				} else {
					edit_objects(e.X, e.Y, true);
				}
			}
		}

		private void mouse_move_handler(object sender, MouseEventArgs e) {
			if (right_mb_down) {
				viewport_horizontal += (e.X - right_mouse_x) * 0.25f;
				viewport_vertical -= (e.Y - right_mouse_y) * 0.25f;
				viewport_vertical = Math.Max(-89, Math.Min(89, viewport_vertical));
				right_mouse_x = e.X;
				right_mouse_y = e.Y;
			}
			if (left_mb_down && (e.X != left_mouse_x || e.Y != left_mouse_y)) {
				if (current_mode == EditorMode.Terrain) {
					edit_terrain(e.X, e.Y);
				} else {
					edit_objects(e.X, e.Y, false);
				}
				left_mouse_x = e.X;
				left_mouse_y = e.Y;
			}
		}

		private void mouse_up_handler(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				right_mb_down = false;
			} else if (e.Button == MouseButtons.Left) {
				left_mb_down = false;
			}
		}

		private void use_undopoint() {
			if (set_undopoint) {
				add_undopoint();
				set_undopoint = false;
			}
		}

		/// <summary>
		/// Applies the terrain tool with the brush at the cell under the cursor and shows the
		/// selector there; the Information tool only shows the cell.
		/// </summary>
		private void edit_terrain(int screen_x, int screen_y) {
			Point cell = new Point();
			if (!pick_closest_triangle(screen_x, screen_y, ref cell)) {
				return;
			}
			display_selector(cell.X, cell.Y, (int)information_time);
			if (current_terrain_tool == TerrainTool.Info) {
				return;
			}
			use_undopoint();

			// Shift reduces the step to a quarter, as for the whole map.
			int multiplier = editing_height_factor;
			if (shift_pressed) {
				multiplier = multiplier / 4;
			}
			ushort amount = (ushort)(increment_factor * multiplier);
			if (current_terrain_tool == TerrainTool.Increase) {
				map.increase(cell.X, cell.Y, radius_factor, amount, auto_smooth);
			} else if (current_terrain_tool == TerrainTool.Decrease) {
				map.decrease(cell.X, cell.Y, radius_factor, amount, auto_smooth);
			} else if (current_terrain_tool == TerrainTool.Smooth) {
				map.smooth(cell.X, cell.Y, radius_factor);
			} else if (current_terrain_tool == TerrainTool.Sharpen) {
				map.sharpen(cell.X, cell.Y, radius_factor, amount, auto_smooth);
			} else if (current_terrain_tool == TerrainTool.Flatten) {
				map.flatten(cell.X, cell.Y, radius_factor);
			} else if (current_terrain_tool == TerrainTool.Roughen) {
				map.roughen(cell.X, cell.Y, radius_factor, amount, auto_smooth);
			}

			// Segments share their edge samples, so a sample on a segment's first row also
			// belongs to the segment before it; one more cell covers the smoothing.
			int reach = radius_factor + 2;
			int last = map.NumTextureSegments - 1;
			for (int i = Math.Max(0, (cell.X - reach - 1) / 64); i <= Math.Min(last, (cell.X + reach) / 64); i++) {
				for (int j = Math.Max(0, (cell.Y - reach - 1) / 64); j <= Math.Min(last, (cell.Y + reach) / 64); j++) {
					terrain_vertex_buffer_updates[i, j] = true;
				}
			}
			if (CanRender()) {
				UpdateTerrainVertexBuffer(false);
			}
			MoveCamera(0, 0, 0);
		}

		/// <summary>
		/// Applies the object tool to the current object list: a press picks, adds or removes;
		/// dragging moves, turns or scales the picked object.
		/// </summary>
		private void edit_objects(int screen_x, int screen_y, bool pressed) {
			ObjectsFile objects = current_objects();
			if (current_object_tool == ObjectTool.Info) {
				if (pressed) {
					pick_objects_info(screen_x, screen_y, true, objects);
					selected_object_id = pick_closest_object(screen_x, screen_y, true, true, objects);
				}
			} else if (current_object_tool == ObjectTool.Add) {
				Point cell = new Point();
				if (pressed && pick_closest_triangle(screen_x, screen_y, ref cell)) {
					// The new object copies the object last selected in this list, or its last one.
					int template_id = selected_object_id >= 0 ? selected_object_id : objects.num_objects() - 1;
					if (template_id < 0 || objects[template_id] == null) {
						return;
					}
					use_undopoint();
					Hashtable obj = (Hashtable)objects[template_id].Clone();
					obj.Remove("vertex_buffer");
					obj["LineNumber"] = 0;
					obj["absolutePosition"] = new Vector3(map.WorldSize - (float)cell.X * map.WorldSize / map.Width, map[cell.X, cell.Y], (float)cell.Y * map.WorldSize / map.Height);
					objects.AddObject(obj);
					selected_object_id = objects.num_objects() - 1;
					CreateObjectVertexBuffers();
				}
			} else if (current_object_tool == ObjectTool.Remove) {
				if (pressed) {
					int id = pick_closest_object(screen_x, screen_y, true, false, objects);
					if (id >= 0) {
						use_undopoint();
						objects.RemoveObject(id);
						selected_object_id = -1;
						CreateObjectVertexBuffers();
					}
				}
			} else if (pressed) {
				selected_object_id = pick_closest_object(screen_x, screen_y, true, false, objects);
			} else if (selected_object_id >= 0 && selected_object_id < objects.num_objects()) {
				use_undopoint();
				int delta_x = screen_x - left_mouse_x;
				int delta_y = screen_y - left_mouse_y;
				if (current_object_tool == ObjectTool.Position) {
					// The object follows the cell under the cursor; Shift held moves it up and down.
					Point cell = new Point();
					Vector3 pos = (Vector3)objects[selected_object_id]["absolutePosition"];
					if (shift_pressed) {
						objects.ChangeObjectPosition(selected_object_id, 0, -delta_y, 0);
					} else if (pick_closest_triangle(screen_x, screen_y, ref cell)) {
						objects.ChangeObjectPosition(selected_object_id, map.WorldSize - (float)cell.X * map.WorldSize / map.Width - pos.X, 0, (float)cell.Y * map.WorldSize / map.Height - pos.Z);
					}
				} else if (current_object_tool == ObjectTool.Rotation) {
					objects.ChangeObjectRotation(selected_object_id, delta_x, 0, 0);
				} else if (current_object_tool == ObjectTool.Scale) {
					objects.ChangeObjectScale(selected_object_id, -delta_y * 0.01f, -delta_y * 0.01f, -delta_y * 0.01f);
				}
				update_object_vertex_buffer(selected_object_id);
			}
		}

		/// <summary>
		/// Rewrites the buffer that draws the changed object of the current list.
		/// </summary>
		private void update_object_vertex_buffer(int object_id) {
			if (rendering_device == null) {
				return;
			}
			if (current_object_mode == ObjectMode.Static) {
				if (map.static_objects[object_id].Contains("vertex_buffer")) {
					UpdateDetailStaticObjectsVertexBuffer(object_id);
				} else {
					UpdateDefaultStaticObjectsVertexBuffer();
				}
			} else if (current_object_mode == ObjectMode.Spawn) {
				UpdateSpawnObjectsVertexBuffer();
			} else if (current_object_mode == ObjectMode.Soldier) {
				UpdateSoldierObjectsVertexBuffer();
			} else {
				UpdateControlObjectsVertexBuffer();
			}
		}
	}
}
