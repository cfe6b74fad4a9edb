namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// A strongly typed 'list of values' parameter.
	/// </summary>
	public class ParameterListInfoDto : ParameterInfoDtoBase
	{
		/// <summary>
		/// Values holds the predefined choices as converted; the converter never leaves it null,
		/// but other callers might.
		/// </summary>
		private readonly ParameterPredefinedValueDto[] values;
		private readonly bool allowCustomValue;
		private readonly bool allowEmptyValue;

		/// <summary>
		/// Initializes an instance of the <see cref="ParameterListInfoDto"/> class.
		/// </summary>
		/// <inheritdoc />
		/// <param name="values">An array of predefined parameter values to be shown in a drop-down list.</param>
		/// <param name="allowCustomValue">A boolean value indicating whether custom value is allowed.</param>
		/// <param name="allowEmptyValue">A boolean value indicating whether empty value is allowed.</param>
		public ParameterListInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText, ParameterPredefinedValueDto[] values, bool allowCustomValue, bool allowEmptyValue)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.values = values;
			// When custom values are allowed, a value outside Values is still valid and is kept as
			// entered.
			this.allowCustomValue = allowCustomValue;
			this.allowEmptyValue = allowEmptyValue;
		}

		/// <inheritdoc />
		public override ParameterType Type => ParameterType.List;

		/// <summary>
		/// An array of predefined parameter values to be shown in a drop-down list.
		/// </summary>
		public ParameterPredefinedValueDto[] Values => values;

		/// <summary>
		/// A boolean value indicating whether custom value is allowed.
		/// </summary>
		public bool AllowCustomValue => allowCustomValue;

		/// <summary>
		/// A boolean value indicating whether empty value is allowed.
		/// </summary>
		public bool AllowEmptyValue => allowEmptyValue;
	}
}
