/*
 * Describes one named property of a search result: its name, its ADSTYPEENUM value type and its
 * values. Values crosses COM as a VARIANT (UnmanagedType.Struct), so either a single value or an
 * array can travel as object.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    [ComVisible(true)]  
	[Guid("77CF06E5-253A-45b4-8685-EAD14C271D85")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSearchResultProperty 
	{
		string Name {get; set;}

		ADSTYPEENUM AdsType {get; set;}
	
		object Values
		{
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}
}
