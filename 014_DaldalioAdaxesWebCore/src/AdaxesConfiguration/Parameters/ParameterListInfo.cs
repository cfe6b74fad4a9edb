/*
 * Describes a list parameter that offers predefined display-name and value pairs, with flags for
 * accepting a custom value and an empty value; its Type is always List.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterListInfo : ParameterInfo
	{
		public ParameterListInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			ParameterPredefinedValue[] values,
			bool allowCustomValue,
			bool allowEmptyValue)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			// Stored as passed, without a null check, so Values may be null. Nothing here checks
			// how many items have IsDefault set.
			this.values = values;
			this.allowCustomValue = allowCustomValue;
			this.allowEmptyValue = allowEmptyValue;
		}

		#region Properties

		public override ParameterType Type => ParameterType.List;

		public IReadOnlyCollection<ParameterPredefinedValue> Values
		{
			get
			{
				return values;
			}
		}

		public bool AllowCustomValue
		{
			get
			{
				return allowCustomValue;
			}
		}

		public bool AllowEmptyValue
		{
			get
			{
				return allowEmptyValue;
			}
		}

		#endregion

		private readonly ParameterPredefinedValue[] values;
		private readonly bool allowCustomValue;
		private readonly bool allowEmptyValue;
	}
}
