/*
 * Principal-selection dialog that reuses SelectObjectPagePresenter and the ISelectObjectPage
 * contract but plugs in SelectPrincipalControl, which this code returns as a
 * SelectDirectoryObjectControl. It is always enabled and adds two stylesheets on top of the base
 * set.
 */
using System;
using System.Web;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Dialog = Daldalio.Adaxes.Web.UI.Common.MasterPages.Dialog;

namespace Daldalio.Adaxes.Web.UI
{
	public class SelectPrincipal : SelectObjectPageBase, ISelectObjectPage
	{
		protected SelectPrincipalControl SCtrl;

		ISelectDirectoryObjectControl ISelectObjectPage.SelectObjectControl
		{
			get
			{
				return this.SelectObjectControl;
			}
		}

		protected override SelectDirectoryObjectControl SelectObjectControl
		{
			get
			{
				// The principal control is returned as its base type, so callers of this property
				// reach only the generic selection members.
				return this.SCtrl;
			}
		}

		String ISelectObjectPage.ClientSideCallbackFunctionName
		{
			get { return this.ClientSideCallbackFunctionName; }
			set { this.ClientSideCallbackFunctionName = value; }
		}

		protected override IPresenter CreatePresenter()
		{
			return new SelectObjectPagePresenter(this);
		}

		protected override void BuildRequiredCssFilesCollection(ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}
			// Base stylesheets come first, then SelectObjectPage.css and ManageDirectoryPages.css
			// in that order.
			base.BuildRequiredCssFilesCollection(files);
			files.Add("SelectObjectPage.css");
			files.Add("ManageDirectoryPages.css");
		}

		protected override bool IsPageComponentEnabled
		{
			get { return true; }
		}

		public new Dialog Master
		{
			get { return (Dialog)base.Master; }
		}
	}
}
