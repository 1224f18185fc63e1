/*
 * Loads Object lines from a text file into one hashtable per object, edits those tables by index,
 * and writes them back. Each create line starts a new table, and the lines after it add entries.
 * Position, rotation and scale become Vector3 values, team and OSId become ints, and any other key
 * keeps its raw text. AddObject fills in missing position, rotation and scale, which the Change
 * and Set methods rely on when they cast those entries. SaveObjectFile writes the tables in list
 * order, leaving out entries that the ObjectMode excludes or that hold default values.
 */
namespace HeightmapEditor
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Collections;
	using Microsoft.DirectX;

	public class ObjectsFile : ICloneable
	{
		private ArrayList objects = new ArrayList();

		private string filename;

		public Hashtable this[int index]
		{
			get
			{
				if (index < objects.Count)
				{
					return (Hashtable)objects[index];
				}
				else
				{
					return null;
				}
			}

			set
			{
				if (index < objects.Count)
				{
					objects[index] = value;
				}
			}
		}

		public ObjectsFile()
		{
		}

		public ObjectsFile(string filename)
		{
			this.filename = filename;
			StringValueParser svp = new StringValueParser();
			StreamReader reader = new StreamReader(filename);
			string readstr;
			string[] strarr;
			int linenumber = 1;

			Hashtable htobject = null;
			while ((readstr = reader.ReadLine()) != null)
			{
				try
				{
					// Splits at the first dot only, so 'Object.geometry.scale 2/2/2' gives
					// 'Object' and 'geometry.scale 2/2/2', which is why the scale key is matched
					// with its inner dot.
					strarr = readstr.Split(".".ToCharArray(), 2);

					if (strarr[0].ToLower() == "object")
					{
						strarr[1] = strarr[1].Replace("  ", " ");
						// Keeps the whole text after 'Object.' so the fallback branch can store
						// everything after the key, spaces included.
						string property = strarr[1];
						string[] objparam = property.Split(" ".ToCharArray());
						if (objparam[0].ToLower() == "create")
						{
							if (htobject != null)
							{
								AddObject(htobject);
							}

							htobject = new Hashtable();
							htobject.Add("ObjectType", objparam[1]);
							htobject.Add("LineNumber", linenumber);
						}
						else if (objparam[0].ToLower() == "absoluteposition")
						{
							// Expects slash-separated X/Y/Z, e.g. '10.5/20/30' gives (10.5, 20,
							// 30); with fewer than three parts the line is skipped, and the count
							// is bumped here because continue bypasses the increment at the loop
							// end.
							string[] vectorvalues = objparam[1].Split("/".ToCharArray());
							if (vectorvalues.Length < 3)
							{
								linenumber++;
								continue;
							}
							Vector3 v3value = new Vector3();
							try
							{
								v3value.X = svp.ParseFloat(vectorvalues[0]);
								v3value.Y = svp.ParseFloat(vectorvalues[1]);
								v3value.Z = svp.ParseFloat(vectorvalues[2]);
							}
							catch
							{
								// If any part fails to parse, the whole vector is reset to zero,
								// discarding parts that did parse.
								v3value.X = 0.0f;
								v3value.Y = 0.0f;
								v3value.Z = 0.0f;
							}
							htobject.Add("absolutePosition", v3value);
						}
						else if (objparam[0].ToLower() == "rotation")
						{
							string[] vectorvalues = objparam[1].Split("/".ToCharArray());
							if (vectorvalues.Length < 3)
							{
								linenumber++;
								continue;
							}
							Vector3 v3value = new Vector3();
							try
							{
								v3value.X = svp.ParseFloat(vectorvalues[0]);
								v3value.Y = svp.ParseFloat(vectorvalues[1]);
								v3value.Z = svp.ParseFloat(vectorvalues[2]);
							}
							catch
							{
								v3value.X = 0.0f;
								v3value.Y = 0.0f;
								v3value.Z = 0.0f;
							}
							htobject.Add("rotation", v3value);
						}
						else if (objparam[0].ToLower() == "geometry.scale")
						{
							string[] vectorvalues = objparam[1].Split("/".ToCharArray());
							if (vectorvalues.Length < 3)
							{
								linenumber++;
								continue;
							}
							Vector3 v3value = new Vector3();
							try
							{
								v3value.X = svp.ParseFloat(vectorvalues[0]);
								v3value.Y = svp.ParseFloat(vectorvalues[1]);
								v3value.Z = svp.ParseFloat(vectorvalues[2]);
							}
							catch
							{
								// Failed scale parsing falls back to 1/1/1, the same neutral scale
								// that AddObject supplies.
								v3value.X = 1.0f;
								v3value.Y = 1.0f;
								v3value.Z = 1.0f;
							}
							htobject.Add("geometry.scale", v3value);
						}
						else if (objparam[0].ToLower() == "setteam")
						{
							int team;
							try
							{
								// An unparsable team or OSId falls back to 0; a missing argument
								// or a repeated key throws to the outer catch and the line is
								// dropped.
								team = svp.ParseInt(objparam[1]);
							}
							catch
							{
								team = 0;
							}
							htobject.Add("setTeam", team);
						}
						else if (objparam[0].ToLower() == "setosid")
						{
							int osid;
							try
							{
								osid = svp.ParseInt(objparam[1]);
							}
							catch
							{
								osid = 0;
							}
							htobject.Add("setOSId", osid);
						}
						else
						{
							// Unknown keys keep their raw text, all of it after the key, and
							// SaveObjectFile writes them back.
							htobject.Add(objparam[0], property.Substring(objparam[0].Length + 1));
						}
					}
				}
				catch
				{
				}
				// Counts every physical line so LineNumber matches the file even for skipped
				// lines.
				linenumber++;
			}

			if (htobject != null)
			{
				AddObject(htobject);
			}

			reader.Close();
		}

		public object Clone()
		{
			ObjectsFile newobject = new ObjectsFile();
			newobject.filename = filename;
			newobject.objects = new ArrayList();
			foreach (Hashtable obj_ht in objects)
			{
				Hashtable newobj_ht = (Hashtable)obj_ht.Clone();
				newobject.objects.Add(newobj_ht);
			}
			return newobject;
		}

		public int num_objects()
		{
			return objects.Count;
		}

		/// <summary>
		/// Needs the filename stored by the loading constructor or by Clone; an object built empty
		/// returns false and must use the overload.
		/// </summary>
		public bool SaveObjectFile(ObjectMode mode)
		{
			if (filename == null)
			{
				return false;
			}
			return SaveObjectFile(mode, filename);
		}

		public bool SaveObjectFile(ObjectMode mode, string filename)
		{
			// Replaces any old .bak with a copy of the current file before overwriting it, so one
			// previous version survives each save.
			if (File.Exists(filename))
			{
				if (File.Exists(filename + ".bak"))
				{
					File.Delete(filename + ".bak");
				}
				File.Copy(filename, filename + ".bak");
			}
			StreamWriter writer = new StreamWriter(filename, false);
			foreach (Hashtable obj_ht in objects)
			{
				if (obj_ht.Contains("ObjectType"))
				{
					writer.WriteLine("rem *** " + obj_ht["ObjectType"] + " ***");
					writer.WriteLine("Object.create " + obj_ht["ObjectType"]);
				}
				if (obj_ht.Contains("absolutePosition"))
				{
					Vector3 n_pos = (Vector3)obj_ht["absolutePosition"];
					writer.WriteLine(String.Format(CultureInfo.InvariantCulture, "Object.absolutePosition {0}/{1}/{2}", n_pos.X, n_pos.Y, n_pos.Z));
				}
				// Rotation is never written in Control mode, and a zero rotation is omitted in
				// every mode because AddObject restores zero on reload.
				if (obj_ht.Contains("rotation") && mode != ObjectMode.Control)
				{
					Vector3 rotation = (Vector3)obj_ht["rotation"];
					if (rotation.X != 0 || rotation.Y != 0 || rotation.Z != 0)
					{
						writer.WriteLine(String.Format(CultureInfo.InvariantCulture, "Object.rotation {0}/{1}/{2}", rotation.X, rotation.Y, rotation.Z));
					}
				}
				// Scale is written only outside Control, Spawn and Soldier modes, and only when it
				// differs from 1/1/1.
				if (obj_ht.Contains("geometry.scale") && mode != ObjectMode.Control && mode != ObjectMode.Spawn && mode != ObjectMode.Soldier)
				{
					Vector3 scale = (Vector3)obj_ht["geometry.scale"];
					if (scale.X != 1 || scale.Y != 1 || scale.Z != 1)
					{
						writer.WriteLine(String.Format(CultureInfo.InvariantCulture, "Object.geometry.scale {0}/{1}/{2}", scale.X, scale.Y, scale.Z));
					}
				}
				if (obj_ht.Contains("setTeam"))
				{
					int team = (int)obj_ht["setTeam"];
					writer.WriteLine("Object.setTeam " + team);
				}
				if (obj_ht.Contains("setOSId"))
				{
					int osid = (int)obj_ht["setOSId"];
					writer.WriteLine("Object.setOSId " + osid);
				}
				// Writes back every string-valued entry, which covers the raw keys kept on load;
				// ObjectType is skipped because the create line already wrote it, and Vector3 and
				// int entries such as LineNumber fail the string test.
				foreach (DictionaryEntry entry in obj_ht)
				{
					if (entry.Value is string && (string)entry.Key != "ObjectType")
					{
						writer.WriteLine("Object." + entry.Key + " " + entry.Value);
					}
				}
				// A blank line separates objects.
				writer.WriteLine("");
			}
			writer.Close();

			return true;
		}

		/// <summary>
		/// Rejects tables without ObjectType and fills in position (0,0,0), rotation (0,0,0) and
		/// scale (1,1,1) when missing, so the Change and Set methods find a Vector3 under each key
		/// for tables added here.
		/// </summary>
		public void AddObject(Hashtable object_information)
		{
			if (object_information != null)
			{
				if (!object_information.Contains("ObjectType"))
				{
					return;
				}
				if (!object_information.Contains("absolutePosition"))
				{
					Vector3 pos = new Vector3(0, 0, 0);
					object_information.Add("absolutePosition", pos);
				}
				if (!object_information.Contains("rotation"))
				{
					Vector3 rot = new Vector3(0, 0, 0);
					object_information.Add("rotation", rot);
				}
				if (!object_information.Contains("geometry.scale"))
				{
					Vector3 scale = new Vector3(1, 1, 1);
					object_information.Add("geometry.scale", scale);
				}
				objects.Add(object_information);
			}
		}

		/// <summary>
		/// Ids past the end are ignored; later objects shift down one place, so any held id above
		/// object_id now points one object further on.
		/// </summary>
		public void RemoveObject(int object_id)
		{
			if (object_id < objects.Count)
			{
				objects.RemoveAt(object_id);
			}
		}

		/// <summary>
		/// Unboxing gives a copy of the Vector3, so the change only sticks when it is stored back
		/// in the table; e.g. position (10,0,5) with deltas (1,0,-2) stores (11,0,3).
		/// </summary>
		public void ChangeObjectPosition(int object_id, float delta_x, float delta_y, float delta_z)
		{
			Hashtable object_ht = (Hashtable)objects[object_id];
			Vector3 curr_pos = (Vector3)object_ht["absolutePosition"];
			curr_pos.X += delta_x;
			curr_pos.Y += delta_y;
			curr_pos.Z += delta_z;
			object_ht["absolutePosition"] = curr_pos;
			// The table is the same reference already in the list, so this store changes nothing
			// further.
			objects[object_id] = object_ht;
		}

		/// <summary>
		/// Overwrites all three coordinates; an id outside the list throws from the ArrayList.
		/// </summary>
		public void SetObjectPosition(int object_id, float x, float y, float z)
		{
			Hashtable object_ht = (Hashtable)objects[object_id];
			Vector3 curr_pos = (Vector3)object_ht["absolutePosition"];
			curr_pos.X = x;
			curr_pos.Y = y;
			curr_pos.Z = z;
			object_ht["absolutePosition"] = curr_pos;
			objects[object_id] = object_ht;
		}

		/// <summary>
		/// Yaw goes to X, pitch to Y and roll to Z, the order the save writes as X/Y/Z.
		/// </summary>
		public void ChangeObjectRotation(int object_id, float yaw, float pitch, float roll)
		{
			Hashtable object_ht = (Hashtable)objects[object_id];
			Vector3 curr_rot = (Vector3)object_ht["rotation"];
			curr_rot.X += yaw;
			curr_rot.Y += pitch;
			curr_rot.Z += roll;
			object_ht["rotation"] = curr_rot;
			objects[object_id] = object_ht;
		}

		public void SetObjectRotation(int object_id, float yaw, float pitch, float roll)
		{
			Hashtable object_ht = (Hashtable)objects[object_id];
			Vector3 curr_rot = (Vector3)object_ht["rotation"];
			curr_rot.X = yaw;
			curr_rot.Y = pitch;
			curr_rot.Z = roll;
			object_ht["rotation"] = curr_rot;
			objects[object_id] = object_ht;
		}

		/// <summary>
		/// Each delta adds to its axis independently, and nothing limits the result, so a component
		/// can reach zero or go negative.
		/// </summary>
		public void ChangeObjectScale(int object_id, float delta_x, float delta_y, float delta_z)
		{
			Hashtable object_ht = (Hashtable)objects[object_id];
			Vector3 curr_scale = (Vector3)object_ht["geometry.scale"];
			curr_scale.X += delta_x;
			curr_scale.Y += delta_y;
			curr_scale.Z += delta_z;
			object_ht["geometry.scale"] = curr_scale;
			objects[object_id] = object_ht;
		}

		public void SetObjectScale(int object_id, float x, float y, float z)
		{
			Hashtable object_ht = (Hashtable)objects[object_id];
			Vector3 curr_scale = (Vector3)object_ht["geometry.scale"];
			curr_scale.X = x;
			curr_scale.Y = y;
			curr_scale.Z = z;
			object_ht["geometry.scale"] = curr_scale;
			objects[object_id] = object_ht;
		}
	}
}
