/*
 * Retargets a criteria item to the attribute and leaves its values untouched;
 * GroupScopeCriteriaItemAdjustment builds on this.
 */
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class SimpleCriteriaItemAdjustment : BaseSimpleCriteriaItemAdjustment
	{
		public SimpleCriteriaItemAdjustment(string attributeName)
			: base(attributeName)
		{ }

		public override void Normalize(SimpleCriteriaItem criteriaItem)
		{
			criteriaItem.Property = AttributeName;
		}
	}
}
