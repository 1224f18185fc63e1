namespace HeightmapEditor {
	using System.Runtime.InteropServices;
	using Microsoft.DirectX.Direct3D;

	/// <summary>
	/// One terrain vertex: position, diffuse colour and two texture coordinate sets (the segment
	/// texture and the detail texture).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct terrain_vertex_data {
		public float X;
		public float Y;
		public float Z;
		public int color;
		public float tu1;
		public float tv1;
		public float tu2;
		public float tv2;

		public static readonly VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse | VertexFormats.Texture2;
	}
}
