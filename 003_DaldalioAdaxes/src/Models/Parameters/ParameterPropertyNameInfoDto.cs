namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// Property name parameter: the object types whose properties are offered, or the specific
	/// properties offered; either may be null.
	/// </summary>
	public class ParameterPropertyNameInfoDto : ParameterInfoDtoBase
	{
		private readonly string[] objectTypes;
		private readonly string[] specificProperties;
		private readonly bool allowEmptyValue;

		public ParameterPropertyNameInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText,
			string[] objectTypes, string[] specificProperties, bool allowEmptyValue)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.objectTypes = objectTypes;
			this.specificProperties = specificProperties;
			this.allowEmptyValue = allowEmptyValue;
		}

		public override ParameterType Type => ParameterType.PropertyName;

		public string[] ObjectTypes => objectTypes;

		public string[] SpecificProperties => specificProperties;

		public bool AllowEmptyValue => allowEmptyValue;
	}
}
