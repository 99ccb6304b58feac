/*
 * Defines one query parameter and the exceptions its checks raise. Behavior picks how the
 * parameter is sent: Default leaves it out, Constant sends the stored Value, and Parameterized
 * treats Value as the name of a report query parameter whose runtime value is sent. Values are
 * checked against Type, and only 'Number' and 'Flag' restrict the text. ConvertType ties these
 * together by turning a Constant whose value fails the new type into a Parameterized one.
 */
using System;
using System.Collections;
using Microsoft.ReportingServices.DataProcessing;
using Wellano.Json;

namespace XUDataExtension
{
	public class CommandTextParameterizedValueNotFound : Exception
	{
		public CommandTextParameterizedValueNotFound(string name, string value) : base("Parameterized Runtime Parameter '" + name + "' is configured to get its value from a Query Parameter '" + value + "', but no such parameter was found. " +
			"Check your Data Set Query Parameters and/or the Query Designer for typos or configuration errors.")
		{
		}
	}

	public class CommandTextParameterizedValueIsEmpty : Exception
	{
		public CommandTextParameterizedValueIsEmpty(string name) : base("Parameterized Runtime Parameter '" + name + "' must not be empty.")
		{
		}
	}

	public class CommandTextValueInvalid : Exception
	{
		/// <summary>
		/// Empty input gets the 'must not be empty' message; any other value gets the conversion
		/// message.
		/// </summary>
		public CommandTextValueInvalid(string newValue, string type) : base(newValue == string.Empty
			? "A " + type + " Parameter must not be empty."
			: "'" + newValue + "' can't be converted to " + type + ".")
		{
		}
	}

	public class CommandTextParameterJsonException : Exception
	{
		public CommandTextParameterJsonException(JsonException exception, CommandTextParameter parameter) : base("There was an error reading one of the Parameters in the Query JSON: " + exception.Message + ".\r\n" +
			"If you have made manual changes to the Query JSON, please make sure that your syntax is correct.\r\n" +
			"Otherwise please contact our support at support@vendor.example with your Query string and this error message.\r\n" +
			"The following properties of the Parameter have been read so far:\r\n" +
			$"Name: '{parameter.Name}', Type: '{parameter.Type}', Behavior: '{parameter.Behavior}', Value: '{parameter.Value}'.")
		{
		}
	}

	public class CommandTextParameter : JsonSerializableObject
	{
		public string Name { get; private set; }

		public string Value { get; set; } = string.Empty;

		public ParameterBehavior Behavior { get; set; }

		public string Type { get; private set; }

		public CommandTextParameter()
		{
			Name = string.Empty;
			Type = "Text";
			Behavior = ParameterBehavior.Default;
		}

		public CommandTextParameter(string name, string type)
		{
			Name = name;
			Type = type;
			Behavior = ParameterBehavior.Default;
		}

		public string ToQueryString(IDataParameterCollection collection)
		{
			switch (Behavior)
			{
				case ParameterBehavior.Default:
					return string.Empty;
				case ParameterBehavior.Constant:
					return Name + "=" + Value;
				case ParameterBehavior.Parameterized:
					return ParameterizedQueryStringOutput(collection);
				default:
					throw new ArgumentOutOfRangeException(nameof(Behavior));
			}
		}

		public string ToQueryStringPreview()
		{
			switch (Behavior)
			{
				case ParameterBehavior.Default:
					return string.Empty;
				case ParameterBehavior.Constant:
					return Name + "=" + Value;
				case ParameterBehavior.Parameterized:
					// The preview shows the referenced query parameter name in brackets, since no
					// runtime values are available here.
					return Name + "=[" + Value + "]";
				default:
					throw new ArgumentOutOfRangeException(nameof(Behavior));
			}
		}

		/// <summary>
		/// A given newValue is checked in place of Value without being stored, so a candidate can
		/// be tested before it is assigned. Default parameters pass every check.
		/// </summary>
		public void Validate(string newValue = null)
		{
			if (Behavior == ParameterBehavior.Constant)
			{
				ThrowIfValueCanNotBeCastToType(newValue ?? Value);
			}

			ThrowIfBehaviorIsParameterizedAndTheNewValueIsInvalidForThat(newValue ?? Value);
		}

		public void ConvertType(string newType)
		{
			if (Type == newType)
			{
				return;
			}

			Type = newType;
			try
			{
				// Only a Constant whose Value fails the new Type reaches the catch. It becomes
				// Parameterized and keeps its Value, which is then read as a query parameter name.
				// A Parameterized parameter with an empty Value throws
				// CommandTextParameterizedValueIsEmpty out of ConvertType after Type has already
				// changed.
				Validate();
			}
			catch (CommandTextValueInvalid)
			{
				Behavior = ParameterBehavior.Parameterized;
			}
		}

		public override void ReadJsonProperty(JsonReader reader, string member)
		{
			try
			{
				switch (member)
				{
					case "name":
						Name = reader.ReadString();
						break;
					case "type":
						Type = reader.ReadString();
						break;
					case "behavior":
						Behavior = reader.ReadEnum<ParameterBehavior>();
						break;
					case "value":
						Value = reader.ReadString();
						break;
					default:
						base.ReadJsonProperty(reader, member);
						break;
				}
			}
			catch (JsonException e)
			{
				// Wraps JSON errors together with the fields read so far, so the message shows
				// which parameter was being read.
				throw new CommandTextParameterJsonException(e, this);
			}
		}

		public override void WriteJsonFields(JsonWriter writer)
		{
			writer.Write("name", Name);
			writer.Write("type", Type);
			writer.Write("behavior", Behavior);
			writer.Write("value", Value);
		}

		private string ParameterizedQueryStringOutput(IEnumerable collection)
		{
			// The first report parameter whose name equals Value exactly, case included, supplies
			// the value. DBNull yields an empty string, which CommandTextJson then drops from the
			// query string. The value is cast to string, so it must be a string.
			foreach (IDataParameter parameter in collection)
			{
				if (parameter.ParameterName != Value)
				{
					continue;
				}

				if (parameter.Value is DBNull)
				{
					return string.Empty;
				}

				ThrowIfValueCanNotBeCastToType((string) parameter.Value);
				return string.Format("{0}={1}", Name, parameter.Value);
			}

			// A missing report parameter is treated as an error, not as an omission.
			throw new CommandTextParameterizedValueNotFound(Name, Value);
		}

		private void ThrowIfValueCanNotBeCastToType(string newValue)
		{
			// Number accepts only what int.TryParse does, so '42' passes while '4.2' and '' fail.
			// Flag accepts 'true' or 'false' in any letter case. Every other Type accepts any
			// text.
			if ((Type == "Number" && int.TryParse(newValue, out _)) ||
			    (Type == "Flag"   && bool.TryParse(newValue, out _)) ||
			    (Type != "Number" && Type != "Flag"))
			{
				return;
			}

			throw new CommandTextValueInvalid(newValue, Type);
		}

		private void ThrowIfBehaviorIsParameterizedAndTheNewValueIsInvalidForThat(string newValue)
		{
			if (Behavior == ParameterBehavior.Parameterized && newValue == string.Empty)
			{
				throw new CommandTextParameterizedValueIsEmpty(Name);
			}
		}
	}
}
