/*
 * Internal description of a directory search location: all domains or a base path, with an ADSI
 * scope.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region ISearchDirectoryInfo

	internal interface ISearchDirectoryInfo
	{
		bool SearchInAllDomains { get;  }
		string BaseObjectPath { get; }
		ADS_SCOPEENUM Scope { get; }
	}

	#endregion
}
