// Stand-in for Managed DirectX (which can't be had here): a D3DX font that writes text into the
// stand-in device's back buffer with System.Drawing (Graphics.DrawString, anti-aliased), so it
// shows after Device.Present. Text always starts at the rectangle's top left corner; the only
// format flag acted on is NoClip (without it the text is clipped to the rectangle).
namespace Microsoft.DirectX.Direct3D {
	using System;
	using System.Drawing;
	using System.Drawing.Text;

	public class Font : IDisposable {
		private Device device;
		private System.Drawing.Font font;

		/// <summary>Draws with a copy of font into device's back buffer.</summary>
		public Font(Device device, System.Drawing.Font font) {
			if (device == null) {
				throw new ArgumentNullException("device");
			}
			if (font == null) {
				throw new ArgumentNullException("font");
			}
			this.device = device;
			this.font = (System.Drawing.Font)font.Clone();
		}

		/// <summary>
		/// Writes text (lines split by \r\n) in color, alpha honoured, with its top left corner
		/// at rect.X, rect.Y of the back buffer. Returns the height of the text in pixels.
		/// Throws ObjectDisposedException when this font or its device is disposed.
		/// </summary>
		public int DrawText(string text, Rectangle rect, DrawTextFormat format, Color color) {
			if (font == null) {
				throw new ObjectDisposedException("Font");
			}
			device.check_disposed();
			using (Graphics g = Graphics.FromImage(device.back_buffer))
			using (SolidBrush brush = new SolidBrush(color)) {
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				if ((format & DrawTextFormat.NoClip) == 0) {
					g.SetClip(rect);
				}
				g.DrawString(text, font, brush, rect.X, rect.Y);
				return (int)Math.Ceiling(g.MeasureString(text, font).Height);
			}
		}

		public void Dispose() {
			if (font != null) {
				font.Dispose();
				font = null;
			}
		}
	}
}
