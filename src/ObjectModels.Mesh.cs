namespace HeightmapEditor
{
	using System;
	using System.IO;
	using Microsoft.DirectX;

	public partial class ObjectModels
	{
		// The twelve triangles of the box, two a face, over the corners numbered
		// x + 2*y + 4*z (x: point6/point3, y: point4/point1, z: point2/point5).
		private static readonly short[] box_indices = {
			0, 2, 1, 1, 2, 3,
			4, 5, 6, 5, 7, 6,
			0, 1, 4, 1, 5, 4,
			2, 6, 3, 3, 6, 7,
			0, 4, 2, 2, 4, 6,
			1, 3, 5, 3, 7, 5 };

		/// <summary>
		/// Reads the bounding box from the header of mesh_directory/object_name.sm (uint32
		/// version, 4 bytes, then for versions up to 10 min x/y/z and max x/y/z as floats) and
		/// stores the box's eight corners, in the editor's space before the object's scale and
		/// rotation, and its twelve triangles under the name. False when the file is missing,
		/// unreadable, too short or of a later version.
		/// </summary>
		private bool LoadMesh(string object_name)
		{
			float point1, point2, point3, point4, point5, point6;
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(mesh_directory, object_name + ".sm"))))
				{
					uint version = reader.ReadUInt32();
					reader.ReadBytes(4);
					if (version > 10)
					{
						return false;
					}
					point1 = reader.ReadSingle();
					point2 = reader.ReadSingle();
					point3 = reader.ReadSingle();
					point4 = reader.ReadSingle();
					point5 = reader.ReadSingle();
					point6 = reader.ReadSingle();
				}
			}
			catch (Exception)
			{
				return false;
			}

			// The same turn into the editor's space as the box corners in
			// UpdateStaticObjectsVertexBuffer and pick_closest_object.
			float[] xs = { point6 / worldsize * width * scale_factor, point3 / worldsize * width * scale_factor };
			float[] ys = { point4 / worldsize * height * scale_factor, point1 / worldsize * height * scale_factor };
			float[] zs = { point2 * zdelta_factor, point5 * zdelta_factor };
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
			{
				corners[i] = new Vector3(xs[i & 1], ys[(i >> 1) & 1], zs[i >> 2]);
			}

			vertices[object_name] = corners;
			indices[object_name] = (short[])box_indices.Clone();
			return true;
		}
	}
}
