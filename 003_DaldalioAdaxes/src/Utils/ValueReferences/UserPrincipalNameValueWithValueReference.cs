/*
 * Builds a user principal name from a value reference expression. When the resolved text has no
 * "@" sign, it appends "@" and the default suffix.
 */
using System;

using Daldalio.Adaxes.Configuration;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class UserPrincipalNameValueWithValueReference : TrimSpacesPropertyValueWithSingleExpression
	{
		#region Construction

		public UserPrincipalNameValueWithValueReference(string valueReferenceExpression,
			string defaultUpnSufix, PropertyValueConverter valueConverter)
			: base(valueReferenceExpression, valueConverter)
		{
			this.defaultUpnSufix = defaultUpnSufix;
		}		
		#endregion

		#region Public methods

		public override object GetValue(IValueReferenceExpressionResolver expressionResolver)
		{
			object result = base.GetValue(expressionResolver);
			string upnValue = result as string;
			// Non-string results, an empty suffix, and values that already contain "@" are
			// returned as the base class produced them. Otherwise "jdoe" with suffix "corp"
			// becomes "jdoe@corp".
			if (upnValue != null && !string.IsNullOrEmpty(this.defaultUpnSufix) && upnValue.IndexOf('@') < 0)
				result = upnValue + "@" + this.defaultUpnSufix;
			return result;
		}
		#endregion

		#region Public properties

		public string DefaultUpnSufix
		{
			get { return this.defaultUpnSufix; }
		}
		#endregion

		#region Private fields

		private string defaultUpnSufix;

		#endregion

	}
}
