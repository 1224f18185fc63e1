namespace HeightmapEditor
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A map: the 16-bit heightmap, the Terrain.con values and the four object lists. Its files all
	/// sit beside the heightmap file, the game-type lists in a folder named after the game type.
	/// </summary>
	public class BF1942Map : ICloneable
	{
		private static readonly string[] terrain_keys = { "worldSize", "yScale", "waterLevel", "textureXOffset", "textureYOffset" };

		private ushort[,] heights;
		private int width;
		private int height;
		private int world_size;
		private double y_scale = 256;
		private float water_level;
		private int texture_x_offset;
		private int texture_y_offset;
		private string filename;
		private string game_type;
		// Every line of the Terrain.con read or written last, in order; null when there is none.
		private List<string> terrain_lines;
		private Random random = new Random();

		public FalloffFactor falloff_factor;

		public ObjectsFile static_objects = new ObjectsFile();
		public ObjectsFile control_objects = new ObjectsFile();
		public ObjectsFile soldier_objects = new ObjectsFile();
		public ObjectsFile spawn_objects = new ObjectsFile();

		/// <summary>
		/// A flat map (all heights 0) with empty object lists and no file yet.
		/// </summary>
		public BF1942Map(int width, int height, string game_type)
		{
			this.width = width;
			this.height = height;
			this.heights = new ushort[width, height];
			this.world_size = width;
			this.game_type = game_type;
		}

		/// <summary>
		/// Reading outside the map gives the nearest edge sample; writing outside it does nothing.
		/// </summary>
		public ushort this[int x, int y]
		{
			get
			{
				x = Math.Max(0, Math.Min(width - 1, x));
				y = Math.Max(0, Math.Min(height - 1, y));
				return heights[x, y];
			}
			set
			{
				if (x >= 0 && x < width && y >= 0 && y < height)
				{
					heights[x, y] = value;
				}
			}
		}

		public int Width { get { return width; } }

		public int Height { get { return height; } }

		/// <summary>
		/// The number of 64-cell texture segments along a side.
		/// </summary>
		public int NumTextureSegments { get { return width / 64; } }

		public int WorldSize { get { return world_size; } set { world_size = value; } }

		/// <summary>
		/// A height unit is yScale/256 world units.
		/// </summary>
		public double yScale { get { return y_scale; } set { y_scale = value; } }

		/// <summary>
		/// In world units.
		/// </summary>
		public float WaterLevel { get { return water_level; } set { water_level = value; } }

		public int TextureXOffset { get { return texture_x_offset; } set { texture_x_offset = value; } }

		public int TextureYOffset { get { return texture_y_offset; } set { texture_y_offset = value; } }

		/// <summary>
		/// The heightmap file the map was loaded from or last saved to; null for a new or imported
		/// map.
		/// </summary>
		public string Filename { get { return filename; } }

		/// <summary>
		/// Setting it reloads the three game-type lists from the folder of that name beside the
		/// heightmap file, when the map has one.
		/// </summary>
		public string GameType
		{
			get { return game_type; }
			set
			{
				game_type = value;
				if (filename != null)
				{
					ObjectsFile[] lists = LoadGameTypeObjects(Folder(filename), game_type);
					control_objects = lists[0];
					soldier_objects = lists[1];
					spawn_objects = lists[2];
				}
			}
		}

		public int num_static_objects() { return static_objects.num_objects(); }

		public int num_control_objects() { return control_objects.num_objects(); }

		/// <summary>
		/// The number of soldier spawns (soldier_objects).
		/// </summary>
		public int num_soldier_objects() { return soldier_objects.num_objects(); }

		/// <summary>
		/// The number of object spawns (spawn_objects).
		/// </summary>
		public int num_spawn_objects() { return spawn_objects.num_objects(); }

		/// <summary>
		/// Reads the heightmap, the Terrain.con and the object files beside it. A file whose length
		/// is not width*height*2 throws before anything changes.
		/// </summary>
		public void LoadBF1942Heightmap(string filename, int width, int height)
		{
			byte[] data = File.ReadAllBytes(filename);
			if (width <= 0 || height <= 0 || data.LongLength != (long)width * height * 2)
			{
				throw new Exception("incorrect dimensions");
			}
			string folder = Folder(filename);

			ushort[,] new_heights = new ushort[width, height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = (y * width + x) * 2;
					new_heights[x, y] = (ushort)(data[i] | (data[i + 1] << 8));
				}
			}

			int new_world_size = width;
			double new_y_scale = 256;
			float new_water_level = 0;
			int new_x_offset = 0;
			int new_y_offset = 0;
			List<string> new_lines = null;
			string terrain_file = Path.Combine(folder, "Terrain.con");
			if (File.Exists(terrain_file))
			{
				StringValueParser svp = new StringValueParser();
				new_lines = new List<string>(File.ReadAllLines(terrain_file));
				foreach (string line in new_lines)
				{
					string value;
					int key = TerrainKey(line, out value);
					if (key == 0) new_world_size = svp.ParseInt(value, new_world_size);
					else if (key == 1) new_y_scale = svp.ParseDouble(value, new_y_scale);
					else if (key == 2) new_water_level = svp.ParseFloat(value, new_water_level);
					else if (key == 3) new_x_offset = svp.ParseInt(value, new_x_offset);
					else if (key == 4) new_y_offset = svp.ParseInt(value, new_y_offset);
				}
			}

			ObjectsFile new_static = LoadObjects(Path.Combine(folder, "StaticObjects.con"));
			ObjectsFile[] lists = LoadGameTypeObjects(folder, game_type);

			this.width = width;
			this.height = height;
			this.heights = new_heights;
			this.world_size = new_world_size;
			this.y_scale = new_y_scale;
			this.water_level = new_water_level;
			this.texture_x_offset = new_x_offset;
			this.texture_y_offset = new_y_offset;
			this.terrain_lines = new_lines;
			this.static_objects = new_static;
			this.control_objects = lists[0];
			this.soldier_objects = lists[1];
			this.spawn_objects = lists[2];
			this.filename = filename;
		}

		/// <summary>
		/// One byte a sample, row by row; a byte b gives the height b*257 (255 gives 65535). The map
		/// is left without a file.
		/// </summary>
		public void Import8bitRaw(string filename, int width, int height)
		{
			byte[] data = File.ReadAllBytes(filename);
			if (width <= 0 || height <= 0 || data.LongLength != (long)width * height)
			{
				throw new Exception("incorrect dimensions");
			}
			ushort[,] new_heights = new ushort[width, height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					new_heights[x, y] = (ushort)(data[y * width + x] * 257);
				}
			}
			SetImported(new_heights, width, height);
		}

		/// <summary>
		/// The bitmap's size becomes the map's size (it must be square with a side that is a
		/// positive multiple of 64); pixel (x, y) gives map[x, y] = (R+G+B)/3*257. The map is left
		/// without a file.
		/// </summary>
		public void ImportBitmap(string filename)
		{
			ushort[,] new_heights;
			int side;
			using (Bitmap bitmap = new Bitmap(filename))
			{
				side = bitmap.Width;
				if (bitmap.Height != side || side <= 0 || side % 64 != 0)
				{
					throw new Exception("incorrect dimensions");
				}
				BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, side, side), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				int[] row = new int[side];
				new_heights = new ushort[side, side];
				for (int y = 0; y < side; y++)
				{
					Marshal.Copy(new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), row, 0, side);
					for (int x = 0; x < side; x++)
					{
						int argb = row[x];
						int brightness = (((argb >> 16) & 0xff) + ((argb >> 8) & 0xff) + (argb & 0xff)) / 3;
						new_heights[x, y] = (ushort)(brightness * 257);
					}
				}
				bitmap.UnlockBits(bits);
			}
			SetImported(new_heights, side, side);
		}

		/// <summary>
		/// Writes the heightmap, Terrain.con, StaticObjects.con and the three game-type files
		/// (creating the game-type folder) beside the given file, which becomes the map's file.
		/// </summary>
		public void SaveBF1942Heightmap(string filename)
		{
			string folder = Folder(filename);
			byte[] data = new byte[width * height * 2];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = (y * width + x) * 2;
					data[i] = (byte)(heights[x, y] & 0xff);
					data[i + 1] = (byte)(heights[x, y] >> 8);
				}
			}
			File.WriteAllBytes(filename, data);

			// Lines holding one of the five keys get the map's value; every other line is written
			// back as it was, and a key with no line is appended.
			string[] values = {
				world_size.ToString(CultureInfo.InvariantCulture),
				y_scale.ToString("R", CultureInfo.InvariantCulture),
				water_level.ToString("R", CultureInfo.InvariantCulture),
				texture_x_offset.ToString(CultureInfo.InvariantCulture),
				texture_y_offset.ToString(CultureInfo.InvariantCulture) };
			bool[] written = new bool[terrain_keys.Length];
			List<string> lines = new List<string>();
			if (terrain_lines != null)
			{
				foreach (string line in terrain_lines)
				{
					string value;
					int key = TerrainKey(line, out value);
					if (key < 0)
					{
						lines.Add(line);
					}
					else
					{
						lines.Add(line.Trim().Split(new char[] { ' ', '\t' }, 2)[0] + " " + values[key]);
						written[key] = true;
					}
				}
			}
			for (int key = 0; key < terrain_keys.Length; key++)
			{
				if (!written[key])
				{
					lines.Add("Terrain." + terrain_keys[key] + " " + values[key]);
				}
			}
			File.WriteAllLines(Path.Combine(folder, "Terrain.con"), lines.ToArray());
			terrain_lines = lines;

			static_objects.SaveObjectFile(ObjectMode.Static, Path.Combine(folder, "StaticObjects.con"));
			if (!String.IsNullOrEmpty(game_type))
			{
				string game_folder = Path.Combine(folder, game_type);
				Directory.CreateDirectory(game_folder);
				control_objects.SaveObjectFile(ObjectMode.Control, Path.Combine(game_folder, "ControlPoints.con"));
				soldier_objects.SaveObjectFile(ObjectMode.Soldier, Path.Combine(game_folder, "SoldierSpawns.con"));
				spawn_objects.SaveObjectFile(ObjectMode.Spawn, Path.Combine(game_folder, "ObjectSpawns.con"));
			}
			this.filename = filename;
		}

		public void increase_all(ushort amount)
		{
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					heights[x, y] = Clamp(heights[x, y] + amount);
		}

		public void decrease_all(ushort amount)
		{
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					heights[x, y] = Clamp(heights[x, y] - amount);
		}

		/// <summary>
		/// Each sample becomes the rounded average of itself and its 8 neighbours (edge samples
		/// repeat beyond the edge), all read from the heights before the change.
		/// </summary>
		public void smooth_all()
		{
			ushort[,] source = (ushort[,])heights.Clone();
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					double sum = 0;
					for (int dx = -1; dx <= 1; dx++)
						for (int dy = -1; dy <= 1; dy++)
							sum += source[Math.Max(0, Math.Min(width - 1, x + dx)), Math.Max(0, Math.Min(height - 1, y + dy))];
					heights[x, y] = Clamp(sum / 9);
				}
			}
		}

		/// <summary>
		/// Each sample h moves away from the average a of its 8 neighbours by the amount, but by no
		/// more than its distance from it: h + sign(h-a)*min(amount, |h-a|); a sample equal to a
		/// stays. Read from the heights before the change; smoothed once afterwards with
		/// auto_smooth.
		/// </summary>
		public void sharpen_all(ushort amount, bool auto_smooth)
		{
			ushort[,] result = new ushort[width, height];
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					result[x, y] = Clamp(heights[x, y] + SharpenDelta(x, y, amount));
			heights = result;
			if (auto_smooth) smooth_all();
		}

		public void flatten_all(ushort height)
		{
			for (int x = 0; x < width; x++)
				for (int y = 0; y < this.height; y++)
					heights[x, y] = height;
		}

		/// <summary>
		/// Each sample gets a random offset in [-amount, amount]; smoothed once afterwards with
		/// auto_smooth.
		/// </summary>
		public void roughen_all(ushort amount, bool auto_smooth)
		{
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					heights[x, y] = Clamp(heights[x, y] + random.Next(-amount, amount + 1));
			if (auto_smooth) smooth_all();
		}

		/// <summary>
		/// Replaces the heights with diamond-square fractal terrain. The grid is the smallest
		/// 2^n+1 square covering the map; corners start random in [0, 1), each step displaces the
		/// new midpoints by a random amount in [-d/2, d/2] with d starting at 1 and multiplied by
		/// hilliness_factor (0..1) at each halving. The result is stretched so its lowest point is
		/// 0 and its highest height_factor (0..1) * 65535; smoothed once afterwards with
		/// auto_smooth.
		/// </summary>
		public void fractal_all(float height_factor, float hilliness_factor, bool auto_smooth)
		{
			height_factor = Math.Max(0, Math.Min(1, height_factor));
			hilliness_factor = Math.Max(0, Math.Min(1, hilliness_factor));
			int size = 1;
			while (size < Math.Max(width, height) - 1) size *= 2;
			double[,] grid = new double[size + 1, size + 1];
			grid[0, 0] = random.NextDouble();
			grid[size, 0] = random.NextDouble();
			grid[0, size] = random.NextDouble();
			grid[size, size] = random.NextDouble();
			double displacement = 1;
			for (int step = size; step > 1; step /= 2)
			{
				int half = step / 2;
				// Diamond step: the centre of each square.
				for (int x = half; x < size; x += step)
					for (int y = half; y < size; y += step)
						grid[x, y] = (grid[x - half, y - half] + grid[x + half, y - half] + grid[x - half, y + half] + grid[x + half, y + half]) / 4
							+ (random.NextDouble() - 0.5) * displacement;
				// Square step: the edge midpoints, from the neighbours inside the grid.
				for (int x = 0; x <= size; x += half)
				{
					for (int y = (x / half % 2 == 0) ? half : 0; y <= size; y += step)
					{
						double sum = 0;
						int count = 0;
						if (x - half >= 0) { sum += grid[x - half, y]; count++; }
						if (x + half <= size) { sum += grid[x + half, y]; count++; }
						if (y - half >= 0) { sum += grid[x, y - half]; count++; }
						if (y + half <= size) { sum += grid[x, y + half]; count++; }
						grid[x, y] = sum / count + (random.NextDouble() - 0.5) * displacement;
					}
				}
				displacement *= hilliness_factor;
			}

			double min = double.MaxValue, max = double.MinValue;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					min = Math.Min(min, grid[x, y]);
					max = Math.Max(max, grid[x, y]);
				}
			}
			double range = max > min ? max - min : 1;
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					heights[x, y] = Clamp((grid[x, y] - min) / range * height_factor * 65535);
			if (auto_smooth) smooth_all();
		}

		/// <summary>
		/// Adds amount*w to the samples within the radius (w from falloff_factor).
		/// </summary>
		public void increase(int x, int y, int radius, ushort amount, bool auto_smooth)
		{
			Brush(x, y, radius, (cx, cy, w) => heights[cx, cy] + amount * w);
			if (auto_smooth) SmoothArea(x, y, radius, true);
		}

		public void decrease(int x, int y, int radius, ushort amount, bool auto_smooth)
		{
			Brush(x, y, radius, (cx, cy, w) => heights[cx, cy] - amount * w);
			if (auto_smooth) SmoothArea(x, y, radius, true);
		}

		/// <summary>
		/// Moves each sample within the radius towards the average a of its 8 neighbours:
		/// h + (a - h)*w.
		/// </summary>
		public void smooth(int x, int y, int radius)
		{
			SmoothArea(x, y, radius, false);
		}

		/// <summary>
		/// The sharpen_all rule, times w.
		/// </summary>
		public void sharpen(int x, int y, int radius, ushort amount, bool auto_smooth)
		{
			Brush(x, y, radius, (cx, cy, w) => heights[cx, cy] + SharpenDelta(cx, cy, amount) * w);
			if (auto_smooth) SmoothArea(x, y, radius, true);
		}

		/// <summary>
		/// Moves each sample within the radius towards the centre sample's height c:
		/// h + (c - h)*w.
		/// </summary>
		public void flatten(int x, int y, int radius)
		{
			double centre = this[x, y];
			Brush(x, y, radius, (cx, cy, w) => heights[cx, cy] + (centre - heights[cx, cy]) * w);
		}

		/// <summary>
		/// Adds a random offset in [-amount, amount], times w.
		/// </summary>
		public void roughen(int x, int y, int radius, ushort amount, bool auto_smooth)
		{
			Brush(x, y, radius, (cx, cy, w) => heights[cx, cy] + random.Next(-amount, amount + 1) * w);
			if (auto_smooth) SmoothArea(x, y, radius, true);
		}

		/// <summary>
		/// A deep copy: the heights, the four object lists and the Terrain.con lines are copied.
		/// </summary>
		public object Clone()
		{
			BF1942Map copy = (BF1942Map)MemberwiseClone();
			copy.heights = (ushort[,])heights.Clone();
			copy.static_objects = (ObjectsFile)static_objects.Clone();
			copy.control_objects = (ObjectsFile)control_objects.Clone();
			copy.soldier_objects = (ObjectsFile)soldier_objects.Clone();
			copy.spawn_objects = (ObjectsFile)spawn_objects.Clone();
			copy.terrain_lines = terrain_lines == null ? null : new List<string>(terrain_lines);
			copy.random = new Random();
			return copy;
		}

		private static ushort Clamp(double value)
		{
			return (ushort)Math.Max(0, Math.Min(65535, Math.Round(value)));
		}

		private double NeighbourAverage(int x, int y)
		{
			double sum = this[x - 1, y - 1] + this[x, y - 1] + this[x + 1, y - 1] + this[x - 1, y]
				+ this[x + 1, y] + this[x - 1, y + 1] + this[x, y + 1] + this[x + 1, y + 1];
			return sum / 8;
		}

		private double SharpenDelta(int x, int y, ushort amount)
		{
			double difference = heights[x, y] - NeighbourAverage(x, y);
			return Math.Sign(difference) * Math.Min(amount, Math.Abs(difference));
		}

		private void SmoothArea(int x, int y, int radius, bool full_weight)
		{
			Brush(x, y, radius, (cx, cy, w) => heights[cx, cy] + (NeighbourAverage(cx, cy) - heights[cx, cy]) * (full_weight ? 1 : w));
		}

		/// <summary>
		/// Computes new_height(x, y, w) for every map cell inside the radius (Euclidean distance d
		/// below it), all from the heights before the change, then stores the clamped results. w is
		/// 1 for None, 1 - d/radius for Linear and its square for Quadratic.
		/// </summary>
		private void Brush(int x, int y, int radius, Func<int, int, double, double> new_height)
		{
			List<int[]> cells = new List<int[]>();
			List<ushort> results = new List<ushort>();
			for (int cx = x - radius; cx <= x + radius; cx++)
			{
				for (int cy = y - radius; cy <= y + radius; cy++)
				{
					double d = Math.Sqrt((cx - x) * (cx - x) + (cy - y) * (cy - y));
					if (cx < 0 || cx >= width || cy < 0 || cy >= height || d >= radius)
					{
						continue;
					}
					double w = 1;
					if (falloff_factor == FalloffFactor.Linear) w = 1 - d / radius;
					else if (falloff_factor == FalloffFactor.Quadratic) w = Math.Pow(1 - d / radius, 2);
					cells.Add(new int[] { cx, cy });
					results.Add(Clamp(new_height(cx, cy, w)));
				}
			}
			for (int i = 0; i < cells.Count; i++)
			{
				heights[cells[i][0], cells[i][1]] = results[i];
			}
		}

		/// <summary>
		/// Returns the index in terrain_keys of the key a Terrain.con line sets (matched without
		/// case on the part of its first word after the first '.') and its value text, or -1.
		/// </summary>
		private static int TerrainKey(string line, out string value)
		{
			value = null;
			string[] words = line.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.None);
			int dot = words[0].IndexOf('.');
			if (dot < 0 || words.Length < 2)
			{
				return -1;
			}
			string key = words[0].Substring(dot + 1);
			for (int i = 0; i < terrain_keys.Length; i++)
			{
				if (String.Compare(key, terrain_keys[i], StringComparison.OrdinalIgnoreCase) == 0)
				{
					value = words[1].Trim();
					return i;
				}
			}
			return -1;
		}

		private void SetImported(ushort[,] new_heights, int width, int height)
		{
			this.width = width;
			this.height = height;
			this.heights = new_heights;
			this.world_size = width;
			this.filename = null;
		}

		private static string Folder(string filename)
		{
			return Path.GetDirectoryName(Path.GetFullPath(filename));
		}

		private static ObjectsFile LoadObjects(string path)
		{
			return File.Exists(path) ? new ObjectsFile(path) : new ObjectsFile();
		}

		/// <summary>
		/// The control points, soldier spawns and object spawns of a game type, in that order.
		/// </summary>
		private static ObjectsFile[] LoadGameTypeObjects(string folder, string game_type)
		{
			if (String.IsNullOrEmpty(game_type))
			{
				return new ObjectsFile[] { new ObjectsFile(), new ObjectsFile(), new ObjectsFile() };
			}
			string game_folder = Path.Combine(folder, game_type);
			return new ObjectsFile[] {
				LoadObjects(Path.Combine(game_folder, "ControlPoints.con")),
				LoadObjects(Path.Combine(game_folder, "SoldierSpawns.con")),
				LoadObjects(Path.Combine(game_folder, "ObjectSpawns.con")) };
		}
	}
}
