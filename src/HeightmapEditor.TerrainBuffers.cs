/*
 * Builds and refreshes the Direct3D buffers the editor draws: green squares at spawn objects, a
 * fading square selector over one height sample, and the terrain split into a grid of segments of
 * up to 65 by 65 vertices. CreateTerrainVertexBuffer allocates every segment's buffers, then fills
 * vertices and indices in that order. UpdateTerrainVertexBuffer rewrites only segments flagged in
 * terrain_vertex_buffer_updates unless asked to redo all, and UpdateTerrainIndexBuffer picks each
 * segment's detail from its distance to last_x_square and last_y_square. SetupMatrices sets the
 * camera, and CanRender reports whether the device, map and terrain buffers exist.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;

namespace HeightmapEditor {
	public partial class HeightmapEditor : System.Windows.Forms.Form {

		/// <summary>
		/// Writes six vertices (two triangles) per spawn object, so object_spawn_vertex_buffer must
		/// hold at least six times map.num_spawn_objects() vertices.
		/// </summary>
		private void UpdateSpawnObjectsVertexBuffer() {
			// Reset so the count covers only the triangles written in this pass.
			num_spawn_triangles = 0;

			CustomVertex.PositionColored[] data = (CustomVertex.PositionColored[])
				object_spawn_vertex_buffer.Lock(0,0);

			int i = 0;
			int num_spawn_objects = map.num_spawn_objects();

			for (int idx=0; idx < num_spawn_objects; idx++) {
				Hashtable obj = map.spawn_objects[idx];
				Vector3 pos = (Vector3)obj["absolutePosition"];
				// World X is mirrored, world Z becomes grid Y and world Y becomes height; e.g.
				// WorldSize 1000, Width 256, scale_factor 1 and pos.X 250 give (750/1000)*256 =
				// 192.
				Vector3 new_pos = new Vector3((map.WorldSize-pos.X)/map.WorldSize*map.Width*scale_factor,
				                              pos.Z/map.WorldSize*map.Height*scale_factor,
				                              pos.Y*zdelta_factor);

				// First triangle: lower-left, lower-right, upper-left corners of a square
				// 0.3*scale_factor wide, lifted by object_z_offset.
				data[i].SetPosition(new Vector3(new_pos.X - 0.15f*scale_factor,
				                                new_pos.Y - 0.15f*scale_factor,
				                                new_pos.Z + object_z_offset*zdelta_factor));
				data[i++].Color = Color.Green.ToArgb();
				data[i].SetPosition(new Vector3(new_pos.X + 0.15f*scale_factor,
				                                new_pos.Y - 0.15f*scale_factor,
				                                new_pos.Z + object_z_offset*zdelta_factor));
				data[i++].Color = Color.Green.ToArgb();
				data[i].SetPosition(new Vector3(new_pos.X - 0.15f*scale_factor,
				                                new_pos.Y + 0.15f*scale_factor,
				                                new_pos.Z + object_z_offset*zdelta_factor));
				data[i++].Color = Color.Green.ToArgb();

				// Second triangle: upper-left, lower-right, upper-right, sharing the diagonal with
				// the first.
				data[i].SetPosition(new Vector3(new_pos.X - 0.15f*scale_factor,
				                                new_pos.Y + 0.15f*scale_factor,
				                                new_pos.Z + object_z_offset*zdelta_factor));
				data[i++].Color = Color.Green.ToArgb();
				data[i].SetPosition(new Vector3(new_pos.X + 0.15f*scale_factor,
				                                new_pos.Y - 0.15f*scale_factor,
				                                new_pos.Z + object_z_offset*zdelta_factor));
				data[i++].Color = Color.Green.ToArgb();
				data[i].SetPosition(new Vector3(new_pos.X + 0.15f*scale_factor,
				                                new_pos.Y + 0.15f*scale_factor,
				                                new_pos.Z + object_z_offset*zdelta_factor));
				data[i++].Color = Color.Green.ToArgb();

				this.num_spawn_triangles += 2;
			}

			object_spawn_vertex_buffer.Unlock();
		}

		private void CreateSelectorVertexBuffer() {
			// Six vertices are one quad drawn as two triangles.
			selector_vertex_buffer = new VertexBuffer(typeof(CustomVertex.PositionColored),
			                                          6,
			                                          this.rendering_device,
			                                          Usage.WriteOnly,
			                                          CustomVertex.PositionColored.Format,
			                                          Pool.Default);
			// Fills the buffer straight away so it has content before the first draw.
			UpdateSelectorVertexBuffer();
		}

		private void UpdateSelectorVertexBuffer() {
			// The selector is written only while selector_visible_time seconds have not passed
			// since selector_update_time.
			if ((DateTime.Now.Ticks - this.selector_update_time.Ticks) < (this.selector_visible_time * TimeSpan.TicksPerSecond)) {
				CustomVertex.PositionColored[] data = (CustomVertex.PositionColored[])
					selector_vertex_buffer.Lock(0,0);
				int color;
				// Dividing by selector_visible_time*1e7 (ticks per second) gives the elapsed share
				// of the visible time, from 0 to 1.
				float elapsed_fraction= ((DateTime.Now.Ticks - this.selector_update_time.Ticks) / (this.selector_visible_time * (float)10e6));
				// The first half of the visible time stays fully opaque.
				if (elapsed_fraction < 0.5) {
					// 100% visible
					color = 255;
				} else {
					// The divisor is half as large, so this share runs from 1 to 2; after % 1 the
					// alpha falls from 255 to 0. E.g. visible time 2 s and 1.5 s elapsed give 1.5,
					// then 0.5, then alpha 127.
					elapsed_fraction = ((DateTime.Now.Ticks - this.selector_update_time.Ticks) / (this.selector_visible_time * (float)5e6));
					elapsed_fraction = elapsed_fraction % 1;
					color = (int)(255 - elapsed_fraction*255);
				}
				color = Color.FromArgb(color,255,255,255).ToArgb();

				// A square of half-size 0.25 centred on the selected sample and 0.1 above its
				// height, in the same vertex order as the spawn squares.
				data[0].SetPosition(new Vector3((selector_x-0.25f)*scale_factor, (selector_y-0.25f)*scale_factor, (map[selector_x,selector_y]+0.1f)*zdelta_factor));
				data[0].Color = color;
				data[1].SetPosition(new Vector3((selector_x+0.25f)*scale_factor, (selector_y-0.25f)*scale_factor, (map[selector_x,selector_y]+0.1f)*zdelta_factor));
				data[1].Color = color;
				data[2].SetPosition(new Vector3((selector_x-0.25f)*scale_factor, (selector_y+0.25f)*scale_factor, (map[selector_x,selector_y]+0.1f)*zdelta_factor));
				data[2].Color = color;

				data[3].SetPosition(new Vector3((selector_x-0.25f)*scale_factor, (selector_y+0.25f)*scale_factor, (map[selector_x,selector_y]+0.1f)*zdelta_factor));
				data[3].Color = color;
				data[4].SetPosition(new Vector3((selector_x+0.25f)*scale_factor, (selector_y-0.25f)*scale_factor, (map[selector_x,selector_y]+0.1f)*zdelta_factor));
				data[4].Color = color;
				data[5].SetPosition(new Vector3((selector_x+0.25f)*scale_factor, (selector_y+0.25f)*scale_factor, (map[selector_x,selector_y]+0.1f)*zdelta_factor));
				data[5].Color = color;

				// When the time has run out, the buffer is not written and keeps its last
				// contents.
				selector_vertex_buffer.Unlock();
			}
		}


		/// <summary>
		/// Each segment spans 64 cells with 65 vertices per side, so neighbours share their edge
		/// vertices; a 65 by 65 segment needs 4225 vertices and 64*64*6 = 24576 indices, both
		/// within the short index range.
		/// </summary>
		private void CreateTerrainVertexBuffer() {
			terrain_vertex_buffer = new VertexBuffer[map.NumTextureSegments,map.NumTextureSegments];
			terrain_index_buffer = new IndexBuffer[map.NumTextureSegments,map.NumTextureSegments];
			indices = new short[map.NumTextureSegments,map.NumTextureSegments][];
			// Per-segment dirty flags, read and cleared by UpdateTerrainVertexBuffer.
			terrain_vertex_buffer_updates = new bool[map.NumTextureSegments,map.NumTextureSegments];
			
			for (int i=0; i<map.NumTextureSegments; i++) {
				for (int j=0; j<map.NumTextureSegments; j++) {
					int w=65, h=65;
					// handles fractional size segments
					if (i==map.NumTextureSegments-1) w=64;
					// A segment in the last row or column gets 64 vertices on that side, the
					// layout UpdateTerrainIndexBuffer addresses with stride 64.
					if (j==map.NumTextureSegments-1) h=64;
					terrain_vertex_buffer[i,j] = new VertexBuffer(typeof(terrain_vertex_data),
					                                              w*h,
					                                              this.rendering_device,
					                                              Usage.WriteOnly,
					                                              terrain_vertex_data.Format,
					                                              Pool.Default);
					terrain_index_buffer[i,j] = new IndexBuffer(typeof(short),
					                                            (w-1)*(h-1)*6,
					                                            this.rendering_device,
					                                            Usage.WriteOnly,
					                                            Pool.Default);
					// CPU copy of each segment's indices, rebuilt by UpdateTerrainIndexBuffer and
					// copied into the index buffer.
					indices[i,j] = new short[(w-1)*(h-1)*6];
				}
			}

			// Vertices are written for every segment before any index buffer is filled.
			UpdateTerrainVertexBuffer(true);
			UpdateTerrainIndexBuffer();
		}


		/// <summary>
		/// Segment (i,j) covers x from i*64 through (i+1)*64 inclusive. Vertices are stored
		/// x-major, so the vertex for (x,y) sits at (x-start_x)*rows + (y-start_y), the layout the
		/// index buffers rely on.
		/// </summary>
		private void UpdateTerrainVertexBuffer(bool update_all) {

			for (int i=0; i<map.NumTextureSegments; i++) {
				for (int j=0; j<map.NumTextureSegments; j++) {
					if ((terrain_vertex_buffer_updates[i,j]==true) || (update_all==true)) {

						terrain_vertex_data[] terrain_mesh = (terrain_vertex_data[])
							this.terrain_vertex_buffer[i,j].Lock(0,
							                                     0);

						int start_x = i*64;
						int end_x = (i+1)*64;
						int start_y = j*64;
						int end_y = (j+1)*64;

						int index = 0;
						for (int x=start_x; x <= end_x; x++) {
							// The inclusive end can reach map.Width, which the map indexer must
							// not be given, so the column loop stops there.
							if (x == map.Width) break;
							for (int y=start_y; y <= end_y; y++) {
								if (y == map.Height) break;

								terrain_mesh[index].X = x*scale_factor;
								terrain_mesh[index].Y = y*scale_factor;
								terrain_mesh[index].Z = map[x,y]*zdelta_factor;

								// Mode 2 tints every vertex with wireframe_color.
								if (solid_render_mode==2) {
									terrain_mesh[index].color = wireframe_color.ToArgb();
								} else {
									// set color to all white
									terrain_mesh[index].color = 16777215;
								}

								// Texture u is mirrored like the spawn X mapping and scaled so the
								// whole map spans NumTextureSegments repeats; e.g. Width 256, 4
								// segments, x 64 give (192/256)*4 = 3.
								terrain_mesh[index].tu1 = ((float)(map.Width-x)/(float)map.Width)*map.NumTextureSegments;
								terrain_mesh[index].tv1 = ((float)y/(float)map.Height)*map.NumTextureSegments;

								// The second coordinate set repeats 16 times as often as the
								// first.
								terrain_mesh[index].tu2 = (((float)(map.Width-x)/(float)map.Width)*map.NumTextureSegments)*16;
								terrain_mesh[index++].tv2 = (((float)y/(float)map.Height)*map.NumTextureSegments)*16;
							}
						}

						terrain_vertex_buffer[i,j].Unlock();

						// Clears the flag so the segment is rewritten only after it is flagged
						// again.
						terrain_vertex_buffer_updates[i,j]=false;
					}
				}
			}
		}


		/// <summary>
		/// Distance is counted in segments, and a level applies only when both axes are within its
		/// limit. num_skips1 (1, 2, 4, 8, 16) divides 64 cells, and num_skips2 (1, 3, 7, 9, 21)
		/// divides 63 cells, so x+step never passes the last vertex of a side.
		/// </summary>
		private void UpdateTerrainIndexBuffer() {
			for (int i=0; i<map.NumTextureSegments; i++) {
				for (int j=0; j<map.NumTextureSegments; j++) {

					// Find the distance of the current chunk to the player's camera position
					// This is used to decide the appropriate Level-of-detail of the chunk.
					int distance_x = last_x_square - i;
					if (distance_x < 0) distance_x *= -1;

					int distance_y = last_y_square - j;
					if (distance_y < 0) distance_y *= -1;

					int num_skips1=0;
					int num_skips2=0;

					if ((distance_x <= lod_distance_1) && (distance_y <= lod_distance_1)) {
						num_skips1 = 1;
						num_skips2 = 1;
					} else if ((distance_x <= lod_distance_2) && (distance_y <= lod_distance_2)) {
						num_skips1 = 2;
						num_skips2 = 3;
					} else if ((distance_x <= lod_distance_3) && (distance_y <= lod_distance_3)) {
						num_skips1 = 4;
						num_skips2 = 7;
					} else if ((distance_x <= lod_distance_4) && (distance_y <= lod_distance_4)) {
						num_skips1 = 8;
						num_skips2 = 9;
					} else if ((distance_x <= lod_distance_5) && (distance_y <= lod_distance_5)) {
						num_skips1 = 16;
						num_skips2 = 21;
					}

					// Beyond lod_distance_5 both steps stay 0, and the segment's previous index
					// array is uploaded unchanged.
					if ((num_skips1 > 0) && (num_skips2 > 0)) {
						int count = 0;
						// Both sides have 64 vertices, so the row stride is 64 and both axes step
						// by num_skips2.
						if ((i==map.NumTextureSegments-1) && (j==map.NumTextureSegments-1)) {
							for (int x=0; x<63; x += num_skips2) {
								for (int y=0; y<63; y += num_skips2) {
									// Each quad becomes (x,y),(x+s,y),(x,y+s) and
									// (x,y+s),(x+s,y),(x+s,y+s), the same winding as the spawn
									// squares.
									indices[i,j][count++] = Convert.ToInt16(x*64+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips2)*64+y);
									indices[i,j][count++] = Convert.ToInt16(x*64+(y+num_skips2));
									indices[i,j][count++] = Convert.ToInt16(x*64+(y+num_skips2));
									indices[i,j][count++] = Convert.ToInt16((x+num_skips2)*64+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips2)*64+(y+num_skips2));
								}
							}
						} else if (i==map.NumTextureSegments-1) {
							// Only x is short (63 cells, step num_skips2); each x column still
							// holds 65 y values, so the stride stays 65.
							for (int x=0; x<63; x += num_skips2) {
								for (int y=0; y<64; y += (num_skips1)) {
									indices[i,j][count++] = Convert.ToInt16(x*65+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips2)*65+y);
									indices[i,j][count++] = Convert.ToInt16(x*65+(y+num_skips1));
									indices[i,j][count++] = Convert.ToInt16(x*65+(y+num_skips1));
									indices[i,j][count++] = Convert.ToInt16((x+num_skips2)*65+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips2)*65+(y+num_skips1));
								}
							}
						} else if (j==map.NumTextureSegments-1) {
							// Only y is short, so the stride is 64 while x steps by num_skips1
							// over 64 cells.
							for (int x=0; x<64; x += (num_skips1)) {
								for (int y=0; y<63; y += num_skips2) {
									indices[i,j][count++] = Convert.ToInt16(x*64+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips1)*64+y);
									indices[i,j][count++] = Convert.ToInt16(x*64+(y+num_skips2));
									indices[i,j][count++] = Convert.ToInt16(x*64+(y+num_skips2));
									indices[i,j][count++] = Convert.ToInt16((x+num_skips1)*64+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips1)*64+(y+num_skips2));
								}
							}
						} else {
							// Interior segment: 65 by 65 vertices, stride 65; e.g. step 2 writes
							// 32*32 quads, 6144 indices.
							for (int x=0; x<64; x += num_skips1) {
								for (int y=0; y<64; y += num_skips1) {
									indices[i,j][count++] = Convert.ToInt16(x*65+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips1)*65+y);
									indices[i,j][count++] = Convert.ToInt16(x*65+(y+num_skips1));
									indices[i,j][count++] = Convert.ToInt16(x*65+(y+num_skips1));
									indices[i,j][count++] = Convert.ToInt16((x+num_skips1)*65+y);
									indices[i,j][count++] = Convert.ToInt16((x+num_skips1)*65+(y+num_skips1));
								}
							}
						}
					}

					// Copies the whole CPU array into the index buffer from offset 0.
					terrain_index_buffer[i,j].SetData(indices[i,j],0,0);
				}
			}
		}


		private void SetupMatrices(){
			// The look-at target is position offset by a vector built from viewport_vertical and
			// viewport_horizontal, so the camera looks from position toward it with Z as up.
			Vector3 look_from = new Vector3(VectorXLength(this.viewport_vertical)*VectorXLength(this.viewport_horizontal),
			                                VectorXLength(this.viewport_vertical)*VectorYLength(this.viewport_horizontal),
			                                VectorYLength(this.viewport_vertical));
			// Vector3.Add changes look_from in place.
			look_from.Add(position);

			// the world view transform
			rendering_device.Transform.View = Matrix.LookAtLH(position, look_from, new Vector3(0,0,1));

			// the projection transform
			rendering_device.Transform.Projection = Matrix.PerspectiveFovLH((float)System.Math.PI/4,
			                                                                4.0f/3.0f, 1,
			                                                                clipping_range);
		}

		// make sure we can render
		private bool CanRender() {
			// Only the device, the map and the two terrain buffer arrays are checked; the selector
			// and spawn buffers are not.
			if (rendering_device == null) {
				return false;
			} else if (map == null) {
				return false;
			} else if (terrain_vertex_buffer == null) {
				return false;
			} else if (terrain_index_buffer == null) {
				return false;
			}

			return true;
		}


	}
}
