/*
 * Reads ObjectTemplate lines from a text file into a list of hashtables, one per template, and
 * serves them by index. Each create line starts a new table holding its type, name and line
 * number. ObjectTemplate lines after it add raw key and value strings to that table until the next
 * create or the end of the file. Clone copies the list and each table so edits to the copy do not
 * reach the original tables.
 */
namespace HeightmapEditor
{
	using System;
	using System.IO;
	using System.Collections;
	using Microsoft.DirectX;

	public class ObjectTemplateFile : ICloneable
	{
		private ArrayList objects = new ArrayList();

		private string filename;

		/// <summary>
		/// Reads past the end give null and writes past the end are ignored.
		/// </summary>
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

		public ObjectTemplateFile()
		{
		}

		public ObjectTemplateFile(string filename)
		{
			this.filename = filename;
			StreamReader reader = new StreamReader(filename);
			string readstr;
			string[] strarr;
			int linenumber = 1;

			Hashtable htobject = null;
			while ((readstr = reader.ReadLine()) != null)
			{
				try
				{
					// Splits at the first dot only, so 'ObjectTemplate.create Bundle Tank' gives
					// 'ObjectTemplate' and 'create Bundle Tank'.
					strarr = readstr.Split(".".ToCharArray(), 2);

					if (strarr[0].ToLower() == "objecttemplate")
					{
						// One pass halves each pair of spaces, so a run of three or more still
						// leaves an empty field after the split.
						strarr[1] = strarr[1].Replace("  ", " ");
						string[] objparam = strarr[1].Split(" ".ToCharArray());
						if (objparam[0].ToLower() == "create")
						{
							// A template is only committed when the next create appears, or after
							// the loop for the last one.
							if (htobject != null)
							{
								AddObject(htobject);
							}

							htobject = new Hashtable();
							htobject.Add("TemplateType", objparam[1]);
							htobject.Add("TemplateName", objparam[2]);
							htobject.Add("LineNumber", linenumber);
						}
						else
						{
							// A property before any create meets a null table, and a repeated key
							// makes Add throw; the empty catch drops that line.
							htobject.Add(objparam[0], objparam[1]);
						}
					}
				}
				catch
				{
				}
				// Counts every physical line, skipped or failed, so stored LineNumber values match
				// the file.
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
			ObjectTemplateFile newobject = new ObjectTemplateFile();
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
		/// Silently drops null tables and tables lacking TemplateType or TemplateName.
		/// </summary>
		public void AddObject(Hashtable object_information)
		{
			if (object_information != null)
			{
				if (!object_information.Contains("TemplateType") || !object_information.Contains("TemplateName"))
				{
					return;
				}
				objects.Add(object_information);
			}
		}
	}
}
