/*
 * Caches per-object mesh data in two hashtables keyed by object name, filled on demand: Contains,
 * GetVertices and GetIndicies each call LoadMesh the first time a name is missing and then read
 * the cached entry. The constructor only stores the directory and numeric settings for later
 * loading.
 */
namespace HeightmapEditor
{
	using System;
	using System.Collections;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;

	public partial class ObjectModels
	{
		private Hashtable vertices = new Hashtable();
		private Hashtable indices = new Hashtable();

		private string mesh_directory = "";

		private float scale_factor;
		private float zdelta_factor;
		private int worldsize;
		private int width;
		private int height;

		public ObjectModels(string mesh_directory, float scale_factor, float zdelta_factor, int worldsize, int width, int height)
		{
			this.mesh_directory = mesh_directory;
			this.scale_factor = scale_factor;
			this.zdelta_factor = zdelta_factor;
			this.worldsize = worldsize;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Returns true if the name is already cached or LoadMesh succeeds for it, otherwise false.
		/// </summary>
		public bool Contains(string object_name)
		{
			if (!vertices.Contains(object_name))
			{
				if (!LoadMesh(object_name))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns null instead of throwing when LoadMesh fails, so callers must check the result.
		/// </summary>
		public Vector3[] GetVertices(string object_name)
		{
			if (!vertices.Contains(object_name))
			{
				if (!LoadMesh(object_name))
				{
					return null;
				}
			}
			return (Vector3[])vertices[object_name];
		}

		/// <summary>
		/// The cache check here looks in the indices table, while the other two methods look in
		/// vertices.
		/// </summary>
		public short[] GetIndicies(string object_name)
		{
			if (!indices.Contains(object_name))
			{
				if (!LoadMesh(object_name))
				{
					return null;
				}
			}
			return (short[])indices[object_name];
		}

	}
}
