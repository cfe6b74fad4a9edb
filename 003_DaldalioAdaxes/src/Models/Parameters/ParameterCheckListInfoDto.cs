/*
 * Describes a check-list parameter built from check-box descriptions, reporting Type as CheckList.
 */
using System;

namespace Daldalio.Adaxes.Models.Parameters
{
	public class ParameterCheckListInfoDto : ParameterInfoDtoBase
	{
		/// <summary>
		/// The caller's array reference is kept, not copied, so later changes to that array show
		/// through Items.
		/// </summary>
		private readonly ParameterCheckBoxInfoDto[] items;
		/// <summary>
		/// Stored as given; nothing here checks it against the item count.
		/// </summary>
		private readonly int minimumSelectedItems;

		public ParameterCheckListInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText, ParameterCheckBoxInfoDto[] items, int minimumSelectedItems)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.items = items;
			this.minimumSelectedItems = minimumSelectedItems;
		}

		public override ParameterType Type => ParameterType.CheckList;

		public ParameterCheckBoxInfoDto[] Items => items;

		public int MinimumSelectedItems => minimumSelectedItems;
	}
}
