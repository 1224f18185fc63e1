/*
 * Drives the real editor window through reflection: each test gets a fresh temp folder as the
 * current directory and a newly started editor. Tests call its private menu, toolbar and mouse
 * handlers directly and read its private fields to check the outcome. Points in the editor's space
 * are turned into back-buffer pixels with the device's view and projection, so clicks land where
 * picking finds a given cell or object. Modal dialogs are answered by a timer that finds the open
 * form while the handler blocks. Tests run one at a time because the current directory is shared
 * by the whole process.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX;
using Xunit;
using Editor = HeightmapEditor.HeightmapEditor;
using D3DDevice = Microsoft.DirectX.Direct3D.Device;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HeightmapEditor.Tests {
	/// <summary>
	/// The editor window, created and initialised as Main does, in a folder of its own.
	/// </summary>
	public class FormTests : IDisposable {
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		readonly string folder = Path.Combine(Path.GetTempPath(), "hme_" + Guid.NewGuid().ToString("N"));
		readonly string old_directory = Environment.CurrentDirectory;
		Editor form;

		/// <summary>
		/// The folder becomes the current directory before the editor starts, so relative files
		/// such as objects.xml and meshes land in this test's folder.
		/// </summary>
		public FormTests() {
			Directory.CreateDirectory(folder);
			Environment.CurrentDirectory = folder;
			form = start();
		}

		/// <summary>
		/// The current directory is restored before the delete, so the folder is no longer in use
		/// when it is removed.
		/// </summary>
		public void Dispose() {
			stop(form);
			Environment.CurrentDirectory = old_directory;
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Follows Main's order: graphics before the window is shown, input after. A failed step
		/// fails the test with the editor's ErrorMessage.
		/// </summary>
		static Editor start() {
			Editor editor = new Editor();
			Assert.True(editor.InitializeGraphics(), editor.ErrorMessage);
			editor.Show();
			Assert.True(editor.InitializeInput(), editor.ErrorMessage);
			return editor;
		}

		/// <summary>
		/// Stopping the keyboard timer first keeps its ticks from reaching the form once it is
		/// disposed.
		/// </summary>
		static void stop(Editor editor) {
			((System.Windows.Forms.Timer)get(editor, "keyboard_timer")).Stop();
			editor.Dispose();
		}

		static object get(object o, string name) {
			return o.GetType().GetField(name, All).GetValue(o);
		}

		static void set(object o, string name, object value) {
			o.GetType().GetField(name, All).SetValue(o, value);
		}

		/// <summary>
		/// Overloads are told apart only by argument count, and the first match wins. The
		/// TargetInvocationException is unwrapped so the test reports the handler's own exception
		/// or failed assertion.
		/// </summary>
		static object call(object o, string name, params object[] args) {
			MethodInfo method = o.GetType().GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length);
			try {
				return method.Invoke(o, args);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		void click(string handler) {
			call(form, handler, form, EventArgs.Empty);
		}

		void press(string toolbar, string button) {
			call(form, toolbar + "_ButtonClick", form, new ToolBarButtonClickEventArgs((ToolBarButton)get(form, button)));
		}

		void mouse(string handler, MouseButtons button, Point p) {
			call(form, handler, form, new MouseEventArgs(button, 1, p.X, p.Y, 0));
		}

		void left_click(Point p) {
			// As in Main's loop, a frame is drawn (and the camera set up) before input is handled.
			call(form, "Render");
			mouse("mouse_down_handler", MouseButtons.Left, p);
			mouse("mouse_up_handler", MouseButtons.Left, p);
		}

		/// <summary>
		/// Unlike left_click this draws no frame; callers pass points from screen_of, which has
		/// just drawn one.
		/// </summary>
		void drag(Point from, Point to) {
			mouse("mouse_down_handler", MouseButtons.Left, from);
			mouse("mouse_move_handler", MouseButtons.Left, to);
			mouse("mouse_up_handler", MouseButtons.Left, to);
		}

		/// <summary>
		/// Runs open, which shows a modal dialog, and hands the dialog to act once it is shown.
		/// </summary>
		void with_dialog(Action<Form> act, Action open) {
			// A Windows Forms timer ticks on this thread through the modal dialog's message loop,
			// so the callback runs while open is still blocked. It polls every 50 ms for a visible
			// form other than the editor and stops before acting, so act runs once. The Stop after
			// open covers a handler that showed no dialog.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate {
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
				if (dialog != null) {
					timer.Stop();
					act(dialog);
				}
			};
			timer.Start();
			open();
			timer.Stop();
		}

		static void ok(Form dialog, string box, decimal value) {
			((NumericUpDown)get(dialog, box)).Value = value;
			((Button)get(dialog, "ok_button")).PerformClick();
		}

		/// <summary>
		/// Read afresh on each use, so tests see whatever map the editor holds after New or an
		/// import.
		/// </summary>
		BF1942Map map {
			get { return (BF1942Map)get(form, "map"); }
		}

		Vector3 camera {
			get { return (Vector3)get(form, "position"); }
		}

		/// <summary>
		/// The back-buffer pixel that a point of the editor's space is drawn at.
		/// </summary>
		Point screen_of(float x, float y, float z) {
			call(form, "Render");
			D3DDevice device = (D3DDevice)get(form, "rendering_device");
			Vector3 v = new Vector3(x, y, z);
			// Point times view times projection, divided by w, gives normalised device
			// coordinates. x from -1 to 1 spans the back buffer left to right and y from 1 to -1
			// top to bottom, so (0, 0) lands at (width/2, height/2).
			v.TransformCoordinate(device.Transform.View * device.Transform.Projection);
			return new Point((int)Math.Round((v.X + 1) / 2 * device.PresentationParameters.BackBufferWidth),
				(int)Math.Round((1 - v.Y) / 2 * device.PresentationParameters.BackBufferHeight));
		}

		/// <summary>
		/// The pixel of cell (x, y) on the surface that picking tests: its centre lies between the
		/// four neighbours' heights.
		/// </summary>
		Point screen_of_cell(int x, int y) {
			// Cell index times 8 gives its place in the editor's space, and the four neighbours'
			// sum halved is twice their average, the scale screen_of_object uses: on the flat test
			// map (20, 20) becomes (160, 160, 2000).
			return screen_of(x * 8, y * 8, (map[x - 1, y] + map[x + 1, y] + map[x, y - 1] + map[x, y + 1]) / 2f);
		}

		/// <summary>
		/// A 128x128 map folder: heights of 1000, two static objects, and Conquest and CTF soldier
		/// spawns; opened in the editor.
		/// </summary>
		string open_test_map() {
			string map_folder = Path.Combine(folder, "map");
			Directory.CreateDirectory(Path.Combine(map_folder, "Conquest"));
			Directory.CreateDirectory(Path.Combine(map_folder, "CTF"));
			// Each height is two bytes, low byte first, row after row.
			byte[] heights = new byte[128 * 128 * 2];
			for (int i = 0; i < heights.Length; i += 2) {
				heights[i + 1] = 1000 >> 8;
				heights[i] = 1000 & 0xff;
			}
			string file = Path.Combine(map_folder, "Heightmap.raw");
			File.WriteAllBytes(file, heights);
			// Cells (20, 20) and (30, 12): x = 128 - X, y = Z with world size 128.
			File.WriteAllText(Path.Combine(map_folder, "StaticObjects.con"),
				"Object.create tree\nObject.absolutePosition 108/1000/20\n\nObject.create rock\nObject.absolutePosition 98/1000/12\n");
			File.WriteAllText(Path.Combine(map_folder, "Conquest", "SoldierSpawns.con"), "Object.create conquest_spawn\nObject.absolutePosition 100/1000/20\n");
			File.WriteAllText(Path.Combine(map_folder, "CTF", "SoldierSpawns.con"), "Object.create ctf_spawn\nObject.absolutePosition 100/1000/20\nObject.create ctf_spawn2\n");
			call(form, "CreateHeightmap", file, 128, 128, FileType.BF1942);
			// 100 height units above the ground, so the cells near the camera are seen from above.
			call(form, "SetCamera", 0f, 0f, 2200f);
			return file;
		}

		/// <summary>
		/// A new editor holds a flat 1024-wide map in terrain mode, and one Render counts a frame.
		/// </summary>
		[Fact]
		public void StartsWithAFlatMapAndDrawsTheDisplay() {
			Assert.Equal(1024, map.Width);
			Assert.Equal(EditorMode.Terrain, (EditorMode)get(form, "current_mode"));
			Assert.True(((ToolBar)get(form, "terrain_toolbar")).Visible);
			call(form, "Render");
			Assert.True((int)get(form, "frames_this_second") + (int)get(form, "frames_last_second") > 0);
		}

		/// <summary>
		/// Each axis is clamped on its own: x stops at 0, y at the last cell (1023 * 8), and z at 2
		/// over the flat map.
		/// </summary>
		[Fact]
		public void CameraStaysInsideTheMapAndAboveTheGround() {
			call(form, "MoveCamera", -10000f, 100000f, -100000f);
			Assert.Equal(0, camera.X);
			Assert.Equal(1023 * 8, camera.Y);
			Assert.Equal(2, camera.Z);
		}

		/// <summary>
		/// A 40-pixel drag right raises the horizontal view angle by 10, a quarter per pixel.
		/// </summary>
		[Fact]
		public void RightDragTurnsTheView() {
			float horizontal = (float)get(form, "viewport_horizontal");
			mouse("mouse_down_handler", MouseButtons.Right, new Point(100, 100));
			mouse("mouse_move_handler", MouseButtons.Right, new Point(140, 100));
			mouse("mouse_up_handler", MouseButtons.Right, new Point(140, 100));
			Assert.Equal(horizontal + 10, (float)get(form, "viewport_horizontal"));
		}

		/// <summary>
		/// Exit stores location and size, and the next editor started in this current directory
		/// must open with them.
		/// </summary>
		[Fact]
		public void ExitSavesTheWindowBoundsForTheNextStart() {
			form.Location = new Point(123, 77);
			form.Size = new Size(640, 480);
			click("file_menu_exit_Click");
			Assert.True(form.IsDisposed || !form.Visible);
			Editor next = start();
			try {
				Assert.Equal(new Point(123, 77), next.Location);
				Assert.Equal(new Size(640, 480), next.Size);
			} finally {
				stop(next);
			}
		}

		/// <summary>
		/// New with side 256 replaces the 1024 map, so the edit at (5, 5) is gone and every cell is
		/// 0.
		/// </summary>
		[Fact]
		public void NewMakesAFlatMapOfTheChosenSide() {
			map[5, 5] = 900;
			with_dialog(d => ok(d, "size_box", 256), () => click("file_menu_new_Click"));
			Assert.Equal(256, map.Width);
			Assert.Equal(256, map.Height);
			Assert.Equal(0, map[5, 5]);
		}

		/// <summary>
		/// Cell (3, 2) is sample 2 * 128 + 3 = 259 in row order, two bytes each, so it starts at
		/// byte 518.
		/// </summary>
		[Fact]
		public void SaveWritesTheOpenedFile() {
			string file = open_test_map();
			Assert.Equal(1000, map[3, 2]);
			map[3, 2] = 4660;
			click("file_menu_save_Click");
			byte[] saved = File.ReadAllBytes(file);
			Assert.Equal(4660, BitConverter.ToUInt16(saved, (2 * 128 + 3) * 2));
		}

		/// <summary>
		/// Index 64 + 2 is row 1, column 2 of the 64-wide 8-bit image, and 255 is stretched to 255
		/// * 257 = 65535. The PNG keeps its own side of 128, not the 64 passed in, and grey 100
		/// becomes 100 * 257.
		/// </summary>
		[Fact]
		public void ImportsBuildTheMapFromTheImage() {
			string raw = Path.Combine(folder, "image.raw");
			byte[] pixels = new byte[64 * 64];
			pixels[64 + 2] = 255;
			File.WriteAllBytes(raw, pixels);
			call(form, "CreateHeightmap", raw, 64, 64, FileType.Raw8Bit);
			Assert.Equal(65535, map[2, 1]);

			string bitmap_file = Path.Combine(folder, "image.png");
			using (Bitmap bitmap = new Bitmap(128, 128)) {
				bitmap.SetPixel(4, 3, Color.FromArgb(100, 100, 100));
				bitmap.Save(bitmap_file, System.Drawing.Imaging.ImageFormat.Png);
			}
			call(form, "CreateHeightmap", bitmap_file, 64, 64, FileType.Bitmap);
			Assert.Equal(128, map.Width);
			Assert.Equal(100 * 257, map[4, 3]);
		}

		/// <summary>
		/// Two clicks raise two cells. One undo from the menu and one from Ctrl+Z undo both edits,
		/// after which undo is disabled on the menu and the toolbar. Two redos restore both, and a
		/// new edit after an undo leaves redo disabled.
		/// </summary>
		[Fact]
		public void UndoAndRedoStepThroughTheEdits() {
			open_test_map();
			Point first = screen_of_cell(20, 20), second = screen_of_cell(30, 10);
			left_click(first);
			ushort raised = map[20, 20];
			left_click(second);
			Assert.True(raised > 1000 && map[30, 10] > 1000);
			MenuItem undo = (MenuItem)get(form, "edit_menu_undo"), redo = (MenuItem)get(form, "edit_menu_redo");
			Assert.True(undo.Enabled && !redo.Enabled);

			click("edit_menu_undo_Click");
			call(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Z));
			Assert.Equal(1000, map[20, 20]);
			Assert.False(undo.Enabled || ((ToolBarButton)get(form, "toolbar_undo")).Enabled);
			click("edit_menu_redo_Click");
			click("edit_menu_redo_Click");
			Assert.Equal(raised, map[20, 20]);
			Assert.NotEqual(1000, map[30, 10]);
			Assert.False(redo.Enabled);

			click("edit_menu_undo_Click");
			left_click(first);
			Assert.False(redo.Enabled);
		}

		/// <summary>
		/// x = 100 fits the 1024 map and is kept, while y = 5000 is brought to the last cell, 1023.
		/// The camera moves to the cell times 8, and the selector follows.
		/// </summary>
		[Fact]
		public void GoToMovesTheCameraToTheCellBroughtIntoRange() {
			with_dialog(d => {
				((TextBox)get(d, "x_box")).Text = "100";
				((TextBox)get(d, "y_box")).Text = "5000";
				((Button)get(d, "go_button")).PerformClick();
			}, () => click("edit_menu_goto_Click"));
			Assert.Equal(100 * 8, camera.X);
			Assert.Equal(1023 * 8, camera.Y);
			Assert.Equal(1023, (int)get(form, "selector_y"));
		}

		/// <summary>
		/// A version-10 header under meshes in the current directory lets refresh learn hut and
		/// write it into objects.xml there.
		/// </summary>
		[Fact]
		public void RefreshResourcesReadsANewMesh() {
			Directory.CreateDirectory("meshes");
			using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine("meshes", "hut.sm")))) {
				writer.Write(10u);
				writer.Write(0);
				foreach (float f in new float[] { -1, 0, -2, 1, 3, 2 }) {
					writer.Write(f);
				}
			}
			click("edit_menu_refresh_resources_Click");
			Assert.True(((ObjectBoundingBox)get(form, "object_bbdata")).Contains("hut"));
			Assert.Contains("hut", File.ReadAllText("objects.xml"));
		}

		/// <summary>
		/// A size-3 brush on (20, 20) with three higher cells at 1080: the 5x5 block from 18 to 22
		/// holds 22 cells of 1000 and 3 of 1080. Their sum of 25240 must stay the same under info
		/// and change under roughen. Increase and smooth raise the centre, decrease and sharpen
		/// lower it, and flatten lowers (21, 20) while the centre stays 1000.
		/// </summary>
		[Theory]
		[InlineData("terrain_toolbar_increase", 1)]
		[InlineData("terrain_toolbar_decrease", -1)]
		[InlineData("terrain_toolbar_smooth", 1)]
		[InlineData("terrain_toolbar_sharpen", -1)]
		[InlineData("terrain_toolbar_flatten", 0)]
		[InlineData("terrain_toolbar_roughen", 0)]
		[InlineData("terrain_toolbar_info", 0)]
		public void TerrainToolsChangeTheHeightsAsNamed(string button, int direction) {
			open_test_map();
			// The far neighbours are higher, so the picked cell lies below their average.
			map[21, 20] = map[20, 21] = map[21, 21] = 1080;
			press("terrain_toolbar", button);
			Assert.True(((ToolBarButton)get(form, button)).Pushed);
			Assert.False(((ToolBarButton)get(form, button == "terrain_toolbar_info" ? "terrain_toolbar_increase" : "terrain_toolbar_info")).Pushed);
			click("size_context_3_Click");
			left_click(screen_of_cell(20, 20));
			Assert.Equal(new Point(20, 20), new Point((int)get(form, "selector_x"), (int)get(form, "selector_y")));
			int area = 0;
			for (int x = 18; x <= 22; x++) {
				for (int y = 18; y <= 22; y++) {
					area += map[x, y];
				}
			}
			if (button == "terrain_toolbar_flatten") {
				Assert.True(map[21, 20] < 1080 && map[20, 20] == 1000);
			} else if (button == "terrain_toolbar_roughen") {
				Assert.NotEqual(22 * 1000 + 3 * 1080, area);
			} else if (button == "terrain_toolbar_info") {
				Assert.Equal(22 * 1000 + 3 * 1080, area);
			} else {
				Assert.Equal(direction, Math.Sign(map[20, 20] - 1000));
			}
		}

		/// <summary>
		/// Size 5 sets the step to 5 and checks only that item. One click raises the centre by 5 *
		/// 128 to 1640, and the brush reaches four cells away, (20, 24), but not five.
		/// </summary>
		[Fact]
		public void SizeSetsTheStepAndTheBrush() {
			open_test_map();
			click("size_context_5_Click");
			Assert.Equal((ushort)5, get(form, "increment_factor"));
			Menu sizes = (ContextMenu)get(form, "size_context_menu");
			Assert.Equal(new[] { "Size 5" }, sizes.MenuItems.Cast<MenuItem>().Where(m => m.Checked).Select(m => m.Text));
			left_click(screen_of_cell(20, 20));
			Assert.Equal(1000 + 5 * 128, map[20, 20]);
			Assert.True(map[20, 24] > 1000);
			Assert.Equal(1000, map[20, 25]);
		}

		/// <summary>
		/// Raise lifts every cell by 128 to 1128. With yScale 128 and one corner at 2128, OK on the
		/// default levels all cells to 1128 again, and 300 gives 600. A cancelled fractal changes
		/// nothing and adds no undo entry, so three remain.
		/// </summary>
		[Fact]
		public void ModifyAllTerrainEditsTheWholeMapAndCancelKeepsIt() {
			open_test_map();
			click("terrain_context_raise_Click");
			Assert.Equal(1128, map[0, 0]);
			Assert.Equal(1128, map[127, 127]);
			Assert.True(((MenuItem)get(form, "edit_menu_undo")).Enabled);

			// The offered default is the average in world units, so OK levels the map to it.
			map.yScale = 128;
			map[0, 0] = 2128;
			with_dialog(d => ((Button)get(d, "ok_button")).PerformClick(), () => click("terrain_context_flatten_Click"));
			Assert.Equal(1128, map[0, 0]);
			Assert.Equal(1128, map[64, 64]);
			with_dialog(d => ok(d, "height_box", 300), () => click("terrain_context_flatten_Click"));
			Assert.Equal(600, map[64, 64]);
			with_dialog(d => ((Button)get(d, "cancel_button")).PerformClick(), () => click("terrain_context_fractal_Click"));
			Assert.Equal(600, map[64, 64]);
			Assert.Equal(3, ((ArrayList)get(form, "undo_manager")).Count);
			with_dialog(d => ok(d, "height_box", 1), () => click("terrain_context_fractal_Click"));
			Assert.NotEqual(map[0, 0], map[64, 64]);
		}

		/// <summary>
		/// Each handler flips its flag and its check mark together, whatever the start value.
		/// </summary>
		[Theory]
		[InlineData("options_menu_osd_position_Click", "osd_display_position", "options_menu_osd_position")]
		[InlineData("options_menu_osd_framerate_Click", "osd_display_framerate", "options_menu_osd_framerate")]
		[InlineData("options_menu_osd_tool_Click", "osd_display_tool", "options_menu_osd_tool")]
		[InlineData("options_menu_osd_mode_Click", "osd_display_mode", "options_menu_osd_mode")]
		[InlineData("options_menu_autosmooth_Click", "auto_smooth", "options_menu_autosmooth")]
		[InlineData("options_menu_rendering_water_Click", "render_water", "options_menu_rendering_water")]
		[InlineData("options_menu_objects_static_Click", "display_static", "options_menu_objects_static")]
		[InlineData("options_menu_objects_soldiers_Click", "display_spawns", "options_menu_objects_soldiers")]
		[InlineData("options_menu_objects_controlpoints_Click", "display_control", "options_menu_objects_controlpoints")]
		[InlineData("options_menu_objects_spawns_Click", "display_objects", "options_menu_objects_spawns")]
		public void OptionItemsToggleTheirFlagAndCheckMark(string handler, string flag, string item) {
			bool before = (bool)get(form, flag);
			Assert.Equal(before, ((MenuItem)get(form, item)).Checked);
			click(handler);
			Assert.Equal(!before, (bool)get(form, flag));
			Assert.Equal(!before, ((MenuItem)get(form, item)).Checked);
		}

		void object_mode() {
			press("toolbar", "toolbar_object_mode");
			Assert.Equal(EditorMode.Objects, (EditorMode)get(form, "current_mode"));
			Assert.True(((ToolBar)get(form, "objects_toolbar")).Visible);
		}

		/// <summary>
		/// Undoes the file layout: world X runs from the far side (128 - X), Z is the row, and
		/// height Y is doubled, so the tree at 108/1000/20 becomes (160, 160, 2000).
		/// </summary>
		Point screen_of_object(ObjectsFile objects, int id) {
			Vector3 pos = (Vector3)objects[id]["absolutePosition"];
			return screen_of((128 - pos.X) * 8, pos.Z * 8, pos.Y * 2);
		}

		/// <summary>
		/// rock is object 1 at 98/1000/12, and Line Number 4 is the line of its create in
		/// StaticObjects.con.
		/// </summary>
		[Fact]
		public void InformationShowsAndSelectsTheObjectUnderTheCursor() {
			open_test_map();
			object_mode();
			left_click(screen_of_object(map.static_objects, 1));
			Assert.Equal(1, (int)get(form, "selected_object_id"));
			string info = (string)get(form, "osd_object_info");
			Assert.StartsWith("rock\r\nPosition: 98 / 1000 / 12", info);
			Assert.Contains("Line Number: 4", info);
		}

		/// <summary>
		/// Picking the tree makes it the type to insert, so clicking cell (25, 15) adds a tree at
		/// (128 - 25, 1000, 15). Removing rock moves that tree to index 1, and undo restores the
		/// count of 3.
		/// </summary>
		[Fact]
		public void InsertAddsTheSelectedTypeAtTheCellAndRemoveTakesItAway() {
			open_test_map();
			object_mode();
			left_click(screen_of_object(map.static_objects, 0));
			press("objects_toolbar", "objects_toolbar_add");
			left_click(screen_of_cell(25, 15));
			Assert.Equal(3, map.num_static_objects());
			Assert.Equal("tree", map.static_objects[2]["ObjectType"]);
			Assert.Equal(new Vector3(103, 1000, 15), (Vector3)map.static_objects[2]["absolutePosition"]);

			press("objects_toolbar", "objects_toolbar_remove");
			left_click(screen_of_object(map.static_objects, 1));
			Assert.Equal(2, map.num_static_objects());
			Assert.Equal("tree", map.static_objects[1]["ObjectType"]);
			click("edit_menu_undo_Click");
			Assert.Equal(3, map.num_static_objects());
		}

		/// <summary>
		/// The move sets (128 - 26, 1000, 18). A 30-pixel drag right turns rotation.X by 30, and a
		/// 50-pixel drag up takes scale.Y to 1.5 within three decimals. Each drag adds one undo
		/// entry.
		/// </summary>
		[Fact]
		public void DraggingMovesTurnsAndScalesThePickedObject() {
			open_test_map();
			object_mode();
			press("objects_toolbar", "objects_toolbar_position");
			drag(screen_of_object(map.static_objects, 0), screen_of_cell(26, 18));
			Assert.Equal(new Vector3(102, 1000, 18), (Vector3)map.static_objects[0]["absolutePosition"]);

			press("objects_toolbar", "objects_toolbar_rotation");
			Point at = screen_of_object(map.static_objects, 0);
			drag(at, new Point(at.X + 30, at.Y));
			Assert.Equal(30, ((Vector3)map.static_objects[0]["rotation"]).X);

			press("objects_toolbar", "objects_toolbar_scale");
			drag(at, new Point(at.X, at.Y - 50));
			Assert.Equal(1.5f, ((Vector3)map.static_objects[0]["geometry.scale"]).Y, 3);
			Assert.Equal(3, ((ArrayList)get(form, "undo_manager")).Count);
		}

		/// <summary>
		/// Soldier mode picks from the Conquest spawns by default. Switching to CTF loads the CTF
		/// file, whose second spawn has no position but still counts.
		/// </summary>
		[Fact]
		public void ObjectModeAndGameTypeChooseTheList() {
			open_test_map();
			object_mode();
			call(form, "object_mode_context_soldier_Click", form, EventArgs.Empty);
			Assert.True(((MenuItem)get(form, "object_mode_context_soldier")).Checked);
			Assert.False(((MenuItem)get(form, "object_mode_context_static")).Checked);
			left_click(screen_of_object(map.soldier_objects, 0));
			Assert.StartsWith("conquest_spawn", (string)get(form, "osd_object_info"));

			click("options_menu_objects_gametype_ctf_Click");
			Assert.True(((MenuItem)get(form, "options_menu_objects_gametype_ctf")).Checked);
			Assert.False(((MenuItem)get(form, "options_menu_objects_gametype_conquest")).Checked);
			Assert.Equal(2, map.num_soldier_objects());
			left_click(screen_of_object(map.soldier_objects, 0));
			Assert.StartsWith("ctf_spawn", (string)get(form, "osd_object_info"));
		}

		/// <summary>
		/// The removal and the save happen under Conquest. Undo after the switch to CTF restores
		/// the Conquest game type, its check marks and the removed spawn.
		/// </summary>
		[Fact]
		public void UndoAfterAGameTypeSwitchFollowsTheRestoredMap() {
			open_test_map();
			object_mode();
			call(form, "object_mode_context_soldier_Click", form, EventArgs.Empty);
			press("objects_toolbar", "objects_toolbar_remove");
			left_click(screen_of_object(map.soldier_objects, 0));
			Assert.Equal(0, map.num_soldier_objects());
			click("file_menu_save_Click");
			click("options_menu_objects_gametype_ctf_Click");

			click("edit_menu_undo_Click");
			Assert.Equal("Conquest", get(form, "game_type"));
			Assert.True(((MenuItem)get(form, "options_menu_objects_gametype_conquest")).Checked);
			Assert.False(((MenuItem)get(form, "options_menu_objects_gametype_ctf")).Checked);
			Assert.Equal(1, map.num_soldier_objects());
		}

		/// <summary>
		/// OK stores the colour and the information time, and Cancel after a changed box keeps the
		/// stored 9.
		/// </summary>
		[Fact]
		public void ProgramOptionsAreStoredAndUsed() {
			with_dialog(d => {
				set(d, "background_color", Color.Navy);
				ok(d, "information_time_box", 9);
			}, () => click("options_options_Click"));
			Assert.Equal(Color.Navy.ToArgb(), ((Color)get(form, "bg_color")).ToArgb());
			Assert.Equal(9m, (decimal)get(form, "information_time"));

			with_dialog(d => {
				((NumericUpDown)get(d, "information_time_box")).Value = 2;
				((Button)get(d, "cancel_button")).PerformClick();
			}, () => click("options_options_Click"));
			Assert.Equal(9m, (decimal)get(form, "information_time"));
		}

		/// <summary>
		/// Object mode hides the terrain toolbar, and the mode buttons and fill-mode items keep one
		/// pushed or checked at a time.
		/// </summary>
		[Fact]
		public void ModeButtonsAndRenderingModeSwitch() {
			object_mode();
			Assert.False(((ToolBar)get(form, "terrain_toolbar")).Visible);
			press("toolbar", "toolbar_terrain_mode");
			Assert.True(((ToolBarButton)get(form, "toolbar_terrain_mode")).Pushed);
			Assert.False(((ToolBarButton)get(form, "toolbar_object_mode")).Pushed);

			click("mode_context_wireframe_Click");
			Assert.Equal(Microsoft.DirectX.Direct3D.FillMode.WireFrame, get(form, "terrain_fill_mode"));
			Assert.True(((MenuItem)get(form, "mode_context_wireframe")).Checked);
			Assert.False(((MenuItem)get(form, "mode_context_textured")).Checked);
		}

		/// <summary>
		/// Only the water level is changed in the dialog. Saving writes Terrain.con next to the
		/// heightmap with it and with the other values as set.
		/// </summary>
		[Fact]
		public void TerrainConDialogWritesTheMapProperties() {
			string file = open_test_map();
			// Values that the boxes round or bring into range stay exact when left untouched.
			map.WorldSize = 32;
			map.yScale = 0.125;
			map.TextureXOffset = 150;
			with_dialog(d => ok(d, "water_level_box", 42.5m), () => click("map_menu_terrain_Click"));
			Assert.Equal(42.5f, map.WaterLevel);
			click("file_menu_save_Click");
			string text = File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "Terrain.con"));
			Assert.Contains("waterLevel 42.5", text);
			Assert.Contains("worldSize 32", text);
			Assert.Contains("yScale 0.125", text);
			Assert.Contains("textureXOffset 150", text);
		}

		/// <summary>
		/// The title is read before the dialog is closed, which lets the handler return.
		/// </summary>
		[Theory]
		[InlineData("help_menu_about_Click", "About")]
		[InlineData("help_menu_adapterinfo_Click", "Adapter Information")]
		public void HelpItemsShowTheirText(string handler, string title) {
			string shown = null;
			with_dialog(d => {
				shown = d.Text;
				d.Close();
			}, () => click(handler));
			Assert.Equal(title, shown);
		}
	}
}
