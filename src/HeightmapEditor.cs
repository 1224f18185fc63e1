using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;

namespace HeightmapEditor
{
	public partial class HeightmapEditor : Form
	{
		
		/* World Rendering / Direct X Members ********************************************/
		/// <summary>
		/// Main rendering device that controls our graphics processor
		/// </summary>
		private Microsoft.DirectX.Direct3D.Device rendering_device;
		
		/// <summary>
		/// Stores the parameters that determine how the rendering device operates
		/// </summary>
		private Microsoft.DirectX.Direct3D.PresentParameters present_parameters;

		/// <summary>
		/// Controls if we render terrain as wireframe or solid
		/// </summary>
		private Microsoft.DirectX.Direct3D.FillMode terrain_fill_mode;
		
		/* Terrain ***********************************************************************/
		/// <summary>
		/// Vertex buffers store our geometry in terrain
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer[,] terrain_vertex_buffer;

		/// <summary>
		/// Index buffers store the order of our geometries to help optimize rendering
		/// </summary>
		private Microsoft.DirectX.Direct3D.IndexBuffer[,] terrain_index_buffer;

		/// <summary>
		/// Array of index triangle lists for each lod level
		/// </summary>
		private short[,][] indices;

		/// <summary>
		/// Stores the cells which need their vertex buffers updated
		/// </summary>
		private bool[,] terrain_vertex_buffer_updates;

		/// <summary>
		/// single texture for terrain
		/// </summary>
		private Microsoft.DirectX.Direct3D.Texture[,] terrain_textures;
		
		/// <summary>
		/// detail texture for terrain
		/// </summary>
		private Microsoft.DirectX.Direct3D.Texture detail_texture;

		/// <summary>
		/// default terrain texture
		/// </summary>
		private Microsoft.DirectX.Direct3D.Texture default_texture;

		/* Misc Rendering / Terrain **********************************************************/
		/// <summary>
		/// Stores our oceans vertex buffer
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer water_vertex_buffer;

		/// <summary>
		/// Ocean texture
		/// </summary>
		private Microsoft.DirectX.Direct3D.Texture water_texture;
		
		/// <summary>
		/// Tracks y position of the view on the water texture to animate it
		/// </summary>
		private float water_texture_position;

		/* Objects ***********************************************************************/
		 
		/// <summary>
		/// Static object vertex buffer
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer object_static_vertex_buffer;
		/// <summary>
		/// Triangle count drawn from the static object buffer. Direct3D's draw calls take an
		/// explicit primitive count, so this must be kept in step with the buffer's contents
		/// whenever it is rebuilt.
		/// </summary>
		private int num_static_triangles;
		
		/// <summary>
		/// Spawn point vertex buffer
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer object_spawn_vertex_buffer;
		/// <summary>
		/// Triangle count for the spawn point buffer. It must match the buffer's contents, as with
		/// the static count.
		/// </summary>
		private int num_spawn_triangles;

		/// <summary>
		/// Control point vertex buffer
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer object_control_vertex_buffer;
		/// <summary>
		/// Triangle count for the control point buffer. It must match the buffer's contents, as
		/// with the static count.
		/// </summary>
		private int num_control_triangles;

		/// <summary>
		/// Soldier object vertex buffer
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer object_soldier_vertex_buffer;
		/// <summary>
		/// Triangle count for the soldier buffer. It must match the buffer's contents, as with the
		/// static count.
		/// </summary>
		private int num_soldier_triangles;

		/// <summary>
		/// Stores all other objects vertex buffers
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer[] object_vertex_buffers;
		/// <summary>
		/// Index buffers for the other objects. Each slot pairs with the vertex buffer of the same
		/// position in object_vertex_buffers, so both arrays must be sized and filled together.
		/// </summary>
		private Microsoft.DirectX.Direct3D.IndexBuffer[] object_index_buffers;
		/// <summary>
		/// Number of vertex buffers we have for objects
		/// </summary>
		private int num_detailed;

		/// <summary>
		/// Triangle count for each detailed object buffer, indexed like object_vertex_buffers. The
		/// short type caps a single model at 32767 triangles.
		/// </summary>
		private short[] object_vb_tri_count;
		/// <summary>
		/// Vertex count for each detailed object buffer, indexed like object_vertex_buffers.
		/// Indexed draws need it as well as the triangle count. It has the same short range limit.
		/// </summary>
		private short[] object_vb_v_count;
		
		/// <summary>
		/// Z axis offset of the static objects
		/// </summary>
		private float object_z_offset;

		/// <summary>
		/// Stores the bounding box for each static model. contains only static objects.
		/// </summary>
		private ObjectBoundingBox object_bbdata;

		/// <summary>
		/// Stores all models in our model array
		/// </summary>
		private ObjectModels object_models;

		/* Tool Rendering ****************************************************************/
		/// <summary>
		/// Cell selcection markers
		/// </summary>
		private Microsoft.DirectX.Direct3D.VertexBuffer selector_vertex_buffer;
		/// <summary>
		/// Time the selection marker was last refreshed. It is read together with
		/// selector_visible_time to decide when the marker stops showing.
		/// </summary>
		private DateTime selector_update_time;
		/// <summary>
		/// How long the selection marker stays visible after selector_update_time.
		/// </summary>
		private int selector_visible_time;
		/// <summary>
		/// Grid column of the current selection marker.
		/// </summary>
		private int selector_x;
		/// <summary>
		/// Grid row of the current selection marker.
		/// </summary>
		private int selector_y;
		/// <summary>
		/// Last grid square the cursor was over. Comparing against it lets work be skipped while
		/// the cursor stays in the same square.
		/// </summary>
		private int last_x_square;
		/// <summary>
		/// Row partner of last_x_square.
		/// </summary>
		private int last_y_square;

		
		/* OSD ***************************************************************************/
		/// <summary>
		/// OSD Large font
		/// </summary>
		private D3DXFontManager large_font_manager;
		/// <summary>
		/// OSD Font
		/// </summary>
		private D3DXFontManager small_font_manager;
		
		/// <summary>
		/// Should we display our position on screen
		/// </summary>
		private bool osd_display_position;
		
		/// <summary>
		/// Should we display our framerate on screen
		/// </summary>
		private bool osd_display_framerate;

		/// <summary>
		/// Should we display our current tool and mode
		/// </summary>
		private bool osd_display_tool;
		
		/// <summary>
		/// Should we display our info/add/remove mode
		/// </summary>
		private bool osd_display_mode;

		/// <summary>
		/// The current info to place in our osd
		/// </summary>
		private string osd_object_info;
		/// <summary>
		/// How many milliseconds to display our text for
		/// </summary>
		private int osd_object_visible_time;
		/// <summary>
		/// Tracks the time differences between now and when we need to dump the osd.
		/// </summary>
		private DateTime osd_object_update_time;

		/* Misc Variables ****************************************************************/
		/// <summary>
		/// Stores the last time that we attempted to render
		/// </summary>
		private long last_ticks;

		/// <summary>
		/// Tracks how many frames happen per second
		/// </summary>
		private int frames_this_second;
		/// <summary>
		/// Frame count of the last completed second. It is kept apart from frames_this_second so
		/// the shown rate does not read as a partial count mid-second.
		/// </summary>
		private int frames_last_second;

		/* Input Rendering ***************************************************************/
		/// <summary>
		/// Captures input from the keyboard when not focused
		/// </summary>
		private Microsoft.DirectX.DirectInput.Device keyboard_device;
		/// <summary>
		/// Timer that drives keyboard polling through keyboard_device, in place of form key events.
		/// </summary>
		private System.Windows.Forms.Timer keyboard_timer;

		/* Editor Variables ***************************************************************/
		/// <summary>
		/// Last time that key press happened
		/// </summary>
		private long last_edit_ticks;
		/// <summary>
		/// Tick stamp for throttling repeated non-editing key actions, kept apart from
		/// last_edit_ticks so each has its own repeat rate.
		/// </summary>
		private long last_misc_ticks;

		/// <summary>
		/// Stores the users current terrain tool
		/// </summary>
		private TerrainTool current_terrain_tool;

		/// <summary>
		/// Stores the users current object tool
		/// </summary>
		private ObjectTool current_object_tool;
		/// <summary>
		/// Info, add or remove mode applied with current_object_tool.
		/// </summary>
		private ObjectMode current_object_mode;
		/// <summary>
		/// This stores the settings that the editor writes out at program shutdown/launch
		/// </summary>
		public ConfigurationManager configuration;

		/// <summary>
		/// This allows us to store an unlimited number of undo points, assuming we have enough memory
		/// </summary>
		private ArrayList undo_manager;

		/// <summary>
		/// This allows us to store an unlimited number of redo points, assuming we have enough memory
		/// </summary>
		private ArrayList redo_manager;

		/// <summary>
		/// Stores all the map information so that we can continue to work with it
		/// </summary>
		private BF1942Map map;

		/// <summary>
		/// How far out can we render terrain
		/// </summary>
		private float clipping_range;

		/// <summary>
		/// Stores the position of the camera
		/// </summary>
		private Vector3 position;

		/// <summary>
		/// How far the camera is rotated from X axis
		/// </summary>
		private float viewport_horizontal;

		/// <summary>
		/// How far the camera is rotated from Z axis
		/// </summary>
		private float viewport_vertical;

		/// <summary>
		/// Is the left mouse button down
		/// </summary>
		private bool left_mb_down;

		/// <summary>
		/// last known mouse position
		/// </summary>
		private int left_mouse_x;
		/// <summary>
		/// Row partner of left_mouse_x.
		/// </summary>
		private int left_mouse_y;

		/// <summary>
		/// Is the right mouse button down
		/// </summary>
		private bool right_mb_down;

		/// <summary>
		/// mouse position when the user presses the mouse down
		/// </summary>
		private int right_mouse_x;
		/// <summary>
		/// Row partner of right_mouse_x.
		/// </summary>
		private int right_mouse_y;

		/// <summary>
		/// Flag to control wether we create an undo point or not
		/// </summary>
		private bool set_undopoint;

		/// <summary>
		/// Controls the speed that the camera moves at
		/// </summary>
		private int editing_speed;
		
		/// <summary>
		/// Background color
		/// </summary>
		private Color bg_color;

		/// <summary>
		/// Terrain wireframe color
		/// </summary>
		private Color wireframe_color;

		/// <summary>
		/// controls wether we shade or texture solids
		/// </summary>
		private int solid_render_mode;
		
		/// <summary>
		/// controls wether we render terrain using a limited vertex count
		/// </summary>
		private int lod_setting;


		/// <summary>
		/// Time to display osd messages
		/// </summary>
		private decimal information_time;

		/// <summary>
		/// clipping levels
		/// </summary>
		private int lod_distance_1;
		/// <summary>
		/// Further clipping distances beyond lod_distance_1. They are expected to rise in order,
		/// one per detail level.
		/// </summary>
		private int lod_distance_2;
		/// <summary>
		/// Third clipping distance.
		/// </summary>
		private int lod_distance_3;
		/// <summary>
		/// Fourth clipping distance.
		/// </summary>
		private int lod_distance_4;
		/// <summary>
		/// Fifth clipping distance.
		/// </summary>
		private int lod_distance_5;

		/// <summary>
		/// Controls what we are editing
		/// </summary>
		private EditorMode current_mode;

		/// <summary>
		/// controls how fast ground gets raised and how fast the brush moves its self around
		/// </summary>
		private ushort increment_factor;

		/// <summary>
		/// Stores the radius of the brush tool
		/// </summary>
		private int radius_factor;

		/// <summary>
		/// Controls wether after raising and lowering terrain that we smooth that set of areas
		/// </summary>
		private bool auto_smooth;

		/// <summary>
		/// Controls wether we display the ocean in our render loops
		/// </summary>
		private bool render_water;

		/// <summary>
		/// Controls the distance at which the brush fallsoff
		/// </summary>
		private int falloff_factor;

		/// <summary>
		/// Stores the start and end point for our gradient tool
		/// </summary>
		private Point start_gradient;
		/// <summary>
		/// End point of the gradient tool. It is paired with start_gradient.
		/// </summary>
		private Point end_gradient;

		/// <summary>
		/// Stores the currently selected object
		/// </summary>
		private int selected_object_id;

		/// <summary>
		/// Keys currently modified
		/// </summary>
		private bool shift_pressed;
		/// <summary>
		/// Held state of the control key.
		/// </summary>
		private bool control_pressed;
		/// <summary>
		/// Held state of the alt key.
		/// </summary>
		private bool alt_pressed;

		/// <summary>
		/// Stores either conquest, sabotage, advanced or combined
		/// </summary>
		private string game_type;

		/// <summary>
		/// Whether static objects are drawn.
		/// </summary>
		private bool display_static;
		/// <summary>
		/// Whether control points are drawn.
		/// </summary>
		private bool display_control;
		/// <summary>
		/// Whether spawn points are drawn.
		/// </summary>
		private bool display_spawns;
		/// <summary>
		/// Whether other objects are drawn.
		/// </summary>
		private bool display_objects;

		/// <summary>
		/// Message to be display if we failed to initialize
		/// </summary>
		private string error_message;
		/// <summary>
		/// Read only. It is meaningful only after initialization has failed.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return error_message;
			}
		}

		#region Form Designer code
		/// <summary>
		/// Designer-managed controls below. Their names are wired up in designer code, so rename
		/// them only through the designer.
		/// </summary>
		private System.Windows.Forms.StatusBar status_bar;
		private System.Windows.Forms.StatusBarPanel status_bar_status;
		private System.Windows.Forms.MainMenu MenuManager;
		private System.Windows.Forms.MenuItem file_menu;
		private System.Windows.Forms.MenuItem file_menu_new;
		private System.Windows.Forms.MenuItem file_menu_open;
		private System.Windows.Forms.MenuItem file_menu_save;
		private System.Windows.Forms.MenuItem file_menu_saveas;
		private System.Windows.Forms.MenuItem file_menu_exit;
		private System.Windows.Forms.MenuItem editor_menu_seperator0;
		private System.Windows.Forms.MenuItem help_menu;
		private System.Windows.Forms.MenuItem help_menu_about;
		private System.Windows.Forms.MenuItem help_menu_seperator0;
		private System.Windows.Forms.MenuItem help_menu_adapterinfo;
		private System.Windows.Forms.ImageList toolbar_image_list;
		private System.Windows.Forms.ToolBar toolbar;
		private System.Windows.Forms.ToolBarButton toolbar_new;
		private System.Windows.Forms.ToolBarButton toolbar_open;
		private System.Windows.Forms.ToolBarButton toolbar_save;
		private System.Windows.Forms.ToolBarButton toolbar_seperator0;
		private System.Windows.Forms.ToolBarButton toolbar_seperator1;
		private System.Windows.Forms.ToolBarButton toolbar_undo;
		private System.Windows.Forms.ToolBarButton toolbar_redo;
		private System.Windows.Forms.ContextMenu size_context_menu;
		private System.Windows.Forms.MenuItem size_context_1;
		private System.Windows.Forms.MenuItem size_context_2;
		private System.Windows.Forms.MenuItem size_context_3;
		private System.Windows.Forms.MenuItem size_context_4;
		private System.Windows.Forms.MenuItem size_context_5;
		private System.Windows.Forms.MenuItem size_context_6;
		private System.Windows.Forms.MenuItem size_context_7;
		private System.Windows.Forms.MenuItem size_context_8;
		private System.Windows.Forms.MenuItem size_context_9;
		private System.Windows.Forms.MenuItem size_context_10;
		private System.Windows.Forms.MenuItem size_context_15;
		private System.Windows.Forms.MenuItem size_context_20;
		private System.Windows.Forms.MenuItem size_context_25;
		private System.Windows.Forms.MenuItem size_context_50;
		private System.Windows.Forms.MenuItem mode_context_textured;
		private System.Windows.Forms.MenuItem mode_context_wireframe;
		private System.Windows.Forms.MenuItem terrain_context_raise;
		private System.Windows.Forms.MenuItem terrain_context_lower;
		private System.Windows.Forms.MenuItem terrain_context_smooth;
		private System.Windows.Forms.MenuItem terrain_context_fractal;
		private System.Windows.Forms.MenuItem terrain_context_roughen;
		private System.Windows.Forms.MenuItem file_menu_seperator0;
		private System.Windows.Forms.MenuItem file_menu_seperator_2;
		private System.Windows.Forms.MenuItem file_menu_seperator1;
		private System.Windows.Forms.MenuItem file_menu_import;
		private System.Windows.Forms.MenuItem file_menu_import_8bitraw;
		private System.Windows.Forms.MenuItem file_menu_import_bitmap;
		private System.Windows.Forms.MenuItem editor_menu_seperator1;
		private System.Windows.Forms.MenuItem map_menu;
		private System.Windows.Forms.MenuItem map_menu_terrain;
		private System.Windows.Forms.MenuItem edit_menu;
		private System.Windows.Forms.MenuItem edit_menu_undo;
		private System.Windows.Forms.MenuItem edit_menu_redo;
		private System.Windows.Forms.MenuItem edit_menu_goto;
		private System.Windows.Forms.MenuItem edit_menu_refresh_resources;
		private System.Windows.Forms.MenuItem options_program;
		private System.Windows.Forms.MenuItem options_menu_autosmooth;
		private System.Windows.Forms.MenuItem options_menu_rendering_water;
		private System.Windows.Forms.MenuItem options_menu_osd;
		private System.Windows.Forms.MenuItem options_menu_osd_position;
		private System.Windows.Forms.MenuItem options_menu_osd_framerate;
		private System.Windows.Forms.MenuItem options_menu_osd_tool;
		private System.Windows.Forms.MenuItem options_menu;
		private System.Windows.Forms.ContextMenu terrain_context_menu;
		private System.Windows.Forms.MenuItem terrain_context_sharpen;
		private System.Windows.Forms.MenuItem options_menu_objects;
		private System.Windows.Forms.MenuItem options_menu_objects_static;
		private System.Windows.Forms.MenuItem options_menu_objects_seperator0;
		private System.Windows.Forms.MenuItem options_menu_objects_gametype;
		private System.Windows.Forms.MenuItem options_menu_objects_gametype_conquest;
		private System.Windows.Forms.MenuItem options_menu_objects_gametype_ctf;
		private System.Windows.Forms.MenuItem options_menu_objects_gametype_tdm;
		private System.Windows.Forms.MenuItem options_menu_objects_soldiers;
		private System.Windows.Forms.MenuItem options_menu_objects_controlpoints;
		private System.Windows.Forms.MenuItem options_menu_objects_spawns;
		private System.Windows.Forms.ToolBarButton toolbar_seperator3;
		private System.Windows.Forms.ToolBarButton toolbar_render_mode;
		private System.Windows.Forms.ContextMenu render_mode_context_menu;
		private System.Windows.Forms.MenuItem options_menu_osd_mode;
		private System.Windows.Forms.ToolBar terrain_toolbar;
		private System.Windows.Forms.ToolBar objects_toolbar;
		private System.Windows.Forms.ToolBarButton toolbar_terrain_mode;
		private System.Windows.Forms.ToolBarButton toolbar_object_mode;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_increase;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_decrease;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_smooth;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_sharpen;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_flatten;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_roughen;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_allterrain;
		private System.Windows.Forms.ToolBarButton objects_toolbar_position;
		private System.Windows.Forms.ToolBarButton objects_toolbar_rotation;
		private System.Windows.Forms.ToolBarButton objects_toolbar_scale;
		private System.Windows.Forms.ToolBarButton objects_toolbar_info;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_info;
		private System.Windows.Forms.ToolBarButton objects_toolbar_add;
		private System.Windows.Forms.ToolBarButton objects_toolbar_remove;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_seperator1;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_seperator2;
		private System.Windows.Forms.ToolBarButton terrain_toolbar_size;
		private System.Windows.Forms.ToolBarButton objects_toolbar_seperator2;
		private System.Windows.Forms.ToolBarButton objects_toolbar_seperator0;
		private System.Windows.Forms.ContextMenu object_mode_context;
		private System.Windows.Forms.MenuItem object_mode_context_static;
		private System.Windows.Forms.MenuItem object_mode_context_spawn;
		private System.Windows.Forms.MenuItem object_mode_context_soldier;
		private System.Windows.Forms.MenuItem object_mode_context_control;
		private System.Windows.Forms.ToolBarButton objects_toolbar_mode;
		private System.Windows.Forms.MenuItem terrain_context_flatten;
		private System.ComponentModel.IContainer components;
		#endregion
	}
}
