using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using System;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Represents interface of "Select Object" page which gives mean to bind it with back
	/// page in a generic way.
	/// </summary>
	public interface ISelectObjectPage : IPage
	{
		/// <summary>
		/// Gets or sets a client-side callback function
		/// which is executed after OK button is clicked.
		/// The function is called with a "CrossPageDataId" query parameter.
		/// </summary>
		string ClientSideCallbackFunctionName { get; set; }

		/// <summary>
		/// Gets nested select object control allowing to bind back
		/// </summary>
		ISelectDirectoryObjectControl SelectObjectControl { get; }
	}
}
