using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Base of the client-side managers of the master pages: passes the client ID of the page's
	/// operation result viewer and the scroll-restore switch to the client component, and asks the
	/// client to scroll to the viewer after an asynchronous postback.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class BaseMasterManager : ScriptComponentBase
	{
		/// <summary>
		/// Gets or sets the client ID of the operation result viewer of the master page.
		/// </summary>
		[DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("operationResultViewerID")]
		public string OperationResultViewerID
		{
			get { return ViewStateAccessor.GetValue<string>("OperationResultViewerID", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("OperationResultViewerID", value); }
		}

		/// <summary>
		/// Gets or sets whether the client keeps the scroll position of the page as it is instead of
		/// restoring it after a postback.
		/// </summary>
		[DefaultValue(false)]
		[ClientProperty]
		[ClientPropertyName("skipScrollRestore")]
		public bool SkipScrollRestore
		{
			get { return ViewStateAccessor.GetValue<bool>("SkipScrollRestore", false); }
			set { ViewStateAccessor.SetValue<bool>("SkipScrollRestore", value); }
		}

		/// <summary>
		/// Makes the client component scroll to the operation result viewer once the current
		/// asynchronous postback completes.
		/// </summary>
		public void ScrollToOperationResultViewer()
		{
			string script = String.Format(CultureInfo.InvariantCulture,
				"Sys.Application.add_load(function scrollToResult() {{ Sys.Application.remove_load(scrollToResult); var m = $find('{0}'); if (m) m.scrollToOperationResultViewer(); }});",
				ClientID);
			ScriptManager.RegisterStartupScript(Page, typeof(BaseMasterManager), "ScrollToOperationResultViewer", script, true);
		}
	}
}
