/*
 * Describes a text parameter for the web apps. The constructor hands the shared fields to the base
 * and keeps the text-specific settings in read-only fields, which the getters return unchanged, so
 * these settings cannot change after construction.
 */
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Models.Parameters
{
	/// <summary>
	/// Text parameter: the kind of value it takes, the numeric bounds and the length limit.
	/// </summary>
	public class ParameterTextInfoDto : ParameterInfoDtoBase
	{
		private readonly ParameterTextValueType valueType;
		private readonly int minNumericValue;
		private readonly int maxNumericValue;
		private readonly bool allowEmptyValue;
		private readonly int limitText;

		public ParameterTextInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText,
			ParameterTextValueType valueType, int minNumericValue, int maxNumericValue, bool allowEmptyValue, int limitText)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.valueType = valueType;
			this.minNumericValue = minNumericValue;
			this.maxNumericValue = maxNumericValue;
			this.allowEmptyValue = allowEmptyValue;
			this.limitText = limitText;
		}

		/// <summary>
		/// Must stay ParameterType.Text, the value that marks this class in the polymorphic JSON
		/// contract of the parameter DTOs.
		/// </summary>
		public override ParameterType Type => ParameterType.Text;

		public ParameterTextValueType ValueType => valueType;

		public int MinNumericValue => minNumericValue;

		public int MaxNumericValue => maxNumericValue;

		public bool AllowEmptyValue => allowEmptyValue;

		public int LimitText => limitText;
	}
}
