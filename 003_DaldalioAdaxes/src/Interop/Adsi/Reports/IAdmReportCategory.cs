/*
 * Declares a report category as a COM dual interface derived from IAdmGroup, a named, colored
 * group whose assigned reports and overviews can be read as objects, IDs, GUIDs or a count.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Contains reports
	/// </summary>
	[
	ComVisible(true),
	Guid( "6EA22114-1AC6-4649-B9E5-75F79EB1CFB0" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportCategory : Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmGroup
	{
		string CategoryName { get;set; }
		string CategoryId { get; }
		int Color { get;set; }

		/// <summary>
		/// Each of these four queries takes an ADM_REPORTCATEGORYASSIGNEETYPE_ENUM flags value
		/// where REPORT is 1 and OVERVIEW is 2, and the enum allows OR-ing them into 3.
		/// </summary>
		IAdmTop[] GetAssignedObjects ( ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg );
		string[] GetAssignedObjectIDs ( ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg );
		string[] GetAssignedObjectGuids ( ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg );
		int GetAssignedObjectCount ( ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg );
	}
}
