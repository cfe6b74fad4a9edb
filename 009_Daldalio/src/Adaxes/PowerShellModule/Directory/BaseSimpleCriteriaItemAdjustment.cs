/*
 * Base for rules that rewrite a SimpleCriteriaItem in place, holding the directory attribute name
 * that each rule applies.
 */
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal abstract class BaseSimpleCriteriaItemAdjustment
	{
		protected BaseSimpleCriteriaItemAdjustment(string attributeName)
		{
			AttributeName = attributeName;
		}

		protected string AttributeName { get; }

		public abstract void Normalize(SimpleCriteriaItem criteriaItem);
	}
}
