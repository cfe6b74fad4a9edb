using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// The per-list overrides of an operation, one to a usage.
	/// </summary>
	public class DirectoryGridViewOperationOverrideElementCollection :
		ConfigurationElementCollection<DirectoryGridViewUsage, DirectoryGridViewOperationOverrideElement>
	{
		protected override string ElementName
		{
			get { return "override"; }
		}

		protected override DirectoryGridViewUsage GetElementKey(DirectoryGridViewOperationOverrideElement element)
		{
			return element.Usage;
		}

		/// <summary>
		/// Returns the override for the given usage, or null when the operation has none for it.
		/// </summary>
		public DirectoryGridViewOperationOverrideElement Get(DirectoryGridViewUsage usage)
		{
			return (DirectoryGridViewOperationOverrideElement)this.BaseGet(usage);
		}
	}
}
