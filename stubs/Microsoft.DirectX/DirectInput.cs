// Stand-in for Managed DirectX (which can't be had here): a DirectInput keyboard that reads the
// real key state of the X display through libX11 (XQueryKeymap), whether or not the window has
// focus, as a background DirectInput device does. The cooperative level is kept but not acted
// on; there is no buffered input, no mouse data and no key other than those in Key.
namespace Microsoft.DirectX.DirectInput {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public static class SystemGuid {
		public static readonly Guid Keyboard = new Guid("6f1d2b61-d5a0-11cf-bfc7-444553540000");
		public static readonly Guid Mouse = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");
	}

	[Flags]
	public enum CooperativeLevelFlags { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8, NoWindowsKey = 16 }

	/// <summary>The keys the stand-in can read; each value is the key's X keysym.</summary>
	public enum Key {
		Escape = 0xff1b,
		Home = 0xff50,
		LeftArrow = 0xff51,
		UpArrow = 0xff52,
		RightArrow = 0xff53,
		DownArrow = 0xff54,
		PageUp = 0xff55,
		PageDown = 0xff56,
		End = 0xff57,
		LeftShift = 0xffe1,
		RightShift = 0xffe2,
		LeftControl = 0xffe3,
		RightControl = 0xffe4,
		LeftAlt = 0xffe9,
		RightAlt = 0xffea
	}

	internal static class Xlib {
		[DllImport("libX11.so.6")]
		internal static extern IntPtr XOpenDisplay(string display_name);

		[DllImport("libX11.so.6")]
		internal static extern int XCloseDisplay(IntPtr display);

		/// <summary>Fills keys with one bit per keycode (bit k % 8 of byte k / 8), 1 = down.</summary>
		[DllImport("libX11.so.6")]
		internal static extern int XQueryKeymap(IntPtr display, byte[] keys);

		/// <summary>KeySym is an unsigned long, so it is passed as a pointer-sized value.</summary>
		[DllImport("libX11.so.6")]
		internal static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
	}

	/// <summary>The keys that were down when GetCurrentKeyboardState was called.</summary>
	public class KeyboardState {
		private byte[] keymap;
		private byte[] keycodes;

		internal KeyboardState(byte[] keymap, byte[] keycodes) {
			this.keymap = keymap;
			this.keycodes = keycodes;
		}

		public bool this[Key key] {
			get {
				int keycode = keycodes[Array.IndexOf(Device.keys, key)];
				return keycode != 0 && (keymap[keycode / 8] & (1 << (keycode % 8))) != 0;
			}
		}
	}

	public class Device : IDisposable {
		internal static readonly Key[] keys = (Key[])Enum.GetValues(typeof(Key));

		private Guid device_guid;
		private IntPtr display;
		private byte[] keycodes;
		private Control window;
		private CooperativeLevelFlags cooperative_level;
		private bool acquired;

		/// <summary>
		/// Opens the X display (DISPLAY). Throws InvalidOperationException when it can't be opened
		/// and ArgumentException for a guid other than SystemGuid.Keyboard or SystemGuid.Mouse.
		/// </summary>
		public Device(Guid deviceGuid) {
			if (deviceGuid != SystemGuid.Keyboard && deviceGuid != SystemGuid.Mouse) {
				throw new ArgumentException("Unknown input device " + deviceGuid + ".", "deviceGuid");
			}
			device_guid = deviceGuid;
			display = Xlib.XOpenDisplay(null);
			if (display == IntPtr.Zero) {
				throw new InvalidOperationException("The X display \"" + Environment.GetEnvironmentVariable("DISPLAY") + "\" can't be opened.");
			}
			// Keycodes of the keys in Key, in the order of keys; 0 means the key has no keycode.
			keycodes = new byte[keys.Length];
			for (int i = 0; i < keys.Length; i++) {
				keycodes[i] = Xlib.XKeysymToKeycode(display, new IntPtr((int)keys[i]));
			}
		}

		/// <summary>Kept only; the state is read in the background whatever the flags.</summary>
		public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags) {
			check_disposed();
			window = control;
			cooperative_level = flags;
		}

		public void Acquire() {
			check_disposed();
			acquired = true;
		}

		public void Unacquire() {
			check_disposed();
			acquired = false;
		}

		/// <summary>
		/// A snapshot of the X keyboard. Throws InvalidOperationException when the device is a
		/// mouse or not acquired.
		/// </summary>
		public KeyboardState GetCurrentKeyboardState() {
			check_disposed();
			if (device_guid != SystemGuid.Keyboard) {
				throw new InvalidOperationException("This input device is not a keyboard.");
			}
			if (!acquired) {
				throw new InvalidOperationException("The keyboard is not acquired.");
			}
			byte[] keymap = new byte[32];
			Xlib.XQueryKeymap(display, keymap);
			return new KeyboardState(keymap, keycodes);
		}

		public void Dispose() {
			if (display != IntPtr.Zero) {
				Xlib.XCloseDisplay(display);
				display = IntPtr.Zero;
			}
		}

		private void check_disposed() {
			if (display == IntPtr.Zero) {
				throw new ObjectDisposedException("Device");
			}
		}
	}
}
