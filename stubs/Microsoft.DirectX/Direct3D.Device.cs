// Stand-in for Managed DirectX (which can't be had here): a Direct3D device without 3D. It
// checks its render window, keeps the states, transforms and buffers it is given, and keeps a
// System.Drawing back buffer of the back-buffer size. Clear fills that bitmap, Font.DrawText
// writes into it and Present copies it to the window. The draw calls draw nothing: no vertex
// is transformed, no triangle rasterised, no texture sampled.
namespace Microsoft.DirectX.Direct3D {
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;

	public class PresentParameters {
		public bool Windowed;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
		/// <summary>0 means the client width of the render window.</summary>
		public int BackBufferWidth;
		/// <summary>0 means the client height of the render window.</summary>
		public int BackBufferHeight;

		internal PresentParameters copy() {
			return (PresentParameters)MemberwiseClone();
		}
	}

	/// <summary>The device's world, view and projection matrices; each starts as identity.</summary>
	public class Transforms {
		public Matrix World = Matrix.Identity;
		public Matrix View = Matrix.Identity;
		public Matrix Projection = Matrix.Identity;
	}

	/// <summary>Render states, starting at the Direct3D defaults. Only kept, never applied.</summary>
	public class RenderStates {
		public FillMode FillMode = FillMode.Solid;
		public Cull CullMode = Cull.CounterClockwise;
		public bool AlphaBlendEnable = false;
		public Blend SourceBlend = Blend.One;
		public Blend DestinationBlend = Blend.Zero;
		public bool ZBufferEnable = true;
		public bool Lighting = true;
	}

	/// <summary>Filters of one sampler. Only kept, never applied.</summary>
	public class SamplerStage {
		public TextureFilter MinFilter = TextureFilter.Point;
		public TextureFilter MagFilter = TextureFilter.Point;
		public TextureFilter MipFilter = TextureFilter.None;
	}

	/// <summary>Blending set-up of one texture stage. Only kept, never applied.</summary>
	public class TextureStage {
		public int TextureCoordinateIndex;
		public TextureOperation ColorOperation;
		public TextureArgument ColorArgument1 = TextureArgument.TextureColor;
		public TextureArgument ColorArgument2 = TextureArgument.Current;
		public TextureOperation AlphaOperation;

		internal TextureStage(int stage) {
			TextureCoordinateIndex = stage;
			ColorOperation = stage == 0 ? TextureOperation.Modulate : TextureOperation.Disable;
			AlphaOperation = stage == 0 ? TextureOperation.SelectArg1 : TextureOperation.Disable;
		}
	}

	public class Device : IDisposable {
		private const int num_texture_stages = 8;
		private const int num_samplers = 16;

		private Control render_window;
		private PresentParameters presentation_parameters;
		private Transforms transform = new Transforms();
		private RenderStates render_state = new RenderStates();
		private SamplerStage[] sampler_state = new SamplerStage[num_samplers];
		private TextureStage[] texture_state = new TextureStage[num_texture_stages];
		private VertexFormats vertex_format;
		private IndexBuffer indices;
		private bool disposed;

		/// <summary>The back buffer; null once the device is disposed. Font draws into it.</summary>
		internal Bitmap back_buffer;

		/// <summary>
		/// Creates the device for renderWindow. Throws InvalidOperationException when the adapter
		/// doesn't exist or the window is null, disposed or has an empty client area.
		/// </summary>
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters) {
			if (adapter != 0) {
				throw new InvalidOperationException("Adapter " + adapter + " doesn't exist; the Managed DirectX stand-in has only adapter 0.");
			}
			if (renderWindow == null) {
				throw new InvalidOperationException("No render window was given.");
			}
			if (renderWindow.IsDisposed) {
				throw new InvalidOperationException("The render window is disposed.");
			}
			Size client = renderWindow.ClientSize;
			if (client.Width <= 0 || client.Height <= 0) {
				throw new InvalidOperationException("The render window's client area is empty (" + client.Width + "x" + client.Height + ").");
			}
			if (presentationParameters == null || presentationParameters.Length == 0 || presentationParameters[0] == null) {
				throw new ArgumentNullException("presentationParameters");
			}

			render_window = renderWindow;
			presentation_parameters = presentationParameters[0].copy();
			if (presentation_parameters.BackBufferWidth <= 0) {
				presentation_parameters.BackBufferWidth = client.Width;
			}
			if (presentation_parameters.BackBufferHeight <= 0) {
				presentation_parameters.BackBufferHeight = client.Height;
			}
			back_buffer = new Bitmap(presentation_parameters.BackBufferWidth, presentation_parameters.BackBufferHeight, PixelFormat.Format32bppRgb);

			for (int i = 0; i < num_samplers; i++) {
				sampler_state[i] = new SamplerStage();
			}
			for (int i = 0; i < num_texture_stages; i++) {
				texture_state[i] = new TextureStage(i);
			}
		}

		/// <summary>A copy of the parameters the device was made with, back-buffer size filled in.</summary>
		public PresentParameters PresentationParameters {
			get { return presentation_parameters.copy(); }
		}

		public Transforms Transform {
			get { return transform; }
		}

		public RenderStates RenderState {
			get { return render_state; }
		}

		public SamplerStage[] SamplerState {
			get { return sampler_state; }
		}

		public TextureStage[] TextureState {
			get { return texture_state; }
		}

		public VertexFormats VertexFormat {
			get { return vertex_format; }
			set { vertex_format = value; }
		}

		public IndexBuffer Indices {
			get { return indices; }
			set { indices = value; }
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes, int stride) {
		}

		/// <summary>Binds texture (null unbinds) to a stage; the stand-in never samples it.</summary>
		public void SetTexture(int stage, BaseTexture texture) {
			if (stage < 0 || stage >= num_texture_stages) {
				throw new ArgumentOutOfRangeException("stage");
			}
		}

		/// <summary>Draws nothing.</summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) {
		}

		/// <summary>Draws nothing.</summary>
		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount) {
		}

		/// <summary>The stand-in's device is never lost, so this never throws.</summary>
		public void TestCooperativeLevel() {
		}

		/// <summary>
		/// With ClearFlags.Target, fills the back buffer with color. There is no depth or stencil
		/// buffer, so zdepth and stencil are ignored. Throws ObjectDisposedException after Dispose.
		/// </summary>
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) {
			check_disposed();
			if ((flags & ClearFlags.Target) != 0) {
				using (Graphics g = Graphics.FromImage(back_buffer)) {
					g.Clear(color);
				}
			}
		}

		public void BeginScene() {
			check_disposed();
		}

		public void EndScene() {
			check_disposed();
		}

		/// <summary>
		/// Copies the back buffer to the top left of the render window. Does nothing when the
		/// window is disposed or has no handle. Throws ObjectDisposedException after Dispose.
		/// </summary>
		public void Present() {
			check_disposed();
			if (render_window.IsDisposed || !render_window.IsHandleCreated) {
				return;
			}
			using (Graphics g = render_window.CreateGraphics()) {
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				g.DrawImage(back_buffer, 0, 0, back_buffer.Width, back_buffer.Height);
			}
		}

		public void Dispose() {
			if (!disposed) {
				disposed = true;
				back_buffer.Dispose();
				back_buffer = null;
			}
		}

		internal void check_disposed() {
			if (disposed) {
				throw new ObjectDisposedException("Device");
			}
		}
	}
}
