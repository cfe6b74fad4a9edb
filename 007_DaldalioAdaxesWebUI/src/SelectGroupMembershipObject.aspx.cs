/*
 * Dialog page for choosing objects in a group-membership context, where the membershipInfo query
 * value picks which presenter drives it. Both presenters see the page through
 * ISelectMembershipObjectPage. That interface's callback name and selection control forward to the
 * members inherited from SelectObjectPageBase. TargetObject is a plain settable slot for an
 * IAdmTop object.
 */
using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using System.Web;
using Dialog = Daldalio.Adaxes.Web.UI.Common.MasterPages.Dialog;

namespace Daldalio.Adaxes.Web.UI
{
	public class SelectGroupMembershipObject : SelectObjectPageBase, ISelectMembershipObjectPage
	{
		/// <summary>
		/// Backing field for TargetObject; nothing on this page assigns it.
		/// </summary>
		private IAdmTop targetObject;

		protected SelectDirectoryObjectControl SOControl;

		String ISelectMembershipObjectPage.ClientSideCallbackFunctionName
		{
			get { return this.ClientSideCallbackFunctionName; }
			set { this.ClientSideCallbackFunctionName = value; }
		}

		ISelectDirectoryObjectControl ISelectMembershipObjectPage.SelectObjectControl
		{
			get { return this.SelectObjectControl; }
		}

		public IAdmTop TargetObject
		{
			get { return targetObject; }
			set { targetObject = value; }
		}

		protected override IPresenter CreatePresenter()
		{
			// Only the Member value gives the group-member presenter; every other parsed value
			// falls through to the parent-group presenter.
			if (this.MembershipInfoType == MembershipInfoType.Member)
			{
				return new SelectGroupMemberPagePresenter(this);
			}
			else
			{
				return new SelectParentGroupPagePresenter(this);
			}
		}

		protected override SelectDirectoryObjectControl SelectObjectControl
		{
			get { return this.SOControl; }
		}

		private MembershipInfoType MembershipInfoType
		{
			get
			{
				// Read from the current request each time the property is used; the result is not
				// cached.
				String membershipInfo = Context.Request.QueryString["membershipInfo"];
				return (MembershipInfoType)UrlBuilder.ConvertStringToEnum(membershipInfo,
					typeof(MembershipInfoType));
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException if the page is bound to a master other than Dialog.
		/// </summary>
		public new Dialog Master
		{
			get { return (Dialog)base.Master; }
		}
	}
}
