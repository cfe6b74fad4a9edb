namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// The value of a parameter passed to a custom command or a report.
	/// </summary>
	/// <typeparam name="T">The type of the value.</typeparam>
	public class ParameterValueDto<T> : ParameterValueDtoBase
	{
		/// <summary>
		/// Initializes an instance of the <see cref="ParameterValueDto{T}"/> class.
		/// </summary>
		/// <param name="type">Parameter type.</param>
		/// <param name="name">Parameter name.</param>
		/// <param name="value">Parameter value.</param>
		public ParameterValueDto(ParameterType type, string name, T value)
			: base(type, name)
		{
			Value = value;
		}

		/// <summary>
		/// Gets the parameter value.
		/// </summary>
		public T Value { get; }

		/// <inheritdoc />
		public override object GetValue()
		{
			return Value;
		}
	}
}
