/*
 * Checks the editor's file readers and writers against small files written into a fresh temporary
 * folder. It covers the object-list format (typed reading, saving per object mode, culture
 * independence, backups), the bounding-box store fed from XML and from binary mesh headers, the
 * key-value settings reader and the string parser's fallbacks. Each test writes its input first,
 * builds a reader over it and compares the results with values traced from the input. The
 * TempFolder sits in a using block, so the folder and all it holds are deleted even when an
 * assertion fails.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.DirectX;
using Xunit;

namespace HeightmapEditor.Tests
{
	/// <summary>
	/// A folder named by a new GUID under the system temp path, so tests do not share files; it is
	/// created in the constructor and removed with all its contents on Dispose.
	/// </summary>
	internal sealed class TempFolder : IDisposable
	{
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());

		public TempFolder() { Directory.CreateDirectory(Path); }

		public string File(string name) { return System.IO.Path.Combine(Path, name); }

		/// <summary>
		/// The existence check keeps Dispose from throwing when the folder is already gone.
		/// </summary>
		public void Dispose() { if (Directory.Exists(Path)) Directory.Delete(Path, true); }

		/// <summary>
		/// Writes a mesh header as these tests feed it to the bounding-box reader: the version as a
		/// uint, a zero int, then the box floats in order, so six floats make a 32-byte file.
		/// </summary>
		public static void WriteMesh(string file, uint version, params float[] box)
		{
			using (BinaryWriter w = new BinaryWriter(System.IO.File.Create(file)))
			{
				w.Write(version);
				w.Write(0);
				foreach (float f in box) w.Write(f);
			}
		}
	}

	public class FileFormatTests
	{
		[Fact]
		public void ObjectsFile_ReadsTypedValuesAndSkipsMalformedLines()
		{
			using (TempFolder dir = new TempFolder())
			{
				string file = dir.File("StaticObjects.con");
				File.WriteAllLines(file, new[] {
					"rem start",
					"Object.absolutePosition 1/2/3",
					"Object.create Tank",
					"Object.absolutePosition 10.5/20/30.25",
					"Object.rotation 90/0/-45",
					"Object.geometry.scale 2/2/2",
					"Object.setTeam 2",
					"Object.setOSId 7",
					"Object.layer 1",
					"Object.create Jeep",
					"Object.absolutePosition 1/2",
					"Object.create Flag" });
				ObjectsFile objects = new ObjectsFile(file);

				Assert.Equal(3, objects.num_objects());
				Hashtable tank = objects[0];
				Assert.Equal("Tank", tank["ObjectType"]);
				Assert.Equal(3, tank["LineNumber"]);
				Assert.Equal(new Vector3(10.5f, 20f, 30.25f), tank["absolutePosition"]);
				Assert.Equal(new Vector3(90f, 0f, -45f), tank["rotation"]);
				Assert.Equal(new Vector3(2f, 2f, 2f), tank["geometry.scale"]);
				Assert.Equal(2, tank["setTeam"]);
				Assert.Equal(7, tank["setOSId"]);
				Assert.Equal("1", tank["layer"]);

				Hashtable jeep = objects[1];
				Assert.Equal(10, jeep["LineNumber"]);
				Assert.Equal(new Vector3(0, 0, 0), jeep["absolutePosition"]);
				Assert.Equal(new Vector3(1, 1, 1), jeep["geometry.scale"]);
				Assert.Equal("Flag", objects[2]["ObjectType"]);
				Assert.Equal(12, objects[2]["LineNumber"]);
				Assert.Null(objects[3]);
			}
		}

		/// <summary>
		/// Static writes rotation and scale, Spawn and Soldier write rotation only, and Control
		/// writes neither. On reading back, a dropped rotation returns as (0,0,0) and a dropped
		/// scale as (1,1,1). Position, team, OS id and networkable info survive in every mode, and
		/// the object with only a type is still written.
		/// </summary>
		[Theory]
		[InlineData(ObjectMode.Static, true, true)]
		[InlineData(ObjectMode.Spawn, true, false)]
		[InlineData(ObjectMode.Soldier, true, false)]
		[InlineData(ObjectMode.Control, false, false)]
		public void SaveObjectFile_WritesWhatTheModeKeeps(ObjectMode mode, bool rotation, bool scale)
		{
			using (TempFolder dir = new TempFolder())
			{
				ObjectsFile objects = new ObjectsFile();
				objects.AddObject(new Hashtable {
					{ "ObjectType", "Bunker" },
					{ "absolutePosition", new Vector3(1.5f, 2f, -3f) },
					{ "rotation", new Vector3(0f, 90f, 0f) },
					{ "geometry.scale", new Vector3(2f, 1f, 1f) },
					{ "setTeam", 1 },
					{ "setOSId", 4 },
					{ "setNetworkableInfo", "Bunker Info" } });
				objects.AddObject(new Hashtable { { "ObjectType", "Plain" } });
				string file = dir.File("objects.con");
				Assert.True(objects.SaveObjectFile(mode, file));

				string text = File.ReadAllText(file);
				Assert.Equal(rotation ? 1 : 0, Regex.Matches(text, "Object.rotation").Count);
				Assert.Equal(scale ? 1 : 0, Regex.Matches(text, "Object.geometry.scale").Count);
				ObjectsFile read = new ObjectsFile(file);
				Assert.Equal(2, read.num_objects());
				Hashtable bunker = read[0];
				Assert.Equal("Bunker", bunker["ObjectType"]);
				Assert.Equal(new Vector3(1.5f, 2f, -3f), bunker["absolutePosition"]);
				Assert.Equal(rotation ? new Vector3(0f, 90f, 0f) : new Vector3(0, 0, 0), bunker["rotation"]);
				Assert.Equal(scale ? new Vector3(2f, 1f, 1f) : new Vector3(1, 1, 1), bunker["geometry.scale"]);
				Assert.Equal(1, bunker["setTeam"]);
				Assert.Equal(4, bunker["setOSId"]);
				Assert.Equal("Bunker Info", bunker["setNetworkableInfo"]);
				Assert.Equal("Plain", read[1]["ObjectType"]);
			}
		}

		/// <summary>
		/// de-DE uses a decimal comma, so this checks that the writer still emits 20.5 with a point
		/// and reads it back exactly. The culture is process-wide, hence the restore in finally.
		/// </summary>
		[Fact]
		public void SaveObjectFile_ReadsBackUnderADecimalCommaCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				using (TempFolder dir = new TempFolder())
				{
					ObjectsFile objects = new ObjectsFile();
					objects.AddObject(new Hashtable {
						{ "ObjectType", "Bunker" },
						{ "absolutePosition", new Vector3(100f, 20.5f, 200f) },
						{ "rotation", new Vector3(0f, 12.5f, 0f) },
						{ "geometry.scale", new Vector3(1.5f, 1f, 1f) } });
					string file = dir.File("objects.con");
					Assert.True(objects.SaveObjectFile(ObjectMode.Static, file));
					Assert.Contains("Object.absolutePosition 100/20.5/200", File.ReadAllText(file));
					Hashtable read = new ObjectsFile(file)[0];
					Assert.Equal(new Vector3(100f, 20.5f, 200f), read["absolutePosition"]);
					Assert.Equal(new Vector3(0f, 12.5f, 0f), read["rotation"]);
					Assert.Equal(new Vector3(1.5f, 1f, 1f), read["geometry.scale"]);
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// The first save copies the hand-written file to .bak before overwriting it. The second
		/// backup must equal the first save's output, so each save backs up only the file it
		/// replaces.
		/// </summary>
		[Fact]
		public void SaveObjectFile_KeepsBackupOfPreviousFile()
		{
			using (TempFolder dir = new TempFolder())
			{
				string file = dir.File("objects.con");
				File.WriteAllText(file, "Object.create Old\n");
				ObjectsFile objects = new ObjectsFile(file);
				objects.AddObject(new Hashtable { { "ObjectType", "New" } });
				Assert.True(objects.SaveObjectFile(ObjectMode.Static));
				Assert.Equal("Object.create Old\n", File.ReadAllText(file + ".bak"));
				string first = File.ReadAllText(file);

				objects.RemoveObject(0);
				Assert.True(objects.SaveObjectFile(ObjectMode.Static));
				Assert.Equal(first, File.ReadAllText(file + ".bak"));
				ObjectsFile read = new ObjectsFile(file);
				Assert.Equal(1, read.num_objects());
				Assert.Equal("New", read[0]["ObjectType"]);
			}
		}

		/// <summary>
		/// The first construction reads the XML and writes it back, and the second reads that file.
		/// Names match case-insensitively but keep their spelling ("Tank"). Bad's unparsable fields
		/// fall back to 0 for point1..point3 and to 1 for point4..point6.
		/// </summary>
		[Fact]
		public void ObjectBoundingBox_ReadsXmlAndWritesItBack()
		{
			using (TempFolder dir = new TempFolder())
			{
				string xml = dir.File("objects.xml");
				string meshes = dir.File("no_meshes");
				File.WriteAllText(xml, "<bf1942_objects>"
					+ "<object name=\"Tank\" point1=\"-1.5\" point2=\"0.25\" point3=\"-2\" point4=\"1.5\" point5=\"3\" point6=\"2\" />"
					+ "<object name=\"Bad\" point1=\"x\" point2=\"\" point3=\"1.2.3\" point4=\"a\" point5=\"b\" point6=\"c\" />"
					+ "</bf1942_objects>");
				new ObjectBoundingBox(xml, meshes);
				ObjectBoundingBox boxes = new ObjectBoundingBox(xml, meshes);

				Assert.True(boxes.Contains("TANK"));
				Assert.False(boxes.Contains("Jeep"));
				Assert.Null(boxes["Jeep"]);
				object_bbox tank = boxes["tAnK"];
				Assert.Equal("Tank", tank.name);
				Assert.Equal(new[] { -1.5f, 0.25f, -2f, 1.5f, 3f, 2f },
					new[] { tank.point1, tank.point2, tank.point3, tank.point4, tank.point5, tank.point6 });
				object_bbox bad = boxes["bad"];
				Assert.Equal(new[] { 0f, 0f, 0f, 1f, 1f, 1f },
					new[] { bad.point1, bad.point2, bad.point3, bad.point4, bad.point5, bad.point6 });
			}
		}

		/// <summary>
		/// With the meshes folder, Hut.sm's version-10 box replaces hut's XML values of 9, and
		/// version-11 Future.sm comes out as zeros. The second construction gets a folder that does
		/// not exist, so its values can only come from the XML the first one wrote.
		/// </summary>
		[Fact]
		public void ObjectBoundingBox_ReadsMeshHeadersOverXml()
		{
			using (TempFolder dir = new TempFolder())
			{
				string xml = dir.File("objects.xml");
				string meshes = dir.File("meshes");
				Directory.CreateDirectory(meshes);
				File.WriteAllText(xml, "<bf1942_objects><object name=\"hut\" point1=\"9\" point2=\"9\" point3=\"9\" point4=\"9\" point5=\"9\" point6=\"9\" /></bf1942_objects>");
				TempFolder.WriteMesh(Path.Combine(meshes, "Hut.sm"), 10, -1f, -2f, -3f, 4f, 5f, 6f);
				TempFolder.WriteMesh(Path.Combine(meshes, "Future.sm"), 11, -1f, -2f, -3f, 4f, 5f, 6f);
				new ObjectBoundingBox(xml, meshes);
				ObjectBoundingBox boxes = new ObjectBoundingBox(xml, dir.File("no_meshes"));

				object_bbox hut = boxes["HUT"];
				Assert.Equal(new[] { -1f, -2f, -3f, 4f, 5f, 6f },
					new[] { hut.point1, hut.point2, hut.point3, hut.point4, hut.point5, hut.point6 });
				object_bbox future = boxes["future"];
				Assert.Equal(new float[6],
					new[] { future.point1, future.point2, future.point3, future.point4, future.point5, future.point6 });
			}
		}

		/// <summary>
		/// Neither nospaces nor the whole line NoSpaces=3 is a key, and the orphan line yields no
		/// empty key. A value is all text after the first " = " ("a = b"), keys ignore case, and
		/// the later SPEED = 7 replaces Speed = 5.
		/// </summary>
		[Fact]
		public void RcmReader_ReadsKeyValueLines()
		{
			using (TempFolder dir = new TempFolder())
			{
				string file = dir.File("settings.rcm");
				File.WriteAllLines(file, new[] {
					"Speed = 5",
					"NoSpaces=3",
					" = orphan",
					"formula = a = b",
					"SPEED = 7" });
				RcmReader reader = new RcmReader(file);

				Assert.Equal("7", reader.GetValue("speed"));
				Assert.Equal("a = b", reader.GetValue("Formula"));
				Assert.Null(reader.GetValue("nospaces"));
				Assert.Null(reader.GetValue("NoSpaces=3"));
				Assert.Null(reader.GetValue(""));
			}
		}

		/// <summary>
		/// Each failed parse returns the given default instead of throwing: a word, null, a
		/// thousands separator ("1,000") and bytes outside 0..255 (256, -1).
		/// </summary>
		[Fact]
		public void StringValueParser_FallsBackToTheDefault()
		{
			StringValueParser svp = new StringValueParser();

			Assert.Equal(-2.5f, svp.ParseFloat("-2.5", 9f));
			Assert.Equal(9f, svp.ParseFloat("two", 9f));
			Assert.Equal(1.5, svp.ParseDouble(null, 1.5));
			Assert.Equal(1000, svp.ParseInt("1000", 3));
			Assert.Equal(3, svp.ParseInt("1,000", 3));
			Assert.Equal(255, svp.ParseByte("255", 9));
			Assert.Equal(9, svp.ParseByte("256", 9));
			Assert.Equal(9, svp.ParseByte("-1", 9));
		}
	}
}
