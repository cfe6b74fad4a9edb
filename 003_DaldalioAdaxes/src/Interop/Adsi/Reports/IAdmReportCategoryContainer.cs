/*
 * Declares a COM dual interface, derived from IAdmTop, for a directory object that holds report
 * categories.
 */
using System;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies IAdmReportCategoryContainer object.
	/// </summary>
	[
	ComVisible(true),
	Guid("E8FE0C6F-3F32-44E8-95F6-425BDE7B809B"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportCategoryContainer : IAdmTop
	{
		/// <summary>
		/// Returns the categories as IAdmReportCategory objects, and each one exposes its assigned
		/// reports and overviews through GetAssignedObjects.
		/// </summary>
		IAdmReportCategory[] GetReportCategories();
	}
}
