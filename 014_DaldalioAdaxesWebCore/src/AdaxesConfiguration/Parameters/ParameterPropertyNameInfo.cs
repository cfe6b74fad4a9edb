/*
 * Describes a parameter whose value is a property name. It is narrowed by object types and a set
 * of specific properties, with a flag for allowing an empty value; its Type is always
 * PropertyName.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterPropertyNameInfo : ParameterInfo
	{
		public ParameterPropertyNameInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			string[] objectTypes,
			string[] specificProperties,
			bool allowEmptyValue)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			// Both arrays are stored as passed, without the null-to-empty step that
			// ParameterADObjectInfo uses, so either property can return null.
			this.objectTypes = objectTypes;
			this.specificProperties = specificProperties;
			this.allowEmptyValue = allowEmptyValue;
		}

		#region Properties

		public override ParameterType Type => ParameterType.PropertyName;

		public IReadOnlyCollection<string> ObjectTypes
		{
			get
			{
				return objectTypes;
			}
		}

		public IReadOnlyCollection<string> SpecificProperties
		{
			get
			{
				return specificProperties;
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

		private readonly string[] objectTypes;
		private readonly string[] specificProperties;
		private readonly bool allowEmptyValue;
	}
}
