namespace HeightmapEditor {
	using System.Drawing;
	using Microsoft.DirectX.Direct3D;

	/// <summary>
	/// Wraps one Direct3D font for the on-screen display.
	/// </summary>
	public class D3DXFontManager {
		private Microsoft.DirectX.Direct3D.Font font;

		public D3DXFontManager(Device device, System.Drawing.Font system_font) {
			font = new Microsoft.DirectX.Direct3D.Font(device, system_font);
		}

		/// <summary>
		/// Draws the text with its top left corner at x, y of the back buffer.
		/// </summary>
		public void DrawText(int x, int y, Color color, string text) {
			font.DrawText(text, new Rectangle(x, y, 0, 0), DrawTextFormat.NoClip, color);
		}
	}
}
