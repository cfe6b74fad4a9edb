/*
 * Exception for a failed rule-based group update. Its message fills the group name into a
 * localized resource template using the current culture, and the cause is kept as the inner
 * exception.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.RuleBasedGroups
{
	public class RuleBasedGroupUpdateException : Exception
	{
		public RuleBasedGroupUpdateException(string groupName, Exception innerException)
			: base(BuildErrorMessage(groupName), innerException)
		{
		}

		static string BuildErrorMessage(string groupName)
		{
			return string.Format(
				CultureInfo.CurrentCulture,
				Adaxes.Resources.Strings.ErrorFailedToUpdateRuleBasedGroupTemplate,
				groupName
			);
		}
	}
}
