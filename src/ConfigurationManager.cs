namespace HeightmapEditor
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Globalization;
	using System.Collections;

	/// <summary>
	/// The editor's settings, kept in a "key = value" file. Each known key has a typed default
	/// (int, Color or decimal); a missing or unreadable value gives the default, and colours are
	/// stored as their ARGB int.
	/// </summary>
	public class ConfigurationManager
	{
		private static readonly object[,] defaults = {
			{ "editing_speed", 5 },
			{ "background_color", Color.Black },
			{ "wireframe_color", Color.Lime },
			{ "level_of_detail", 3 },
			{ "solid_render_mode", 1 },
			{ "information_time", 5m },
			{ "falloff_factor", 2 },
			{ "window_x", 50 },
			{ "window_y", 50 },
			{ "window_width", 800 },
			{ "window_height", 600 } };

		private string filename;
		private Hashtable values = new Hashtable();

		/// <summary>
		/// Reads the file when it exists; a missing file leaves every setting at its default.
		/// </summary>
		public ConfigurationManager(string filename)
		{
			this.filename = filename;
			if (File.Exists(filename))
			{
				RcmReader reader = new RcmReader(filename);
				for (int i = 0; i < defaults.GetLength(0); i++)
				{
					string text = reader.GetValue((string)defaults[i, 0]);
					if (text != null)
					{
						SetValue((string)defaults[i, 0], text.Trim());
					}
				}
			}
		}

		/// <summary>
		/// The typed value of the setting or its default; null for an unknown key.
		/// </summary>
		public object GetValue(string key)
		{
			key = key.ToLower();
			if (values.Contains(key))
			{
				return values[key];
			}
			return Default(key);
		}

		/// <summary>
		/// Stores the value converted to the setting's type (text is parsed with the invariant
		/// culture, an int gives a Color by ARGB); a value that cannot be converted is ignored and null
		/// brings back the default.
		/// </summary>
		public void SetValue(string key, object value)
		{
			key = key.ToLower();
			object default_value = Default(key);
			if (value == null)
			{
				values.Remove(key);
				return;
			}
			if (default_value == null)
			{
				values[key] = value;
				return;
			}
			try
			{
				if (default_value is Color)
				{
					values[key] = value is Color ? value : Color.FromArgb(Convert.ToInt32(value, CultureInfo.InvariantCulture));
				}
				else
				{
					values[key] = Convert.ChangeType(value, default_value.GetType(), CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes every known key as "key = value", one a line, to the file named at construction.
		/// </summary>
		public void Save()
		{
			StreamWriter writer = new StreamWriter(filename, false);
			for (int i = 0; i < defaults.GetLength(0); i++)
			{
				object value = GetValue((string)defaults[i, 0]);
				if (value is Color)
				{
					value = ((Color)value).ToArgb();
				}
				writer.WriteLine((string)defaults[i, 0] + " = " + Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			writer.Close();
		}

		private static object Default(string key)
		{
			for (int i = 0; i < defaults.GetLength(0); i++)
			{
				if ((string)defaults[i, 0] == key)
				{
					return defaults[i, 1];
				}
			}
			return null;
		}
	}
}
