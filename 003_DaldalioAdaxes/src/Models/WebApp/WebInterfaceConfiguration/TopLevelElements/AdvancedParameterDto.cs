using System;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	/// <summary>
	/// A pair of name and formatted value of the parameter:
	/// single-type for simple value,
	/// array-type for complex and multi-valued.
	/// Both name and value keep with the case of requested;
	/// for string-typed also keep local language (no UI culture tags);
	/// complex name/value parameter values serializes as JSON strings.
	/// </summary>
	public class AdvancedParameterDto
	{
		/// <summary>
		/// The generic case of the requested name, any language.
		/// Identical to the source name passed to IAdmWebConfiguration::GetConfParameter.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// One or several instances of JSON value that was (or were) supplied for the parameter(s) in file or 
		/// database by an Adaxes administrator or Support Desk expert.
		/// Hard-coded defaults of Web Interface are not included in this array.
		/// </summary>
		[System.Text.Json.Serialization.JsonConverter(typeof(ObjectArrayJsonConverter))]
		public object[] Values { get; }

		/// <summary>
		/// A hard-coded default value.
		/// NULL indicates that actual value(s) is (are) not paired with a hard-coded default,
		/// i.e. explicitly supplied by administrator.
		/// This field must indicate the default even if the MCS configuration is not loaded at the moment.
		/// This field, in pair with <see cref="NotSupported"/>, can help a client program to determine
		/// if the answer is the result of forward/backward compatibility issue.
		/// </summary>
		[System.Text.Json.Serialization.JsonConverter(typeof(ObjectJsonConverter))]
		public object DefaultValue { get; }

		/// <summary>
		/// Indicates that the Web Interface version requested the parameter of unknown name.
		/// Can be true only if explicit value is returned to client in this case, 
		/// to force the parameter in backward compatible Web Interface available in configuration Copy mode;
		/// the value will be ignored then, unknown to Web Interface version of later time).
		/// </summary>
		public bool NotSupported { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameterDto"/> class.
		/// </summary>
		/// <param name="name">Name of <see cref="AdvancedParameterDto"/></param>
		/// <param name="value">Boolean value of <see cref="AdvancedParameterDto"/></param>
		public AdvancedParameterDto(string name, bool value)
		{
			// Name must be non-empty for the typed single-value constructors and the JSON
			// constructor.
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
			Name = name;
			// Wraps the single value in a one-element array so Values always has the array shape;
			// DefaultValue stays null and NotSupported false.
			Values = new object[] { value };
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameterDto"/> class.
		/// </summary>
		/// <param name="name">Name of <see cref="AdvancedParameterDto"/></param>
		/// <param name="value">Integer value of <see cref="AdvancedParameterDto"/></param>
		public AdvancedParameterDto(string name, int value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
			Name = name;
			Values = new object[] { value };
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameterDto"/> class.
		/// </summary>
		/// <param name="name">Name of <see cref="AdvancedParameterDto"/></param>
		/// <param name="values">Array of values of <see cref="AdvancedParameterDto"/></param>
		public AdvancedParameterDto(string name, object[] values)
		{
			// This overload does no name check, so it can build an instance with a null or empty
			// name that the JSON constructor would reject.
			Name = name;
			// The caller's array is stored as given, not copied, so later changes to it show
			// through Values.
			Values = values;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameterDto"/> class.
		/// </summary>
		/// <param name="name"><inheritdoc cref="Name"/></param>
		/// <param name="values"><inheritdoc cref="Values" /></param>
		/// <param name="defaultValue"><inheritdoc cref="DefaultValue" /></param>
		/// <param name="notSupported"><inheritdoc cref="NotSupported"/></param>
		[System.Text.Json.Serialization.JsonConstructor]
		public AdvancedParameterDto(string name, object[] values, object defaultValue, bool notSupported)
		{
			// Deserialized payloads with a missing or empty name are rejected here.
			ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));

			Name = name;
			Values = values;
			DefaultValue = defaultValue;
			NotSupported = notSupported;
		}
	}
}
