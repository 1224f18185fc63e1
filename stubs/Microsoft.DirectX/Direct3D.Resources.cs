// Stand-in for Managed DirectX (which can't be had here): vertex and index buffers, textures and
// the vertex types. A buffer is a plain managed array of its element type, which Lock hands out
// directly, so writes into the locked array are the buffer's contents; there is no GPU copy,
// and lock offsets and flags are not honoured beyond what is written below. A texture only holds
// the System.Drawing bitmap read from its file; nothing ever samples it.
namespace Microsoft.DirectX.Direct3D {
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>Storage shared by VertexBuffer and IndexBuffer: one array of the element type.</summary>
	public abstract class BufferStorage : IDisposable {
		private Array data;

		internal BufferStorage(Type elementType, int count) {
			if (elementType == null) {
				throw new ArgumentNullException("elementType");
			}
			if (count < 0) {
				throw new ArgumentOutOfRangeException("count");
			}
			data = Array.CreateInstance(elementType, count);
		}

		/// <summary>
		/// Returns the buffer's own array (the whole buffer whatever the offset); writes into it
		/// are kept. Throws ObjectDisposedException after Dispose.
		/// </summary>
		public Array Lock(int offsetToLock, LockFlags flags) {
			check_disposed();
			return data;
		}

		public void Unlock() {
			check_disposed();
		}

		/// <summary>
		/// Copies the array data into the buffer starting at byte offset lockAtOffset; elements
		/// that don't fit are dropped.
		/// </summary>
		public void SetData(object data, int lockAtOffset, LockFlags flags) {
			check_disposed();
			Array source = data as Array;
			if (source == null) {
				throw new ArgumentException("SetData takes an array.", "data");
			}
			int start = lockAtOffset / Marshal.SizeOf(this.data.GetType().GetElementType());
			int count = Math.Max(0, Math.Min(source.Length, this.data.Length - start));
			Array.Copy(source, 0, this.data, start, count);
		}

		public void Dispose() {
			data = null;
		}

		private void check_disposed() {
			if (data == null) {
				throw new ObjectDisposedException(GetType().Name);
			}
		}
	}

	public class VertexBuffer : BufferStorage {
		/// <summary>Holds numVerts elements of vertexType, zeroed.</summary>
		public VertexBuffer(Type vertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
			: base(vertexType, numVerts) {
		}
	}

	public class IndexBuffer : BufferStorage {
		/// <summary>Holds numberIndices elements of typeIndexType (short or int), zeroed.</summary>
		public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
			: base(typeIndexType, numberIndices) {
		}
	}

	public class BaseTexture {
	}

	public class Texture : BaseTexture, IDisposable {
		/// <summary>The image read from the file; null once disposed.</summary>
		internal Bitmap bitmap;

		internal Texture(Bitmap bitmap) {
			this.bitmap = bitmap;
		}

		public void Dispose() {
			if (bitmap != null) {
				bitmap.Dispose();
				bitmap = null;
			}
		}
	}

	public static class TextureLoader {
		/// <summary>
		/// Reads the image file with System.Drawing (bmp, png, jpg, gif, tif; not dds or tga).
		/// Throws when the file is missing or unreadable. The file is not kept open.
		/// </summary>
		public static Texture FromFile(Device device, string srcFile) {
			using (Bitmap file_bitmap = new Bitmap(srcFile)) {
				return new Texture(new Bitmap(file_bitmap));
			}
		}
	}

	public static class CustomVertex {
		[StructLayout(LayoutKind.Sequential)]
		public struct PositionColored {
			public float X;
			public float Y;
			public float Z;
			public int Color;

			public static readonly VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;

			public PositionColored(Vector3 position, int color) {
				X = position.X;
				Y = position.Y;
				Z = position.Z;
				Color = color;
			}

			public Vector3 Position {
				get { return new Vector3(X, Y, Z); }
				set { SetPosition(value); }
			}

			public void SetPosition(Vector3 position) {
				X = position.X;
				Y = position.Y;
				Z = position.Z;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PositionColoredTextured {
			public float X;
			public float Y;
			public float Z;
			public int Color;
			public float Tu;
			public float Tv;

			public static readonly VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse | VertexFormats.Texture1;

			public void SetPosition(Vector3 position) {
				X = position.X;
				Y = position.Y;
				Z = position.Z;
			}
		}
	}

	public static class VertexInformation {
		/// <summary>
		/// Bytes per vertex of the format: position 12, diffuse 4 and 8 for each texture
		/// coordinate set (two floats).
		/// </summary>
		public static int GetFormatSize(VertexFormats format) {
			int size = 0;
			if ((format & VertexFormats.Position) != 0) {
				size += 12;
			}
			if ((format & VertexFormats.Diffuse) != 0) {
				size += 4;
			}
			size += 8 * (((int)format & (int)VertexFormats.TextureCountMask) >> 8);
			return size;
		}
	}
}
