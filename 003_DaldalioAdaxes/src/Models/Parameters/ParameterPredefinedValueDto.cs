namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// A predefined value of a 'list of values' parameter.
	/// </summary>
	public class ParameterPredefinedValueDto
	{
		/// <summary>
		/// Value holds the predefined value's ID, not its display text, and this ID is what gets
		/// stored as the raw parameter value.
		/// </summary>
		private readonly string displayName;
		private readonly string value;
		private readonly bool isDefault;

		/// <summary>
		/// Initializes an instance of the <see cref="ParameterPredefinedValueDto"/> class.
		/// </summary>
		/// <param name="displayName">A value to display in a drop-down menu.</param>
		/// <param name="value">A value to be stored.</param>
		/// <param name="isDefault">A boolean value indicating whether it is the default value.</param>
		public ParameterPredefinedValueDto(string displayName, string value, bool isDefault)
		{
			this.displayName = displayName;
			this.value = value;
			this.isDefault = isDefault;
		}

		/// <summary>
		/// Gets a value to display in a drop-down menu.
		/// </summary>
		public string DisplayName => displayName;

		/// <summary>
		/// Gets a value to be stored.
		/// </summary>
		public string Value => value;

		/// <summary>
		/// Gets a boolean value indicating whether it is the default value.
		/// </summary>
		public bool IsDefault => isDefault;
	}
}
