using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;

namespace HeightmapEditor {
	/// <summary>
	/// Start-up, device and input set-up, window events and the toolbar state.
	/// </summary>
	public partial class HeightmapEditor : System.Windows.Forms.Form {

		public HeightmapEditor() {
			InitializeComponent();
			KeyDown += new KeyEventHandler(form_key_down);

			configuration = new ConfigurationManager("HeightmapEditor.rcm");
			undo_manager = new ArrayList();
			redo_manager = new ArrayList();

			// Start values match the initial check marks and pushed buttons of InitializeComponent.
			osd_display_position = true;
			osd_display_framerate = true;
			osd_display_tool = true;
			osd_display_mode = true;
			game_type = "Conquest";
			terrain_fill_mode = FillMode.Solid;
			increment_factor = 1;
			radius_factor = 1;
			selected_object_id = -1;
			update_options();

			Location = new Point((int)configuration.GetValue("window_x"), (int)configuration.GetValue("window_y"));
			Size = new Size((int)configuration.GetValue("window_width"), (int)configuration.GetValue("window_height"));

			CreateHeightmap(null, 1024, 1024, FileType.BF1942);
		}

		/// <summary>
		/// Creates the device for this window, the fonts, the textures that exist and, when a map
		/// exists, every vertex buffer. Sets error_message and returns false on failure.
		/// </summary>
		public bool InitializeGraphics() {
			try {
				present_parameters = new PresentParameters();
				present_parameters.Windowed = true;
				present_parameters.SwapEffect = SwapEffect.Discard;
				present_parameters.EnableAutoDepthStencil = true;
				present_parameters.AutoDepthStencilFormat = DepthFormat.D16;
				rendering_device = new Microsoft.DirectX.Direct3D.Device(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, present_parameters);

				large_font_manager = new D3DXFontManager(rendering_device, new System.Drawing.Font("Arial", 12, FontStyle.Bold));
				small_font_manager = new D3DXFontManager(rendering_device, new System.Drawing.Font("Arial", 9));

				string program_folder = AppDomain.CurrentDomain.BaseDirectory;
				detail_texture = load_texture(program_folder, "detail");
				default_texture = load_texture(program_folder, "default");
				water_texture = load_texture(program_folder, "water");

				if (map != null) {
					// Slot [a, j] holds tile txAAxJJ, offset by the map's texture offsets; Render
					// reads slot [NumTextureSegments-1-i, j] for segment (i, j).
					terrain_textures = new Texture[map.NumTextureSegments, map.NumTextureSegments];
					if (map.Filename != null) {
						for (int a = map.TextureXOffset; a < map.NumTextureSegments; a++) {
							for (int j = map.TextureYOffset; j < map.NumTextureSegments; j++) {
								terrain_textures[a, j] = load_texture(Path.GetDirectoryName(Path.GetFullPath(map.Filename)), "tx" + (a - map.TextureXOffset).ToString().PadLeft(2, '0') + "x" + (j - map.TextureYOffset).ToString().PadLeft(2, '0'));
							}
						}
					}

					CreateTerrainVertexBuffer();
					CreateSelectorVertexBuffer();
					water_vertex_buffer = new VertexBuffer(typeof(CustomVertex.PositionColoredTextured), 6, rendering_device, Usage.WriteOnly, CustomVertex.PositionColoredTextured.Format, Pool.Default);
					UpdateWaterVertexBuffer();
					CreateObjectVertexBuffers();
				}
				return true;
			} catch (Exception e) {
				error_message = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Loads the first file named name.* in the folder as a texture; null when there is none
		/// or it can't be read.
		/// </summary>
		private Texture load_texture(string folder, string name) {
			if (Directory.Exists(folder)) {
				foreach (string file in Directory.GetFiles(folder, name + ".*")) {
					try {
						return TextureLoader.FromFile(rendering_device, file);
					} catch {
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the object buffers sized for the current object counts and fills them.
		/// </summary>
		private void CreateObjectVertexBuffers() {
			if (rendering_device == null) {
				return;
			}
			// The buffers of the last build are released before they are replaced.
			for (int i = 0; object_vertex_buffers != null && i < num_detailed; i++) {
				object_vertex_buffers[i].Dispose();
				object_index_buffers[i].Dispose();
			}
			foreach (VertexBuffer old in new VertexBuffer[] { object_static_vertex_buffer, object_control_vertex_buffer, object_soldier_vertex_buffer, object_spawn_vertex_buffer }) {
				if (old != null) {
					old.Dispose();
				}
			}
			int num_static = map.num_static_objects();
			object_static_vertex_buffer = new VertexBuffer(typeof(CustomVertex.PositionColored), Math.Max(1, num_static * 6), rendering_device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
			object_vertex_buffers = new VertexBuffer[num_static];
			object_index_buffers = new IndexBuffer[num_static];
			object_vb_tri_count = new short[num_static];
			object_vb_v_count = new short[num_static];
			UpdateStaticObjectsVertexBuffer();

			object_control_vertex_buffer = new VertexBuffer(typeof(CustomVertex.PositionColored), Math.Max(1, map.num_control_objects() * 6), rendering_device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
			UpdateControlObjectsVertexBuffer();
			object_soldier_vertex_buffer = new VertexBuffer(typeof(CustomVertex.PositionColored), Math.Max(1, map.num_soldier_objects() * 6), rendering_device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
			UpdateSoldierObjectsVertexBuffer();
			object_spawn_vertex_buffer = new VertexBuffer(typeof(CustomVertex.PositionColored), Math.Max(1, map.num_spawn_objects() * 6), rendering_device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
			UpdateSpawnObjectsVertexBuffer();
		}

		/// <summary>
		/// Two triangles over the map at the water level; the texture scrolls a little each call.
		/// </summary>
		private void UpdateWaterVertexBuffer() {
			CustomVertex.PositionColoredTextured[] data = (CustomVertex.PositionColoredTextured[])water_vertex_buffer.Lock(0, 0);
			// The water level is in world units; a height unit is yScale/256 world units.
			float z = (float)(map.WaterLevel / (map.yScale / 256d)) * zdelta_factor;
			float right = (map.Width - 1) * scale_factor;
			float top = (map.Height - 1) * scale_factor;
			float repeats = map.NumTextureSegments * 4;
			water_texture_position = (water_texture_position + 0.0005f) % 1;

			float[,] corners = { { 0, 0 }, { 1, 0 }, { 0, 1 }, { 0, 1 }, { 1, 0 }, { 1, 1 } };
			for (int i = 0; i < 6; i++) {
				data[i].SetPosition(new Vector3(corners[i, 0] * right, corners[i, 1] * top, z));
				data[i].Color = Color.White.ToArgb();
				data[i].Tu = corners[i, 0] * repeats;
				data[i].Tv = corners[i, 1] * repeats + water_texture_position;
			}
			water_vertex_buffer.Unlock();
		}

		/// <summary>
		/// Creates the DirectInput keyboard and the timer that polls it.
		/// </summary>
		public bool InitializeInput() {
			try {
				keyboard_device = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Keyboard);
				keyboard_device.SetCooperativeLevel(this, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);
				keyboard_device.Acquire();

				keyboard_timer = new System.Windows.Forms.Timer();
				keyboard_timer.Interval = 20;
				keyboard_timer.Tick += new EventHandler(keyboard_timer_tick);
				keyboard_timer.Start();
				return true;
			} catch (Exception e) {
				error_message = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Arrows move the camera in the map plane along the view direction, Page Up and Page Down
		/// raise and lower it; the modifier keys set their flags.
		/// </summary>
		private void keyboard_timer_tick(object sender, EventArgs e) {
			KeyboardState state = keyboard_device.GetCurrentKeyboardState();
			shift_pressed = state[Key.LeftShift] || state[Key.RightShift];
			control_pressed = state[Key.LeftControl] || state[Key.RightControl];
			alt_pressed = state[Key.LeftAlt] || state[Key.RightAlt];

			float step = editing_speed * scale_factor / 5;
			float forward_x = VectorXLength(viewport_horizontal) * step;
			float forward_y = VectorYLength(viewport_horizontal) * step;
			if (state[Key.UpArrow]) {
				MoveCamera(forward_x, forward_y, 0);
			}
			if (state[Key.DownArrow]) {
				MoveCamera(-forward_x, -forward_y, 0);
			}
			// Right of the view direction is the forward vector turned by 90 degrees.
			if (state[Key.RightArrow]) {
				MoveCamera(-forward_y, forward_x, 0);
			}
			if (state[Key.LeftArrow]) {
				MoveCamera(forward_y, -forward_x, 0);
			}
			if (state[Key.PageUp]) {
				MoveCamera(0, 0, editing_speed * 8 * zdelta_factor);
			}
			if (state[Key.PageDown]) {
				MoveCamera(0, 0, -editing_speed * 8 * zdelta_factor);
			}
		}

		/// <summary>
		/// Mono's DoEvents, which Main's loop runs, skips the menu shortcuts (Ctrl+Z, Ctrl+Y, Ctrl+G,
		/// F5...): the key is handed on to them here. Where the shortcut was handled first, the key
		/// never gets here.
		/// </summary>
		private void form_key_down(object sender, KeyEventArgs e) {
			Message message = Message.Create(Handle, 0x100, (IntPtr)e.KeyCode, IntPtr.Zero);
			e.Handled = ProcessCmdKey(ref message, e.KeyData);
		}

		private void form_resize(object sender, EventArgs e) {
			if (configuration != null && WindowState == FormWindowState.Normal) {
				configuration.SetValue("window_width", Width);
				configuration.SetValue("window_height", Height);
				update_display();
			}
		}

		private void form_moved(object sender, EventArgs e) {
			if (configuration != null && WindowState == FormWindowState.Normal) {
				configuration.SetValue("window_x", Location.X);
				configuration.SetValue("window_y", Location.Y);
			}
		}

		private void form_activated(object sender, EventArgs e) {
			if (keyboard_device != null) {
				keyboard_device.Acquire();
			}
		}

		private void form_closing(object sender, System.ComponentModel.CancelEventArgs e) {
			configuration.Save();
		}

		/// <summary>
		/// Pushes the mode button of the current mode and shows its side toolbar.
		/// </summary>
		private void update_toolbar() {
			toolbar_terrain_mode.Pushed = current_mode == EditorMode.Terrain;
			toolbar_object_mode.Pushed = current_mode == EditorMode.Objects;
			terrain_toolbar.Visible = current_mode == EditorMode.Terrain;
			objects_toolbar.Visible = current_mode == EditorMode.Objects;
		}

		private void update_terrain_toolbar() {
			terrain_toolbar_increase.Pushed = current_terrain_tool == TerrainTool.Increase;
			terrain_toolbar_decrease.Pushed = current_terrain_tool == TerrainTool.Decrease;
			terrain_toolbar_smooth.Pushed = current_terrain_tool == TerrainTool.Smooth;
			terrain_toolbar_sharpen.Pushed = current_terrain_tool == TerrainTool.Sharpen;
			terrain_toolbar_flatten.Pushed = current_terrain_tool == TerrainTool.Flatten;
			terrain_toolbar_roughen.Pushed = current_terrain_tool == TerrainTool.Roughen;
			terrain_toolbar_info.Pushed = current_terrain_tool == TerrainTool.Info;
		}

		private void update_objects_toolbar() {
			objects_toolbar_info.Pushed = current_object_tool == ObjectTool.Info;
			objects_toolbar_add.Pushed = current_object_tool == ObjectTool.Add;
			objects_toolbar_remove.Pushed = current_object_tool == ObjectTool.Remove;
			objects_toolbar_position.Pushed = current_object_tool == ObjectTool.Position;
			objects_toolbar_rotation.Pushed = current_object_tool == ObjectTool.Rotation;
			objects_toolbar_scale.Pushed = current_object_tool == ObjectTool.Scale;
		}

		private void update_object_mode_context() {
			object_mode_context_static.Checked = current_object_mode == ObjectMode.Static;
			object_mode_context_spawn.Checked = current_object_mode == ObjectMode.Spawn;
			object_mode_context_soldier.Checked = current_object_mode == ObjectMode.Soldier;
			object_mode_context_control.Checked = current_object_mode == ObjectMode.Control;
		}

		/// <summary>
		/// Pushes a copy of the map as an undo point; a new edit clears the redo list.
		/// </summary>
		private void add_undopoint() {
			undo_manager.Add(map.Clone());
			redo_remove_all();
			update_undo_redo();
		}

		/// <summary>
		/// Undo and redo are enabled exactly when their list is not empty.
		/// </summary>
		private void update_undo_redo() {
			edit_menu_undo.Enabled = undo_manager.Count > 0;
			toolbar_undo.Enabled = undo_manager.Count > 0;
			edit_menu_redo.Enabled = redo_manager.Count > 0;
			toolbar_redo.Enabled = redo_manager.Count > 0;
		}

		private void undo_remove_all() {
			undo_manager.Clear();
			update_undo_redo();
		}

		private void redo_remove_all() {
			redo_manager.Clear();
			update_undo_redo();
		}

		/// <summary>
		/// The list's last map becomes the current one, and the current one goes on the other list.
		/// </summary>
		private void swap_map(ArrayList from, ArrayList to) {
			if (from.Count > 0) {
				to.Add(map);
				map = (BF1942Map)from[from.Count - 1];
				from.RemoveAt(from.Count - 1);
				check_game_type(map.GameType);
				update_undo_redo();
				MoveCamera(0, 0, 0);
				update_display();
			}
		}

		/// <summary>
		/// The object list that the object tools work on.
		/// </summary>
		private ObjectsFile current_objects() {
			if (current_object_mode == ObjectMode.Spawn) {
				return map.spawn_objects;
			} else if (current_object_mode == ObjectMode.Soldier) {
				return map.soldier_objects;
			} else if (current_object_mode == ObjectMode.Control) {
				return map.control_objects;
			}
			return map.static_objects;
		}
	}
}
