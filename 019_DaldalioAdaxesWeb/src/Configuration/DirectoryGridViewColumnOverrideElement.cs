using System.Configuration;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Column settings that replace the general ones in one list.
	/// </summary>
	public class DirectoryGridViewColumnOverrideElement : GridViewColumnBaseElement
	{
		[ConfigurationProperty("gridViewUsage", IsRequired = true, IsKey = true)]
		public DirectoryGridViewUsage GridViewUsage
		{
			get { return (DirectoryGridViewUsage)this["gridViewUsage"]; }
			set { this["gridViewUsage"] = value; }
		}
	}
}
