/*
 * Tests the heightmap model, its settings store and its mesh loader. They cover saving and loading
 * raw heightmaps with their .con side files, importing 8-bit raw files and bitmaps, whole-map
 * filters, brush edits with falloff, the edge-clamped indexer, switching game types and cloning.
 * Helpers build maps with known heights and copy samples into plain arrays, so whole grids can be
 * compared with Assert.Equal. Tests that touch disk run inside a TempFolder disposed at the end of
 * the test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.DirectX;
using Xunit;

namespace HeightmapEditor.Tests
{
	/// <summary>
	/// Each test builds its own map or temporary folder, so no state is shared between tests.
	/// </summary>
	public class MapModelTests
	{
		/// <summary>
		/// Neighbouring samples differ, so swapped axes or shifted offsets show up: (1,0) holds
		/// 1031 and (0,1) holds 7919, and the modulo keeps larger sums such as (63,63) inside the
		/// ushort range.
		/// </summary>
		private static BF1942Map PatternMap()
		{
			BF1942Map map = new BF1942Map(64, 64, "Conquest");
			for (int x = 0; x < 64; x++)
				for (int y = 0; y < 64; y++)
					map[x, y] = (ushort)((x * 1031 + y * 7919) % 65536);
			return map;
		}

		/// <summary>
		/// Every sample starts at level, so filter and brush results can be worked out by hand.
		/// </summary>
		private static BF1942Map FlatMap(ushort level)
		{
			BF1942Map map = new BF1942Map(64, 64, "Conquest");
			map.flatten_all(level);
			return map;
		}

		/// <summary>
		/// Copies every sample into a new [x,y] array, so later edits to the map leave the snapshot
		/// alone.
		/// </summary>
		private static ushort[,] Heights(BF1942Map map)
		{
			ushort[,] h = new ushort[map.Width, map.Height];
			for (int x = 0; x < map.Width; x++)
				for (int y = 0; y < map.Height; y++)
					h[x, y] = map[x, y];
			return h;
		}

		/// <summary>
		/// Enumerating a 2D array yields every element, 4096 here, so tests can apply Min, Max,
		/// Distinct or Count to all samples.
		/// </summary>
		private static IEnumerable<ushort> Samples(BF1942Map map)
		{
			return Heights(map).Cast<ushort>();
		}

		/// <summary>
		/// Mean absolute step between horizontally adjacent samples over 63 * 64 = 4032 pairs; a
		/// flat map scores 0, so a higher score means more jagged terrain.
		/// </summary>
		private static double Roughness(BF1942Map map)
		{
			double sum = 0;
			for (int x = 0; x < 63; x++)
				for (int y = 0; y < 64; y++)
					sum += Math.Abs(map[x, y] - map[x + 1, y]);
			return sum / (63 * 64);
		}

		/// <summary>
		/// Builds an object entry with the five keys these tests read back from the object lists.
		/// </summary>
		private static Hashtable Obj(string type, Vector3 pos, Vector3 rot, Vector3 scale, int team)
		{
			return new Hashtable { { "ObjectType", type }, { "absolutePosition", pos }, { "rotation", rot }, { "geometry.scale", scale }, { "setTeam", team } };
		}

		/// <summary>
		/// Requires the list to hold exactly one object, then checks each of its five fields.
		/// </summary>
		private static void AssertObject(ObjectsFile list, string type, Vector3 pos, Vector3 rot, Vector3 scale, int team)
		{
			Assert.Equal(1, list.num_objects());
			Hashtable o = list[0];
			Assert.Equal(type, o["ObjectType"]);
			Assert.Equal(pos, o["absolutePosition"]);
			Assert.Equal(rot, o["rotation"]);
			Assert.Equal(scale, o["geometry.scale"]);
			Assert.Equal(team, o["setTeam"]);
		}

		[Fact]
		public void SavedHeightmapLoadsBackAsTheSameMap()
		{
			using (TempFolder dir = new TempFolder())
			{
				string first = dir.File("first");
				Directory.CreateDirectory(first);
				// The rem line and the material line, with its double space, are not model
				// settings; the asserts after the save require them to survive word for word.
				File.WriteAllLines(Path.Combine(first, "Terrain.con"), new[] { "rem terrain", "Terrain.worldSize 1024", "Terrain.setMaterial  grass 3", "Terrain.yScale 0.5" });
				// 64x64 samples at two bytes each, all zero; the load also reads Terrain.con from
				// the same folder, as the WorldSize and yScale asserts show.
				File.WriteAllBytes(Path.Combine(first, "map.raw"), new byte[64 * 64 * 2]);
				BF1942Map map = new BF1942Map(64, 64, "Conquest");
				map.LoadBF1942Heightmap(Path.Combine(first, "map.raw"), 64, 64);
				Assert.Equal(1024, map.WorldSize);
				Assert.Equal(0.5, map.yScale);

				ushort[,] expected = Heights(PatternMap());
				for (int x = 0; x < 64; x++)
					for (int y = 0; y < 64; y++)
						map[x, y] = expected[x, y];
				// A distinctive value at (1,0) lets the byte checks below show how samples are
				// ordered in the file.
				map[1, 0] = 0x1234;
				expected[1, 0] = 0x1234;
				map.WorldSize = 2048;
				map.yScale = 0.6;
				map.WaterLevel = 12.5f;
				map.TextureXOffset = 3;
				map.TextureYOffset = 7;
				Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1);
				map.static_objects.AddObject(Obj("Hut", new Vector3(10, 20, 30), new Vector3(90, 0, 0), new Vector3(2, 1, 1), 0));
				map.control_objects.AddObject(Obj("Flag", new Vector3(1, 2, 3), new Vector3(0, 30, 0), one, 2));
				map.soldier_objects.AddObject(Obj("Soldier", new Vector3(4, 5, 6), new Vector3(0, 45, 0), new Vector3(3, 3, 3), 1));
				map.spawn_objects.AddObject(Obj("Jeep", new Vector3(7, 8, 9), new Vector3(0, 0, 30), one, 2));

				string second = dir.File("second");
				Directory.CreateDirectory(second);
				string file = Path.Combine(second, "map.raw");
				// Saving into a fresh folder means every file checked below was written by this
				// save.
				map.SaveBF1942Heightmap(file);
				byte[] raw = File.ReadAllBytes(file);
				// Sample index 1 is (1,0), written low byte first: x runs fastest within a row and
				// values are little-endian.
				Assert.Equal(new byte[] { 0x34, 0x12 }, new[] { raw[2], raw[3] });
				// Byte 128 starts sample 64, which is (0,1), because each 64-sample row takes 128
				// bytes.
				Assert.Equal(expected[0, 1], raw[128] | raw[129] << 8);
				// Static objects sit next to the raw file; the other three lists go in a folder
				// named after the game type.
				foreach (string f in new[] { "StaticObjects.con", "Conquest/ControlPoints.con", "Conquest/SoldierSpawns.con", "Conquest/ObjectSpawns.con" })
					Assert.True(File.Exists(Path.Combine(second, f)), f);
				string[] terrain = File.ReadAllLines(Path.Combine(second, "Terrain.con"));
				Assert.Contains("rem terrain", terrain);
				Assert.Contains("Terrain.setMaterial  grass 3", terrain);
				// Exactly one worldSize line means the new value replaced the old line instead of
				// being appended.
				Assert.Single(terrain, l => l.Contains("worldSize"));

				BF1942Map loaded = new BF1942Map(64, 64, "Conquest");
				loaded.LoadBF1942Heightmap(file, 64, 64);
				Assert.Equal(expected, Heights(loaded));
				Assert.Equal(2048, loaded.WorldSize);
				Assert.Equal(0.6, loaded.yScale);
				Assert.Equal(12.5f, loaded.WaterLevel);
				Assert.Equal(3, loaded.TextureXOffset);
				Assert.Equal(7, loaded.TextureYOffset);
				AssertObject(loaded.static_objects, "Hut", new Vector3(10, 20, 30), new Vector3(90, 0, 0), new Vector3(2, 1, 1), 0);
				// The flag was saved with rotation (0,30,0) but is expected back with zero
				// rotation, and the soldier's scale (3,3,3) is expected back as (1,1,1); the hut
				// and jeep keep what was set.
				AssertObject(loaded.control_objects, "Flag", new Vector3(1, 2, 3), zero, one, 2);
				AssertObject(loaded.soldier_objects, "Soldier", new Vector3(4, 5, 6), new Vector3(0, 45, 0), one, 1);
				AssertObject(loaded.spawn_objects, "Jeep", new Vector3(7, 8, 9), new Vector3(0, 0, 30), one, 2);
			}
		}

		/// <summary>
		/// A 128x128 file must be refused when 64x64 is asked for. The refusal must leave heights,
		/// WorldSize, objects and Filename as they were, even though Terrain.con and
		/// StaticObjects.con in the same folder hold other values.
		/// </summary>
		[Fact]
		public void WrongSizedHeightmapIsRefusedAndMapUnchanged()
		{
			using (TempFolder dir = new TempFolder())
			{
				File.WriteAllText(dir.File("Terrain.con"), "Terrain.worldSize 4096\n");
				File.WriteAllText(dir.File("StaticObjects.con"), "Object.create Hut\n");
				File.WriteAllBytes(dir.File("map.raw"), new byte[128 * 128 * 2]);
				BF1942Map map = PatternMap();
				map.WorldSize = 500;
				ushort[,] before = Heights(map);

				Assert.ThrowsAny<Exception>(() => map.LoadBF1942Heightmap(dir.File("map.raw"), 64, 64));
				Assert.Equal(before, Heights(map));
				Assert.Equal(500, map.WorldSize);
				Assert.Equal(0, map.num_static_objects());
				Assert.Null(map.Filename);
			}
		}

		[Fact]
		public void Import8bitRawScalesBytes()
		{
			using (TempFolder dir = new TempFolder())
			{
				byte[] data = new byte[64 * 64];
				// Byte i holds i mod 256, and the check below reads it back at x = i % 64, y = i /
				// 64, so the file is row-major with x fastest.
				for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 256);
				File.WriteAllBytes(dir.File("map.raw"), data);
				// Starting at 128x128 shows that the import resizes the map to the 64x64 it is
				// given.
				BF1942Map map = new BF1942Map(128, 128, "Conquest");
				map.Import8bitRaw(dir.File("map.raw"), 64, 64);

				Assert.Equal(64, map.Width);
				Assert.Equal(64, map.Height);
				for (int x = 0; x < 64; x++)
					for (int y = 0; y < 64; y++)
						Assert.Equal(data[y * 64 + x] * 257, map[x, y]);
			}
		}

		[Fact]
		public void ImportBitmapUsesBrightness()
		{
			using (TempFolder dir = new TempFolder())
			{
				using (Bitmap bitmap = new Bitmap(64, 64))
				{
					for (int x = 0; x < 64; x++)
						for (int y = 0; y < 64; y++)
							bitmap.SetPixel(x, y, Color.FromArgb(x + 2 * y, x + 2 * y, x + 2 * y));
					bitmap.SetPixel(5, 7, Color.White);
					// Pure red must give 85 * 257, and 85 is 255 / 3, so brightness is the plain
					// mean of red, green and blue.
					bitmap.SetPixel(6, 7, Color.FromArgb(255, 0, 0));
					bitmap.Save(dir.File("map.png"), ImageFormat.Png);
				}
				BF1942Map map = new BF1942Map(128, 128, "Conquest");
				map.ImportBitmap(dir.File("map.png"));

				Assert.Equal(64, map.Width);
				Assert.Equal(64, map.Height);
				Assert.Equal(65535, map[5, 7]);
				Assert.Equal(85 * 257, map[6, 7]);
				// (3,50) has grey 103, giving 103 * 257 = 26471; the mirrored (50,3) check catches
				// swapped axes.
				Assert.Equal((3 + 2 * 50) * 257, map[3, 50]);
				Assert.Equal((50 + 2 * 3) * 257, map[50, 3]);
				Assert.Equal((63 + 2 * 63) * 257, map[63, 63]);
			}
		}

		/// <summary>
		/// A non-square image and a square 96x96 one must both be refused, leaving the 64x64 map
		/// and its heights as they were.
		/// </summary>
		[Theory]
		[InlineData(64, 128)]
		[InlineData(96, 96)]
		public void ImportBitmapRefusesBadSize(int width, int height)
		{
			using (TempFolder dir = new TempFolder())
			{
				using (Bitmap bitmap = new Bitmap(width, height))
					bitmap.Save(dir.File("map.png"), ImageFormat.Png);
				BF1942Map map = PatternMap();
				ushort[,] before = Heights(map);

				Assert.ThrowsAny<Exception>(() => map.ImportBitmap(dir.File("map.png")));
				Assert.Equal(64, map.Width);
				Assert.Equal(before, Heights(map));
			}
		}

		[Fact]
		public void IncreaseDecreaseAndFlattenAll()
		{
			BF1942Map map = FlatMap(0);
			map[1, 0] = 100;
			map[2, 0] = 65500;
			// 65500 + 100 clamps to 65535 instead of wrapping; the decrease of 150 below clamps
			// 100 to 0 and takes 65535 to 65385.
			map.increase_all(100);
			Assert.Equal(new ushort[] { 100, 200, 65535, 100 }, new[] { map[0, 0], map[1, 0], map[2, 0], map[40, 40] });
			map.decrease_all(150);
			Assert.Equal(new ushort[] { 0, 50, 65385, 0 }, new[] { map[0, 0], map[1, 0], map[2, 0], map[40, 40] });
			map.flatten_all(1234);
			Assert.All(Samples(map), h => Assert.Equal(1234, h));
		}

		[Fact]
		public void SmoothAllAveragesNeighbours()
		{
			BF1942Map map = FlatMap(0);
			map[10, 10] = 900;
			map[0, 0] = 900;
			// Each result is the 3x3 mean around a sample: the spike gives 900 / 9 = 100 to itself
			// and its eight neighbours, and (12,10) lies outside that block. At the corner,
			// off-map reads repeat (0,0), so (0,0) sees four 900s and gets 400, (1,0) sees two and
			// gets 200, and (1,1) sees one and gets 100.
			map.smooth_all();

			Assert.Equal(100, map[10, 10]);
			Assert.Equal(100, map[9, 9]);
			Assert.Equal(100, map[11, 10]);
			Assert.Equal(0, map[12, 10]);
			Assert.Equal(400, map[0, 0]);
			Assert.Equal(200, map[1, 0]);
			Assert.Equal(100, map[1, 1]);
			Assert.Equal(0, map[2, 0]);
		}

		[Fact]
		public void SharpenAllMovesAwayFromNeighbours()
		{
			BF1942Map map = FlatMap(1000);
			map[10, 10] = 1900;
			map[30, 30] = 950;
			BF1942Map smoothed = (BF1942Map)map.Clone();
			// The asserted values fit a rule where each sample moves away from the mean of its
			// eight neighbours by the gap, capped at 100. The spike sits 900 above and gains 100,
			// and (30,30) sits 50 below and loses 50. (31,30) has neighbours averaging (7 * 1000 +
			// 950) / 8 = 993.75, so it gains 6.
			map.sharpen_all(100, false);

			Assert.Equal(2000, map[10, 10]);
			Assert.Equal(900, map[11, 10]);
			Assert.Equal(1000, map[10, 12]);
			Assert.Equal(900, map[30, 30]);
			Assert.Equal(1006, map[31, 30]);

			// With the flag set, the result must equal a plain sharpen followed by smooth_all; the
			// clone made earlier allows that comparison.
			smoothed.sharpen_all(100, true);
			Assert.NotEqual(2000, smoothed[10, 10]);
			map.smooth_all();
			Assert.Equal(Heights(map), Heights(smoothed));
		}

		[Fact]
		public void RoughenAllStaysWithinAmount()
		{
			BF1942Map map = FlatMap(30000);
			// Every sample must stay within 1000 of the start, take many different values, and
			// differ from its neighbour by over 400 on average.
			map.roughen_all(1000, false);
			Assert.All(Samples(map), h => Assert.InRange(h, 29000, 31000));
			Assert.True(Samples(map).Distinct().Count() > 500);
			Assert.True(Roughness(map) > 400);

			BF1942Map smoothed = FlatMap(30000);
			smoothed.roughen_all(1000, true);
			Assert.All(Samples(smoothed), h => Assert.InRange(h, 29000, 31000));
			// The smoothed variant keeps the same bounds but must average under 300 between
			// neighbours.
			Assert.True(Roughness(smoothed) < 300);
		}

		[Fact]
		public void FractalAllSpansTheHeightFactor()
		{
			BF1942Map map = FlatMap(20000);
			// The starting 20000 does not survive: the minimum must be 0 and the maximum 32767 or
			// 32768, half of 65535, matching the 0.5 factor. The 0.7 argument is not checked here.
			map.fractal_all(0.5f, 0.7f, false);
			Assert.Equal(0, Samples(map).Min());
			Assert.InRange(Samples(map).Max(), 32767, 32768);
			Assert.True(Samples(map).Distinct().Count() > 1000);

			BF1942Map smoothed = FlatMap(20000);
			smoothed.fractal_all(0.5f, 0.7f, true);
			// Smoothing afterwards pulls the peak below 32767 but leaves it above zero.
			Assert.InRange(Samples(smoothed).Max(), 1, 32766);
		}

		[Theory]
		[InlineData(FalloffFactor.None, 400, 400, 400)]
		[InlineData(FalloffFactor.Linear, 400, 200, 100)]
		[InlineData(FalloffFactor.Quadratic, 400, 100, 25)]
		public void BrushHonoursRadiusAndFalloff(FalloffFactor falloff, int centre, int at2, int at3)
		{
			BF1942Map map = FlatMap(1000);
			map.falloff_factor = falloff;
			// With r = 4, the weights fit 1 - d/r for linear and its square for quadratic: 0.5 or
			// 0.25 of 400 at d = 2, and 0.25 or 0.0625 at d = 3. The 45 changed samples are the
			// points with dx² + dy² < 16, counted by column as 7 + 14 + 14 + 10.
			map.increase(20, 20, 4, 400, false);

			Assert.Equal(1000 + centre, map[20, 20]);
			Assert.Equal(1000 + at2, map[22, 20]);
			Assert.Equal(1000 + at3, map[23, 20]);
			Assert.Equal(1000 + at3, map[20, 17]);
			Assert.Equal(1000, map[24, 20]);
			Assert.Equal(45, Samples(map).Count(h => h != 1000));
		}

		[Fact]
		public void BrushOfRadiusOneTouchesOnlyTheCentreAndClipsAtEdges()
		{
			BF1942Map map = FlatMap(1000);
			map.falloff_factor = FalloffFactor.Linear;
			// With radius 1, only distance 0 is inside, where the linear weight is full, so (5,5)
			// drops by the whole 100.
			map.decrease(5, 5, 1, 100, false);
			Assert.Equal(900, map[5, 5]);
			Assert.Equal(1, Samples(map).Count(h => h != 1000));

			map.falloff_factor = FalloffFactor.None;
			// At the corner the disc is cut to points with dx and dy in -2..0 and dx² + dy² < 9,
			// all nine of them, including (61,61) at distance √8; the count below also includes
			// the earlier (5,5).
			map.increase(63, 63, 3, 50, false);
			Assert.Equal(1050, map[63, 63]);
			Assert.Equal(1050, map[61, 61]);
			Assert.Equal(1 + 9, Samples(map).Count(h => h != 1000));
		}

		[Fact]
		public void FlattenBrushLevelsToCentreHeight()
		{
			BF1942Map map = new BF1942Map(64, 64, "Conquest");
			for (int x = 0; x < 64; x++)
				for (int y = 0; y < 64; y++)
					map[x, y] = (ushort)(x * 100 + y * 3);
			map.falloff_factor = FalloffFactor.None;
			// The centre (20,20) holds 2000 + 60 = 2060, and every point closer than 3 takes that
			// value, such as (22,21) at √5; (23,20), at exactly 3, keeps 2300 + 60.
			map.flatten(20, 20, 3);

			Assert.Equal(2060, map[20, 20]);
			Assert.Equal(2060, map[18, 20]);
			Assert.Equal(2060, map[21, 21]);
			Assert.Equal(2060, map[22, 21]);
			Assert.Equal(2300 + 60, map[23, 20]);
		}

		[Fact]
		public void IncreaseWithAutoSmoothSmoothsTheBrushArea()
		{
			BF1942Map map = FlatMap(1000);
			map.falloff_factor = FalloffFactor.None;
			// The centre keeps 1400 because all its neighbours were raised too, and (23,20) is
			// pulled down toward the untouched ring. (24,20) at distance 4 stays at 1000 although
			// it borders raised samples, so smoothing stays inside the brush.
			map.increase(20, 20, 4, 400, true);

			Assert.Equal(1400, map[20, 20]);
			Assert.Equal(1250, map[23, 20]);
			Assert.Equal(1000, map[24, 20]);
		}

		[Fact]
		public void IndexerReadsNearestEdgeSampleOutsideTheMap()
		{
			BF1942Map map = PatternMap();
			// Reads outside the grid clamp each coordinate to 0..63 separately, so off-map corners
			// map to map corners.
			Assert.Equal(map[0, 3], map[-5, 3]);
			Assert.Equal(map[63, 3], map[64, 3]);
			Assert.Equal(map[3, 0], map[3, -1]);
			Assert.Equal(map[3, 63], map[3, 99]);
			Assert.Equal(map[0, 0], map[-1, -1]);
			Assert.Equal(map[63, 63], map[100, 100]);
			ushort corner = map[0, 0];
			// A write outside the grid must not land on the clamped edge sample.
			map[-1, 0] = 7;
			Assert.Equal(corner, map[0, 0]);
		}

		[Fact]
		public void ChangingGameTypeReadsThatFoldersLists()
		{
			using (TempFolder dir = new TempFolder())
			{
				Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1);
				BF1942Map map = new BF1942Map(64, 64, "Conquest");
				map.static_objects.AddObject(Obj("Hut", zero, zero, one, 0));
				map.control_objects.AddObject(Obj("Flag", zero, zero, one, 1));
				map.soldier_objects.AddObject(Obj("Soldier", zero, zero, one, 1));
				map.spawn_objects.AddObject(Obj("Jeep", zero, zero, one, 1));
				// Saving under Conquest writes its lists to a Conquest folder beside map.raw,
				// which the switch back below reads.
				map.SaveBF1942Heightmap(dir.File("map.raw"));
				Directory.CreateDirectory(dir.File("CTF"));
				File.WriteAllText(dir.File("CTF/ControlPoints.con"), "Object.create CtfFlag\n");
				File.WriteAllText(dir.File("CTF/SoldierSpawns.con"), "Object.create A\nObject.create B\nObject.create C\n");
				File.WriteAllText(dir.File("CTF/ObjectSpawns.con"), "Object.create Tank\nObject.create Tank\n");

				// Setting GameType reloads the control, soldier and spawn lists from the folder of
				// that name next to the saved file, one object per Object.create line, while
				// static objects stay.
				map.GameType = "CTF";
				Assert.Equal(1, map.num_control_objects());
				Assert.Equal("CtfFlag", map.control_objects[0]["ObjectType"]);
				Assert.Equal(3, map.num_soldier_objects());
				Assert.Equal(2, map.num_spawn_objects());
				Assert.Equal("Hut", map.static_objects[0]["ObjectType"]);

				// No TDM folder exists, so all three lists come back empty.
				map.GameType = "TDM";
				Assert.Equal(0, map.num_control_objects() + map.num_soldier_objects() + map.num_spawn_objects());

				map.GameType = "Conquest";
				Assert.Equal("Flag", map.control_objects[0]["ObjectType"]);
				Assert.Equal("Soldier", map.soldier_objects[0]["ObjectType"]);
				Assert.Equal("Jeep", map.spawn_objects[0]["ObjectType"]);
			}
		}

		[Fact]
		public void CloneIsIndependentOfItsMap()
		{
			Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1);
			BF1942Map map = PatternMap();
			map.static_objects.AddObject(Obj("Hut", zero, zero, one, 0));
			map.control_objects.AddObject(Obj("Flag", zero, zero, one, 1));
			map.soldier_objects.AddObject(Obj("Soldier", zero, zero, one, 1));
			map.spawn_objects.AddObject(Obj("Jeep", zero, zero, one, 1));
			ushort[,] before = Heights(map);

			// The clone must share neither heights nor any of the four object lists with its
			// source; each edit below targets one of them.
			BF1942Map copy = (BF1942Map)map.Clone();
			Assert.Equal(before, Heights(copy));
			copy[5, 5] = 9;
			copy.increase_all(10);
			copy.static_objects.SetObjectPosition(0, 1, 2, 3);
			copy.control_objects.RemoveObject(0);
			copy.soldier_objects.AddObject(Obj("Medic", zero, zero, one, 1));
			copy.spawn_objects.ChangeObjectRotation(0, 10, 0, 0);
			map[6, 6] = 1;

			before[6, 6] = 1;
			Assert.Equal(before, Heights(map));
			Assert.NotEqual(1, copy[6, 6]);
			Assert.Equal(zero, map.static_objects[0]["absolutePosition"]);
			Assert.Equal(1, map.num_control_objects());
			Assert.Equal(1, map.num_soldier_objects());
			Assert.Equal(zero, map.spawn_objects[0]["rotation"]);
		}

		[Fact]
		public void ConfigurationKeepsTypesThroughSave()
		{
			using (TempFolder dir = new TempFolder())
			{
				string file = dir.File("settings.rcm");
				ConfigurationManager config = new ConfigurationManager(file);
				// Each value is stored with a different type, including a string for a key whose
				// value reads back as an int.
				config.SetValue("editing_speed", 8);
				config.SetValue("background_color", Color.FromArgb(255, 10, 20, 30));
				config.SetValue("information_time", 2.5m);
				config.SetValue("window_x", "120");
				config.Save();

				ConfigurationManager read = new ConfigurationManager(file);
				// Values come back with their original types, and the lookup by Background_Color
				// shows that keys match regardless of case.
				Assert.Equal(8, Assert.IsType<int>(read.GetValue("editing_speed")));
				Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), Assert.IsType<Color>(read.GetValue("Background_Color")).ToArgb());
				Assert.Equal(2.5m, Assert.IsType<decimal>(read.GetValue("information_time")));
				// window_x was saved as the string 120 but reads back as an int.
				Assert.Equal(120, Assert.IsType<int>(read.GetValue("window_x")));
				// wireframe_color was never set, so its default, Lime, is returned.
				Assert.Equal(Color.Lime.ToArgb(), ((Color)read.GetValue("wireframe_color")).ToArgb());
				// The plain file reader sees the text 8, so values are stored as strings.
				Assert.Equal("8", new RcmReader(file).GetValue("editing_speed"));
			}
		}

		[Fact]
		public void ConfigurationWithoutFileGivesDefaults()
		{
			using (TempFolder dir = new TempFolder())
			{
				// A missing file is not an error: known keys give their defaults and unknown keys
				// give null.
				ConfigurationManager config = new ConfigurationManager(dir.File("missing.rcm"));
				Assert.Equal(5, Assert.IsType<int>(config.GetValue("editing_speed")));
				Assert.Equal(Color.Black.ToArgb(), Assert.IsType<Color>(config.GetValue("background_color")).ToArgb());
				Assert.Equal(5m, Assert.IsType<decimal>(config.GetValue("information_time")));
				Assert.Equal(2, config.GetValue("falloff_factor"));
				Assert.Null(config.GetValue("no_such_key"));
			}
		}

		[Fact]
		public void LoadMeshBuildsTheBoxCornersAndTriangles()
		{
			using (TempFolder dir = new TempFolder())
			{
				TempFolder.WriteMesh(dir.File("box.sm"), 10, -2f, -1f, -3f, 4f, 6f, 8f);
				ObjectModels models = new ObjectModels(dir.Path, 2f, 0.5f, 256, 64, 128);

				Assert.True(models.Contains("box"));
				Vector3[] vertices = models.GetVertices("box");
				short[] indices = models.GetIndicies("box");
				// The eight corners of an axis-aligned box, two values per axis, which the loader
				// must produce from this file and the constructor values.
				Vector3[] expected = (from x in new[] { 4f, -1.5f } from y in new[] { 4f, -2f } from z in new[] { -0.5f, 3f } select new Vector3(x, y, z)).ToArray();
				Assert.Equal(8, vertices.Length);
				Assert.All(expected, e => Assert.Contains(e, vertices));

				Assert.Equal(36, indices.Length);
				Dictionary<string, HashSet<short>> faces = new Dictionary<string, HashSet<short>>();
				// Each of the 12 triangles must use three different corners that share one
				// coordinate; that shared value names the face the triangle lies on.
				for (int t = 0; t < 36; t += 3)
				{
					Vector3 a = vertices[indices[t]], b = vertices[indices[t + 1]], c = vertices[indices[t + 2]];
					Assert.Equal(3, new[] { indices[t], indices[t + 1], indices[t + 2] }.Distinct().Count());
					string face = a.X == b.X && b.X == c.X ? "x" + a.X : a.Y == b.Y && b.Y == c.Y ? "y" + a.Y : a.Z == b.Z && b.Z == c.Z ? "z" + a.Z : null;
					Assert.NotNull(face);
					if (!faces.ContainsKey(face)) faces[face] = new HashSet<short>();
					faces[face].UnionWith(new[] { indices[t], indices[t + 1], indices[t + 2] });
				}
				// The triangles must cover six faces, each with its own four corners, so the box
				// is closed.
				Assert.Equal(6, faces.Count);
				Assert.All(faces.Values, corners => Assert.Equal(4, corners.Count));
			}
		}

		[Fact]
		public void LoadMeshRefusesMissingOrLaterFiles()
		{
			using (TempFolder dir = new TempFolder())
			{
				// A version-11 file must be treated like a missing model: not listed, with null
				// vertex data.
				TempFolder.WriteMesh(dir.File("future.sm"), 11, -2f, -1f, -3f, 4f, 6f, 8f);
				ObjectModels models = new ObjectModels(dir.Path, 2f, 0.5f, 256, 64, 128);

				Assert.False(models.Contains("missing"));
				Assert.Null(models.GetVertices("missing"));
				Assert.Null(models.GetIndicies("missing"));
				Assert.False(models.Contains("future"));
				Assert.Null(models.GetVertices("future"));
			}
		}
	}
}
