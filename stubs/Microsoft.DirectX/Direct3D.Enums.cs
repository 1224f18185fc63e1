// Stand-in for Managed DirectX (which can't be had here): the Direct3D enumerations the editor
// names. Values follow the D3D9 constants where the editor could see them (flags, vertex
// formats); the stand-in device only stores these values and never acts on them.
namespace Microsoft.DirectX.Direct3D {
	using System;

	public enum DeviceType { Hardware = 1, Reference = 2 }

	[Flags]
	public enum CreateFlags {
		SoftwareVertexProcessing = 0x20,
		HardwareVertexProcessing = 0x40
	}

	public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }

	public enum DepthFormat { Unknown = 0, D16 = 80, D24X8 = 77, D24S8 = 75, D32 = 71 }

	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }

	[Flags]
	public enum Usage { None = 0, WriteOnly = 0x8, Dynamic = 0x200 }

	public enum Pool { Default = 0, Managed = 1, SystemMemory = 2 }

	[Flags]
	public enum LockFlags { None = 0, ReadOnly = 0x10, Discard = 0x2000, NoOverwrite = 0x1000 }

	public enum FillMode { Point = 1, WireFrame = 2, Solid = 3 }

	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

	public enum Blend {
		Zero = 1, One = 2, SourceColor = 3, InvSourceColor = 4, SourceAlpha = 5, InvSourceAlpha = 6,
		DestinationAlpha = 7, InvDestinationAlpha = 8, DestinationColor = 9, InvDestinationColor = 10,
		SourceAlphaSat = 11, BothSourceAlpha = 12, BothInvSourceAlpha = 13
	}

	public enum TextureFilter { None = 0, Point = 1, Linear = 2 }

	public enum TextureOperation {
		Disable = 1, SelectArg1 = 2, SelectArg2 = 3, Modulate = 4, Add = 7, AddSigned = 8
	}

	public enum TextureArgument { Diffuse = 0, Current = 1, TextureColor = 2 }

	public enum PrimitiveType {
		PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6
	}

	public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23 }

	/// <summary>Flexible vertex format bits (D3DFVF values).</summary>
	[Flags]
	public enum VertexFormats {
		None = 0,
		Position = 0x002,
		Diffuse = 0x040,
		Texture1 = 0x100,
		Texture2 = 0x200,
		TextureCountMask = 0xf00
	}

	/// <summary>Text placement flags for Font.DrawText (DT_* values).</summary>
	[Flags]
	public enum DrawTextFormat { None = 0, Top = 0, Left = 0, NoClip = 0x100 }
}
