/*
 * Fills Direct3D vertex and index buffers with coloured triangles that mark the map's static,
 * control and soldier objects in the editor's scaled heightmap space. Every object position goes
 * through the same mapping: world X is mirrored against map.WorldSize and scaled by map.Width and
 * scale_factor, world Z becomes the view's Y through map.Height, and world Y becomes height
 * through zdelta_factor. UpdateStaticObjectsVertexBuffer is the full rebuild. It gives each object
 * whose type has a model its own vertex and index buffer and stores that slot number in the
 * object's "vertex_buffer" key. It also writes bounding-box quads or small placemarker quads into
 * one shared buffer. UpdateDetailStaticObjectsVertexBuffer and
 * UpdateDefaultStaticObjectsVertexBuffer rewrite those buffers in place, so they depend on the
 * slots, sizes and colours the full rebuild left behind.
 */
#region NameSpaces
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
#endregion
namespace HeightmapEditor
{
	public partial class HeightmapEditor : System.Windows.Forms.Form
	{
		#region Maintainance Functions

		#region Rendering code

		/// <summary>
		/// Updates a specific Detail Static Object Vertex buffer
		/// </summary>
		void UpdateDetailStaticObjectsVertexBuffer(int object_id)
		{
			// The clock ticks are reduced modulo Int32.MaxValue so that Convert.ToInt32 receives a
			// value that fits. The generator is only consulted when the object has no stored
			// colour yet.
			Random random_generator = new Random(Convert.ToInt32(DateTime.Now.Ticks % Int32.MaxValue));

			// Ids at or beyond num_objects() fall through and change nothing.
			if( object_id < map.static_objects.num_objects() )
			{
				Hashtable obj = map.static_objects[object_id];
				// Only objects that received a model buffer during UpdateStaticObjectsVertexBuffer
				// carry a "vertex_buffer" key, so any other object leaves every buffer untouched.
				if( obj.Contains("vertex_buffer") == true )
				{
					Vector3 position = (Vector3)obj["absolutePosition"];
					Vector3 rotation = (Vector3)obj["rotation"];
					Vector3 scale = (Vector3)obj["geometry.scale"];
					// Slot in object_vertex_buffers assigned by the last full rebuild; it is only
					// correct while the object list keeps the order it had then.
					int vertex_id = (int)obj["vertex_buffer"];

					Matrix rot_matrix = HeightmapEditor.GenerateRotationalMatrix( rotation );

					// Example: with WorldSize 1000, Width and Height 256 and scale_factor 1, a
					// position of X 250, Z 500 maps to (750/1000)*256 = 192 and (500/1000)*256 =
					// 128. Map X therefore runs opposite to world X, and the height is position.Y
					// times zdelta_factor.
					Vector3 vertex_offset = new Vector3(
						(((map.WorldSize - position.X)/map.WorldSize) * map.Width) * scale_factor,
						((position.Z/map.WorldSize) * map.Height) * scale_factor,
						position.Y * zdelta_factor);

					// If the type no longer has a model, the old buffer contents stay as they are.
					if( object_models.Contains( (string)obj["ObjectType"] ) )
					{
						if( obj.Contains("color") == false )
						{
							// A random colour is kept in the object's table so that later rebuilds
							// draw the same object in the same colour.
							obj["color"] = Color.FromArgb(
								Convert.ToInt32(Math.Round(random_generator.NextDouble()*255)),
								Convert.ToInt32(Math.Round(random_generator.NextDouble()*255)),
								Convert.ToInt32(Math.Round(random_generator.NextDouble()*255)) ).ToArgb();

							// The table is stored back into the collection so the new "color"
							// entry persists.
							map.static_objects[object_id] = obj;
						}

						int color = (int)obj["color"];

						Vector3[] vertices = object_models.GetVertices( (string)obj["ObjectType"] );
						short[] indicies = object_models.GetIndicies( (string)obj["ObjectType"] );

						// Lock(0, 0) maps the whole buffer. It was created with exactly the
						// model's vertex count during the rebuild, so the model must still have
						// that many vertices.
						CustomVertex.PositionColored[] vertex_data = (CustomVertex.PositionColored[])object_vertex_buffers[vertex_id].Lock(0, 0);
						int j = 0;
						// Each model vertex is scaled per axis first, then rotated, then moved to
						// the object's position. Scaling after the rotation would stretch the
						// model along map axes instead of its own axes.
						for( int i=0; i<vertices.Length; i++ )
						{
							Vector3 vertex = vertices[i];

							vertex.X *= scale.X;
							vertex.Y *= scale.Y;
							vertex.Z *= scale.Z;

							vertex.TransformCoordinate(rot_matrix);
							vertex += vertex_offset;
							vertex_data[j].SetPosition(vertex);
							vertex_data[j++].Color = color;
						}
						// The buffer must be unlocked before the device can draw from it.
						object_vertex_buffers[vertex_id].Unlock();
					}
				}
			}
		}

		/// <summary>
		/// Updates the Static Objects Vertex Buffer
		/// </summary>
		void UpdateDefaultStaticObjectsVertexBuffer()
		{
			// Rewrites only the shared buffer. Objects are walked in the same order as the full
			// rebuild, and objects with a model write nothing here, so every other object lands
			// back in the same six-vertex slot.
			CustomVertex.PositionColored[] vertex_data = (CustomVertex.PositionColored[])object_static_vertex_buffer.Lock(0, 0);
			int vertex_data_index = 0;
			int static_objects_num_objects = map.num_static_objects();
			for( int i=0; i<static_objects_num_objects; i++ )
			{
				Hashtable obj = map.static_objects[i];

				Vector3 position = (Vector3)obj["absolutePosition"];
				Vector3 rotation = (Vector3)obj["rotation"];
				Vector3 scale = (Vector3)obj["geometry.scale"];

				Matrix rot_matrix = HeightmapEditor.GenerateRotationalMatrix( rotation );

				Vector3 vertex_offset = new Vector3(
					(((map.WorldSize - position.X)/map.WorldSize) * map.Width) * scale_factor,
					((position.Z/map.WorldSize) * map.Height) * scale_factor,
					position.Y * zdelta_factor);

				// Objects with a model are skipped, matching the full rebuild, which puts nothing
				// for them in the shared buffer.
				if( object_models.Contains( (string)obj["ObjectType"] ) == false )
				{
					if( object_bbdata.Contains( (string)obj["ObjectType"] )	== true )
					{
						// Generate a Bounding Box instead...
						object_bbox bbox = object_bbdata[(string)obj["ObjectType"]];

						// point6 and point3 give the X extents, point4 and point1 the Y extents,
						// and point2 the single height, so the box is a flat rectangle. Extents
						// use the same world-to-map ratio as positions but with no mirroring,
						// because they are relative to the object. Example: point6 10, scale.X 2,
						// WorldSize 1000, Width 256 and scale_factor 1 give 5.12.
						Vector3 point1 = new Vector3(
							(((bbox.point6 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
							(((bbox.point4 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
							(bbox.point2 * scale.Z * zdelta_factor) );

						Vector3 point2 = new Vector3(
							(((bbox.point3 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
							(((bbox.point4 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
							(bbox.point2 * scale.Z * zdelta_factor) );

						Vector3 point3 = new Vector3(
							(((bbox.point6 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
							(((bbox.point1 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
							(bbox.point2 * scale.Z * zdelta_factor) );

						Vector3 point4 = new Vector3(
							(((bbox.point3 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
							(((bbox.point1 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
							(bbox.point2 * scale.Z * zdelta_factor) );

						// The corners are rotated about the object's own origin before the offset
						// is added, so the box turns around the object's position and not around
						// the map origin.
						point1.TransformCoordinate(rot_matrix);
						point2.TransformCoordinate(rot_matrix);
						point3.TransformCoordinate(rot_matrix);
						point4.TransformCoordinate(rot_matrix);

						point1 += vertex_offset;
						point2 += vertex_offset;
						point3 += vertex_offset;
						point4 += vertex_offset;

						// Convert to vertex buffers:		
						vertex_data[vertex_data_index].SetPosition(point4);
						// The six red vertices form two triangles, (4,3,2) and (2,3,1), which
						// share the 2–3 diagonal and cover the rectangle.
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

						vertex_data[vertex_data_index].SetPosition(point3);
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

						vertex_data[vertex_data_index].SetPosition(point2);
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

						vertex_data[vertex_data_index].SetPosition(point2);
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

						vertex_data[vertex_data_index].SetPosition(point3);
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

						vertex_data[vertex_data_index].SetPosition(point1);
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
					}
					else
					{
						// Placemarker: a square 0.3*scale_factor wide centred on the object and
						// lifted by object_z_offset*zdelta_factor. It is built from triangles
						// (-,-)(+,-)(-,+) and (-,+)(+,-)(+,+). With scale_factor 2 it is 0.6 units
						// across.
						vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
						vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
						vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

						vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
						vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
						vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
						vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
					}
				}
			}
			// Unlocked once after all objects are written, because a single lock covers the whole
			// loop.
			object_static_vertex_buffer.Unlock();
		}

		/// <summary>
		/// Updates the Static Objects Vertex Buffer
		/// </summary>
		void UpdateStaticObjectsVertexBuffer()
		{
			// num_static_triangles counts the triangles written to the shared buffer. num_detailed
			// counts per-model buffers and doubles as the next free slot.
			this.num_static_triangles = 0;
			this.num_detailed = 0;
			// The shared buffer needs six vertices for every static object without a model;
			// objects with a model add none.
			CustomVertex.PositionColored[] vertex_data = (CustomVertex.PositionColored[])object_static_vertex_buffer.Lock(0, 0);
			int vertex_data_index = 0;

			// Seeded from the clock ticks modulo Int32.MaxValue, so colours given to new objects
			// differ between runs.
			Random random_generator = new Random(Convert.ToInt32(DateTime.Now.Ticks % Int32.MaxValue));

			int static_objects_num_objects = map.num_static_objects();
			for( int i=0; i<static_objects_num_objects; i++ )
			{
				Hashtable obj = map.static_objects[i];

				Vector3 position = (Vector3)obj["absolutePosition"];
				Vector3 rotation = (Vector3)obj["rotation"];
				Vector3 scale = (Vector3)obj["geometry.scale"];

				Matrix rot_matrix = HeightmapEditor.GenerateRotationalMatrix( rotation );

				Vector3 vertex_offset = new Vector3(
					(((map.WorldSize - position.X)/map.WorldSize) * map.Width) * scale_factor,
					((position.Z/map.WorldSize) * map.Height) * scale_factor,
					position.Y * zdelta_factor);

				if( object_models.Contains( (string)obj["ObjectType"] ) == true )
				{
					if( obj.Contains("color") == false )
					{
						obj["color"] = Color.FromArgb(
							Convert.ToInt32(Math.Round(random_generator.NextDouble()*255)),
							Convert.ToInt32(Math.Round(random_generator.NextDouble()*255)),
							Convert.ToInt32(Math.Round(random_generator.NextDouble()*255)) ).ToArgb();
					}
					// Slots follow loop order, so adding or removing an earlier object shifts
					// later slots until the next rebuild rewrites this key.
					obj["vertex_buffer"] = this.num_detailed;
					map.static_objects[i] = obj;

					int color = (int)obj["color"];

					Vector3[] vertices = object_models.GetVertices( (string)obj["ObjectType"] );
					short[] indicies = object_models.GetIndicies( (string)obj["ObjectType"] );

					// A fresh buffer sized exactly to the model is created on every rebuild.
					// Pool.Default buffers do not survive a Direct3D device reset.
					object_vertex_buffers[this.num_detailed] = new Microsoft.DirectX.Direct3D.VertexBuffer(
																   typeof (CustomVertex.PositionColored),
																   vertices.Length,
																   rendering_device,
																   Usage.WriteOnly,
																   CustomVertex.PositionColored.Format,
																   Pool.Default  );

					// The model vertices are transformed just as in
					// UpdateDetailStaticObjectsVertexBuffer, scaled, then rotated, then offset,
					// all in the object's colour.
					CustomVertex.PositionColored[] vbvertex_data = (CustomVertex.PositionColored[])object_vertex_buffers[this.num_detailed].Lock(0, 0);
					int j = 0;
					for( int s=0; s<vertices.Length; s++ )
					{
						Vector3 vertex = vertices[s];

						vertex.X *= scale.X;
						vertex.Y *= scale.Y;
						vertex.Z *= scale.Z;

						vertex.TransformCoordinate(rot_matrix);
						vertex += vertex_offset;
						vbvertex_data[j].SetPosition(vertex);
						vbvertex_data[j++].Color = color;
					}
					object_vertex_buffers[this.num_detailed].Unlock();
					// The vertex count is stored per slot next to the buffer and narrowed to
					// short.
					this.object_vb_v_count[this.num_detailed] = (short)vertices.Length;

					object_index_buffers[this.num_detailed] = new Microsoft.DirectX.Direct3D.IndexBuffer(
															typeof(short), 
															indicies.Length,
															rendering_device,
															Usage.WriteOnly,
															Pool.Default );

					// The model's index array is copied as-is; indices refer to vertex positions
					// within this object's own buffer.
					object_index_buffers[this.num_detailed].SetData( indicies, 0, LockFlags.None );
					// Three indices make one triangle, so a model with 36 indices records 12
					// triangles.
					this.object_vb_tri_count[this.num_detailed] = (short)(indicies.Length / 3);

					// The slot counter advances only after the vertex buffer, index buffer and
					// both counts for this slot are written.
					this.num_detailed++;
				}
				else if( object_bbdata.Contains( (string)obj["ObjectType"] )	== true )
				{
					// Generate a Bounding Box instead...
					object_bbox bbox = object_bbdata[(string)obj["ObjectType"]];

					// Same flat rectangle as in UpdateDefaultStaticObjectsVertexBuffer: X from
					// point6 and point3, Y from point4 and point1, height from point2, each scaled
					// by the object's scale.
					Vector3 point1 = new Vector3(
						(((bbox.point6 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
						(((bbox.point4 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
						(bbox.point2 * scale.Z * zdelta_factor) );

					Vector3 point2 = new Vector3(
						(((bbox.point3 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
						(((bbox.point4 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
						(bbox.point2 * scale.Z * zdelta_factor) );

					Vector3 point3 = new Vector3(
						(((bbox.point6 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
						(((bbox.point1 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
						(bbox.point2 * scale.Z * zdelta_factor) );

					Vector3 point4 = new Vector3(
						(((bbox.point3 * scale.X)/map.WorldSize) * map.Width) * scale_factor,
						(((bbox.point1 * scale.Y)/map.WorldSize) * map.Height) * scale_factor,
						(bbox.point2 * scale.Z * zdelta_factor) );

					point1.TransformCoordinate(rot_matrix);
					point2.TransformCoordinate(rot_matrix);
					point3.TransformCoordinate(rot_matrix);
					point4.TransformCoordinate(rot_matrix);

					point1 += vertex_offset;
					point2 += vertex_offset;
					point3 += vertex_offset;
					point4 += vertex_offset;

					// Convert to vertex buffers:		
					vertex_data[vertex_data_index].SetPosition(point4);
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					vertex_data[vertex_data_index].SetPosition(point3);
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					vertex_data[vertex_data_index].SetPosition(point2);
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					vertex_data[vertex_data_index].SetPosition(point2);
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					vertex_data[vertex_data_index].SetPosition(point3);
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					vertex_data[vertex_data_index].SetPosition(point1);
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					// Two triangles of six vertices, so num_static_triangles stays at one third of
					// vertex_data_index.
					this.num_static_triangles += 2;
				}
				else // Nothing to render, so we render the small placemarker.
				{
					// Types with neither a model nor box data still get a visible marker, so every
					// static object appears on the map in some form.
					vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
					vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
					vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
					vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();
					vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
					vertex_data[vertex_data_index++].Color = Color.Red.ToArgb();

					this.num_static_triangles += 2;
				}
				
			}
			object_static_vertex_buffer.Unlock();
		}
		/// <summary>
		/// Updates the Control Objects Vertex Buffer
		/// </summary>
		void UpdateControlObjectsVertexBuffer()
		{
			// The triangle count is rebuilt from zero; the blue buffer needs six vertices per
			// control object.
			this.num_control_triangles = 0;
			CustomVertex.PositionColored[] vertex_data = (CustomVertex.PositionColored[])object_control_vertex_buffer.Lock(0, 0);
			int vertex_data_index = 0;
			int control_objects_num_objects = map.num_control_objects();
			for( int i=0; i<control_objects_num_objects; i++ )
			{
				Hashtable obj = map.control_objects[i];

				// Only the position is read; control markers ignore rotation and scale.
				Vector3 position = (Vector3)obj["absolutePosition"];

				Vector3 vertex_offset = new Vector3(
					(((map.WorldSize - position.X)/map.WorldSize) * map.Width) * scale_factor,
					((position.Z/map.WorldSize) * map.Height) * scale_factor,
					position.Y * zdelta_factor);

				// Same 0.3*scale_factor placemarker square as for static objects, lifted by
				// object_z_offset*zdelta_factor, coloured blue.
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Blue.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Blue.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Blue.ToArgb();

				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Blue.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Blue.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Blue.ToArgb();

				// Each control object adds exactly two triangles.
				this.num_control_triangles += 2;
			}
			object_control_vertex_buffer.Unlock();
		}
		/// <summary>
		/// Updates the Soldier Objects Vertex Buffer
		/// </summary>
		void UpdateSoldierObjectsVertexBuffer()
		{
			// The soldier buffer must have room for six vertices per soldier spawn.
			this.num_soldier_triangles = 0;
			// The whole buffer is locked at once and written from index 0, overwriting the
			// previous contents.
			CustomVertex.PositionColored[] vertex_data = (CustomVertex.PositionColored[])object_soldier_vertex_buffer.Lock(0, 0);
			int vertex_data_index = 0;
			int soldier_objects_num_objects = map.num_soldier_objects();
			for( int i=0; i<soldier_objects_num_objects; i++ )
			{
				Hashtable obj = map.soldier_objects[i];

				Vector3 position = (Vector3)obj["absolutePosition"];

				// Same mirrored world-to-map mapping as for the other object kinds; rotation and
				// scale are not read.
				Vector3 vertex_offset = new Vector3(
					(((map.WorldSize - position.X)/map.WorldSize) * map.Width) * scale_factor,
					((position.Z/map.WorldSize) * map.Height) * scale_factor,
					position.Y * zdelta_factor);

				// Same square marker layout as control objects, in yellow.
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Yellow.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Yellow.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Yellow.ToArgb();

				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X-(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Yellow.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y-(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Yellow.ToArgb();
				vertex_data[vertex_data_index].SetPosition(new Vector3(vertex_offset.X+(0.15f*scale_factor),vertex_offset.Y+(0.15f*scale_factor),vertex_offset.Z+object_z_offset*zdelta_factor));
				vertex_data[vertex_data_index++].Color = Color.Yellow.ToArgb();

				// Each soldier adds exactly two triangles, so the draw count equals twice
				// map.num_soldier_objects().
				this.num_soldier_triangles += 2;
			}
			object_soldier_vertex_buffer.Unlock();
		}
		#endregion

		#endregion
	}
}
