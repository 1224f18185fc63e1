/*
 * Builds a table of object bounding boxes from two sources and writes the merged table back to the
 * XML file. The constructor first reads the XML file's object elements, then reads a box from the
 * header of each .sm file in the mesh directory, so a mesh entry replaces an XML entry of the same
 * name. Keys are lowercased on every insert and lookup, while each box keeps its original name for
 * saving. The XML file is rewritten on every construction, and the indexer returns null for
 * unknown names.
 */
namespace HeightmapEditor
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Collections;

	/// <summary>
	/// Six plain floats per object, stored, copied and saved as they are.
	/// </summary>
	public class object_bbox
	{
		public string name;
		public float point1;
		public float point2;
		public float point3;
		public float point4;
		public float point5;
		public float point6;
	}

	public class ObjectBoundingBox
	{
		private Hashtable objects = new Hashtable();
		private string xml_datafile;
		private string mesh_directory;


		/// <summary>
		/// Lowercases the name, so 'Tank' and 'tank' find the same box; a null name throws.
		/// </summary>
		public object_bbox this[string object_name]
		{
			get
			{
				if (objects.Contains(object_name.ToLower()))
				{
					return (object_bbox)objects[object_name.ToLower()];
				}
				return null;
			}
		}
		public ObjectBoundingBox(string xml_datafile, string mesh_directory)
		{
			this.xml_datafile = xml_datafile;
			this.mesh_directory = mesh_directory;
			// A missing XML file is not an error; the table then comes only from the mesh files.
			if (File.Exists(xml_datafile))
			{
				StringValueParser svp = new StringValueParser();
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(xml_datafile);
				XmlNodeList nodelist_objects = xmldoc.GetElementsByTagName("object");
				for (int i=0; i < nodelist_objects.Count; i++)
				{
					object_bbox bbox = new object_bbox();
					// A missing attribute makes the lookup return null, and reading Value on it
					// throws out of the constructor.
					bbox.name = nodelist_objects[i].Attributes["name"].Value;
					// The second ParseFloat argument is 0 for points 1 to 3 and 1 for points 4 to
					// 6.
					bbox.point1 = svp.ParseFloat(nodelist_objects[i].Attributes["point1"].Value, 0.0f);
					bbox.point2 = svp.ParseFloat(nodelist_objects[i].Attributes["point2"].Value, 0.0f);
					bbox.point3 = svp.ParseFloat(nodelist_objects[i].Attributes["point3"].Value, 0.0f);
					bbox.point4 = svp.ParseFloat(nodelist_objects[i].Attributes["point4"].Value, 1.0f);
					bbox.point5 = svp.ParseFloat(nodelist_objects[i].Attributes["point5"].Value, 1.0f);
					bbox.point6 = svp.ParseFloat(nodelist_objects[i].Attributes["point6"].Value, 1.0f);
					// A repeated name, in any case, replaces the earlier box instead of making Add
					// throw on a duplicate key.
					if (objects.Contains(bbox.name.ToLower()))
					{
						objects[bbox.name.ToLower()] = bbox;
					}
					else
					{
						objects.Add(bbox.name.ToLower(), bbox);
					}
				}
			}
			if (Directory.Exists(mesh_directory))
			{
				DirectoryInfo dir = new DirectoryInfo(mesh_directory);
				FileInfo[] files = dir.GetFiles("*.sm");
				foreach (FileInfo fileInfo in files)
				{
					object_bbox bbox = new object_bbox();
					// Drops only the last extension, e.g. 'bunker.sm' gives 'bunker'.
					bbox.name = fileInfo.Name.Substring(0, fileInfo.Name.LastIndexOf('.'));
					FileStream meshfile = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
					BinaryReader reader = new BinaryReader(meshfile);
					try
					{
						// Reads a 32-bit version and skips the next four bytes, then reads six
						// floats only when the version is 10 or below; a higher version still
						// stores the box with all points at zero.
						ulong mesh_file_version = reader.ReadUInt32();
						reader.BaseStream.Seek(4, SeekOrigin.Current);
						if (mesh_file_version <= 10)
						{
							bbox.point1 = reader.ReadSingle();
							bbox.point2 = reader.ReadSingle();
							bbox.point3 = reader.ReadSingle();
							bbox.point4 = reader.ReadSingle();
							bbox.point5 = reader.ReadSingle();
							bbox.point6 = reader.ReadSingle();
						}
					}
					finally
					{
						// Closes the reader and stream even when a short file makes a read throw;
						// the exception still escapes the constructor.
						reader.Close();
						meshfile.Close();
					}
					if (objects.Contains(bbox.name.ToLower()))
					{
						objects[bbox.name.ToLower()] = bbox;
					}
					else
					{
						objects.Add(bbox.name.ToLower(), bbox);
					}
				}
			}

			// Writes the merged table, so boxes read from mesh headers end up in the XML file too.
			SaveXmlFile();
		}

		public void SaveXmlFile()
		{
			StringValueParser svp = new StringValueParser();
			// A null encoding makes XmlTextWriter write UTF-8.
			XmlTextWriter xmlwriter = new XmlTextWriter(xml_datafile, null);
			xmlwriter.Formatting = Formatting.Indented;
			xmlwriter.Indentation = 1;
			xmlwriter.IndentChar = '\t';
			xmlwriter.QuoteChar = '\"';

			xmlwriter.WriteStartDocument (); 
			xmlwriter.WriteComment("Battlefield 1942 Heightmap Editor Object Bounding Box Data File");
			xmlwriter.WriteStartElement("bf1942_objects");
			// Hashtable order is not defined, so object elements may be written in a different
			// order on each save.
			foreach (object bbox_obj in objects.Values)
			{
				if (bbox_obj != null)
				{
					object_bbox bbox = (object_bbox)bbox_obj;
					xmlwriter.WriteStartElement("object");
						xmlwriter.WriteStartAttribute("name", "");
						xmlwriter.WriteString(bbox.name);
						xmlwriter.WriteEndAttribute();
						xmlwriter.WriteStartAttribute("point1", "");
						// Formats with svp.number_format instead of the current culture.
						xmlwriter.WriteString(bbox.point1.ToString(svp.number_format));
						xmlwriter.WriteEndAttribute();
						xmlwriter.WriteStartAttribute("point2", "");
						xmlwriter.WriteString(bbox.point2.ToString(svp.number_format));
						xmlwriter.WriteEndAttribute();
						xmlwriter.WriteStartAttribute("point3", "");
						xmlwriter.WriteString(bbox.point3.ToString(svp.number_format));
						xmlwriter.WriteEndAttribute();
						xmlwriter.WriteStartAttribute("point4", "");
						xmlwriter.WriteString(bbox.point4.ToString(svp.number_format));
						xmlwriter.WriteEndAttribute();
						xmlwriter.WriteStartAttribute("point5", "");
						xmlwriter.WriteString(bbox.point5.ToString(svp.number_format));
						xmlwriter.WriteEndAttribute();
						xmlwriter.WriteStartAttribute("point6", "");
						xmlwriter.WriteString(bbox.point6.ToString(svp.number_format));
						xmlwriter.WriteEndAttribute();
					xmlwriter.WriteEndElement();
				}
			}
			xmlwriter.WriteEndElement();
			xmlwriter.WriteEndDocument();
			xmlwriter.Flush();
			xmlwriter.Close();
		}

		/// <summary>
		/// Matches names regardless of case, like the indexer.
		/// </summary>
		public bool Contains(string name)
		{
			return objects.Contains(name.ToLower());
		}
	}
}
