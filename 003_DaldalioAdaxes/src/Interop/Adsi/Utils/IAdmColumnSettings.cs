/*
 * Plain read-write settings for a column layout: the column list, whether sorting is on, its
 * SortBy column and direction, and whether grouping is on with its GroupBy value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
	[ComVisible(true)]  
	[Guid("7E321710-FEF5-41C4-A987-18E51E9F7573")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmColumnSettings
	{

		string[] Columns{get; set;}

		bool EnableSorting{get; set;}

		string SortBy {get; set;}

		bool SortDescending{get; set;}

		bool EnableGrouping{get; set;}

		string GroupBy{get; set;}

	}
}
