/*
 * Draws one frame of the heightmap editor and keeps the camera and editor state it relies on.
 * Render first checks that the Direct3D device is usable and rebuilds it if needed. It then draws
 * each terrain segment at a level of detail picked by its distance from the camera's 64-unit
 * square, followed by object meshes, water, the fading selector and the on-screen text, and
 * presents the frame. MoveCamera clamps the camera to the map and to the terrain height below it.
 * CreateHeightmap and update_options change the map or the settings and then dispose and re-create
 * the device through InitializeGraphics, so the buffers are built again from the new state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Threading;


using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace HeightmapEditor {
	public partial class HeightmapEditor : System.Windows.Forms.Form {

        /// <summary>
        /// Renders Graphical data for the heightmap, water and objects.
        /// </summary>
        private void Render() {
            // When rendering isn't possible, the frame is skipped and the thread sleeps 100 ms so
            // the calling loop doesn't spin at full speed.
            if (!CanRender()) {
                Thread.Sleep(100);
                return;
            }

				// TestCooperativeLevel throws while the device is lost or unusable. If this form
				// is active, the device is rebuilt; otherwise the thread waits 500 ms. Either way
				// the frame is skipped and the next call checks again.
				try {
                    rendering_device.TestCooperativeLevel();
				} catch {
                    if (System.Windows.Forms.Form.ActiveForm == this) {
                        rendering_device.Dispose();
                        this.InitializeGraphics();
                    } else {
                        Thread.Sleep(500);
                    }
					return;
				}

            // Converts the camera position to map units, then to a 64-unit segment square. For
            // example, X = 200 * scale_factor gives 200 / 64 = 3.125, which floors to 3. Index
            // buffers are rebuilt only when this square changes.
            int x_square = (int)Math.Floor(position.X / scale_factor / 64);
            int y_square = (int)Math.Floor(position.Y / scale_factor / 64);
            if (x_square != last_x_square || y_square != last_y_square) {
                last_x_square = x_square;
                last_y_square = y_square;

                this.UpdateTerrainIndexBuffer();
            }

            // Clear target buffers
            rendering_device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, bg_color, 1.0F, 0);

            // Begin Scene Render Batch
            rendering_device.BeginScene();

            // Submit Transformations & Assign Camera
            this.SetupMatrices();

            int i;
            int j;
			int distance_x, distance_y;
			int vertices_x, vertices_y, quads_x, quads_y;

			// Segments form a NumTextureSegments by NumTextureSegments grid, and each segment has
			// its own vertex buffer and index buffer.
			for (i = 0; i < map.NumTextureSegments; i++) {
				for (j = 0; j < map.NumTextureSegments; j++) {
					// This segment's distance in 64-unit squares from the camera's square, made
					// positive so one set of thresholds covers both directions.
					distance_x = last_x_square - i;
					if (distance_x < 0) {
						distance_x *= -1;
					}
					distance_y = last_y_square - j;
					if (distance_y < 0) {
						distance_y *= -1;
					}

					// Interior segments pass 65 vertices per side to the draw call, and the last
					// row or column passes 64. This count becomes the NumberOfVertices argument.
					vertices_x = 65;
					vertices_y = 65;
					if (i == map.NumTextureSegments - 1) {
						vertices_x = 64;
					}
					if (j == map.NumTextureSegments - 1) {
						vertices_y = 64;
					}

					quads_x = 0;
					quads_y = 0;
					// quads_x and quads_y count quads per side, giving 2 * quads_x * quads_y
					// triangles. Higher detail bands draw more quads. A segment beyond
					// lod_distance_5 keeps zero and is skipped.
					if (distance_x <= lod_distance_1 && distance_y <= lod_distance_1) {
						quads_x = 64;
						quads_y = 64;
						if (i == map.NumTextureSegments - 1) {
							quads_x = 63;
						}
						if (j == map.NumTextureSegments - 1) {
							quads_y = 63;
						}
					} else if (distance_x <= lod_distance_2 && distance_y <= lod_distance_2) {
						quads_x = 32;
						quads_y = 32;
						if (i == map.NumTextureSegments - 1) {
							quads_x = 21;
						}
						if (j == map.NumTextureSegments - 1) {
							quads_y = 21;
						}
					} else if (distance_x <= lod_distance_3 && distance_y <= lod_distance_3) {
						quads_x = 16;
						quads_y = 16;
						if (i == map.NumTextureSegments - 1) {
							quads_x = 9;
						}
						if (j == map.NumTextureSegments - 1) {
							quads_y = 9;
						}
					} else if (distance_x <= lod_distance_4 && distance_y <= lod_distance_4) {
						quads_x = 8;
						quads_y = 8;
						if (i == map.NumTextureSegments - 1) {
							quads_x = 7;
						}
						if (j == map.NumTextureSegments - 1) {
							quads_y = 7;
						}
					} else if (distance_x <= lod_distance_5 && distance_y <= lod_distance_5) {
						quads_x = 4;
						quads_y = 4;
						if (i == map.NumTextureSegments - 1) {
							quads_x = 3;
						}
						if (j == map.NumTextureSegments - 1) {
							quads_y = 3;
						}
					}

					if (quads_x > 0 && quads_y > 0) {

						// Setup Vertex Buffer
						rendering_device.SetStreamSource(0, terrain_vertex_buffer[i, j], 0, VertexInformation.GetFormatSize(terrain_vertex_data.Format));
						rendering_device.VertexFormat = terrain_vertex_data.Format;
                        rendering_device.Indices = terrain_index_buffer[i, j];

						// Only the nearest band uses the configured terrain_fill_mode, such as
						// wireframe. Every farther segment is drawn solid.
						if (distance_x <= lod_distance_1 && distance_y <= lod_distance_1) {
							rendering_device.RenderState.FillMode = terrain_fill_mode;
						} else {
							rendering_device.RenderState.FillMode = FillMode.Solid;
						}

                        // solid_render_mode 1 turns on texturing. Any other value draws the
                        // terrain untextured, with both stages set to null.
                        if (solid_render_mode == 1) {

                            // Setup Texture State Information
                            rendering_device.SamplerState[0].MinFilter = TextureFilter.Linear;
                            rendering_device.SamplerState[0].MagFilter = TextureFilter.Linear;
                            rendering_device.SamplerState[0].MipFilter = TextureFilter.Linear;

                            // Stage 0 multiplies the texture colour by the vertex diffuse colour.
                            // Resetting the coordinate index here undoes the switch to set 1 that
                            // the detail-texture fallback may have made for the previous segment.
                            rendering_device.TextureState[0].TextureCoordinateIndex = 0;
                            rendering_device.TextureState[0].ColorOperation = TextureOperation.Modulate;
                            rendering_device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
                            rendering_device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;

                            // Since we start at terrain_textures.GetUpperBound(0) and work our way down
                            // we need to backtrack to get the proper texture.
                            if (terrain_textures[map.NumTextureSegments - 1 - i, j] != null) {
                                rendering_device.SetTexture(0, terrain_textures[map.NumTextureSegments - 1 - i, j]);
                            } else if (detail_texture != null) {
                                rendering_device.TextureState[0].TextureCoordinateIndex = 1;
                                rendering_device.SetTexture(0, detail_texture);
                            } else if (default_texture != null) {
                                rendering_device.SetTexture(0, default_texture);
                            } else {
                                rendering_device.SetTexture(0, null);
                            }

                            // Stage 1 adds the detail texture over the stage 0 result with
                            // AddSigned. It does so only when both a segment texture and a detail
                            // texture exist; otherwise the stage is disabled so stage 0's output
                            // is final.
                            rendering_device.SamplerState[1].MinFilter = TextureFilter.Linear;
                            rendering_device.SamplerState[1].MagFilter = TextureFilter.Linear;
                            rendering_device.SamplerState[1].MipFilter = TextureFilter.Linear;

                            rendering_device.TextureState[1].TextureCoordinateIndex = 1;
                            rendering_device.TextureState[1].ColorArgument1 = TextureArgument.TextureColor;
                            rendering_device.TextureState[1].ColorArgument2 = TextureArgument.Current;

                            if (detail_texture != null && terrain_textures[map.NumTextureSegments - 1 - i, j] != null) {
                                rendering_device.TextureState[1].ColorOperation = TextureOperation.AddSigned;
                                rendering_device.SetTexture(1, detail_texture);
                            } else {
                                rendering_device.TextureState[1].ColorOperation = TextureOperation.Disable;
                                rendering_device.SetTexture(1, null);
                            }
                        } else {
                            rendering_device.SetTexture(0, null);
                            rendering_device.SetTexture(1, null);
                        }

						// Draw Primitives
						rendering_device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
							// BaseVertexIndex - Value added to each index value used to access the vertex buffer
							0,
							// MinimumVertexIndex - Minimum vertex index for vertices used during the call. This parameter is used for calculating the size of the vertex buffer.
							0,
							// NumberOfVertices - specifies the maximum index value used during this call. This parameter is used for calculating the size of the vertex buffer.
							vertices_x * vertices_y,
							// The offset in the index buffer of the starting location of the indexed primitive data to be rendered.
							0,
							// The number of primitives to render.
							(quads_x * quads_y * 2));

					}
				}
			}
			// Clean up settings
			rendering_device.SetTexture(0, null);
			// Restores texture state after the terrain loop and switches to the PositionColored
			// format that the object, selector and water buffers below are bound with.
			rendering_device.TextureState[0].TextureCoordinateIndex = 0;
			rendering_device.SetTexture(1, null);
			rendering_device.TextureState[1].ColorOperation = TextureOperation.Disable;
			rendering_device.RenderState.FillMode = terrain_fill_mode;
            rendering_device.RenderState.CullMode = Cull.None;
			rendering_device.VertexFormat = CustomVertex.PositionColored.Format;

            // Objects
            if (num_static_triangles > 0 && display_static) {
				// Each object buffer is drawn as a non-indexed triangle list, and only when its
				// triangle count is above zero and its display flag is set.
				rendering_device.SetStreamSource(0, object_static_vertex_buffer, 0, VertexInformation.GetFormatSize(CustomVertex.PositionColored.Format));
				rendering_device.DrawPrimitives(PrimitiveType.TriangleList, 0, num_static_triangles);
			}
			if (num_control_triangles > 0 && display_control) {
				rendering_device.SetStreamSource(0, object_control_vertex_buffer, 0, VertexInformation.GetFormatSize(CustomVertex.PositionColored.Format));
				rendering_device.DrawPrimitives(PrimitiveType.TriangleList, 0, num_control_triangles);
			}
			if (num_soldier_triangles > 0 && display_spawns) {
				rendering_device.SetStreamSource(0, object_soldier_vertex_buffer, 0, VertexInformation.GetFormatSize(CustomVertex.PositionColored.Format));
				rendering_device.DrawPrimitives(PrimitiveType.TriangleList, 0, num_soldier_triangles);
			}
			if (num_spawn_triangles > 0 && display_objects) {
                rendering_device.SetStreamSource(0, object_spawn_vertex_buffer, 0, VertexInformation.GetFormatSize(CustomVertex.PositionColored.Format));
                rendering_device.DrawPrimitives(PrimitiveType.TriangleList, 0, num_spawn_triangles);
			}
			// During the detailed meshes, culling is counter-clockwise in wireframe mode and off
			// otherwise. Every path through this block leaves CullMode at CounterClockwise for the
			// water and the selector.
			if (num_detailed > 0 && display_static) {
				if (terrain_fill_mode == FillMode.WireFrame) {
					rendering_device.RenderState.CullMode = Cull.CounterClockwise;
				} else {
                    rendering_device.RenderState.CullMode = Cull.None;
				}
				// object_vertex_buffers, object_index_buffers, object_vb_v_count and
				// object_vb_tri_count are parallel arrays read at index i for each of the
				// num_detailed meshes.
				for (i = 0; i < num_detailed; i++) {
                    rendering_device.SetStreamSource(0, object_vertex_buffers[i], 0, VertexInformation.GetFormatSize(CustomVertex.PositionColored.Format));
					rendering_device.Indices = object_index_buffers[i];
					rendering_device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, object_vb_v_count[i], 0, object_vb_tri_count[i]);
				}
				if (terrain_fill_mode != FillMode.WireFrame) {
                    rendering_device.RenderState.CullMode = Cull.CounterClockwise;
				}
			} else {
                rendering_device.RenderState.CullMode = Cull.CounterClockwise;
			}

            // Water
			if (render_water && map.WaterLevel > 0) {
				// Water is drawn only when render_water is set and WaterLevel is above zero. Its
				// vertex buffer is refreshed every frame before two triangles are drawn from it.
				this.UpdateWaterVertexBuffer();

                rendering_device.SetStreamSource(0, water_vertex_buffer, 0, VertexInformation.GetFormatSize(CustomVertex.PositionColoredTextured.Format));
                rendering_device.VertexFormat = CustomVertex.PositionColoredTextured.Format;
                rendering_device.RenderState.FillMode = FillMode.Solid;

                // Alpha blending
                rendering_device.RenderState.AlphaBlendEnable = true;
                // With these factors the result is src*dst + dst*src = 2*src*dst. A mid-grey water
                // colour of 0.5 leaves the terrain unchanged, darker values darken it and lighter
                // values brighten it.
                rendering_device.RenderState.SourceBlend = Blend.DestinationColor;
                rendering_device.RenderState.DestinationBlend = Blend.SourceColor;

                // Without a water texture, stage 0 keeps the sampler and stage settings from
                // earlier in the frame, and its texture stays null from the cleanup above.
                if (water_texture != null) {
                    rendering_device.SamplerState[0].MinFilter = TextureFilter.Linear;
                    rendering_device.SamplerState[0].MagFilter = TextureFilter.Linear;
                    rendering_device.SamplerState[0].MipFilter = TextureFilter.Linear;

                    rendering_device.TextureState[0].ColorOperation = TextureOperation.Modulate;
                    rendering_device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
                    rendering_device.TextureState[0].ColorArgument2 = TextureArgument.Diffuse;
                    rendering_device.TextureState[0].AlphaOperation = TextureOperation.Disable;

                    rendering_device.SetTexture(0, water_texture);
                }

                rendering_device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);

                // Blending is switched off so it doesn't carry into the next frame's opaque
                // terrain.
                rendering_device.RenderState.AlphaBlendEnable = false;
            }

			// visible_time is in seconds. With visible_time 0, nothing is shown.
			if (DateTime.Now.Ticks - this.selector_update_time.Ticks < this.selector_visible_time * TimeSpan.TicksPerSecond) {
                // The selector stays visible while fewer than selector_visible_time seconds have
                // passed since display_selector was called. Its vertex buffer is refreshed every
                // frame while it is shown.
                this.UpdateSelectorVertexBuffer();

				rendering_device.RenderState.AlphaBlendEnable = true;
                // Standard alpha blending weights the selector by its vertex alpha over the scene
                // behind it.
                rendering_device.RenderState.SourceBlend = Blend.SourceAlpha;
                rendering_device.RenderState.DestinationBlend = Blend.InvSourceAlpha;

				// Render Selector Square
				rendering_device.SetStreamSource(0, selector_vertex_buffer, 0, VertexInformation.GetFormatSize(CustomVertex.PositionColored.Format));
				rendering_device.VertexFormat = CustomVertex.PositionColored.Format;
				rendering_device.RenderState.FillMode = FillMode.Solid;
				// Disabling stage 0 makes the selector use vertex colour only, whatever texture
				// state the water left.
				rendering_device.TextureState[0].ColorOperation = TextureOperation.Disable;
				// 0 - start vertex index value, 2 - number of primitives to render
				rendering_device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);

				rendering_device.RenderState.AlphaBlendEnable = false;

                float elapsed_fraction;
                int alpha;
                float last_part;
				// There are 1e7 ticks per second, and the outer test keeps a visible time of 0 out
				// of this division. Alpha is 255 for the first half of the time, then comes from
				// elapsed time over half the visible time, modulo 1. With visible time 4 and 3 s
				// elapsed: 3e7 / 2e7 = 1.5, mod 1 gives 0.5, so alpha is 127.
				elapsed_fraction = (DateTime.Now.Ticks - this.selector_update_time.Ticks) / (this.selector_visible_time * 1e7f);
				alpha = 0;
				if (elapsed_fraction < 0.5f) {
					alpha = 255;
				} else {
					last_part = (DateTime.Now.Ticks - this.selector_update_time.Ticks) / (this.selector_visible_time * 5.0e6f);
					last_part = last_part % 1;
					alpha = (int)(255 - (last_part * 255));
				}

				// The tile X counts back from the far end of the segment grid, matching the
				// reversed terrain_textures lookup, and Y counts forward; both subtract the map's
				// texture offsets. For example, with 16 segments, zero offsets and selector
				// 130,70, the tile is 13,1. The suffix is shown only when both values are
				// non-negative.
				int tile_x = map.NumTextureSegments - 1 - map.TextureXOffset - selector_x / 64;
				int tile_y = selector_y / 64 - map.TextureYOffset;
				bool has_tile = false;
				if (tile_x >= 0 && tile_y >= 0) {
					has_tile = true;
				}
				// Produces text such as "Selected: 0130x, 0070y, 0042z (tx13x01)", drawn 80 pixels
				// above the bottom edge with the fade alpha.
				large_font_manager.DrawText(20, rendering_device.PresentationParameters.BackBufferHeight - 80, Color.FromArgb(alpha, Color.White.R, Color.White.G, Color.White.B), "Selected: " + selector_x.ToString().PadLeft(4, '0') + "x, " + selector_y.ToString().PadLeft(4, '0') + "y, " + map[selector_x, selector_y].ToString().PadLeft(4, '0') + "z" + (has_tile == false ? "" : " (tx" + tile_x.ToString().PadLeft(2, '0') + "x" + tile_y.ToString().PadLeft(2, '0') + ")"));
			}

            Color OsdColor = Color.White;

			if (osd_display_position) {
				// The camera position is divided back into map units with scale_factor and
				// zdelta_factor and truncated for display.
				large_font_manager.DrawText(20, rendering_device.PresentationParameters.BackBufferHeight - 50, OsdColor, "Camera:  " + ((int)(position.X / scale_factor)).ToString().PadLeft(4, '0') + "x, " + ((int)(position.Y / scale_factor)).ToString().PadLeft(4, '0') + "y, " + ((int)(position.Z / zdelta_factor)).ToString().PadLeft(4, '0') + "z");
			}

			if (osd_display_framerate) {
				// Shows the count from the last completed interval in UpdateFrameStats, not the
				// frame in progress.
				large_font_manager.DrawText((rendering_device.PresentationParameters.BackBufferWidth - 125), rendering_device.PresentationParameters.BackBufferHeight - 50, OsdColor, frames_last_second.ToString().PadLeft(3, '0') + " FPS");
			}

			if (osd_display_tool && current_mode == EditorMode.Terrain) {
				// The tool increment is shown only in Terrain mode.
				large_font_manager.DrawText((rendering_device.PresentationParameters.BackBufferWidth - 65), 30, OsdColor, increment_factor.ToString().PadLeft(2, '0'));
			}

			if (osd_display_mode) {
				// Any mode other than Terrain or Objects shows an empty label.
				string mode_text = "";
				if (current_mode == EditorMode.Terrain) {
					mode_text = "Terrain";
				} else if (current_mode == EditorMode.Objects) {
					mode_text = "Map Objects";
				}
				large_font_manager.DrawText(20, 30, OsdColor, mode_text);
			}

			// The object info text uses the same timing and fade as the selector text, driven by
			// the osd_object fields. CreateHeightmap sets its visible time to 0, which hides it.
			if (DateTime.Now.Ticks - this.osd_object_update_time.Ticks < this.osd_object_visible_time * TimeSpan.TicksPerSecond) {
                float elapsed_fraction;
                int alpha;
                float last_part;
				elapsed_fraction = (DateTime.Now.Ticks - this.osd_object_update_time.Ticks) / (this.osd_object_visible_time * 1e7f);
				alpha = 0;
				if (elapsed_fraction < 0.5f) {
					alpha = 255;
				} else {
					last_part = (DateTime.Now.Ticks - this.osd_object_update_time.Ticks) / (this.osd_object_visible_time * 5.0e6f);
					last_part = last_part % 1;
					alpha = (int)(255 - (last_part * 255));
				}
                small_font_manager.DrawText(20, 60, Color.FromArgb(alpha, Color.White.R, Color.White.G, Color.White.B), osd_object_info);
            }

            // End Scene Render Batch
            rendering_device.EndScene();

            // Display Back-buffer
            try {
                // Exceptions from Present are dropped. A lost device is caught by the
                // cooperative-level check at the top of the next call.
                rendering_device.Present();
            } catch {
            }

			// Called once per drawn frame. Frames skipped by the early returns above are not
			// counted.
			this.UpdateFrameStats();

            // Throttles drawing while another window is active.
            if (System.Windows.Forms.Form.ActiveForm != this) {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Updates the FPS statistics
        /// </summary>
        private void UpdateFrameStats() {
            // We hit another frame, so increment frame counter
            frames_this_second++;

            // Has Another Second Elapsed?
            TimeSpan since_last = new TimeSpan(DateTime.Now.Ticks - last_ticks);
            // The counter is published and reset only after more than one second has passed since
            // last_ticks. For example, 61 frames over 1.02 s displays as 61 FPS.
            if (since_last.TotalSeconds > 1) {
                frames_last_second = frames_this_second;
                last_ticks = DateTime.Now.Ticks;
                frames_this_second = 0;
            }
		}

        /// <summary>
        /// Sets the position of the camera relative to the world
        /// </summary>
        /// <param name="delta_x">Offset for the x axis</param>
        /// <param name="delta_y">Offset for the y axis</param>
        /// <param name="delta_z">Offset for the z axis</param>
        private void MoveCamera(float delta_x, float delta_y, float delta_z) {
            // Setup X Movement
            position.X += delta_x;
			// X is kept between 0 and (Width - 1) * scale_factor, the position of the last column
			// of samples.
			if (position.X < 0) {
				position.X = 0;
			} else if (position.X > (map.Width - 1) * scale_factor) {
				position.X = (map.Width - 1) * scale_factor;
			}

            // Setup Y Movement
            position.Y += delta_y;
			if (position.Y < 0) {
				position.Y = 0;
			} else if (position.Y > (map.Height - 1) * scale_factor) {
				position.Y = (map.Height - 1) * scale_factor;
			}

            // Move Z
            position.Z += delta_z;
			// Z is kept at least one height unit above the terrain sample under the camera and at
			// most 1024 * zdelta_factor * yScale. X and Y are clamped first, so the floored
			// indices stay inside the map.
			if (position.Z < (map[(int)Math.Floor(position.X / scale_factor), (int)Math.Floor(position.Y / scale_factor)] + 1) * zdelta_factor) {
				position.Z = (map[(int)Math.Floor(position.X / scale_factor), (int)Math.Floor(position.Y / scale_factor)] + 1) * zdelta_factor;
			} else if (position.Z > 1024 * zdelta_factor * map.yScale) {
				position.Z = (float)(1024 * zdelta_factor * map.yScale);
			}
		}

        /// <summary>
        /// Sets the position of the camera relative to the world
        /// </summary>
        /// <param name="x">The X location of the camera to set</param>
        /// <param name="y">The Y location of the camera to set</param>
        /// <param name="z">The Z location of the camera to set</param>
        private void SetCamera(float x, float y, float z) {
			// Passes the difference from the current position, so absolute positions go through
			// the same clamping as relative moves.
			MoveCamera(x - this.position.X, y - this.position.Y, z - this.position.Z);
        }

        /// <summary>
        /// Sets the position of the camera relative to the world with Z unchanged
        /// </summary>
        /// <param name="x">The X location of the camera to set</param>
        /// <param name="y">The Y location of the camera to set</param>
        private void SetCamera(float x, float y) {
			// The Z delta is 0, but Z is still clamped to the terrain height at the new X and Y.
			MoveCamera(x - this.position.X, y - this.position.Y, 0);
        }

		/// <summary>
		/// Builds a new map and, when a filename is given, loads it with the reader for the file
		/// type. On an exception, the previous map is kept, or a blank map of the requested size is
		/// created, a message is shown and the method returns before any editor state is reset.
		/// </summary>
		private void CreateHeightmap(string filename, int width, int height, FileType type) {
			BF1942Map original_map = map;
			try {
				map = new BF1942Map(width, height, this.game_type);
				if (filename != null) {
					if (type == FileType.BF1942) {
						map.LoadBF1942Heightmap(filename, width, height);
					} else if (type == FileType.Raw8Bit) {
						map.Import8bitRaw(filename, width, height);
					} else if (type == FileType.Bitmap) {
						map.ImportBitmap(filename);
					}
				}
			} catch (Exception e) {
				if (original_map != null) {
					map = original_map;
				} else {
					map = new BF1942Map(width, height, this.game_type);
				}
				if (type == FileType.BF1942) {
                    MessageBox.Show("The file specified is an either an invalid heightmap or incorrect dimensions specified!" + e.ToString(), "Could not open Heightmap File");
				} else if (type == FileType.Raw8Bit) {
                    MessageBox.Show("The 8-BIT Raw file specified is an invalid heightmap or incorrect dimensions specified!", "Could not import 8-Bit RAW");
				} else if (type == FileType.Bitmap) {
					MessageBox.Show("The Bitmap file specified is an invalid heightmap or incorrect dimensions specified", "Could not import Bitmap");
				}
				return;
			}

            // Set Falloff Factor
			if (falloff_factor == 1) {
				map.falloff_factor = FalloffFactor.None;
			} else if (falloff_factor == 2) {
				map.falloff_factor = FalloffFactor.Linear;
			} else {
				map.falloff_factor = FalloffFactor.Quadratic;
			}

			// Undo and redo history is cleared because it refers to the map that was just
			// replaced.
			undo_remove_all();
			redo_remove_all();

			// A fresh texture array sized to the new segment count starts with all entries null,
			// so terrain falls back to the detail or default texture until textures are assigned.
			terrain_textures = new Texture[map.NumTextureSegments, map.NumTextureSegments];
			selector_x = 0;
			selector_y = 0;
			// Zero visible times hide the selector and the object info until they are set again.
			selector_visible_time = 0;
			selector_update_time = DateTime.Now;
			osd_object_info = "";
			osd_object_visible_time = 0;
			osd_object_update_time = DateTime.Now;

			// We update the terrain vertex buffers ourselves in update_display.
			// Object stuff...
			object_bbdata = new ObjectBoundingBox("objects.xml", "meshes/");
			// Object bounding boxes and models are reloaded from objects.xml and the meshes
			// directory, sized to the new map's world size and dimensions.
			object_models = new ObjectModels(@"meshes", scale_factor, zdelta_factor, map.WorldSize, map.Width, map.Height);


			// Moves the camera to the map origin at 128 height units. MoveCamera raises it further
			// if the terrain there is higher. The view angles are reset to 45 horizontal and -22.5
			// vertical.
			this.SetCamera(0, 0, 128 * zdelta_factor);
			viewport_horizontal = 45;
			viewport_vertical = -22.5F;

			// Resets the mode and tool selections and refreshes each toolbar to match.
			current_mode = EditorMode.Terrain;
			update_toolbar();
			current_terrain_tool = TerrainTool.Increase;
			update_terrain_toolbar();
			current_object_tool = ObjectTool.Info;
			update_objects_toolbar();
			current_object_mode = ObjectMode.Static;
			update_object_mode_context();

			// Re-creating the device rebuilds the graphics for the new map.
			this.update_display();
		}

		/// <summary>
		/// Disposes and rebuilds the device only when one exists; with no device this does nothing.
		/// </summary>
		private void update_display() {
            if (rendering_device != null) {
                rendering_device.Dispose();
                this.InitializeGraphics();
            }
		}

		/// <summary>
		/// time_delta is in seconds and restarts the selector timer that Render checks, so each
		/// call shows the selector again for the full time.
		/// </summary>
		private void display_selector(int x, int y, int time_delta) {
			selector_x = x;
			selector_y = y;
			selector_visible_time = time_delta;
			selector_update_time = DateTime.Now;
		}

        private void update_options() {
            // Read in options
			editing_speed = (int)configuration.GetValue("editing_speed");
			bg_color = (Color)configuration.GetValue("background_color");
			wireframe_color = (Color)configuration.GetValue("wireframe_color");
			lod_setting = (int)configuration.GetValue("level_of_detail");
            solid_render_mode = (int)configuration.GetValue("solid_render_mode");
			information_time = (decimal)configuration.GetValue("information_time");
			falloff_factor = (int)configuration.GetValue("falloff_factor");

			if (map != null) {
				if (falloff_factor == 1) {
					map.falloff_factor = FalloffFactor.None;
				} else if (falloff_factor == 2) {
					map.falloff_factor = FalloffFactor.Linear;
				} else {
					map.falloff_factor = FalloffFactor.Quadratic;
				}
			}

			// Thresholds are distances in segment squares for each band. With setting 1, distances
			// 0, 1 and 2 reach bands 1 to 3, and a distance of 3 passes no band, so that segment
			// is skipped. Setting 5 draws every segment within 16 squares at full detail. Values
			// outside 1 to 5 keep the previous thresholds.
			if (lod_setting == 1) {
				lod_distance_1 = 0;
				lod_distance_2 = 1;
				lod_distance_3 = 2;
				lod_distance_4 = 0;
				lod_distance_5 = 0;
				clipping_range = 110 * scale_factor;
			} else if (lod_setting == 2) {
				lod_distance_1 = 1;
				lod_distance_2 = 2;
				lod_distance_3 = 3;
				lod_distance_4 = 4;
				lod_distance_5 = 5;
				clipping_range = 300 * scale_factor;
			} else if (lod_setting == 3) {
				lod_distance_1 = 1;
				lod_distance_2 = 3;
				lod_distance_3 = 5;
				lod_distance_4 = 6;
				lod_distance_5 = 7;
				clipping_range = 350 * scale_factor;
			} else if (lod_setting == 4) {
				lod_distance_1 = 2;
				lod_distance_2 = 4;
				lod_distance_3 = 5;
				lod_distance_4 = 6;
				lod_distance_5 = 8;
				clipping_range = 450 * scale_factor;
			} else if (lod_setting == 5) {
				lod_distance_1 = 16;
				lod_distance_2 = 16;
				lod_distance_3 = 16;
				lod_distance_4 = 16;
				lod_distance_5 = 16;
				clipping_range = 1024 * scale_factor;
			}

			// Update
            if (rendering_device != null) {
                rendering_device.Dispose();
                this.InitializeGraphics();
            }
        }

        /// <summary>
        /// Returns the cosine of an angle given in degrees; the constant is pi / 180.
        /// </summary>
        private float VectorXLength(float degrees) {
            return (float)(Math.Cos(degrees * 0.017453292519943295));
        }

        /// <summary>
        /// Returns the sine of an angle given in degrees, using the same conversion as
        /// VectorXLength.
        /// </summary>
        private float VectorYLength(float degrees) {
            return (float)(Math.Sin(degrees * 0.017453292519943295));
        }

        /// <summary>
        /// Builds a pitch from Z, a yaw from Y and a roll from X plus 90, each converted from
        /// degrees, and multiplies them in the order q1 * q2 * q3. A zero rotation still yields a
        /// 90-degree roll, and reordering the product changes the combined rotation.
        /// </summary>
        private static Matrix GenerateRotationalMatrix(Vector3 rotation) {
            // Convert rotation on three axes to radians
            Quaternion q1 = Quaternion.RotationYawPitchRoll(0, (float)(rotation.Z * 0.017453292519943295), 0);
            Quaternion q2 = Quaternion.RotationYawPitchRoll((float)(rotation.Y * 0.017453292519943295), 0, 0);
            Quaternion q3 = Quaternion.RotationYawPitchRoll(0, 0, (float)((rotation.X + 90) * 0.017453292519943295));

            // Combine rotations to create one quaterion
            Quaternion q = q1 * q2 * q3;

            // Create new matrix using rotation matrix q
            return Matrix.RotationQuaternion(q);
        }

	}
}
