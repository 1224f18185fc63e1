/*
 * Casts a ray from a mouse position into the scene and tests it against triangles, either to
 * report the placed objects under the cursor or to select a heightmap cell; it also applies
 * whole-map terrain tools and holds the program's entry loop. Each picking method builds the ray
 * the same way. It maps the pixel through the projection matrix to a view-space direction at depth
 * 1, rotates that direction by the inverse view matrix, and takes the camera position from the
 * inverse view's translation row. Candidate shapes are then handed to intersect_triangle. Results
 * leave through the on-screen info fields or a ref Point. edit_all_terrain changes every cell and
 * then refreshes the camera and vertex buffer.
 */
namespace HeightmapEditor
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using Microsoft.DirectX.DirectInput;

	public partial class HeightmapEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// World units per heightmap cell along X and Y. Picking multiplies cell indices by it and
		/// divides the camera position by it to get back to cells; with 8, cell 10 spans 76 to 84
		/// (9.5*8 to 10.5*8).
		/// </summary>
		private static float scale_factor = 8f;
		/// <summary>
		/// Multiplier from stored height values to render Z, shared by terrain vertices, object
		/// centres, box Z extents and the marker offset.
		/// </summary>
		private static float zdelta_factor = 2f;
		/// <summary>
		/// Base step for Increase, Decrease, Sharpen and Roughen in edit_all_terrain; it is
		/// multiplied by increment_factor, and Shift quarters it to 32.
		/// </summary>
		private static int editing_height_factor = 128;

		/// <summary>
		/// Tests the ray under a screen point against every object and writes a text report of all
		/// hits, not just the nearest, to osd_object_info. If nothing is hit the previous report
		/// stays. Objects with bounding data get a box when use_bbox is set; all others get a small
		/// flat marker square.
		/// </summary>
		private void pick_objects_info(int screen_x, int screen_y, bool use_bbox, ObjectsFile objects)
		{
			// Without a device there are no projection or view matrices, so nothing is picked.
			if (rendering_device != null) {
				ArrayList list = new ArrayList();

				Microsoft.DirectX.Matrix projection_matrix = rendering_device.Transform.Projection;
				Vector3 screenpoint = new Vector3();
				// Turns the pixel into normalized device X in [-1, 1], then divides by the
				// projection's X scale; for a width of 800 and x = 600, 1200/800 - 1 = 0.5, then
				// 0.5/M11.
				screenpoint.X = (((((float)(2*screen_x))/((float)rendering_device.PresentationParameters.BackBufferWidth))-1)/projection_matrix.M11);
				// Negated because screen rows grow downward while view-space Y grows upward; row 0
				// gives +1/M22.
				screenpoint.Y = -(((((float)(2*screen_y))/((float)rendering_device.PresentationParameters.BackBufferHeight))-1)/projection_matrix.M22);
				screenpoint.Z = 1.0f;
				
				Matrix view_matrix = rendering_device.Transform.View;
				Matrix inverse_view = Microsoft.DirectX.Matrix.Invert(view_matrix);
				Vector3 ray_dir = new Vector3();
				Vector3 ray_pos = new Vector3();
				
				// Only the upper 3x3 of the inverse view is applied, so the direction is rotated
				// into world space without translation; it is not normalized.
				ray_dir.X = screenpoint.X*inverse_view.M11 + 
					screenpoint.Y*inverse_view.M21 +
					screenpoint.Z*inverse_view.M31;
				ray_dir.Y = screenpoint.X*inverse_view.M12 + 
					screenpoint.Y*inverse_view.M22 +
					screenpoint.Z*inverse_view.M32;
				ray_dir.Z = screenpoint.X*inverse_view.M13 + 
					screenpoint.Y*inverse_view.M23 +
					screenpoint.Z*inverse_view.M33;

				// The inverse view's translation row is the camera's world position, which becomes
				// the ray origin.
				ray_pos.X = inverse_view.M41;
				ray_pos.Y = inverse_view.M42;
				ray_pos.Z = inverse_view.M43;

				int object_count = objects.num_objects();
				for (int i = 0; i < object_count; i++) {
					Hashtable obj = objects[i];
					Vector3 absolute_pos = (Vector3)obj["absolutePosition"];
					Vector3 rotation = (Vector3)obj["rotation"];
					Vector3 scale = (Vector3)obj["geometry.scale"];

					// Stored X is mirrored (WorldSize - X) and scaled from world size to cells and
					// then to render units. Stored Z becomes render Y, and stored Y becomes render
					// Z. With WorldSize 1024, Width 256 and X = 256: 768/1024*256*8 = 1536.
					Vector3 center = new Vector3((map.WorldSize - absolute_pos.X)/map.WorldSize*map.Width*scale_factor, absolute_pos.Z/map.WorldSize*map.Height*scale_factor, absolute_pos.Y*zdelta_factor);
					Vector3 p1, p2, p3, p4, p5, p6;

					// The box corners are rotated around the object origin before center is
					// added, so the rotation must come first.
					Matrix rot = GenerateRotationalMatrix(rotation);

					// A box is used only when use_bbox is set and object_bbdata has an entry for
					// this type; otherwise the marker square below is used.
					if (use_bbox && object_bbdata.Contains((string)obj["ObjectType"])) {
						object_bbox bbox = object_bbdata[((string)obj["ObjectType"])];

						// If the type's mesh file exists, the full eight-corner box is tested on
						// six faces; otherwise only the four corners at the point2 level form a
						// single rectangle.
						if (File.Exists("meshes/"+(string)obj["ObjectType"]+".sm")) {
							// Corners take X from point6 or point3, Y from point4 or point1, and Z
							// from point2 (bp1 to bp4) or point5 (bp5 to bp8). X and Y are scaled
							// like center, while Z uses only scale.Z and zdelta_factor.
							Vector3 bp1 = new Vector3((float)(bbox.point6*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point4*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp2 = new Vector3((float)(bbox.point3*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point4*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp3 = new Vector3((float)(bbox.point6*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point1*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp4 = new Vector3((float)(bbox.point3*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point1*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp5 = new Vector3((float)(bbox.point6*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point4*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point5*scale.Z*zdelta_factor));
							Vector3 bp6 = new Vector3((float)(bbox.point3*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point4*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point5*scale.Z*zdelta_factor));
							Vector3 bp7 = new Vector3((float)(bbox.point6*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point1*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point5*scale.Z*zdelta_factor));
							Vector3 bp8 = new Vector3((float)(bbox.point3*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point1*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point5*scale.Z*zdelta_factor));

							bp1.TransformCoordinate(rot);
							bp2.TransformCoordinate(rot);
							bp3.TransformCoordinate(rot);
							bp4.TransformCoordinate(rot);
							bp5.TransformCoordinate(rot);
							bp6.TransformCoordinate(rot);
							bp7.TransformCoordinate(rot);
							bp8.TransformCoordinate(rot);

							bp1 += center;
							bp2 += center;
							bp3 += center;
							bp4 += center;
							bp5 += center;
							bp6 += center;
							bp7 += center;
							bp8 += center;

							// Each face is two triangles, and the else chain stops at the first
							// face hit so an object enters the list once. The first two faces are
							// the point2 and point5 levels, and the rest are the sides.
							if (intersect_triangle(ray_pos, ray_dir, bp4, bp3, bp2) ||
								intersect_triangle(ray_pos, ray_dir, bp2, bp3, bp1)) {
								list.Add(obj);
							} else {
								if (intersect_triangle(ray_pos, ray_dir, bp8, bp7, bp6) ||
									intersect_triangle(ray_pos, ray_dir, bp6, bp7, bp5)) {
									list.Add(obj);
								} else {
									if (intersect_triangle(ray_pos, ray_dir, bp4, bp3, bp8) ||
										intersect_triangle(ray_pos, ray_dir, bp8, bp3, bp7)) {
										list.Add(obj);
									} else {
										if (intersect_triangle(ray_pos, ray_dir, bp2, bp1, bp6) ||
											intersect_triangle(ray_pos, ray_dir, bp6, bp1, bp5)) {
											list.Add(obj);
										} else {
											if (intersect_triangle(ray_pos, ray_dir, bp4, bp2, bp6) ||
												intersect_triangle(ray_pos, ray_dir, bp4, bp8, bp6)) {
												list.Add(obj);
											} else {
												if (intersect_triangle(ray_pos, ray_dir, bp3, bp1, bp5) ||
													intersect_triangle(ray_pos, ray_dir, bp3, bp7, bp5)) {
													list.Add(obj);
												}
											}
										}
									}
								}
							}
						} else {
							// Only the point2-level rectangle is tested here, so the ray must
							// cross that one face to count.
							Vector3 bp1 = new Vector3((float)(bbox.point6*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point4*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp2 = new Vector3((float)(bbox.point3*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point4*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp3 = new Vector3((float)(bbox.point6*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point1*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));
							Vector3 bp4 = new Vector3((float)(bbox.point3*scale.X/map.WorldSize)*map.Width*scale_factor,
													  (float)(bbox.point1*scale.Y/map.WorldSize)*map.Height*scale_factor,
													  (float)(bbox.point2*scale.Z*zdelta_factor));

							bp1.TransformCoordinate(rot);
							bp2.TransformCoordinate(rot);
							bp3.TransformCoordinate(rot);
							bp4.TransformCoordinate(rot);

							bp1 += center;
							bp2 += center;
							bp3 += center;
							bp4 += center;

							if (intersect_triangle(ray_pos, ray_dir, bp4, bp3, bp2) ||
								intersect_triangle(ray_pos, ray_dir, bp2, bp3, bp1)) {
								list.Add(obj);
							}
						}
					} else {
						// The marker lies at center shifted by 0.15*scale_factor (1.2 units) in X
						// and Y and raised by object_z_offset*zdelta_factor, and is tested as the
						// two triangles below.
						p1 = new Vector3(center.X - 0.15f*scale_factor, center.Y - 0.15f*scale_factor, center.Z + object_z_offset*zdelta_factor);
						p2 = new Vector3(center.X + 0.15f*scale_factor, center.Y - 0.15f*scale_factor, center.Z + object_z_offset*zdelta_factor);
						p3 = new Vector3(center.X - 0.15f*scale_factor, center.Y + 0.15f*scale_factor, center.Z + object_z_offset*zdelta_factor);
						p4 = new Vector3(center.X - 0.15f*scale_factor, center.Y + 0.15f*scale_factor, center.Z + object_z_offset*zdelta_factor);
						p5 = new Vector3(center.X + 0.15f*scale_factor, center.Y - 0.15f*scale_factor, center.Z + object_z_offset*zdelta_factor);
						p6 = new Vector3(center.X + 0.15f*scale_factor, center.Y + 0.15f*scale_factor, center.Z + object_z_offset*zdelta_factor);

						if (intersect_triangle(ray_pos, ray_dir, p1, p2, p3) ||
							intersect_triangle(ray_pos, ray_dir, p4, p5, p6)) {
							list.Add(obj);
						}
					}
				}

				// Each hit adds a block giving type, position, rotation, scale and source line
				// number, followed by a blank line.
				if (list.Count > 0) {
					String info = "";
					foreach (Hashtable obj in list) {
						Vector3 absolute_pos = (Vector3)obj["absolutePosition"];
						Vector3 rotation = (Vector3)obj["rotation"];
						Vector3 scale = (Vector3)obj["geometry.scale"];

						info += ((string)obj["ObjectType"])+"\r\n";
						info += "Position: "+absolute_pos.X.ToString()+" / "+absolute_pos.Y.ToString()+" / "+absolute_pos.Z.ToString()+"\r\n";
						info += "Rotation: "+rotation.X.ToString()+" / "+rotation.Y.ToString()+" / "+rotation.Z.ToString()+"\r\n";
						info += "Scale: "+scale.X.ToString()+" / "+scale.Y.ToString()+" / "+scale.Z.ToString()+"\r\n";
						info += "Line Number: "+obj["LineNumber"].ToString()+"\r\n";
						info += "\r\n";
					}
					// Stamps when the report changed and for how long it should show;
					// information_time is cast to int.
					osd_object_update_time = DateTime.Now;
					osd_object_visible_time = (int)information_time;
					// The text ends in "\r\n\r\n", so dropping two characters leaves it ending in
					// a single line break.
					osd_object_info = info.Substring(0, info.Length-2);
				}
			}
		}

		/// <summary>
		/// Tests every cell in a window around the camera, collects all cells that are hit, and
		/// writes to selected the one whose index lies nearest the camera's cell position in the XY
		/// plane. This is not the distance along the ray. Returns false and leaves selected
		/// untouched when there is no device or no hit.
		/// </summary>
		private bool pick_closest_triangle(int screen_x, int screen_y, ref Point selected)
		{
			if (rendering_device != null) {
				ArrayList list = new ArrayList();

				Microsoft.DirectX.Matrix projection_matrix = rendering_device.Transform.Projection;
				Vector3 screenpoint = new Vector3();
				screenpoint.X = (((((float)(2*screen_x))/((float)rendering_device.PresentationParameters.BackBufferWidth))-1)/projection_matrix.M11);
				screenpoint.Y = -(((((float)(2*screen_y))/((float)rendering_device.PresentationParameters.BackBufferHeight))-1)/projection_matrix.M22);
				screenpoint.Z = 1.0f;
				
				Matrix view_matrix = rendering_device.Transform.View;
				Matrix inverse_view = Microsoft.DirectX.Matrix.Invert(view_matrix);
				Vector3 ray_dir = new Vector3();
				Vector3 ray_pos = new Vector3();
				
				ray_dir.X = screenpoint.X*inverse_view.M11 + 
					screenpoint.Y*inverse_view.M21 +
					screenpoint.Z*inverse_view.M31;
				ray_dir.Y = screenpoint.X*inverse_view.M12 + 
					screenpoint.Y*inverse_view.M22 +
					screenpoint.Z*inverse_view.M32;
				ray_dir.Z = screenpoint.X*inverse_view.M13 + 
					screenpoint.Y*inverse_view.M23 +
					screenpoint.Z*inverse_view.M33;

				ray_pos.X = inverse_view.M41;
				ray_pos.Y = inverse_view.M42;
				ray_pos.Z = inverse_view.M43;

				// Camera position over scale_factor gives cells, and over 64 gives a 64-cell
				// block. For position.X = 1000, 125 cells is block 1; with lod_distance_1 = 2 the
				// range is -64 (clamped to 0) to (1+2+1)*64 = 256.
				int current_pos_x = (int)Math.Floor((position.X/scale_factor)/64);
				int current_pos_y = (int)Math.Floor((position.Y/scale_factor)/64);
				int min_x = (current_pos_x-lod_distance_1)*64;
				int max_x = (current_pos_x+lod_distance_1+1)*64;
				int min_y = (current_pos_y-lod_distance_1)*64;
				int max_y = (current_pos_y+lod_distance_1+1)*64;
				// Bounds are clamped to the map, and max becomes the last valid index because the
				// loops below are inclusive.
				if (min_x < 0) {
					min_x = 0;
				}
				if (max_x > map.Width-1) {
					max_x = map.Width-1;
				}
				if (min_y < 0) {
					min_y = 0;
				}
				if (max_y > map.Height-1) {
					max_y = map.Height-1;
				}
				for (int x = min_x; x <= max_x; x++) {
					for (int y = min_y; y <= max_y; y++) {
							// Each cell is a quad of side scale_factor centred on (x,
							// y)*scale_factor. Corner heights average the two neighbouring cells
							// on that corner's sides, not the cell itself; p1, for example, uses
							// the cells at x-1 and y-1.
							Vector3
								p1 = new Vector3((x-0.5f)*scale_factor, (y-0.5f)*scale_factor, ((float)map[x-1, y]+(float)map[x, y-1])/2*zdelta_factor),
								p2 = new Vector3((x+0.5f)*scale_factor, (y-0.5f)*scale_factor, ((float)map[x+1, y]+(float)map[x, y-1])/2*zdelta_factor),
								p3 = new Vector3((x-0.5f)*scale_factor, (y+0.5f)*scale_factor, ((float)map[x-1, y]+(float)map[x, y+1])/2*zdelta_factor),
								p4 = new Vector3((x+0.5f)*scale_factor, (y+0.5f)*scale_factor, ((float)map[x+1, y]+(float)map[x, y+1])/2*zdelta_factor),
								p5 = new Vector3((x+0.5f)*scale_factor, (y-0.5f)*scale_factor, ((float)map[x+1, y]+(float)map[x, y-1])/2*zdelta_factor),
								p6 = new Vector3((x-0.5f)*scale_factor, (y+0.5f)*scale_factor, ((float)map[x-1, y]+(float)map[x, y+1])/2*zdelta_factor);

							// A cell counts as hit if either of its two triangles is crossed.
							if (intersect_triangle(ray_pos, ray_dir, p1, p2, p3) ||
								intersect_triangle(ray_pos, ray_dir, p4, p5, p6)) {
								Point p = new Point(x,y);
								list.Add(p);
							}
					}
				}

				if (list.Count > 0) {
					Vector2 offset = new Vector2();
					// The camera is converted to cell units so it compares directly with cell
					// indices. Ties keep the earlier cell in scan order (x, then y) because the
					// comparison is strict.
					Vector2 camera_position = new Vector2(position.X/scale_factor, position.Y/scale_factor);
					float min_dist = -1;
					foreach (Point cell in list) {
						offset.X = cell.X;
						offset.Y = cell.Y;
						offset -= camera_position;
						// A min_dist below 0 means no candidate has been chosen yet, so the first
						// hit is always taken.
						if ((min_dist < 0) || (Math.Abs(offset.Length()) < min_dist)) {
							min_dist = Math.Abs(offset.Length());
							selected.X = cell.X;
							selected.Y = cell.Y;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same ray and window as pick_closest_triangle but returns the first cell hit in
		/// scan order, lowest x and then lowest y. That cell is not necessarily the nearest one to
		/// the camera.
		/// </summary>
		private bool pick_triangle(int screen_x, int screen_y, ref Point selected)
		{
			if (rendering_device != null) {
				Microsoft.DirectX.Matrix projection_matrix = rendering_device.Transform.Projection;
				Vector3 screenpoint = new Vector3();
				screenpoint.X = (((((float)(2*screen_x))/((float)rendering_device.PresentationParameters.BackBufferWidth))-1)/projection_matrix.M11);
				screenpoint.Y = -(((((float)(2*screen_y))/((float)rendering_device.PresentationParameters.BackBufferHeight))-1)/projection_matrix.M22);
				screenpoint.Z = 1.0f;
				
				Matrix view_matrix = rendering_device.Transform.View;
				Matrix inverse_view = Microsoft.DirectX.Matrix.Invert(view_matrix);
				Vector3 ray_dir = new Vector3();
				Vector3 ray_pos = new Vector3();
				
				ray_dir.X = screenpoint.X*inverse_view.M11 + 
					screenpoint.Y*inverse_view.M21 +
					screenpoint.Z*inverse_view.M31;
				ray_dir.Y = screenpoint.X*inverse_view.M12 + 
					screenpoint.Y*inverse_view.M22 +
					screenpoint.Z*inverse_view.M32;
				ray_dir.Z = screenpoint.X*inverse_view.M13 + 
					screenpoint.Y*inverse_view.M23 +
					screenpoint.Z*inverse_view.M33;

				ray_pos.X = inverse_view.M41;
				ray_pos.Y = inverse_view.M42;
				ray_pos.Z = inverse_view.M43;

				// This window must match the one in pick_closest_triangle for the two pickers to
				// search the same cells.
				int current_pos_x = (int)Math.Floor((position.X/scale_factor)/64);
				int current_pos_y = (int)Math.Floor((position.Y/scale_factor)/64);
				int min_x = (current_pos_x-lod_distance_1)*64;
				int max_x = (current_pos_x+lod_distance_1+1)*64;
				int min_y = (current_pos_y-lod_distance_1)*64;
				int max_y = (current_pos_y+lod_distance_1+1)*64;
				if (min_x < 0) {
					min_x = 0;
				}
				if (max_x > map.Width-1) {
					max_x = map.Width-1;
				}
				if (min_y < 0) {
					min_y = 0;
				}
				if (max_y > map.Height-1) {
					max_y = map.Height-1;
				}
				for (int x = min_x; x <= max_x; x++) {
					for (int y = min_y; y <= max_y; y++) {
							Vector3
								p1 = new Vector3((x-0.5f)*scale_factor, (y-0.5f)*scale_factor, ((float)map[x-1, y]+(float)map[x, y-1])/2*zdelta_factor),
								p2 = new Vector3((x+0.5f)*scale_factor, (y-0.5f)*scale_factor, ((float)map[x+1, y]+(float)map[x, y-1])/2*zdelta_factor),
								p3 = new Vector3((x-0.5f)*scale_factor, (y+0.5f)*scale_factor, ((float)map[x-1, y]+(float)map[x, y+1])/2*zdelta_factor),
								p4 = new Vector3((x+0.5f)*scale_factor, (y+0.5f)*scale_factor, ((float)map[x+1, y]+(float)map[x, y+1])/2*zdelta_factor),
								p5 = new Vector3((x+0.5f)*scale_factor, (y-0.5f)*scale_factor, ((float)map[x+1, y]+(float)map[x, y-1])/2*zdelta_factor),
								p6 = new Vector3((x-0.5f)*scale_factor, (y+0.5f)*scale_factor, ((float)map[x-1, y]+(float)map[x, y+1])/2*zdelta_factor);

							// Returning here ends the scan at the first hit.
							if (intersect_triangle(ray_pos, ray_dir, p1, p2, p3) ||
								intersect_triangle(ray_pos, ray_dir, p4, p5, p6)) {
								selected.X = x;
								selected.Y = y;
								return true;
							}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A ray-triangle test in barycentric form that avoids division: u and v are compared
		/// against det rather than divided by it. Only hit or miss is returned, never the distance.
		/// </summary>
		private bool intersect_triangle(Vector3 origin, Vector3 direction, Vector3 Vertex0, Vector3 Vertex1, Vector3 Vertex2)
		{ 
			Vector3 edge1 = Vertex1 - Vertex0;
			Vector3 edge2 = Vertex2 - Vertex0;

			// Begin calculating determinant - also used to calculate U parameter
			Vector3 pvec = Vector3.Cross(direction, edge2); 
			// If determinant is near zero, ray lies in plane of triangle
			float det = Vector3.Dot(edge1, pvec); 

			Vector3 tvec;
			// For a negative det, tvec and det are flipped so the bound tests below work with a
			// positive det. As a result, triangles count from either winding or side.
			if (det > 0) { 
				tvec = origin - Vertex0; 
			} else { 
				tvec = Vertex0 - origin; 
				det = -det; 
			} 

			// The threshold is absolute, so a very small triangle or a short ray direction can
			// also fall below it and count as a miss.
			if (det < 0.0001f) {
				return false; 
			}

			// Calculate U parameter and test bound 
			float u = Vector3.Dot(tvec, pvec); 
			// Testing 0 <= u <= det is the barycentric test 0 <= u <= 1 scaled by det.
			if ((u < 0.0f) || (u > det)) {
				return false; 
			}

			// Prepare to test V parameter 
			Vector3 qvec = Vector3.Cross(tvec, edge1); 

			// Calculate V parameter and test bound 
			float v = Vector3.Dot(direction, qvec); 
			// Requiring v >= 0 and u + v <= det keeps the crossing point inside the triangle
			// rather than merely on its plane.
			if ((v < 0.0f) || ((u+v) > det)) {
				return false;
			}

			// t, the distance along the ray, must not be negative: a triangle behind the
			// origin isn't hit.
			if (Vector3.Dot(edge2, qvec) < 0.0f) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Applies one tool to every cell, with a step of increment_factor*multiplier cast to
		/// ushort. MoveCamera and the vertex-buffer update at the end run for every tool, even when
		/// a dialog was cancelled.
		/// </summary>
		private void edit_all_terrain(TerrainTool tool)
		{
			int multiplier = editing_height_factor;
			if (shift_pressed) {
				// With increment_factor 2, for example, the step is 256 normally and 64 with Shift
				// held.
				multiplier = multiplier/4;
			}

			// Flatten and Fractal push their undo point only when their dialog is confirmed.
			if (tool != TerrainTool.Flatten && tool != TerrainTool.Fractal) {
				add_undopoint();
			}
			if (tool == TerrainTool.Increase) {
				map.increase_all((ushort)(increment_factor*multiplier));
			} else if (tool == TerrainTool.Decrease) {
				map.decrease_all((ushort)(increment_factor*multiplier));
			} else if (tool == TerrainTool.Smooth) {
				map.smooth_all();
			} else if (tool == TerrainTool.Sharpen) {
				map.sharpen_all((ushort)(increment_factor*multiplier), auto_smooth);
			} else if (tool == TerrainTool.Flatten) {
				// The average height of all cells, in world units, is offered as the dialog's default value.
				float height_average = 0;
				int count = 0;

				// Sums every cell, so count ends as Width*Height.
				for (int x = 0; x < map.Width; x++) {
					for (int y = 0; y < map.Height; y++) {
						height_average += map[x, y];
						count += 1;
					}
				}
				height_average /= count;

				// Raw heights are converted to world units by yScale/256 for the dialog, and its
				// answer is converted back below.
				ManualHeight mh = new ManualHeight((float)(height_average * map.yScale / 256d));

				if (mh.ShowDialog() == DialogResult.OK) {
					// With yScale 512 the factor is 2, so a TerrainHeight of 100 gives 50; the int
					// cast truncates toward zero, and the clamp keeps the ushort cast in range.
					int s = (int)(mh.TerrainHeight/(map.yScale/256d));
					if (s >= ushort.MaxValue) {
						s = ushort.MaxValue;
					} else if (s < 0) {
						s = 0;
					}
					add_undopoint();
					map.flatten_all((ushort)s);
				}
			} else if (tool == TerrainTool.Roughen) {
				map.roughen_all((ushort)(increment_factor*multiplier), auto_smooth);
			} else if (tool == TerrainTool.Fractal) {
				// The form receives this editor, and height_factor and hilliness_factor are read
				// from it only after OK.
				FractalForm ff = new FractalForm(this);
				if (ff.ShowDialog() == DialogResult.OK) {
					add_undopoint();
					map.fractal_all(ff.height_factor, ff.hilliness_factor, auto_smooth);
				}
			}

			MoveCamera(0, 0, 0);
			UpdateTerrainVertexBuffer(true);
		}

		/// <summary>
		/// Windows Forms dialogs and message handling need a single-threaded apartment thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			try	{
				// The filter sees messages pumped on this thread, including those handled by
				// DoEvents in the loop below.
				Application.AddMessageFilter( new MessageFilter() );

				// Graphics setup comes before Show and input setup after it. The using block
				// disposes the form on every exit path, including the early returns.
				using ( HeightmapEditor frm = new HeightmapEditor() ) {
					//Create and initialize the Direct3D device.
					if ( !frm.InitializeGraphics() )
					{ 
						MessageBox.Show("Could not initialize Direct3D.  Please make sure you have DirectX 9.0 installed and a compatable 3D Accelerator!\n\nError Message Was:\n"+frm.ErrorMessage);
						return;
					}
					frm.Show();

					//Initialize the DirectInput devices
					if (!frm.InitializeInput()) {
						//Close the window, we failed.
						frm.Close();
						MessageBox.Show("Could not initialize DirectInput.  Please make sure you have a keyboard and mouse installed!");
						return;
					}
	
					//While the window is created, run our main game loop
					while( frm.Created ) {
						frm.Render();
						System.Windows.Forms.Application.DoEvents();
					}
				}
			} catch(Exception e) { 
				// Any exception from setup or the loop is shown in full, after which Main returns.
				MessageBox.Show("An unhandled exception has occured:\n" + e.ToString());
			} 
		}
	}
}
