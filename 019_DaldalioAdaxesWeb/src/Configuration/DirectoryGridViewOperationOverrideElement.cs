using System.Configuration;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// The display settings of an operation for one kind of object list (its usage), which replace
	/// the operation's general settings there.
	/// </summary>
	public class DirectoryGridViewOperationOverrideElement : DirectoryGridViewOperationBaseElement
	{
		[ConfigurationProperty("usage", IsRequired = true, IsKey = true)]
		public DirectoryGridViewUsage Usage
		{
			get { return (DirectoryGridViewUsage)this["usage"]; }
			set { this["usage"] = value; }
		}
	}
}
