using System;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Per-list overrides of a column, keyed by the list they apply to.
	/// </summary>
	public class DirectoryGridViewColumnOverrideElementCollection :
		ConfigurationElementCollection<DirectoryGridViewUsage, DirectoryGridViewColumnOverrideElement>
	{
		protected override string ElementName
		{
			get { return "add"; }
		}

		protected override DirectoryGridViewUsage GetElementKey(DirectoryGridViewColumnOverrideElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return element.GridViewUsage;
		}

		/// <summary>
		/// Returns the override for <paramref name="gridViewUsage"/>, or null when that list has none.
		/// </summary>
		public DirectoryGridViewColumnOverrideElement Get(DirectoryGridViewUsage gridViewUsage)
		{
			return (DirectoryGridViewColumnOverrideElement)BaseGet(gridViewUsage);
		}
	}
}
