/*
 * Points a criteria item at the attribute through the base rule, then replaces each string value
 * equal to "DomainLocal", ignoring case, with "local". Other values, including non-strings, stay
 * as they are.
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class GroupScopeCriteriaItemAdjustment : SimpleCriteriaItemAdjustment
	{
		private const string domainLocal = "DomainLocal";

		public GroupScopeCriteriaItemAdjustment(string attributeName)
			: base(attributeName)
		{ }

		public override void Normalize(SimpleCriteriaItem criteriaItem)
		{
			base.Normalize(criteriaItem);

			for (var i = 0; i < criteriaItem.Values.Count; i++)
			{
				var value = criteriaItem.Values[i] as string;
				if (value != null && string.Equals(value, domainLocal, StringComparison.OrdinalIgnoreCase))
				{
					// For example, "domainlocal" becomes "local" while "Global" is kept.
					criteriaItem.Values[i] = "local";
				}
			}
		}
	}
}
