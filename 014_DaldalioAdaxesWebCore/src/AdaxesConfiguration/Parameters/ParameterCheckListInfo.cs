/*
 * Describes a check-list parameter made of checkbox parameter descriptions, plus a minimum number
 * of items that must be selected; its Type is always CheckList.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterCheckListInfo : ParameterInfo
	{
		public ParameterCheckListInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			ParameterCheckBoxInfo[] items,
			int minimumSelectedItems)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			// Stored without a null check or a copy, so Items can be null and reflects later
			// changes to the passed array.
			this.items = items;
			// Not checked against the number of items, and not checked for negative values.
			this.minimumSelectedItems = minimumSelectedItems;
		}

		#region Properties

		public override ParameterType Type => ParameterType.CheckList;

		public IReadOnlyCollection<ParameterCheckBoxInfo> Items
		{
			get
			{
				return items;
			}
		}

		public int MinimumSelectedItems
		{
			get
			{
				return minimumSelectedItems;
			}
		}

		#endregion

		private readonly ParameterCheckBoxInfo[] items;
		private readonly int minimumSelectedItems;
	}
}
