/*
 * Editor for choosing a directory search base object, with all-domain, custom root and
 * bindable-domain options.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IDirectorySearchBaseObjectEditor

	public interface IDirectorySearchBaseObjectEditor : IWebControl
	{
		bool AllowSearchInAllDomains { get; set;  }
		string[] CustomRootNodePaths { get; set;  }
		bool DisplayOnlyBindableDomains { get; set; }
		string SelectedObjectPath { get; set; }
	}

	#endregion
}
