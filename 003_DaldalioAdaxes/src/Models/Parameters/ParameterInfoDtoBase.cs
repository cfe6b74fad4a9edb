using Daldalio.Adaxes.Interop.Adsi;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// A base class for converting various parameter types to JSON serializable strongly typed objects.
	/// </summary>
	[JsonConverter(typeof(LegacyPolymorphicJsonConverter<ParameterInfoDtoBase, IStronglyTypedParameterInfo>))]
	public abstract class ParameterInfoDtoBase : IStronglyTypedParameterInfo
	{
		/// <summary>
		/// Initializes an instance of the <see cref="ParameterInfoDtoBase"/> class.
		/// </summary>
		/// <param name="id">Parameter ID or name.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="displayName">Parameter display name.</param>
		/// <param name="defaultValue">Parameter default value.</param>
		/// <param name="hint">Parameter hint next to the input field, e.g. '[computername]'</param>
		/// <param name="helpText">Additional help text about the parameter.</param>
		protected ParameterInfoDtoBase(string id, string name, string displayName, object defaultValue, string hint, string helpText)
		{
			ID = id;
			Name = name;
			DisplayName = displayName;
			DefaultValue = defaultValue;
			Hint = hint;
			HelpText = helpText;
		}

		/// <summary>
		/// Gets the parameter type.
		/// </summary>
		[LegacyTypeDiscriminator]
		public abstract ParameterType Type { get; }

		/// <summary>
		/// Gets the parameter ID or name.
		/// </summary>
		public string ID { get; }

		/// <summary>
		/// Gets the parameter name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the parameter display name.
		/// </summary>
		public string DisplayName { get; }

		/// <summary>
		/// Gets the parameter default value.
		/// </summary>
		public object DefaultValue { get; }

		/// <summary>
		/// Gets a hint next to the input field, e.g. '[computername]'.
		/// </summary>
		public string Hint { get; }

		/// <summary>
		/// Gets or sets warnings related to the parameter.
		/// </summary>
		public string[] Warnings { get; set; }

		/// <summary>
		/// Gets additional help text about the parameter.
		/// </summary>
		public string HelpText { get; }
	}
}
