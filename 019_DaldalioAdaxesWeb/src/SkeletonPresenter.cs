using System.Runtime.InteropServices;
using System.Web;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web
{
	/// <summary>
	/// A presenter of functionality that is available on skeleton (master) page.
	/// </summary>
	/// <typeparam name="T">A type of a view which this presenter works with.</typeparam>
    public class SkeletonPresenter<T> : PresenterBase<T> where T : ISkeletonView
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonPresenter&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="view"></param>
		public SkeletonPresenter(T view)
            : base(view)
		{
		}

        /// <summary>
        /// Initializes a view on which a presenter is working.
        /// </summary>
        public override void Load()
        {
            base.Load();

            SetCurrentUserInfo();

		    // The count is 0 when there is no current user object.
		    View.DisplayMyPendingRequestCount(GetCountCurrentUserPendingRequests());
        }

	    private void SetCurrentUserInfo()
	    {
	        // Unauthenticated users and users from unmanaged domains are shown as guests, with no
	        // link to a directory object.
	        if (View.ExecutionContext.CurrentUser.BindUserObjectFailureReason == BindCurrentUserFailureReason.UserIsNotAuthenticated
	            || View.ExecutionContext.CurrentUser.BindUserObjectFailureReason == BindCurrentUserFailureReason.UserFromUnmanagedDomain)
	        {
	            View.SetCurrentUserInfo(Strings.Guest, null);
	            return;
	        }

	        IAdmTop currentUser = View.ExecutionContext.CurrentUser.AdmObject;
	        if (currentUser != null)
	        {
	            // One snapshot reads all three name properties at once.
	            IAdmObjectSnapshot userProperties = currentUser.GetSnapshot(new object[] {
	                "displayName",
	                "givenName",
	                "sn"
	            });

	            try
	            {
	                // The name falls back from displayName, to givenName + " " + sn, to the name
	                // taken from the object path. If either givenName or sn is missing, the path
	                // name is used.
	                View.SetCurrentUserInfo((string) userProperties.Get("displayName"), userProperties.AdsPath);
	            }
	            catch (COMException ex)
	            {
	                if (ex.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_SET)
	                {
	                    throw;
	                }

	                try
	                {
	                    View.SetCurrentUserInfo(userProperties.Get("givenName") + " " + userProperties.Get("sn"), userProperties.AdsPath);
	                }
	                catch (COMException ex2)
	                {
	                    if (ex2.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_SET)
	                    {
	                        throw;
	                    }

	                    // Both primary and secondary properties of user name are missed
	                    // Use the name extracted from the object path instead
	                    View.SetCurrentUserInfo(AdsiHelper.ExtractObjectName(userProperties.AdsPath), userProperties.AdsPath);
	                }
	            }
	        }
	        else
	        {
	            // When the user object could not be bound for other reasons, the identity name is
	            // shown without a link.
	            View.SetCurrentUserInfo(View.ExecutionContext.CurrentUser.Identity.Name, null);
	        }
	    }

	    private int GetCountCurrentUserPendingRequests()
	    {
	        IAdmUser user = (IAdmUser)this.View.ExecutionContext.CurrentUser.AdmObject;
	        if (user == null)
	            return 0;

	        // Uses the same call as the grid's requestor view, so this counts the user's own
	        // requests that are still pending.
	        return ((object[])user.GetRequestsForApproval(
	            Interop.Adsi.ApprovalRequests.ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)).Length;
	    }
	}
}
