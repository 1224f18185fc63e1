// Stand-in for Managed DirectX (which can't be had here): adapter information. It reports one
// adapter, which is this stand-in and not a 3D adapter, with the primary screen's size as its
// display mode. No real adapter or driver is queried.
namespace Microsoft.DirectX.Direct3D {
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	public struct DisplayMode {
		public int Width;
		public int Height;
		public int RefreshRate;
		public Format Format;
	}

	public struct AdapterDetails {
		public string Description;
		public string DriverName;
		public Version DriverVersion;
	}

	public class AdapterInformation {
		private int adapter;

		internal AdapterInformation(int adapter) {
			this.adapter = adapter;
		}

		public int Adapter {
			get { return adapter; }
		}

		public AdapterDetails Information {
			get {
				AdapterDetails details;
				details.Description = "Managed DirectX stand-in (no 3D adapter)";
				details.DriverName = "none";
				details.DriverVersion = new Version(0, 0, 0, 0);
				return details;
			}
		}

		/// <summary>The primary screen's size at 60 Hz, X8R8G8B8.</summary>
		public DisplayMode CurrentDisplayMode {
			get {
				Rectangle bounds = Screen.PrimaryScreen.Bounds;
				DisplayMode mode;
				mode.Width = bounds.Width;
				mode.Height = bounds.Height;
				mode.RefreshRate = 60;
				mode.Format = Format.X8R8G8B8;
				return mode;
			}
		}
	}

	/// <summary>The adapters; the stand-in has exactly one. foreach works too.</summary>
	public class AdapterListCollection : IEnumerable {
		private AdapterInformation[] adapters = { new AdapterInformation(0) };

		internal AdapterListCollection() {
		}

		public int Count {
			get { return adapters.Length; }
		}

		public AdapterInformation this[int index] {
			get { return adapters[index]; }
		}

		public AdapterInformation Default {
			get { return adapters[0]; }
		}

		public IEnumerator GetEnumerator() {
			return adapters.GetEnumerator();
		}
	}

	public static class Manager {
		private static AdapterListCollection adapters = new AdapterListCollection();

		public static AdapterListCollection Adapters {
			get { return adapters; }
		}
	}
}
