/*
 * Dialog page for picking a directory container, driven by SelectMoveContainerPagePresenter. The
 * presenter reaches the selection control through the _ISelectContainerPage interface. During init
 * the page copies the auto-start-search setting onto that control. It adds its own stylesheet, and
 * it reads the client callback name from the query string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Dialog = Daldalio.Adaxes.Web.UI.Common.MasterPages.Dialog;

namespace Daldalio.Adaxes.Web.UI
{
	public class SelectContainer : ViewPageBase, SelectMoveContainerPagePresenter._ISelectContainerPage
	{
		protected SelectDirectoryContainerControl SCtrl;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Whether a search starts automatically comes from configuration, not from the
			// request.
			this.SCtrl.AutoStartSearch = WebInterfaceSection.ReadOnlyInstance.AutoStartSearchForSelectObjectDialog;
		}

		protected override bool IsPageComponentEnabled
		{
			get
			{
				// Always enabled: no configuration switch turns this page off.
				return true;
			}
		}

		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("SelectObjectPage.css");
		}

		protected override IPresenter CreatePresenter()
		{
			return new SelectMoveContainerPagePresenter(this);
		}

		protected string CallbackFunctionName
		{
			get
			{
				// The query value is HTML-encoded before it is returned, so callbackMethod=a<b
				// yields a&lt;b.
				return HttpUtility.HtmlEncode(Request.QueryString["callbackMethod"]);
			}
		}

		#region ISelectContainerPage implementation

		/// <summary>
		/// Explicit implementation, so the presenter sees the control only as
		/// ISelectDirectoryObjectControl.
		/// </summary>
		ISelectDirectoryContainerControl
			SelectMoveContainerPagePresenter._ISelectContainerPage.SelectContainerControl
		{
			get { return SCtrl; }
		}

		#endregion

		public new Dialog Master
		{
			get { return (Dialog)base.Master; }
		}
	}
}
