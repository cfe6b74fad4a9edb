using System;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
	/// <summary>
	/// Per-list overrides of an operation, keyed by the list they apply to.
	/// </summary>
	public class DirectoryGridViewOperationOverrideElementCollection :
		ConfigurationElementCollection<DirectoryGridViewUsage, DirectoryGridViewOperationOverrideElement>
	{
		protected override string ElementName
		{
			get { return "add"; }
		}

		protected override DirectoryGridViewUsage GetElementKey(DirectoryGridViewOperationOverrideElement element)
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
		public DirectoryGridViewOperationOverrideElement Get(DirectoryGridViewUsage gridViewUsage)
		{
			return (DirectoryGridViewOperationOverrideElement)BaseGet(gridViewUsage);
		}
	}
}
