/*
 * Describes one column of an extraction's result as read from JSON, and converts the column's text
 * values into typed objects. The Type property and AsType switch on the same TypeString names,
 * grouped the same way. Each maps names it does not list to string: Type reports typeof(string),
 * and AsType returns the input text unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using Wellano.Common;
using Wellano.Json;

namespace XUDataExtension
{
	public class ExtractionColumn : JsonSerializableObject
	{
		public string Name { get; private set; }
		
		public string Description { get; private set; }
		
		public string TypeString { get; private set; }
		
		public int Length { get; private set; }
		
		public int Decimals { get; private set; }
		
		public bool IsPrimaryKey { get; private set; }
		
		public bool IsEncrypted { get; private set; }
		
		public string ReferenceField { get; private set; }
		
		public string ReferenceTable { get; private set; }

		public Type Type
		{
			get
			{
				// Int, Short and Byte all map to int, and Decimal maps to double rather than
				// decimal.
				switch (TypeString)
				{
					case "Int":
					case "Short":
					case "Byte":
						return typeof(int);
					case "Long":
						return typeof(long);
					case "ConvertedDate":
						return typeof(DateTime);
					case "Time":
						return typeof(DateTime);
					case "Decimal":
					case "Double":
						return typeof(double);
					case "ByteArrayLengthUnknown":
					case "ByteArrayLengthExact":
						return typeof(byte[]);
					default:
						return typeof(string);
				}
			}
		}

		/// <summary>
		/// Length and Decimals stay 0 and both flags stay false until JSON properties set them.
		/// </summary>
		public ExtractionColumn()
		{
			Name = string.Empty;
			Description = string.Empty;
			TypeString = string.Empty;
			ReferenceField = string.Empty;
			ReferenceTable = string.Empty;
		}

		public ExtractionColumn(string name, string description, string typeString, int length = 0, int decimals = 0, bool isPrimaryKey = false, bool isEncrypted = false, 
			string referenceField = "", string referenceTable = "")
		{
			Name = name;
			Description = description;
			TypeString = typeString;
			Length = length;
			Decimals = decimals;
			IsPrimaryKey = isPrimaryKey;
			IsEncrypted = isEncrypted;
			ReferenceField = referenceField;
			ReferenceTable = referenceTable;
		}

		/// <summary>
		/// The JSON key 'decimalsCount' fills Decimals; keys not listed here go to the base class.
		/// </summary>
		public override void ReadJsonProperty(JsonReader reader, string member)
		{
			switch (member)
			{
				case "name":
					Name = reader.ReadString();
					break;
				case "description":
					Description = reader.ReadString();
					break;
				case "type":
					TypeString = reader.ReadString();
					break;
				case "referenceField":
					ReferenceField = reader.ReadString();
					break;
				case "referenceTable":
					ReferenceTable = reader.ReadString();
					break;
				case "length":
					Length = reader.ReadInt32();
					break;
				case "decimalsCount":
					Decimals = reader.ReadInt32();
					break;
				case "isPrimaryKey":
					IsPrimaryKey = reader.ReadBoolean();
					break;
				case "isEncrypted":
					IsEncrypted = reader.ReadBoolean();
					break;
				default:
					base.ReadJsonProperty(reader, member);
					break;
			}
		}

		public object AsType(string input)
		{
			try
			{
				// Only FormatException is caught. An out-of-range number throws OverflowException,
				// and a time or date with too few parts throws IndexOutOfRangeException, both
				// straight to the caller.
				switch (TypeString)
				{
					case "Int":
					case "Short":
					case "Byte":
						return int.Parse(input);
					case "Long":
						return long.Parse(input);
					case "Decimal":
					case "Double":
						return AsDouble(input);
					case "ByteArrayLengthUnknown":
					case "ByteArrayLengthExact":
						return StringHelper.ParseHexString(input);
					case "ConvertedDate":
						return AsDate(input);
					case "Time":
						return AsTime(input);
					default:
						return input;
				}
			}
			catch (FormatException)
			{
				// Empty inputs are supported for these types
				if (input == string.Empty)
				{
					// Empty input for a numeric, date or time type fails to parse and comes back
					// as null. Empty input for an unlisted type never reaches here and is returned
					// as the empty string.
					return null;
				}

				// Rethrow if it's a genuine format error
				throw;
			}
		}

		private static double AsDouble(string input)
		{
			// The English culture fixes '.' as the decimal separator and ',' as the group
			// separator whatever the server's culture is, so '1,234.5' parses to 1234.5.
			return double.Parse(input, new CultureInfo("en"));
		}

		private static object AsTime(string input)
		{
			// Expects hours:minutes:seconds, so '13:45:07' gives 13:45:07 on a fixed day in 1970.
			// Only the time part comes from the input, and extra numeric parts are ignored.
			var numbers = input.Split(':').Select(int.Parse).ToArray();
			return new DateTime(1970, 1, 1, numbers[0], numbers[1], numbers[2]);
		}

		private static object AsDate(string input)
		{
			// Expects year, month and day separated by '-'. Extra numeric parts are ignored, and
			// an impossible combination makes the DateTime constructor throw
			// ArgumentOutOfRangeException.
			var numbers = input.Split('-').Select(int.Parse).ToArray();
			return new DateTime(numbers[0], numbers[1], numbers[2]);
		}
	}
}
