using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Represents interface of "Add Users & Computers" page which gives mean to bind it with back
	/// page in a generic way.
	/// </summary>
	public interface ISelectMembershipObjectPage : IPage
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

		/// <summary>
		/// Gets or sets the target directory object.
		/// </summary>
		/// <remarks>
		/// Access to this property should be performed in Page_Load.
		/// Access in other events (such as Search or Continue) will throw an exception.
		/// </remarks>
		/// <value>Target directory object.</value>
		IAdmTop TargetObject { get; set; }
	}
}
