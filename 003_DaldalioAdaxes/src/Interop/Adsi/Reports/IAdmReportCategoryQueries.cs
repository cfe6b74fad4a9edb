using System;

using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Adsi;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Contains queries methods and properties of report category.
	/// </summary>
	[
	ComVisible(true),
	Guid("428B68EB-D8CF-46C5-863C-F62709004C81"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportCategoryQueries
	{
		/// <summary>
		/// Gets all report categories.
		/// </summary>
		IAdmReportCategory[] Categories {get;}

		/// <summary>
		/// Gets ids of all report categories.
		/// </summary>
		string[] CategoryIDs {get;}

		/// <summary>
		/// Gets guids of all report categories.
		/// </summary>
		string[] CategoryGuids {get;}

		/// <summary>
		/// Gets report categories by generator type.
		/// </summary>
		IAdmReportCategory[] GetCategories(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg);

		/// <summary>
		/// Gets  ids of report categories by generator type.
		/// </summary>
		string[] GetCategoryIDs(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg);

		/// <summary>
		/// Gets guids of report categories by generator type.
		/// </summary>
		string[] GetCategoryGuids(ADM_REPORTGENERATORTYPE_ENUM generatorTypeArg);
	}
}
