/*
 * Checks whether an Entra ID application, found by its app ID, holds the Graph API permissions and
 * Exchange Online admin roles it requires. Granted permissions come from the service principal's
 * app role assignments, mapped from role GUIDs to names, plus permissions implied by its directory
 * role memberships. Subclasses decide which permissions are missing and build the result. Exchange
 * Online is checked by probing whether each cmdlet in use is available and, if any is not, by
 * listing the app's management role assignments. Validate drives the flow and treats failures of
 * either permission lookup as finding nothing missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using Microsoft.Graph;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.ServicePrincipals;
using Microsoft.Graph.Beta.ServicePrincipals.Item.AppRoleAssignments;
using Microsoft.Graph.Beta.ServicePrincipals.Item.MemberOf;
using Microsoft.Kiota.Abstractions;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal abstract class EntraIdAppRightsValidator
	{
		public const string AuditLogReadAllName = "AuditLog.Read.All";
		public const string SitesReadWriteAllName = "Sites.ReadWrite.All";
		public const string UserPasswordProfileReadWriteAllName = "User-PasswordProfile.ReadWrite.All";
		public const string ExchangeManageAsAppName = "Exchange.ManageAsApp";
		public const string UserReadWriteAllName = "User.ReadWrite.All";
		public const string GroupReadWriteAllName = "Group.ReadWrite.All";
		public const string LicenseAssignmentReadWriteAll = "LicenseAssignment.ReadWrite.All";
		public const string RoleManagementReadWriteDirectory = "RoleManagement.ReadWrite.Directory";
		public const string UserAuthenticationMethodReadWriteAll = "UserAuthenticationMethod.ReadWrite.All";
		public const string UserEnableDisableAccountAll = "User.EnableDisableAccount.All";
		/// <summary>
		/// Exchange management roles the app must hold; any role not returned by the role
		/// assignment lookup is reported by name, compared case-sensitively.
		/// </summary>
		private static readonly string[] exchangeRoles =
		{
			"Distribution Groups",
			"Security Group Creation and Membership",
			"Mail Recipient Creation",
			"Mail Recipients",
			"Move Mailboxes",
			"Retention Management",
            "Organization Client Access",
		};

		private readonly string appId;
		private readonly GraphServiceClient graphServiceClient;
		private readonly ExchangeOnlinePSCommandExecutorParams executorParams;

		/// <summary>
		/// Name of the static field that each Exchange Online command class exposes; reflection
		/// reads it to learn the cmdlet name.
		/// </summary>
		protected const string CmdletNameConst = "CmdletName";

		protected EntraIdAppRightsValidator(
			string appId,
			GraphServiceClient graphServiceClient)
		{
			this.appId = appId;
			this.graphServiceClient = graphServiceClient;
		}

		protected EntraIdAppRightsValidator(
			string appId,
			GraphServiceClient graphServiceClient,
			ExchangeOnlinePSCommandExecutorParams executorParams)
		{
			this.appId = appId;
			this.graphServiceClient = graphServiceClient;
			this.executorParams = executorParams;
		}

		private class Cmdlet
		{
			public string Name { get; set; }
			public string[] CmdletParams { get; set; }
		}

		private class ExchangeOnlineMissingPermissionsResult
		{
			public IList<string> MissingPermissions { get; set; } = new List<string>();
			public bool MissingMailRecipientRole { get; set; }

			public bool HasAnyMissingPermissions()
			{
				if (MissingMailRecipientRole)
					return true;
				if (MissingPermissions != null && MissingPermissions.Count > 0)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Raised only by GetGrantedRoles when the role assignment cmdlet does not exist, and
		/// caught in GetMissingExchangeOnlinePermissions to set the mail recipient flag.
		/// </summary>
		private class MissingMailRecipientRoleException : Exception
		{
			public MissingMailRecipientRoleException()
			{
			}
		}

		protected class ValidateResultData
		{
			public string AppName { get; set; }
			public bool MissingMailRecipientRole { get; set; }
			public IList<string> MissingEntraIdPermissions { get; set; }
			public IList<string> MissingExchangeOnlinePermissions { get; set; }
		}

		/// <summary>
		/// Maps app role GUIDs to permission names. Each access builds a new dictionary, and
		/// GetApiGrantedPermissions ignores role IDs absent from it.
		/// </summary>
		protected static Dictionary<Guid, string> EntraIdPermissionPairs
		{
			get
			{
				return new()
				{
					{ Guid.Parse("b0afded3-3588-46d8-8b3d-9842eff778da"), AuditLogReadAllName },
					{ Guid.Parse("9492366f-7969-46a4-8d15-ed1a20078fff"), SitesReadWriteAllName },
					{ Guid.Parse("cc117bb9-00cf-4eb8-b580-ea2a878fe8f7"), UserPasswordProfileReadWriteAllName },
					{ Guid.Parse("dc50a0fb-09a3-484d-be87-e023b12c6440"), ExchangeManageAsAppName },
					{ Guid.Parse("741f803b-c850-494e-b5df-cde7c675a1ca"), UserReadWriteAllName },
					{ Guid.Parse("62a82d76-70ea-41e2-9197-370581804d09"), GroupReadWriteAllName },
					{ Guid.Parse("5facf0c1-8979-4e95-abcf-ff3d079771c0"), LicenseAssignmentReadWriteAll },
					{ Guid.Parse("9e3f62cf-ca93-4989-b6ce-bf83c28f9fe8"), RoleManagementReadWriteDirectory },
					{ Guid.Parse("50483e42-d915-4231-9639-7fdb7fd190e5"), UserAuthenticationMethodReadWriteAll },
					{ Guid.Parse("3011c876-62b7-4ada-afa2-506cbbecc68c"), UserEnableDisableAccountAll }
				};
			}
		}

		/// <summary>
		/// Returns null rather than throwing when the permission lookup fails, so callers get true,
		/// false or unknown.
		/// </summary>
		public bool? HasUserReadWritePermission()
		{
			try
			{
				var grantedPermissions = this.GetApiGrantedPermissions();
				if (grantedPermissions.Contains(UserReadWriteAllName))
					return true;
				return false;
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Unlike HasUserReadWritePermission, this lets lookup failures propagate to the caller.
		/// </summary>
		public bool CanReadSku()
		{
			var grantedPermissions = this.GetApiGrantedPermissions();
			if (grantedPermissions.Contains(LicenseAssignmentReadWriteAll))
				return true;
			return false;
		}

		public EntraIdAppRightsValidateResult Validate(bool checkExchange)
		{
			var missingEntraIdPermissions = new List<string>();
			// A failed Entra ID lookup leaves the list empty, so the Exchange check still runs and
			// the Graph side counts as nothing missing.
			try
			{
				missingEntraIdPermissions = GetMissingPermissions();
			}
			catch (Exception)
			{
				// if we can't get permissions, try validate exchange permissions
			}

			var missingExchangeOnlinePermissions = new ExchangeOnlineMissingPermissionsResult();
			if (checkExchange)
			{
				using (var psExecutor = (IExchangeOnlinePowerShellCommandExecutor)ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateNewExecutor(executorParams))
				{
					try
					{
						// A connection test runs before the role checks. A timeout is ignored and
						// checking goes on, an access failure is rethrown, and an Exchange
						// PowerShell error becomes a DirectoryComException with the same message.
						psExecutor.Test();
					}
					catch (M365Exception e) when (e.Code == M365ErrorCode.ConnectionTimeout)
					{
					}
					catch (UnauthorizedAccessException)
					{
						// If the Exchange.ManageAsApp permission is already known to be missing,
						// the access failure is rethrown with a message naming the app instead of
						// the raw one.
						if (missingEntraIdPermissions.Contains(ExchangeManageAsAppName))
						{
							var principal = GetServicePrincipal();
							throw new UnauthorizedAccessException(
								String.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorUnableConnectToExchangeOnline, principal.AppDisplayName));
						}
						throw;
					}
					catch (ExchangeOnlinePSException ex)
					{
						throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(ex.Message);
					}

					try
					{
						// Any failure here leaves the empty default result, so Exchange counts as
						// nothing missing.
						missingExchangeOnlinePermissions = GetMissingExchangeOnlinePermissions(psExecutor);
					}
					catch (Exception)
					{
					}
				}
			}

			// The service principal is fetched again only when something is missing, to put its
			// display name in the message; otherwise the parameterless result reports success.
			if (missingEntraIdPermissions.Count > 0 || missingExchangeOnlinePermissions.HasAnyMissingPermissions())
			{
				var servicePrincipal = GetServicePrincipal();
				return GetValidateResult(
					new ValidateResultData
					{
						AppName = servicePrincipal.AppDisplayName,
						MissingEntraIdPermissions = missingEntraIdPermissions,
						MissingExchangeOnlinePermissions = missingExchangeOnlinePermissions.MissingPermissions,
						MissingMailRecipientRole = missingExchangeOnlinePermissions.MissingMailRecipientRole
					});
			}

			return new EntraIdAppRightsValidateResult();
		}

		/// <summary>
		/// Subclass hook that compares the granted permission names against the ones it requires
		/// and returns those not granted.
		/// </summary>
		protected abstract List<string> GetMissingPermissions(HashSet<string> grantedPermissions);

		protected abstract EntraIdAppRightsValidateResult GetValidateResult(ValidateResultData data);

		private List<string> GetMissingPermissions()
		{
			var grantedPermissions = GetApiGrantedPermissions();
			return GetMissingPermissions(grantedPermissions);
		}

		private void AddGroupBasePermissions(string servicePrincipalId, HashSet<string> grantedPermissions)
		{
			// Pages through the objects the service principal is a member of; a matching directory
			// role adds the permissions it implies to the same set.
			var ownersResult = graphServiceClient.ServicePrincipals[servicePrincipalId].MemberOf.GetAsync().ToComException().ExecuteSync();

			PageIterator<DirectoryObject, DirectoryObjectCollectionResponse> iterator = PageIterator<DirectoryObject, DirectoryObjectCollectionResponse>
				.CreatePageIterator(graphServiceClient, ownersResult, (obj) =>
				{
					if (obj is not DirectoryRole role)
						return true;
					if (!Guid.TryParse(role.RoleTemplateId, out Guid roleId))
						return true;

					// Either administrator role implies password profile and license assignment
					// rights. The company administrator role also implies role management,
					// authentication method and account enable/disable rights. Returning false
					// stops iterating, so only the first matching role is applied.
					if (roleId.Equals(M365RoleIds.CompanyAdministrator)
						|| roleId.Equals(M365RoleIds.UserAccountAdministrator))
					{
						grantedPermissions.Add(UserPasswordProfileReadWriteAllName);
						grantedPermissions.Add(LicenseAssignmentReadWriteAll);

						if (roleId.Equals(M365RoleIds.CompanyAdministrator))
						{
							grantedPermissions.Add(RoleManagementReadWriteDirectory);
							grantedPermissions.Add(UserAuthenticationMethodReadWriteAll);
							grantedPermissions.Add(UserEnableDisableAccountAll);
						}

						return false;
					}

					return true;
				});

			iterator.IterateAsync().ToComException().ExecuteSync();
		}

		private static IList<Cmdlet> GetUsedExchangeOnlineCmdlets()
		{
			IList<Cmdlet> cmdlets = new List<Cmdlet>();
			// Scans the assembly that defines PowerShellCommand for concrete subclasses carrying
			// ExchangeOnlineCmdletAttribute on the type itself, and reads each one's static
			// CmdletName field. Types whose field is null are skipped.
			var types = typeof(PowerShellCommand).Assembly.GetTypes();
			foreach (var type in types)
			{
				if (type.IsSubclassOf(typeof(PowerShellCommand)) && !type.IsAbstract)
				{
					var customAttr = type.GetCustomAttribute<ExchangeOnlineCmdletAttribute>(false);
					if (customAttr is not null)
					{
						string cmdletName = (string)type.GetField(CmdletNameConst).GetValue(null);
						if (cmdletName is not null)
							cmdlets.Add(new Cmdlet
							{
								Name = cmdletName,
								CmdletParams = customAttr.CheckRoleWithParameters
							});
					}
				}
			}
			return cmdlets;
		}

		private ExchangeOnlineMissingPermissionsResult GetMissingExchangeOnlinePermissions(IExchangeOnlinePowerShellCommandExecutor psExecutor)
		{
			var cmdlets = GetUsedExchangeOnlineCmdlets();
			bool missingCmdlets = false;
			foreach (var cmdlet in cmdlets)
			{
				// Stops at the first cmdlet not available with its role-check parameters; if every
				// cmdlet is available, no roles are looked up and nothing is missing.
				if (!psExecutor.IsCommandAvailable(cmdlet.Name, cmdlet.CmdletParams))
				{
					missingCmdlets = true;
					break;
				}
			}

			if (!missingCmdlets)
			{
				return new ExchangeOnlineMissingPermissionsResult();
			}

			HashSet<string> grantedRoles;

			try
			{
				grantedRoles = GetGrantedRoles(psExecutor);
			}
			catch(MissingMailRecipientRoleException)
			{
				return new ExchangeOnlineMissingPermissionsResult { MissingMailRecipientRole = true };
			}

			var missingRoles = new List<string>();
			// Set difference against the fixed role list: if the assignments return only Mail
			// Recipients and Distribution Groups, the other five of the seven roles are reported.
			foreach (var role in exchangeRoles)
			{
				if (!grantedRoles.Contains(role))
					missingRoles.Add(role);
			}

			return new ExchangeOnlineMissingPermissionsResult { MissingPermissions = missingRoles };
		}

		private HashSet<string> GetGrantedRoles(IPowerShellCommandExecutor psExecutor)
		{
			var command = new GetManagementRoleAssignmentCommand(appId);
			var roles = new HashSet<string>();
			try
			{
				// If the session lacks the role assignment cmdlet, the roles cannot be read at
				// all, and the caller records this as the missing mail recipient role.
				psExecutor.Execute(command);
			}
			catch (CommandNotFoundException)
			{
				throw new MissingMailRecipientRoleException();
			}

			var result = command.GetResultObjects();
			if (result is not null)
			{
				foreach (var item in result)
				{
					roles.Add(item.Role);
				}
			}

			return roles;
		}

		private ServicePrincipal GetServicePrincipal()
		{
			// Doubles single quotes in the app ID so it stays one OData string literal in the
			// filter.
			var filter = $"appId eq '{appId?.Replace("'", "''")}'";
			ServicePrincipalCollectionResponse result = graphServiceClient.ServicePrincipals
				.GetAsync((config) =>
				{
					config.QueryParameters.Filter = filter;
				})
				.ToComException()
				.ExecuteSync();

			// Null when no principal, or more than one, matches the app ID.
			if (result?.Value == null || result.Value.Count != 1)
				return null;

			return result.Value[0];
		}

		private HashSet<string> GetApiGrantedPermissions()
		{
			var principal = GetServicePrincipal();
			var id = principal.Id;

			// Pages through all app role assignments of the principal; assignments with no role ID
			// or an unmapped one add nothing.
			var result = graphServiceClient.ServicePrincipals[id].AppRoleAssignments.GetAsync().ExecuteSync();

			var grantedPermissions = new HashSet<string>();
			PageIterator<AppRoleAssignment, AppRoleAssignmentCollectionResponse> assignaments = PageIterator<AppRoleAssignment, AppRoleAssignmentCollectionResponse>
				.CreatePageIterator(graphServiceClient, result, (assignment) =>
				{
					if (!assignment.AppRoleId.HasValue)
						return true;
					if (EntraIdPermissionPairs.TryGetValue(assignment.AppRoleId.Value, out string name))
						grantedPermissions.Add(name);
					return true;
				});


			assignaments.IterateAsync().ExecuteSync();

			// Directory role memberships are added last, so permissions implied by a role count as
			// granted even without a matching app role assignment.
			AddGroupBasePermissions(id, grantedPermissions);
			return grantedPermissions;
		}
	}
}
