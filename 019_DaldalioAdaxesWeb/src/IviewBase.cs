using System.Web;
using System.Web.Security;
using System.Web.Configuration;
using System.Security.Permissions;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Security;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// Represents a base web view that does not require scripting enable on the client.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IViewBase
	{
		/// <summary>
		/// Gets the indication of whether this Web page is being loaded in response to a client postback or if it is being loaded and accessed for the first time.
		/// </summary>
		/// <value><see langword="true"/> if this view is a postback; otherwise, <see langword="false"/>.</value>
		bool IsPostBack { get; }
		/// <summary>
		/// Execution context the presenter uses for operations started from this view.
		/// </summary>
		ExecutionContext ExecutionContext { get; }
		/// <summary>
		/// One overload reports a batch result and the other a single operation result.
		/// </summary>
		void DisplayResult(BatchOperationResult result);
		void DisplayResult(OperationResult result);
	}
}
