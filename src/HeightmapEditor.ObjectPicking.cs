/*
 * Turns a screen position into a world-space ray and finds which entry of an ObjectsFile that ray
 * passes through. Both methods rebuild the ray from the device's current projection and view
 * matrices and map each object's stored position into the scaled map grid. The ray is then tested
 * against triangles: the faces of a rotated box from object_bbdata when boxes are requested and
 * known, otherwise a small flat square above the object. pick_object returns the first hit in file
 * order, while pick_closest_object gathers every hit, keeps the one nearest the camera in the
 * horizontal plane and writes its details into the osd_object fields. Both return -1 when there is
 * no device or nothing is hit.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;

namespace HeightmapEditor
{
    public partial class HeightmapEditor : Form
    {
        /// <summary>
        /// Returns the index of the hit object nearest the camera, or -1. Every object is tested
        /// before any choice is made, so a near object wins over one that merely comes earlier in
        /// the file. On success it also fills osd_object_info with the object's type, position,
        /// rotation, scale and LineNumber and resets the two osd_object timing fields. When nothing
        /// is hit, none of these fields change.
        /// </summary>
        private int pick_closest_object(int screen_x, int screen_y, bool use_bbox, bool display_info, ObjectsFile objects)
        {
            // Without a device there are no projection or view matrices to build the ray from, so
            // control falls straight through to the final -1.
            if (rendering_device != null) {
                // Holds boxed object indices. An object appears once per face pair that is hit, so
                // one box can be listed up to six times. The copies all yield the same distance,
                // so they do not change which object is chosen.
                ArrayList intersect_candidates = new ArrayList();
                Matrix proj;
                Vector3 v;
                Matrix invView;
                Vector3 pickOrigin;
                Vector3 pickDir;
                int i;

                proj = rendering_device.Transform.Projection;
                // Maps the pixel to normalized device coordinates in -1..1, then undoes the
                // projection's X scale to get a view-space direction. For example, x=600 on an
                // 800-wide back buffer gives 2*600/800-1 = 0.5, which is then divided by proj.M11.
                v.X = ((((2f * screen_x) / (rendering_device.PresentationParameters.BackBufferWidth)) - 1f) / proj.M11);
                // Screen y grows downward while view-space y grows upward, hence the negation. For
                // example, y=0 gives -((0-1)/M22) = 1/M22, the top edge.
                v.Y = -((((2f * screen_y) / (rendering_device.PresentationParameters.BackBufferHeight)) - 1f) / proj.M22);
                // With z at 1, (v.X, v.Y, 1) is the view-space direction through the pixel before
                // it is taken back to world space.
                v.Z = 1f;

                Matrix view = rendering_device.Transform.View;
                // The inverse view matrix takes view-space vectors back to world space. Its upper
                // 3x3 part turns the direction, and its fourth row holds the eye position.
                invView = Matrix.Invert(view);
                pickDir = new Vector3();
                pickOrigin = new Vector3();
                // Only the 3x3 part is used (row vector times matrix), so the direction does not
                // pick up the camera translation.
                pickDir.X = v.X * invView.M11 + v.Y * invView.M21 + v.Z * invView.M31;
                pickDir.Y = v.X * invView.M12 + v.Y * invView.M22 + v.Z * invView.M32;
                pickDir.Z = v.X * invView.M13 + v.Y * invView.M23 + v.Z * invView.M33;
                // The translation row of the inverse view is the eye position in world space,
                // which is where the ray starts.
                pickOrigin.X = invView.M41;
                pickOrigin.Y = invView.M42;
                pickOrigin.Z = invView.M43;

                // Objects are visited by index, and that index is what the method returns, so it
                // must keep matching the ObjectsFile's own indexing.
                int num_objects = objects.num_objects();

                for (i = 0; i < num_objects; ++i)
                {
                    // Each object is a Hashtable keyed by property name. The absolutePosition,
                    // rotation and geometry.scale entries are unboxed straight to Vector3, so they
                    // must be present and hold Vector3 values.
                    Hashtable obj = objects[i];
                    Vector3 pos = (Vector3)obj["absolutePosition"];
                    Vector3 rot = (Vector3)obj["rotation"];
                    Vector3 scale = (Vector3)obj["geometry.scale"];

                    // Converts a stored position into the grid the heightmap is drawn in. X is
                    // mirrored from pos.X, the grid Y comes from pos.Z, and height is pos.Y times
                    // zdelta_factor. For example, with WorldSize 1024, Width 256 and scale_factor
                    // 1, pos.X 256 gives (1024-256)/1024*256 = 192.
                    Vector3 center = new Vector3(((map.WorldSize - pos.X) / map.WorldSize) * map.Width * scale_factor,
                        (pos.Z / map.WorldSize) * map.Height * scale_factor,
                        pos.Y * zdelta_factor);

                    // compute the object's "rotation matrix" (for object bbox rotation & intersect test)
                    Matrix rot_matrix = GenerateRotationalMatrix(rot);

                    // The box test needs both the caller's request and an object_bbdata entry for
                    // this ObjectType. Otherwise control skips this block and reaches the marker
                    // square below.
                    if (use_bbox && object_bbdata.Contains((string)obj["ObjectType"]))
                    {
                        object_bbox bbox = object_bbdata[(string)obj["ObjectType"]];

                        // do object mesh intersect test
                        if (System.IO.File.Exists("meshes/" + (string)obj["ObjectType"] + ".sm"))
                        {
                            // The eight corners combine two X extents (point6, point3), two Y
                            // extents (point4, point1) and two heights: a to d sit at point2 and e
                            // to h at point5 with the same X/Y pattern. X and Y are multiplied by
                            // the object's scale and mapped into the grid without mirroring, and Z
                            // uses zdelta_factor.
                            Vector3 a = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 b = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 c = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 d = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 e = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));
                            Vector3 f = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));
                            Vector3 g = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));
                            Vector3 h = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));

                            // The corners are rotated while still relative to the object, so the
                            // box turns about the object's own position. Adding center first would
                            // swing the box around the grid origin instead.
                            a.TransformCoordinate(rot_matrix);
                            b.TransformCoordinate(rot_matrix);
                            c.TransformCoordinate(rot_matrix);
                            d.TransformCoordinate(rot_matrix);
                            e.TransformCoordinate(rot_matrix);
                            f.TransformCoordinate(rot_matrix);
                            g.TransformCoordinate(rot_matrix);
                            h.TransformCoordinate(rot_matrix);

                            // Only after the rotation are the corners moved to the object's place
                            // in the grid.
                            a += center;
                            b += center;
                            c += center;
                            d += center;
                            e += center;
                            f += center;
                            g += center;
                            h += center;

                            // Each box face is tested as two triangles that share a diagonal. This
                            // pair covers the face at height point2, with corners a, b, c and d.
                            if (intersect_triangle(pickOrigin, pickDir, d, c, b) || intersect_triangle(pickOrigin, pickDir, b, c, a))
                            {
                                intersect_candidates.Add(i);
                            }

                            // This pair covers the face at height point5, with corners e, f, g and
                            // h.
                            if (intersect_triangle(pickOrigin, pickDir, h, g, f) || intersect_triangle(pickOrigin, pickDir, f, g, e))
                            {
                                intersect_candidates.Add(i);
                            }

                            // The two side faces follow, one at the Y extent point1 (c, d, g, h)
                            // and one at point4 (a, b, e, f).
                            if (intersect_triangle(pickOrigin, pickDir, d, c, h) || intersect_triangle(pickOrigin, pickDir, h, c, g))
                            {
                                intersect_candidates.Add(i);
                            }

                            if (intersect_triangle(pickOrigin, pickDir, b, a, f) || intersect_triangle(pickOrigin, pickDir, f, a, e))
                            {
                                intersect_candidates.Add(i);
                            }

                            // The last two sides are the X extent point3 (b, d, f, h) and point6
                            // (a, c, e, g).
                            if (intersect_triangle(pickOrigin, pickDir, d, b, f) || intersect_triangle(pickOrigin, pickDir, d, h, f))
                            {
                                intersect_candidates.Add(i);
                            }

                            if (intersect_triangle(pickOrigin, pickDir, c, a, e) || intersect_triangle(pickOrigin, pickDir, c, g, e))
                            {
                                intersect_candidates.Add(i);
                            }

                            // An object tested as a box never reaches the marker square test, even
                            // when none of its faces is hit.
                            continue;
                        }
                        else
                        {
                            // Without a mesh file, only the four corners at height point2 are
                            // built, so just that one face of the box can be picked.
                            Vector3 a = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 b = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 c = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 d = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));

                            a.TransformCoordinate(rot_matrix);
                            b.TransformCoordinate(rot_matrix);
                            c.TransformCoordinate(rot_matrix);
                            d.TransformCoordinate(rot_matrix);

                            a += center;
                            b += center;
                            c += center;
                            d += center;

                            // Uses the same triangle pair as the point2 face in the mesh branch.
                            if (intersect_triangle(pickOrigin, pickDir, d, c, b) || intersect_triangle(pickOrigin, pickDir, b, c, a))
                            {
                                intersect_candidates.Add(i);
                            }

                            continue;
                        }
                    }

                    // Fallback target is a square of side 0.3*scale_factor, centred on the
                    // object's grid X/Y and raised by object_z_offset*zdelta_factor. For example,
                    // scale_factor 2 puts the corners 0.3 either side of the centre. The object's
                    // rotation and scale play no part here.
                    Vector3 p1 = new Vector3(center.X - 0.15f * scale_factor, center.Y - 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p2 = new Vector3(center.X + 0.15f * scale_factor, center.Y - 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p3 = new Vector3(center.X - 0.15f * scale_factor, center.Y + 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);

                    // p4 repeats p3 and p5 repeats p2, so the second triangle (p3, p2, p6) fills
                    // the other half of the square across the p2–p3 diagonal.
                    Vector3 p4 = new Vector3(center.X - 0.15f * scale_factor, center.Y + 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p5 = new Vector3(center.X + 0.15f * scale_factor, center.Y - 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p6 = new Vector3(center.X + 0.15f * scale_factor, center.Y + 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);

                    if (intersect_triangle(pickOrigin, pickDir, p1, p2, p3) || intersect_triangle(pickOrigin, pickDir, p4, p5, p6))
                    {
                        intersect_candidates.Add(i);
                    }
                }

                // Ranking runs only when something was hit; otherwise control reaches the final
                // -1.
                if (intersect_candidates.Count > 0)
                {
                    Vector2 offset = new Vector2();
                    // The reference point is the camera's X and Y from position, divided by
                    // scale_factor. Height plays no part in the distance.
                    Vector2 camera_position = new Vector2(position.X / scale_factor, position.Y / scale_factor);
                    // min_dist below 0 is the "nothing chosen yet" mark, so the first candidate is
                    // always taken. The test is strict, so on equal distances the earlier
                    // candidate is kept.
                    float min_dist = -1f;
                    int obj_match = -1;

                    foreach (int o in intersect_candidates)
                    {
                        Hashtable candidate = objects[o];
                        Vector3 pos = (Vector3)candidate["absolutePosition"];
                        // Applies the same mirrored grid mapping as center but drops the height,
                        // so candidates are ranked by horizontal distance only.
                        offset = new Vector2(((map.WorldSize - pos.X) / map.WorldSize) * map.Width * scale_factor,
                            (pos.Z / map.WorldSize) * map.Height * scale_factor);
                        offset -= camera_position;

                        // min_dist and obj_match are updated together. Because the list is not
                        // empty here, obj_match always holds a real candidate index after the
                        // loop.
                        if (min_dist < 0f || Math.Abs(offset.Length()) < min_dist)
                        {
                            min_dist = Math.Abs(offset.Length());
                            obj_match = o;
                        }
                    }
                    
                    // object match
                    string info = "";
                    {
                        Hashtable obj = objects[obj_match];
                        {
                            Vector3 pos = (Vector3)obj["absolutePosition"];
                            {
                                Vector3 rot = (Vector3)obj["rotation"];
                                {
                                    Vector3 scale = (Vector3)obj["geometry.scale"];
                                    // ObjectType is cast to string and LineNumber is formatted
                                    // with ToString, so both keys must hold values for the text to
                                    // be built.
                                    info += (string)obj["ObjectType"] + "\r\n";
                                    info += "Position: " + pos.X.ToString() + " / " + pos.Y.ToString() + " / " + pos.Z.ToString() + "\r\n";
                                    info += "Rotation: " + rot.X.ToString() + " / " + rot.Y.ToString() + " / " + rot.Z.ToString() + "\r\n";
                                    info += "Scale: " + scale.X.ToString() + " / " + scale.Y.ToString() + " / " + scale.Z.ToString() + "\r\n";
                                    info += "Line Number: " + obj["LineNumber"].ToString() + "\r\n";

                                    // Stores the current time, information_time truncated to an
                                    // int, and the new text in the osd_object fields, replacing
                                    // any object info shown before.
                                    osd_object_update_time = DateTime.Now;
                                    osd_object_visible_time = (int)this.information_time;
                                    osd_object_info = info;

                                    return obj_match;
                                }
                            }
                        }
                    }
                }
            }

            // Reached when there is no device or when no object was hit.
            return -1;
        }

        /// <summary>
        /// Returns the index of the first object, in file order, whose pick shape the ray hits, or
        /// -1. Unlike pick_closest_object, it stops at the first hit, ignores distance to the
        /// camera and leaves the osd_object fields untouched. As a result, an object behind another
        /// can win if it comes earlier in the file.
        /// </summary>
        private int pick_object(int screen_x, int screen_y, bool use_bbox, ObjectsFile objects)
        {
            /* initialize the pick state: compute the screen coordinates within the
             * projection matrix, then apply the transform to eye space; create the
             * picking ray and get its origin and direction as well for later use */
            if (rendering_device != null)
            {
                Matrix proj;
                Vector3 v;
                Matrix invView;
                Vector3 pickOrigin;
                Vector3 pickDir;
                int i;

                // Builds the ray with exactly the same screen-to-world steps as
                // pick_closest_object, so any change to one ray setup should be made in both.
                proj = rendering_device.Transform.Projection;
                v.X = ((((2f * screen_x) / (rendering_device.PresentationParameters.BackBufferWidth)) - 1f) / proj.M11);
                v.Y = -((((2f * screen_y) / (rendering_device.PresentationParameters.BackBufferHeight)) - 1f) / proj.M22); 
                v.Z = 1f;

                Matrix view = rendering_device.Transform.View;
                invView = Matrix.Invert(view);
                pickDir = new Vector3();
                pickOrigin = new Vector3();
                pickDir.X = v.X * invView.M11 + v.Y * invView.M21 + v.Z * invView.M31;
                pickDir.Y = v.X * invView.M12 + v.Y * invView.M22 + v.Z * invView.M32;
                pickDir.Z = v.X * invView.M13 + v.Y * invView.M23 + v.Z * invView.M33;
                pickOrigin.X = invView.M41;
                pickOrigin.Y = invView.M42;
                pickOrigin.Z = invView.M43;

                int num_objects = objects.num_objects();

                // Because objects are scanned in index order, the earliest matching object is the
                // result.
                for (i=0;i<num_objects;++i) {
                    Hashtable obj = objects[i];
                    Vector3 pos = (Vector3)obj["absolutePosition"];
                    Vector3 rot = (Vector3)obj["rotation"];
                    Vector3 scale = (Vector3)obj["geometry.scale"];

                    // Uses the same grid mapping as pick_closest_object: X is mirrored, the grid Y
                    // comes from pos.Z, and height is pos.Y times zdelta_factor.
                    Vector3 center = new Vector3(((map.WorldSize - pos.X) / map.WorldSize) * map.Width * scale_factor,
                        (pos.Z / map.WorldSize) * map.Height * scale_factor,
                        pos.Y * zdelta_factor);

                    // compute the object's "rotation matrix" (for object bbox rotation & intersect test)
                    Matrix rot_matrix = GenerateRotationalMatrix(rot);

                    // Box testing again needs both use_bbox and an object_bbdata entry for the
                    // type. Everything else gets the marker square.
                    if (use_bbox && object_bbdata.Contains((string)obj["ObjectType"]))
                    {
                        object_bbox bbox = object_bbdata[(string)obj["ObjectType"]];

                        // do object mesh intersect test
                        if (File.Exists("meshes/" + (string)obj["ObjectType"] + ".sm"))
                        {
                            // The corner layout matches pick_closest_object: a to d at height
                            // point2 and e to h at point5.
                            Vector3 a = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 b = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 c = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 d = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 e = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));
                            Vector3 f = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));
                            Vector3 g = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));
                            Vector3 h = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point5 * scale.Z) * zdelta_factor));

                            // The rotation must come before the translation by center, so the box
                            // turns about the object itself.
                            a.TransformCoordinate(rot_matrix);
                            b.TransformCoordinate(rot_matrix);
                            c.TransformCoordinate(rot_matrix);
                            d.TransformCoordinate(rot_matrix);
                            e.TransformCoordinate(rot_matrix);
                            f.TransformCoordinate(rot_matrix);
                            g.TransformCoordinate(rot_matrix);
                            h.TransformCoordinate(rot_matrix);

                            a += center;
                            b += center;
                            c += center;
                            d += center;
                            e += center;
                            f += center;
                            g += center;
                            h += center;

                            // Any hit face returns at once, which skips the remaining faces and
                            // all later objects. Faces are tried in this order: the point2 face,
                            // the point5 face, then the four sides.
                            if (intersect_triangle(pickOrigin, pickDir, d, c, b) || intersect_triangle(pickOrigin, pickDir, b, c, a))
                            {
                                return i;
                            }

                            if (intersect_triangle(pickOrigin, pickDir, h, g, f) || intersect_triangle(pickOrigin, pickDir, f, g, e))
                            {
                                return i;
                            }

                            if (intersect_triangle(pickOrigin, pickDir, d, c, h) || intersect_triangle(pickOrigin, pickDir, h, c, g))
                            {
                                return i;
                            }

                            if (intersect_triangle(pickOrigin, pickDir, b, a, f) || intersect_triangle(pickOrigin, pickDir, f, a, e))
                            {
                                return i;
                            }

                            if (intersect_triangle(pickOrigin, pickDir, d, b, f) || intersect_triangle(pickOrigin, pickDir, d, h, f))
                            {
                                return i;
                            }

                            if (intersect_triangle(pickOrigin, pickDir, c, a, e) || intersect_triangle(pickOrigin, pickDir, c, g, e))
                            {
                                return i;
                            }

                            // A box-tested object that is missed moves on to the next object
                            // without the marker square test.
                            continue;
                        }
                        else
                        {
                            // Without a mesh file, only the single face at height point2 is built
                            // and tested.
                            Vector3 a = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 b = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point4 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 c = new Vector3((float)((bbox.point6 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));
                            Vector3 d = new Vector3((float)((bbox.point3 * scale.X) / map.WorldSize) * map.Width * scale_factor,
                                (float)((bbox.point1 * scale.Y) / map.WorldSize) * map.Height * scale_factor,
                                (float)((bbox.point2 * scale.Z) * zdelta_factor));

                            a.TransformCoordinate(rot_matrix);
                            b.TransformCoordinate(rot_matrix);
                            c.TransformCoordinate(rot_matrix);
                            d.TransformCoordinate(rot_matrix);

                            a += center;
                            b += center;
                            c += center;
                            d += center;

                            if (intersect_triangle(pickOrigin, pickDir, d, c, b) || intersect_triangle(pickOrigin, pickDir, b, c, a))
                            {
                                return i;
                            }

                            continue;
                        }
                    }

                    // Fallback square of side 0.3*scale_factor at the object's grid X/Y, raised by
                    // object_z_offset*zdelta_factor and split into two triangles as in
                    // pick_closest_object.
                    Vector3 p1 = new Vector3(center.X - 0.15f * scale_factor, center.Y - 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p2 = new Vector3(center.X + 0.15f * scale_factor, center.Y - 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p3 = new Vector3(center.X - 0.15f * scale_factor, center.Y + 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);

                    Vector3 p4 = new Vector3(center.X - 0.15f * scale_factor, center.Y + 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p5 = new Vector3(center.X + 0.15f * scale_factor, center.Y - 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);
                    Vector3 p6 = new Vector3(center.X + 0.15f * scale_factor, center.Y + 0.15f * scale_factor, center.Z + object_z_offset * zdelta_factor);

                    if (intersect_triangle(pickOrigin, pickDir, p1, p2, p3) || intersect_triangle(pickOrigin, pickDir, p4, p5, p6))
                    {
                        return i;
                    }
                }
            }

            // Reached when there is no device or when the ray hits none of the objects.
            return -1;
        }
    }
}
