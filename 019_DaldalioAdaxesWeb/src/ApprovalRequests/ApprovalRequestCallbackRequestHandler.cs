using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ApprovalRequests
{
	/// <summary>
	/// Callback operations for the approval request actions of the PropertyList server control.
	/// </summary>
	public class ApprovalRequestCallbackRequestHandler : CallbackRequestHandler
	{
		#region Constants

		/// <summary>
		/// The key which identifies the handler instance.
		/// </summary>
		public const string Key = "ApprovalRequestHandler";

		/// <summary>
		/// The name of the operation which loads the approvers for a request.
		/// </summary>
		public const string LoadRequestApproversOperationName = "LoadRequestApprovers";
		/// <summary>
		/// The name of the operation which notifies the approvers of a request for approval.
		/// </summary>
		public const string NotifyApproversOperationName = "NotifyApprovers";

		/// <summary>
		/// The collection argument's key which holds the object path of the target approval request.
		/// </summary>
		public const string ApprovalRequestIdKey = "ApprovalRequestId";

		#endregion Constants

		#region CallbackRequestHandler Members

		/// <summary>
		/// Creates collection of executors for specific operations.
		/// </summary>
		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			// The two count operations use names private to their executor classes. The approver
			// operations use the public constants of this handler.
			return new CallbackRequestOperationExecutor[] {
				new GetCountPendingApprovalsExecutor(),
				new GetCountPendingRequestsExecutor(),
				new GetRequestApproversExecutor(),
				new NotifyApproversExecutor() };
		}

		#endregion CallbackRequestHandler Members

		#region Executors

		private class GetCountPendingApprovalsExecutor : CallbackRequestOperationExecutor
		{
			private const string operationName = "GetCountPendingApprovals";
			/// <summary>
			/// Gets the name of the operation.
			/// </summary>
			public override string OperationName { get { return operationName; } }

			/// <summary>
			/// Performs the operation.
			/// </summary>
			/// <param name="arguments">The arguments required for the operation.</param>
			/// <param name="context">The context of the request.</param>
			/// <returns>The data returned by the operation.</returns>
			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				ApprovalRequestManager manager = new ApprovalRequestManager(context);
				// The manager is given a limit of one second.
				return manager.GetPendingApprovalsCount(TimeSpan.FromSeconds(1));
			}
		}

		private class GetCountPendingRequestsExecutor : CallbackRequestOperationExecutor
		{
			private const string operationName = "GetCountPendingRequests";
			/// <summary>
			/// Gets the name of the operation.
			/// </summary>
			public override string OperationName { get { return operationName; } }

			/// <summary>
			/// Performs the operation.
			/// </summary>
			/// <param name="arguments">The arguments required for the operation.</param>
			/// <param name="context">The context of the request.</param>
			/// <returns>The data returned by the operation.</returns>
			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				AuthenticatedUserInfo currentUserInfo =
					AuthenticatedUserInfo.GetCurrentUserInfo(context);

				// A user with no bound directory object gets zero pending requests instead of an
				// error.
				if (currentUserInfo.AdmObject == null)
				{
					return 0;
				}

				// The count is the length of the returned array, which is assumed to be object[].
				return ((object[])currentUserInfo.AdmObject.GetRequestsForApproval(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING)).Length;
			}
		}

		private class GetRequestApproversExecutor : CallbackRequestOperationExecutor
		{
			/// <summary>
			/// Gets the name of the operation.
			/// </summary>
			public override string OperationName { get { return LoadRequestApproversOperationName; } }

			/// <summary>
			/// Performs the operation.
			/// </summary>
			/// <param name="arguments">The arguments required for the operation.</param>
			/// <param name="context">The context of the request.</param>
			/// <returns>The data returned by the operation.</returns>
			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string approvalRequestId = GetArgument<string>(arguments, ApprovalRequestIdKey, true);

				IAdmApprovalRequest approvalRequest = GetApprovalRequest(approvalRequestId, context);
				IAdmRequestApproversInfo approversInfo = approvalRequest.GetApproversInfo();

				IAdmRequestApproversInfo2 approversInfo2;
				try
				{
					// A failure of the cast or of the ping call is treated as the interface being
					// unavailable, and ends in FeatureNotSupportedException.
					approversInfo2 = (IAdmRequestApproversInfo2)approversInfo;
					// Just a command to check a cast of the interface
					approversInfo2.PingIAdmRequestApproversInfo2();
				}
				catch (Exception)
				{
					approversInfo2 = null;
				}

				if (approversInfo2 == null)
				{
					throw FeatureNotSupportedException.Create(context);
				}

				// If reading the requestor or the target throws DirectoryComException, null is
				// passed to GetApproversEx in its place.
				IAdmTop requestor = null;
				try
				{
					requestor = approvalRequest.Requestor;
				}
				catch (DirectoryComException) { }

				IAdmTop targetObj = null;
				try
				{
					targetObj = approvalRequest.TargetObject;
				}
				catch (DirectoryComException) { }

				IAdmApprovers approvers = approversInfo2.GetApproversEx(requestor, targetObj);

				return CreateApproversItemsList(approvers);
			}
		}

		private class NotifyApproversExecutor : CallbackRequestOperationExecutor
		{
			/// <summary>
			/// Gets the name of the operation.
			/// </summary>
			public override string OperationName { get { return NotifyApproversOperationName; } }

			/// <summary>
			/// Performs the operation.
			/// </summary>
			/// <param name="arguments">The arguments required for the operation.</param>
			/// <param name="context">The context of the request.</param>
			/// <returns>The data returned by the operation.</returns>
			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string approvalRequestId = GetArgument<string>(arguments, ApprovalRequestIdKey, true);

				IAdmApprovalRequest approvalRequest = GetApprovalRequest(approvalRequestId, context);
				IAdmApprovalRequest2 approvalRequest2;
				try
				{
					// Any failure of the cast or the ping call is reported as an unsupported
					// feature, not as the underlying exception.
					approvalRequest2 = (IAdmApprovalRequest2)approvalRequest;
					// Just a command to check a cast of the interface
					approvalRequest2.PingIAdmApprovalRequest2();
				}
				catch (Exception)
				{
					approvalRequest2 = null;
				}

				if (approvalRequest2 == null)
				{
					throw FeatureNotSupportedException.Create(context);
				}

				// Only a definitely empty mail host blocks the notification. IsSmtpServerSpecified
				// returns true when it cannot read the settings.
				if (IsSmtpServerSpecified(context) == false)
				{
					throw new InvalidMailSettingsException(Strings.MailSettingsNotConfiguredErrorMsg);
				}

				approvalRequest2.NotifyApprovers();

				// The operation returns no data to the caller.
				return null;
			}
		}

		#endregion Executors

		#region Static methods

		/// <summary>
		/// The cast throws InvalidCastException when the path binds to an object that is not an
		/// approval request.
		/// </summary>
		private static IAdmApprovalRequest GetApprovalRequest(string approvalRequestId, IHttpContext context)
		{
			// Get the object path of the request.
			AdsPath requestId = new AdsPath(approvalRequestId);

			// Bind to the approval request object
			IAdmTop approvalRequestObject = AdmObjectFactory.GetObject<IAdmTop>(requestId, context, default(ADS_AUTHENTICATION_ENUM));
			IAdmApprovalRequest approvalRequest = (IAdmApprovalRequest)approvalRequestObject;

			return approvalRequest;
		}

		private static List<DirectoryObjectListBoxItem> CreateApproversItemsList(IAdmApprovers approvers)
		{
			List<DirectoryObjectListBoxItem> items =
				new List<DirectoryObjectListBoxItem>();

			// Approvers that throw COMException are skipped, so the returned list can be shorter
			// than approvers.Count.
			for (int i = 0; i < approvers.Count; i++)
			{
				try
				{
					IAdmTop approverObj = approvers.GetObject(i);
					DirectoryObjectListBoxItem item =
						CreateApproverListBoxItem(approverObj);

					items.Add(item);
				}
				// The object probably doesn't exist.
				catch (COMException) { }
			}

			return items;
		}

		private static DirectoryObjectListBoxItem CreateApproverListBoxItem(IAdmTop approver)
		{
			BoundDirectoryObjectInfo info = new BoundDirectoryObjectInfo(approver);
			// Both extra properties are fetched in one call before they are read below.
			info.FetchProperties(new string[] { "mail", "telephoneNumber" });

			DirectoryObjectListBoxItem item = new DirectoryObjectListBoxItem();
			item.Value = info.Path.ToString();
			item.NavigateUrl = UrlBuilder.BuildUrl(VirtualPathUtility.ToAbsolute("~/ViewObject.aspx"), "path", info.Path.ToString());

			item.Name = info.Name;

			// Parent Name + Canonical Name
			AdsPath parentPath = info.BuildParentAdsPath();
			string parentName = AdsiHelper.ExtractObjectName(parentPath);
			item.NameExtension = "(" + parentName + ")";

			// The canonical-name tooltip is set only for LDAP DN parent paths. For other path
			// types it stays unset.
			if (parentPath.PathType == AdsPathType.DN)
			{
				DN cn = new DN(parentPath.DN);
				item.NameExtensionToolTip = CanonicalNameBuilder.BuildObjectName(cn, false);
			}

			// The object's additional properties
			item.Properties.Add("mail", info.GetPropertyValue<string>("mail"));
			item.Properties.Add("telephoneNumber", info.GetPropertyValue<string>("telephoneNumber"));

			// The object's icon path
			string iconPath = CommonImages.BuildObjectTypeIconUrl(info.Icons.Small);
			item.IconPath = VirtualPathUtility.ToAbsolute(iconPath);

			return item;
		}

		private static bool IsSmtpServerSpecified(IHttpContext context)
		{
			// Any failure while reading the settings counts as "specified", so this check never
			// blocks on an error of its own.
			try
			{
				IAdmService nearestService = AdaxesServiceFactory.Instance.GetNearestService(context);

				string serviceSettingsPath = nearestService.Backend.GetConfigurationContainerPath(
					"ServiceSettings");
				IAdmServiceSettings serviceSettings = AdmObjectFactory.GetObject<IAdmServiceSettings>(
					serviceSettingsPath, context, default(ADS_AUTHENTICATION_ENUM));

				IAdmServiceMailSettings mailSettings =
					serviceSettings.MailSettings;

				// A null or empty host means mail is not configured.
				return !String.IsNullOrEmpty(mailSettings.Host);
			}
			catch (Exception)
			{
				// In case something unexpected occured.
				return true;
			}
		}
		#endregion Static methods
	}
}
