/*
 * Rejects any search condition on the attribute by throwing NotSupportedException. The exception
 * message, formatted in the current culture, names the attribute, and the criteria item is left
 * unchanged.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class ErrorNotSupportCriteriaItemAdjustment : BaseSimpleCriteriaItemAdjustment
	{
		public ErrorNotSupportCriteriaItemAdjustment(string attributeName)
			: base(attributeName)
		{
		}

		public override void Normalize(SimpleCriteriaItem criteriaItem)
		{
			throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
														  Strings.ErrorSearchAttrNotSupportTemplate, AttributeName));
		}
	}
}
