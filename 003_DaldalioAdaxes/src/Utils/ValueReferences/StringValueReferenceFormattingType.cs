namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Specifies the type of formatting string value reference to perform.
	/// </summary>
	public enum StringValueReferenceFormattingType
	{
		/// <summary>
		/// Specifies that the result of value reference processing should be lower case.
		/// </summary>
		ToLowerCase,
		/// <summary>
		/// Specifies that the result of value reference processing should be upper case.
		/// </summary>
		ToUpperCase
	}
}
