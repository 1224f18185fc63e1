/*
 * Parses strings into numeric types using one shared NumberFormatInfo, returning a fallback
 * instead of throwing. Each type's one-argument overload passes zero as the fallback to its
 * two-argument overload, which catches any parse failure, such as bad format, overflow or null
 * input, and returns that fallback.
 */
using System;
using System.Globalization;

/// <summary>
/// converts string values into other values
/// </summary>
namespace HeightmapEditor
{
	public class StringValueParser
	{
		/// <summary>
		/// Public, so callers can change its symbols after construction; every parse call reads it
		/// at call time.
		/// </summary>
		public NumberFormatInfo number_format = new NumberFormatInfo();

		public StringValueParser()
		{
			number_format.PositiveSign = "+";
			number_format.NegativeSign = "-";
			number_format.NumberDecimalSeparator = ".";
			number_format.NumberGroupSeparator = ",";
		}

		/// <summary>
		/// Sets the sign and separator symbols that every later parse call uses.
		/// </summary>
		public StringValueParser( string positive_sign, string negative_sign, string decimal_seperator, string group_seperator, string nan )
		{
			number_format.PositiveSign = positive_sign;
			number_format.NegativeSign = negative_sign;
			number_format.NumberDecimalSeparator = decimal_seperator;
			number_format.NumberGroupSeparator = group_seperator;
		}

		public short ParseByte( string input )
		{
			return ParseByte( input, 0 );
		}

		/// <summary>
		/// Results, fallback included, stay within 0 to 255 and are returned widened to short.
		/// </summary>
		public short ParseByte( string input, byte default_value )
		{
			byte val = 0;
			try
			{
				val = byte.Parse( input, number_format );
			}
			catch ( Exception )
			{
				val = default_value;
			}
			return val;
		}

		public short ParseShort( string input )
		{
			return ParseShort( input, 0 );
		}

		public short ParseShort( string input, short default_value )
		{
			short val = 0;
			try
			{
				val = short.Parse( input, number_format );
			}
			catch ( Exception )
			{
				val = default_value;
			}
			return val;
		}

		public int ParseInt( string input )
		{
			return ParseInt( input, 0 );
		}

		public int ParseInt( string input, int default_value )
		{
			int val = 0;
			try
			{
				// The integer style permits no group separator, so "1,234" fails and returns the
				// fallback, while "-42" gives -42.
				val = int.Parse( input, number_format );
			}
			catch ( Exception )
			{
				val = default_value;
			}
			return val;
		}

		public long ParseLong( string input )
		{
			return ParseLong( input, 0 );
		}

		public long ParseLong( string input, long default_value )
		{
			long val = 0;
			try
			{
				val = long.Parse( input, number_format );
			}
			catch ( Exception )
			{
				val = default_value;
			}
			return val;
		}

		public double ParseDouble( string input )
		{
			return ParseDouble( input, 0 );
		}

		public double ParseDouble( string input, double default_value )
		{
			double val = 0;
			try
			{
				// Parsing with only a provider permits group separators and exponents, so
				// "1,234.5" gives 1234.5 under the default symbols.
				val = double.Parse( input, number_format );
			}
			catch ( Exception )
			{
				val = default_value;
			}
			return val;
		}

		public float ParseFloat( string input )
		{
			return ParseFloat( input, 0 );
		}

		public float ParseFloat( string input, float default_value )
		{
			float val = 0;
			try
			{
				val = float.Parse( input, number_format );
			}
			catch ( Exception )
			{
				val = default_value;
			}
			return val;
		}
	}
}
