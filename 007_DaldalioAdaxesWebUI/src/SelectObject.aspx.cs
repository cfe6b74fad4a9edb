/*
 * Generic object-selection dialog driven by SelectObjectPagePresenter through ISelectObjectPage.
 * The interface members forward to the inherited callback-name property and to the SCtrl control.
 */
using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Interop.Adsi;
using Dialog = Daldalio.Adaxes.Web.UI.Common.MasterPages.Dialog;

namespace Daldalio.Adaxes.Web.UI
{
	public class SelectObject : SelectObjectPageBase, ISelectObjectPage
	{
		protected SelectDirectoryObjectControl SCtrl;

		String ISelectObjectPage.ClientSideCallbackFunctionName
		{
			get { return this.ClientSideCallbackFunctionName; }
			set { this.ClientSideCallbackFunctionName = value; }
		}

		ISelectDirectoryObjectControl ISelectObjectPage.SelectObjectControl
		{
			get { return this.SelectObjectControl; }
		}

		protected override IPresenter CreatePresenter()
		{
			return new SelectObjectPagePresenter(this);
		}

		/// <summary>
		/// Overrides the base property so the inherited selection logic works on the SCtrl control
		/// from the markup.
		/// </summary>
		protected override SelectDirectoryObjectControl SelectObjectControl
		{
			get { return this.SCtrl; }
		}

		public new Dialog Master
		{
			get { return (Dialog)base.Master; }
		}
	}
}
