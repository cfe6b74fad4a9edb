namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// A base class for the values of parameters passed to custom commands and reports.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(ParametersDtoJsonConverter))]
	public abstract class ParameterValueDtoBase
	{
		/// <summary>
		/// Initializes an instance of the <see cref="ParameterValueDtoBase"/> class.
		/// </summary>
		/// <param name="type">Parameter type.</param>
		/// <param name="name">Parameter name.</param>
		protected ParameterValueDtoBase(ParameterType type, string name)
		{
			Type = type;
			Name = name;
		}

		/// <summary>
		/// Gets the parameter type.
		/// </summary>
		public ParameterType Type { get; }

		/// <summary>
		/// Gets the parameter name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the parameter value, boxed.
		/// </summary>
		public abstract object GetValue();
	}
}
