/*
 * Handles the main form's File, Edit, Options, Map and Help menus, its three toolbars and their
 * context menus. File commands go through open_heightmap, CreateHeightmap and save_heightmap, undo
 * and redo through swap_map, and whole-map edits through edit_all_terrain. Toolbar handlers only
 * set the current mode or tool, then refresh their toolbar with an update method. Most option
 * handlers flip a form flag and its menu item's check in one chained assignment, so the two stay
 * equal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace HeightmapEditor {
	/// <summary>
	/// Menu, toolbar and context menu handlers.
	/// </summary>
	public partial class HeightmapEditor : System.Windows.Forms.Form {

		/// <summary>
		/// Description and pattern pairs, used by both Open and Save As.
		/// </summary>
		private const string heightmap_filter = "Heightmaps (*.raw)|*.raw|All files (*.*)|*.*";

		/* File ***************************************************************************/
		private void file_menu_new_Click(object sender, EventArgs e) {
			MapSize size = new MapSize(map.Width);
			if (size.ShowDialog() == DialogResult.OK) {
				// The new map is square, with both sides taken from the dialog, and has no file
				// yet.
				CreateHeightmap(null, size.selected_size, size.selected_size, FileType.BF1942);
			}
		}

		/// <summary>
		/// Asks for a file and, for the kinds that need it, the map's size, then reads the map.
		/// </summary>
		private void open_heightmap(string filter, FileType type) {
			OpenFileDialog file_dialog = new OpenFileDialog();
			file_dialog.Filter = filter;
			if (file_dialog.ShowDialog() != DialogResult.OK) {
				return;
			}
			// No size is asked for a bitmap, because BF1942Map.ImportBitmap takes the size from
			// the bitmap itself. The current width and height are passed as they stand.
			if (type == FileType.Bitmap) {
				CreateHeightmap(file_dialog.FileName, map.Width, map.Height, type);
				return;
			}
			// Raw files carry no size, so a square size is asked for. The map's loaders throw
			// unless the file length matches it: width*height*2 bytes for a heightmap,
			// width*height for 8-bit raw.
			MapSize size = new MapSize(map.Width);
			if (size.ShowDialog() == DialogResult.OK) {
				CreateHeightmap(file_dialog.FileName, size.selected_size, size.selected_size, type);
			}
		}

		private void file_menu_open_Click(object sender, EventArgs e) {
			open_heightmap(heightmap_filter, FileType.BF1942);
		}

		private void save_heightmap(string filename) {
			// Any exception from the save becomes a message box, and the status bar changes only
			// on success. The heightmap is written before the .con files, so a failure later in
			// the save leaves the files already written in place.
			try {
				map.SaveBF1942Heightmap(filename);
				status_bar_status.Text = "Saved " + filename;
			} catch (Exception ex) {
				MessageBox.Show("The heightmap could not be saved:\n" + ex.Message, "Could not save Heightmap File");
			}
		}

		private void file_menu_save_Click(object sender, EventArgs e) {
			// Filename is null for a new or imported map, so Save falls back to Save As.
			if (map.Filename == null) {
				file_menu_saveas_Click(sender, e);
			} else {
				save_heightmap(map.Filename);
			}
		}

		private void file_menu_saveas_Click(object sender, EventArgs e) {
			SaveFileDialog file_dialog = new SaveFileDialog();
			file_dialog.Filter = heightmap_filter;
			if (file_dialog.ShowDialog() == DialogResult.OK) {
				save_heightmap(file_dialog.FileName);
			}
		}

		private void file_menu_import_8bitraw_Click(object sender, EventArgs e) {
			open_heightmap("8-Bit Raw Images (*.raw)|*.raw|All files (*.*)|*.*", FileType.Raw8Bit);
		}

		private void file_menu_import_bitmap_Click(object sender, EventArgs e) {
			open_heightmap("Bitmaps (*.bmp;*.png)|*.bmp;*.png|All files (*.*)|*.*", FileType.Bitmap);
		}

		private void file_menu_exit_Click(object sender, EventArgs e) {
			Close();
		}

		/* Edit ***************************************************************************/
		private void edit_menu_undo_Click(object sender, EventArgs e) {
			// Undo and redo share swap_map; only the order of the two managers differs.
			swap_map(undo_manager, redo_manager);
		}

		private void edit_menu_redo_Click(object sender, EventArgs e) {
			swap_map(redo_manager, undo_manager);
		}

		private void edit_menu_goto_Click(object sender, EventArgs e) {
			// The dialog works in map samples: the camera position is divided by scale_factor, and
			// the limits are the last column and row. With a scale_factor of 8, a camera X of 800
			// shows as sample 100.
			Goto goto_dialog = new Goto(this, scale_factor, (int)(position.X / scale_factor), (int)(position.Y / scale_factor), map.Width - 1, map.Height - 1);
			if (goto_dialog.ShowDialog() == DialogResult.OK) {
				// The chosen sample is multiplied back into camera units, so sample 100 gives a
				// camera X of 800 again.
				SetCamera(goto_dialog.selected_x * scale_factor, goto_dialog.selected_y * scale_factor);
				display_selector(goto_dialog.selected_x, goto_dialog.selected_y, (int)information_time);
			}
		}

		private void edit_menu_refresh_resources_Click(object sender, EventArgs e) {
			// Both are rebuilt from disk. The models are built with the map's world size and
			// dimensions, so the Terrain properties handler rebuilds them the same way after those
			// change.
			object_bbdata = new ObjectBoundingBox("objects.xml", "meshes/");
			object_models = new ObjectModels(@"meshes", scale_factor, zdelta_factor, map.WorldSize, map.Width, map.Height);
			update_display();
		}

		/* Options ************************************************************************/
		private void options_options_Click(object sender, EventArgs e) {
			// Settings are applied only when the dialog ends with OK.
			if (new ProgramOptions(configuration).ShowDialog() == DialogResult.OK) {
				update_options();
			}
		}

		private void options_menu_osd_position_Click(object sender, EventArgs e) {
			// The chained assignment gives the flag and the check mark the same new value.
			osd_display_position = options_menu_osd_position.Checked = !osd_display_position;
		}

		private void options_menu_osd_framerate_Click(object sender, EventArgs e) {
			osd_display_framerate = options_menu_osd_framerate.Checked = !osd_display_framerate;
		}

		private void options_menu_osd_tool_Click(object sender, EventArgs e) {
			osd_display_tool = options_menu_osd_tool.Checked = !osd_display_tool;
		}

		private void options_menu_osd_mode_Click(object sender, EventArgs e) {
			osd_display_mode = options_menu_osd_mode.Checked = !osd_display_mode;
		}

		private void options_menu_autosmooth_Click(object sender, EventArgs e) {
			auto_smooth = options_menu_autosmooth.Checked = !auto_smooth;
		}

		private void options_menu_rendering_water_Click(object sender, EventArgs e) {
			render_water = options_menu_rendering_water.Checked = !render_water;
		}

		/// <summary>
		/// Checks the game type's item and loads that game type's object lists.
		/// </summary>
		private void set_game_type(string type) {
			// check_game_type runs first, so the form's game type and check marks follow even when
			// the map has no file. In that case the GameType setter leaves the object lists as
			// they were. The selection is cleared and the object buffers rebuilt because the lists
			// may have been replaced.
			check_game_type(type);
			map.GameType = type;
			selected_object_id = -1;
			CreateObjectVertexBuffers();
		}

		/// <summary>
		/// The game type and its checked item follow the given one; the map's object lists stay.
		/// </summary>
		private void check_game_type(string type) {
			game_type = type;
			// The comparisons are exact and case-sensitive, so any other name leaves all three
			// items unchecked.
			options_menu_objects_gametype_conquest.Checked = type == "Conquest";
			options_menu_objects_gametype_ctf.Checked = type == "CTF";
			options_menu_objects_gametype_tdm.Checked = type == "TDM";
		}

		private void options_menu_objects_gametype_conquest_Click(object sender, EventArgs e) {
			set_game_type("Conquest");
		}

		private void options_menu_objects_gametype_ctf_Click(object sender, EventArgs e) {
			set_game_type("CTF");
		}

		private void options_menu_objects_gametype_tdm_Click(object sender, EventArgs e) {
			set_game_type("TDM");
		}

		private void options_menu_objects_static_Click(object sender, EventArgs e) {
			display_static = options_menu_objects_static.Checked = !display_static;
		}

		private void options_menu_objects_soldiers_Click(object sender, EventArgs e) {
			display_spawns = options_menu_objects_soldiers.Checked = !display_spawns;
		}

		private void options_menu_objects_controlpoints_Click(object sender, EventArgs e) {
			display_control = options_menu_objects_controlpoints.Checked = !display_control;
		}

		private void options_menu_objects_spawns_Click(object sender, EventArgs e) {
			display_objects = options_menu_objects_spawns.Checked = !display_objects;
		}

		/* Map Properties and Help ********************************************************/
		private void map_menu_terrain_Click(object sender, EventArgs e) {
			if (new TerrainProperties(map).ShowDialog() == DialogResult.OK) {
				// Terrain properties can change the world size, and the object models are built
				// from it, so they are rebuilt before the camera and display are refreshed.
				object_models = new ObjectModels(@"meshes", scale_factor, zdelta_factor, map.WorldSize, map.Width, map.Height);
				MoveCamera(0, 0, 0);
				update_display();
			}
		}

		private void help_menu_about_Click(object sender, EventArgs e) {
			// The version comes from the running assembly's metadata.
			MessageBox.Show(Text + "\nVersion " + typeof(HeightmapEditor).Assembly.GetName().Version, "About");
		}

		private void help_menu_adapterinfo_Click(object sender, EventArgs e) {
			// Only the first adapter is reported.
			AdapterInformation adapter = Manager.Adapters[0];
			DisplayMode mode = adapter.CurrentDisplayMode;
			MessageBox.Show("Description: " + adapter.Information.Description + "\nDriver: " + adapter.Information.DriverName + " " + adapter.Information.DriverVersion + "\nDisplay Mode: " + mode.Width + "x" + mode.Height + ", " + mode.RefreshRate + " Hz, " + mode.Format, "Adapter Information");
		}

		/* Toolbars ***********************************************************************/
		private void show_button_menu(ToolBar bar, ToolBarButtonClickEventArgs e, ContextMenu menu) {
			// The menu opens just below the clicked button, at its left edge, in the toolbar's
			// coordinates.
			menu.Show(bar, new Point(e.Button.Rectangle.Left, e.Button.Rectangle.Bottom));
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
			// File, undo and redo buttons reuse the menu handlers, so they behave exactly like the
			// menu items.
			if (e.Button == toolbar_new) {
				file_menu_new_Click(sender, e);
			} else if (e.Button == toolbar_open) {
				file_menu_open_Click(sender, e);
			} else if (e.Button == toolbar_save) {
				file_menu_save_Click(sender, e);
			} else if (e.Button == toolbar_undo) {
				edit_menu_undo_Click(sender, e);
			} else if (e.Button == toolbar_redo) {
				edit_menu_redo_Click(sender, e);
			} else if (e.Button == toolbar_terrain_mode) {
				current_mode = EditorMode.Terrain;
			} else if (e.Button == toolbar_object_mode) {
				current_mode = EditorMode.Objects;
			} else if (e.Button == toolbar_render_mode) {
				show_button_menu(toolbar, e, render_mode_context_menu);
			}
			// Runs after every button, including undo, redo and the render-mode menu.
			update_toolbar();
		}

		private void set_fill_mode(FillMode mode) {
			terrain_fill_mode = mode;
			// Only the item for the chosen fill mode is checked.
			mode_context_textured.Checked = mode == FillMode.Solid;
			mode_context_wireframe.Checked = mode == FillMode.WireFrame;
		}

		private void mode_context_textured_Click(object sender, EventArgs e) {
			set_fill_mode(FillMode.Solid);
		}

		private void mode_context_wireframe_Click(object sender, EventArgs e) {
			set_fill_mode(FillMode.WireFrame);
		}

		private void terrain_toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
			if (e.Button == terrain_toolbar_increase) {
				current_terrain_tool = TerrainTool.Increase;
			} else if (e.Button == terrain_toolbar_decrease) {
				current_terrain_tool = TerrainTool.Decrease;
			} else if (e.Button == terrain_toolbar_smooth) {
				current_terrain_tool = TerrainTool.Smooth;
			} else if (e.Button == terrain_toolbar_sharpen) {
				current_terrain_tool = TerrainTool.Sharpen;
			} else if (e.Button == terrain_toolbar_flatten) {
				current_terrain_tool = TerrainTool.Flatten;
			} else if (e.Button == terrain_toolbar_roughen) {
				current_terrain_tool = TerrainTool.Roughen;
			} else if (e.Button == terrain_toolbar_info) {
				current_terrain_tool = TerrainTool.Info;
			} else if (e.Button == terrain_toolbar_allterrain) {
				// The whole-map and size buttons only open their context menus; the current tool
				// stays.
				show_button_menu(terrain_toolbar, e, terrain_context_menu);
			} else if (e.Button == terrain_toolbar_size) {
				show_button_menu(terrain_toolbar, e, size_context_menu);
			}
			update_terrain_toolbar();
		}

		/// <summary>
		/// Sets the step and the brush radius from the chosen size; only its item is checked.
		/// </summary>
		private void set_brush_size(int size, MenuItem item) {
			// One number sets both the edit step, cast to ushort, and the brush radius. Size 10,
			// for example, gives a step of 10 and a radius of 10.
			increment_factor = (ushort)size;
			radius_factor = size;
			// Every other size item is unchecked, so exactly one item stays checked.
			foreach (MenuItem size_item in size_context_menu.MenuItems) {
				size_item.Checked = size_item == item;
			}
		}

		private void size_context_1_Click(object sender, EventArgs e) { set_brush_size(1, size_context_1); }
		private void size_context_2_Click(object sender, EventArgs e) { set_brush_size(2, size_context_2); }
		private void size_context_3_Click(object sender, EventArgs e) { set_brush_size(3, size_context_3); }
		private void size_context_4_Click(object sender, EventArgs e) { set_brush_size(4, size_context_4); }
		private void size_context_5_Click(object sender, EventArgs e) { set_brush_size(5, size_context_5); }
		private void size_context_6_Click(object sender, EventArgs e) { set_brush_size(6, size_context_6); }
		private void size_context_7_Click(object sender, EventArgs e) { set_brush_size(7, size_context_7); }
		private void size_context_8_Click(object sender, EventArgs e) { set_brush_size(8, size_context_8); }
		private void size_context_9_Click(object sender, EventArgs e) { set_brush_size(9, size_context_9); }
		private void size_context_10_Click(object sender, EventArgs e) { set_brush_size(10, size_context_10); }
		private void size_context_15_Click(object sender, EventArgs e) { set_brush_size(15, size_context_15); }
		private void size_context_20_Click(object sender, EventArgs e) { set_brush_size(20, size_context_20); }
		private void size_context_25_Click(object sender, EventArgs e) { set_brush_size(25, size_context_25); }
		private void size_context_50_Click(object sender, EventArgs e) { set_brush_size(50, size_context_50); }

		/// <summary>
		/// Each whole-map item hands its tool to edit_all_terrain, which applies it to the entire
		/// map.
		/// </summary>
		private void terrain_context_raise_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Increase); }
		private void terrain_context_lower_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Decrease); }
		private void terrain_context_smooth_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Smooth); }
		private void terrain_context_sharpen_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Sharpen); }
		private void terrain_context_flatten_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Flatten); }
		private void terrain_context_roughen_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Roughen); }
		private void terrain_context_fractal_Click(object sender, EventArgs e) { edit_all_terrain(TerrainTool.Fractal); }

		private void objects_toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
			if (e.Button == objects_toolbar_mode) {
				// The mode button opens the object-mode menu and leaves the current tool
				// unchanged.
				show_button_menu(objects_toolbar, e, object_mode_context);
			} else if (e.Button == objects_toolbar_info) {
				current_object_tool = ObjectTool.Info;
			} else if (e.Button == objects_toolbar_add) {
				current_object_tool = ObjectTool.Add;
			} else if (e.Button == objects_toolbar_remove) {
				current_object_tool = ObjectTool.Remove;
			} else if (e.Button == objects_toolbar_position) {
				current_object_tool = ObjectTool.Position;
			} else if (e.Button == objects_toolbar_rotation) {
				current_object_tool = ObjectTool.Rotation;
			} else if (e.Button == objects_toolbar_scale) {
				current_object_tool = ObjectTool.Scale;
			}
			update_objects_toolbar();
		}

		private void set_object_mode(ObjectMode mode) {
			current_object_mode = mode;
			// The selection is cleared because an id refers to the list of the previous mode.
			selected_object_id = -1;
			update_object_mode_context();
		}

		private void object_mode_context_static_Click(object sender, EventArgs e) { set_object_mode(ObjectMode.Static); }
		private void object_mode_context_spawn_Click(object sender, EventArgs e) { set_object_mode(ObjectMode.Spawn); }
		private void object_mode_context_soldier_Click(object sender, EventArgs e) { set_object_mode(ObjectMode.Soldier); }
		private void object_mode_context_control_Click(object sender, EventArgs e) { set_object_mode(ObjectMode.Control); }
	}
}
