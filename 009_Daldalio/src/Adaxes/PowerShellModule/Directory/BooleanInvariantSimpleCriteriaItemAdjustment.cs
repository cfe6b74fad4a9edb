/*
 * Points a criteria item at the attribute and negates every value, so a condition on a property
 * becomes a condition on an attribute that stores the opposite flag.
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class BooleanInvariantSimpleCriteriaItemAdjustment : BaseSimpleCriteriaItemAdjustment
	{
		public BooleanInvariantSimpleCriteriaItemAdjustment(string attributeName)
			: base(attributeName)
		{ }

		public override void Normalize(SimpleCriteriaItem criteriaItem)
		{
			criteriaItem.Property = AttributeName;
			var newValues = new object[criteriaItem.Values.Count];

			for (var i = 0; i < criteriaItem.Values.Count; i++)
			{
				// Convert.ToBoolean turns "true" into true, so the stored value is false; 0
				// becomes true. A null value converts to false, so it is stored as true.
				newValues[i] = !Convert.ToBoolean(criteriaItem.Values[i]);
			}

			criteriaItem.Values.Clear();
			criteriaItem.AddValues(newValues);
		}
	}
}
