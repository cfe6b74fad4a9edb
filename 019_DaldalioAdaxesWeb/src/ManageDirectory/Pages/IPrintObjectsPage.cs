/*
 * Page that lists directory objects found by a base path, an ADSI scope and a filter, with
 * SetVisibleColumns choosing the columns shown.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	public interface IPrintObjectsPage : IView
	{
		string SearchBaseObjectPath { get; set; }
		ADS_SCOPEENUM SearchScope { get; set; }
		string SearchFilter { get; set; }
		void SetVisibleColumns(ICollection<string> columnNames);
	}
}
