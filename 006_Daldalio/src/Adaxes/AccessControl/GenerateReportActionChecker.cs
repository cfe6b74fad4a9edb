using System;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.AccessControl
{
	#region GenerateReportAction and member types checker

	/// <summary>
	/// Checks 'IAdmGenerateReportAction' action commands implementations and
	/// IADmReportOverview commands with 'build report overview' operation:
	/// generate report and build a report overview.
	/// </summary>
	/// <remarks>
	/// Permissions to generate a certain report depend
	/// on permissions (defined in the corresponding report category) to generate any report.
	/// </remarks>
	public class GenerateReportActionChecker : BaseCommandChecker
	{
		#region IReportOperationChecker Members

		/// <summary>
		/// When overridden by a derived class determines whether the command should be checked in
		/// <see cref="M:BaseCommandChecker.HandleCommand (Daldalio.Adaxes.CommandPipeline.CommandInfo)" />.
		/// </summary>
		/// <value></value>
		protected override bool ShouldCheckCommandFromService
		{
			// Commands issued by the service itself are checked too, not only client commands.
			get { return true; }
		}

		/// <summary>
		/// Determines whether the command handler instance can handle the specified command.
		/// The command should be successfully checked if this method returns <b>false</b>.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <returns>
		/// <b>true</b> if the instance can handle the specified command, <b>false</b> otherwise.
		/// </returns>
		protected override bool CanCheck(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// For anything other than a generate-report action, Action must implement IAdmAction,
			// or the cast throws InvalidCastException.
			return command.Action is IAdmGenerateReportAction  ||
				   ((IAdmAction) command.Action).IsOperationOfType(command.TargetObject,
					   "build report overview");
		}

		/// <summary>
		/// Postprocesses the specified command.
		/// Call this method only if <see cref="M:BaseCommandChecker.PreprocessAndDecideOnPostprocessing (Daldalio.Adaxes.CommandPipeline.CommandInfo,System.Boolean@)" /> returns
		/// <b>true</b> in its decidePostprocessing argument and the command was completed successfully.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Postprocess(ICommand command)
		{
		}

		/// <summary>
		/// Preprocesses the specified command.
		/// Always call this method before command executing.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="command"/> is a null reference.</exception>
		protected override void Preprocess(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			IAdmGenerateReportAction actionInstance = command.Action as IAdmGenerateReportAction;
			if (actionInstance != null)
			{
				//The configuration stage is not checked.
				if (actionInstance.Stage == ADM_GENERATEREPORTACTIONSTAGE_ENUM.ADM_GENERATEREPORTACTIONSTAGE_CONFIGURATION)
				{
					return;
				}

				//Screening: verify whether or not the recipient has right to generate the report
				//  by using a specified report categories.
				IAdmTop recipient;
				// A COM failure while reading the recipient fails the command with that error, not
				// with access denied.
				try
				{
					recipient = actionInstance.Arguments.Recipient;
				}
				catch (COMException e)
				{
					FailCommand(command, e);
					return;
				}
				if (recipient == null)
				{
					FailCommandWithAccessDenied(command);
					return;
				}

				// For report actions, the recipient's permissions are checked, not the permissions
				// of the client issuing the command. A recipient without an objectSid or without
				// an access token is denied.
				AccessToken recipientAccessToken = GetAccessTokenForRecipient(recipient);
				if (recipientAccessToken == null)
				{
					FailCommandWithAccessDenied(command);
					return;
				}

				//Inquire categories from the report category queries instance:
				//  it is expected that the action target is of IAdmReportCategoryQueries
				IAdmReportCategoryQueries queriesInstance =
					command.TargetObject as IAdmReportCategoryQueries;
				if (queriesInstance == null)
				{
					FailCommandWithAccessDenied(command); //not expected to be such!
					return;
				}

				IAdmReportCategory[] categories = queriesInstance.Categories;
				if (!IsGenerationAllowed(categories, recipientAccessToken))
				{
					FailCommandWithAccessDenied(command);
					return;
				}
			}
			else
			{
				//Make use of 'build report overview' operation:
				//screening: verify whether or not we have right to generate the report
				//  by using a specified report categories.
				AccessToken accessToken = command.ClientContext.AccessToken;

				// Unlike the action branch, this branch checks the client's own token.
				IAdmReportOverview overview = command.TargetObject as IAdmReportOverview;
				if (overview == null)
				{
					FailCommandWithAccessDenied(command); //target is expected to be of IAdmReportOverview
					return;
				}

				IAdmReportCategory[] categories = overview.Categories;
				if (!IsGenerationAllowed(categories, accessToken))
				{
					FailCommandWithAccessDenied(command);
					return;
				}
			}
		}
		#endregion

		#region Internal routines

		/// <summary>
		/// Determines whether the access token represents a user that is allowed
		/// to generate a report defined by the report categories. A user should be granted
		/// the <see cref="Daldalio.Adaxes.Ldap.ExtendedRights.GenerateReport"/> permission
		/// in the report categories. If there are several categories, all of them are verified.
		/// </summary>
		/// <param name="categories">The categories that define a report.</param>
		/// <param name="accessToken">The access token of a user who wishes to generate a report.</param>
		/// <returns>
		/// <b>true</b> if the user is allowed to generate a report defined by the report categories,
		/// otherwise <b>false</b>.</returns>
		/// <remarks>If there are several categories, it does not matter that access is granted
		/// for some of them and denied for others
		/// (for simplicity of implementation, it is just verified that the
		/// <see cref="Daldalio.Adaxes.Ldap.ExtendedRights.GenerateReport"/> right is denied).</remarks>
		internal static bool IsGenerationAllowed(IAdmReportCategory[] categories,
			AccessToken accessToken)
		{
			//A user should have permission to generate all reports,
			//that is, the generate any report extended right in the Report Categories container.
			if (categories == null || categories.Length == 0)
			{
				return IsAllReportGenerationAllowed(accessToken);
			}

			//First purpose: retrieve access information for the report categories.
			IDictionary<DN, ObjectAccessInfo> accessInfoEntries =
				GetAccessInfoForReportCategories(categories, accessToken);

			//Second purpose: verification of restrictions based on categories.
			//  It does not matter that access is granted for some particular category
			//  and denied for some other or unspecified for any other.
			bool? hasRights = null;
			// A deny on any category wins at once. Otherwise, a grant on any category allows.
			// Example: granted, unspecified, granted gives true; granted then denied gives false;
			// all unspecified leaves null and falls back to the container. Categories without a
			// CategoryId never appear in the map.
			foreach (KeyValuePair<DN, ObjectAccessInfo> accessInfoEntry in accessInfoEntries)
			{
				if (accessInfoEntry.Value.ExtendedRightsInfo.IsObjectRightDenied(ExtendedRights.GenerateReport))
				{
					hasRights = false;
					break;
				}

				if (accessInfoEntry.Value.ExtendedRightsInfo.IsObjectRightGranted(ExtendedRights.GenerateReport))
				{
					hasRights = true;
				}
			}

			if (hasRights != null)
			{
				return (bool) hasRights;
			}

			//Third purpose: use just extended right in the Report Categories
			return IsAllReportGenerationAllowed(accessToken);
		}

		/// <summary>
		/// Builds one SecurableObject per category from the category DN and its CategoryId as the
		/// extended right GUID, and asks for control access only. A missing CategoryId skips the
		/// category. Other COM errors propagate, and a CategoryId that is not a GUID throws from
		/// the Guid constructor.
		/// </summary>
		internal static IDictionary<DN, ObjectAccessInfo> GetAccessInfoForReportCategories(
			IAdmReportCategory[] reportCategories, AccessToken accessToken)
		{
			//Compose a bunch of extended rights objects and retrieve all ACEs
			List<SecurableObject> extendedRightsObjects =
				new List<SecurableObject>(reportCategories.Length);
			for (int i = 0; i < reportCategories.Length; i++)
			{
				IAdmReportCategory reportCategory =
					AdsiHelper.GetPipelined(reportCategories[i], false);
				IAdmObject reportCategoryObject = (IAdmObject) reportCategory;

				Guid extendedRightGuid;
				try
				{
					extendedRightGuid = new Guid(reportCategory.CategoryId);
				}
				catch (COMException comExc)
				{
					if (comExc.HResult == E_ADS_PROPERTY_NOT_FOUND)
					{
						continue;
					}

					throw;
				}

				SecurableObject extendedRightsObject = new SecurableObject(reportCategoryObject.ObjectInfo.Path.DN,
					extendedRightGuid, null, null, null, null, null, null, null);

				extendedRightsObjects.Add(extendedRightsObject);
			}

			ObjectAccessInfoFetcher accessInfoFetcher = new ObjectAccessInfoFetcher(
				extendedRightsObjects, accessToken, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS);

			return accessInfoFetcher.FetchAccessInfo();
		}

		/// <summary>
		/// Decides on the Report Categories container alone. A missing entry or a deny gives false;
		/// otherwise the explicit grant check decides.
		/// </summary>
		internal static bool IsAllReportGenerationAllowed(AccessToken accessToken)
		{
			AdsPath containerPath = BackendInfo.GetContainerPath("ReportCategories");
			string reportCategoriesContainerDN = containerPath.DN;
			DN containerDN = new DN(reportCategoriesContainerDN);
			DN[] containerDNs = new DN[] { containerDN };

			IDictionary<DN, ObjectAccessInfo> accessInfo;
			accessInfo = ObjectAccessInfoFetcher.GetAccessInfo(
				ServerInfoFactory.GetServerInfo(containerPath.Server), containerDNs, accessToken,
				ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS);

			ObjectAccessInfo containerAccess;
			if (!accessInfo.TryGetValue(containerDN, out containerAccess))
			{
				return false;
			}

			if (containerAccess.ExtendedRightsInfo.IsObjectRightDenied(
				ExtendedRights.GenerateReport))
			{
				return false;
			}

			return containerAccess.ExtendedRightsInfo.IsObjectRightGranted(
				ExtendedRights.GenerateReport);
		}

		#region Helper routines

		private static AccessToken GetAccessTokenForRecipient(IAdmTop recipient)
		{
			// GetInfoEx loads objectSid into the property cache so the read below finds it.
			recipient = AdsiHelper.GetPipelined(recipient, false);
			((IADs) recipient).GetInfoEx(new string[] { "objectSid" }, 0);
			byte[] objectSidBinary = AdsiHelper.GetAttributeValue<byte[]>(
				(IADsPropertyList) recipient, "objectSid", null);
			if (objectSidBinary == null)
			{
				return null; //container with objectSid is expected
			}

			Sid recipientSid = new Sid(objectSidBinary, 0);

			return AccessTokenFactory.Instance.GetAccessToken(recipientSid);
		}
		#endregion
		#endregion

		/// <summary>
		/// unchecked is required because the HRESULT literal is above int.MaxValue. It is compared
		/// with COMException.HResult when a category has no CategoryId.
		/// </summary>
		private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int) 0x8000500D);
	}
	#endregion
}
