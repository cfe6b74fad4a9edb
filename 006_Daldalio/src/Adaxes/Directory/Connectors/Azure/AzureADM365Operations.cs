/*
 * Runs Microsoft 365 account operations for objects in an Azure AD managed domain. Object ids come
 * from AzureADOperationData built from the object path, and account reads and changes go through
 * an IM365Api that CreateM365Api builds per tenant. It prefers the app-secret credential of the
 * matching Azure AD managed domain and otherwise falls back to the base factory. Session
 * revocation and MFA reset are handed to executors and ignore the tenant provider.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Executors;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal class AzureADM365Operations : DirectoryConnectorM365Operations<AzureADDirectoryConnector>
	{
		public AzureADM365Operations(AzureADDirectoryConnector connector, IM365ApiFactory apiFactory, Utils.IMailerFactory mailerFactory) : base(connector, apiFactory, mailerFactory)
		{
		}

		/// <summary>
		/// The tenant provider is not used; the id comes from the object's own data and is
		/// converted by AzureADUtils.ToObjectGuid, so the result may be null.
		/// </summary>
		public override Guid? GetM365ObjectId(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context)
		{
			AzureADOperationData data = new AzureADOperationData(objectPath, this.Connector, context);
			return AzureADUtils.ToObjectGuid(data.ObjectId);
		}

		/// <summary>
		/// Falls back to the base API in four cases: no managed domain has the tenant's id, the
		/// domain is not operating, it is not an Azure AD domain, or it has no credential.
		/// </summary>
		protected override IM365Api CreateM365Api(M365Tenant tenant)
		{
			ManagedDomain managedDomain;
			if (!ManagedDomainServices.TryGetManagedDomain(tenant.Id, out managedDomain))
			{
				return base.CreateM365Api(tenant);
			}

			if (!managedDomain.Status.IsOperating)
			{
				return base.CreateM365Api(tenant);
			}

			AzureADManagedDomain azureADManagedDomain = managedDomain as AzureADManagedDomain;
			if (azureADManagedDomain == null)
			{
				return base.CreateM365Api(tenant);
			}

			// A credential of another type makes this cast throw rather than fall back.
			AzureAppDomainCredential credential = (AzureAppDomainCredential)azureADManagedDomain.GetCredential(false);
			if (credential == null)
			{
				return base.CreateM365Api(tenant);
			}

			// The credential joins the domain's application id, its secret turned into a
			// SecureString, and its tenant id, and the national cloud comes from the domain
			// settings.
			M365ApiParameters parameters = new M365ApiParameters(
				new M365AppSecretTenantCredential(credential.ApplicationId, Adsi.Utils.AdsiConvert.ConvertToSecureString(credential.Secret), credential.TenantId, null),
				M365NationalCloudInfo.ToM365Enum(azureADManagedDomain.Settings.NationalCloud),
				CreateM365ApiOptions.None
			);

			return this.ApiFactory.CreateApi(parameters);
		}

		public override void RevokeM365SignInSessions(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context)
		{
			RevokeM365SignInSessionsAzureADExecutor.Execute(objectPath, this.Connector, context);
		}

		public override void ResetM365Mfa(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider, DirectoryConnectorOperationContext context)
		{
			ResetM365MfaAzureADExecutor.Execute(objectPath, this.Connector, context);
		}

		protected override M365AccountInfo GetAccountInfoCore(AdsPath objectPath, M365Tenant tenant, DirectoryConnectorOperationContext context)
		{
			AzureADOperationData data = new AzureADOperationData(objectPath, this.Connector, context);

			// Runs before any API is created, so an object whose domain Guid differs from the
			// tenant id fails with UnwillingToPerformException.
			EnsureTenantCanBeUsedWithObjectDomain(data, tenant);

			// The API is disposed after this single lookup.
			using (IM365Api m365Api = this.CreateM365Api(tenant))
			{
				M365AccountInfo accountInfo = m365Api.GetUserAccountByObjectId(data.ObjectId, GetUserAccountOptions.None);
				return accountInfo;
			}
		}

		protected override SetM365AccountPropertiesResult SetPropertiesCore(AdsPath objectPath, Adsi.CloudServices.AdmM365AccountProperties properties, M365Tenant tenant, DirectoryConnectorOperationContext context)
		{
			AzureADOperationData data = new AzureADOperationData(objectPath, this.Connector, context);

			// The current account is read first and passed to ModifyM365User with the requested
			// properties.
			M365AccountInfo account = this.GetAccountInfo(data.ObjectPath, tenant, context);

			bool changed;
			this.ModifyM365User(data.ObjectPath, account, properties, tenant, context, out changed);

			// The changed flag reported by ModifyM365User is passed through with the object id.
			return new SetM365AccountPropertiesResult(false, data.ObjectId, changed);
		}

		private static void EnsureTenantCanBeUsedWithObjectDomain(AzureADOperationData data, M365Tenant tenant)
		{
			if (data.Domain.Guid != tenant.Id)
			{
				throw new UnwillingToPerformException(string.Format(CultureInfo.CurrentCulture, Microsoft365Strings.ErrorDomainUsersCannotAssosiateTemplate, tenant.Name));
			}
		}
	}
}
