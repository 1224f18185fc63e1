/*
 * Loads a text file of key = value lines into a table whose keys are lowercased on both store and
 * lookup, so reads ignore case; a repeated key keeps its last value.
 */
using System;
using System.IO;
namespace HeightmapEditor
{
	public class RcmReader
	{
		System.Collections.Hashtable data = new System.Collections.Hashtable( 50 );

		public RcmReader(string rcm_filename)
		{
			StreamReader reader = new StreamReader( rcm_filename );
			string line;

			while( ( line = reader.ReadLine() ) != null )
			{
				// Only the first " = " splits the line, and one found at index 0 fails the check,
				// so lines with an empty key are skipped.
				if( line.IndexOf( " = " ) > 0 && line.Length > 0 )
				{
					string[] parse = line.Split( new string[] { " = " }, 2, StringSplitOptions.None );
					this.SetValue( parse[0], parse[1] );
				}
			}
			reader.Close();
		}

		public string GetValue( string key )
		{
			key = key.ToLower();
			if( data.ContainsKey( key ) )
			{
				return (string)data[key];
			}
			return null;
		}

		public bool SetValue( string key, string data )
		{
			key = key.ToLower();
			if( this.data.ContainsKey( key ) )
			{
				this.data[ key ] = data;
			}
			else
			{
				this.data.Add( key, data );
			}
			return true;
		}
	}//end RcmReader
}
