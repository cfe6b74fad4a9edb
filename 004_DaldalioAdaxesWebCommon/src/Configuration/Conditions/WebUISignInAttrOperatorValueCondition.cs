using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Common.Directory;
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Specifies a self-service selection criteria based on naming the attribute, desired comparison operator
	/// and testing the attribute value against the specified constant.
	/// </summary>
	public class WebUISignInAttrOperatorValueCondition : WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInAttrOperatorValueCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		/// <param name="attributeName">The name of the attribute that belongs to a user object.</param>
		/// <param name="comparisonOperator">The comparison operator that is one of the <see cref="ADM_COMPARISONOPERATOR_ENUM"/> values.</param>
		/// <param name="value">The constant used for the logical test.</param>
		/// <param name="valueType">The type of the value.</param>
		/// <param name="caseSensitive"><c>true</c> if string comparison must be case sensitive.</param>
		public WebUISignInAttrOperatorValueCondition(string id, string attributeName,
			ADM_COMPARISONOPERATOR_ENUM comparisonOperator, object value, DirectoryPropertyType valueType, bool caseSensitive)
			: base(id)
		{
			// Every field is set only here and is readonly, so a condition does not change after
			// it is built; a different test needs a new instance.
			this.attributeName = attributeName;
			this.comparisonOperator = comparisonOperator;
			// Value is kept as a plain object, and ValueType is what tells readers which directory
			// type it holds, so the two must be set to agree.
			this.value = value;
			this.valueType = valueType;
			// Case sensitivity is kept for every condition, though it only matters when the value
			// being compared is a string.
			this.caseSensitive = caseSensitive;
		}

		/// <summary>
		/// Returns the type of the condition.
		/// </summary>
		public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
		{
			// This value must stay equal to the COMPAREWITHATTR case in the JSON converter, which
			// maps it back to this class.
			get { return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_COMPAREWITHATTR; }
		}

		/// <summary>
		/// The name of the attribute that belongs to a user object.
		/// </summary>
		public string AttributeName
		{
			get { return attributeName; }
		}

		/// <summary>
		/// Gets the comparison operator that is one of the <see cref="ADM_COMPARISONOPERATOR_ENUM"/> values.
		/// </summary>
		public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
		{
			get { return comparisonOperator; }
		}

		/// <summary>
		/// Returns the constant used for the logical test.
		/// </summary>
		public object Value
		{
			get { return value; }
		}

		/// <summary>
		/// Returns the type of the value.
		/// </summary>
		public DirectoryPropertyType ValueType
		{
			get { return valueType; }
		}

		/// <summary>
		/// Gets a value that indicates whether string comparison must be case sensitive (<c>true</c>) or case insensitive (<c>false</c>).
		/// </summary>
		public bool CaseSensitive
		{
			get { return caseSensitive; }
		}

		private readonly string attributeName;
		private readonly ADM_COMPARISONOPERATOR_ENUM comparisonOperator;
		private readonly object value;
		private readonly DirectoryPropertyType valueType;
		private readonly bool caseSensitive;
	}
}
