using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Pipelined, COM-visible wrapper around AdmO365Tenant. It calls the same helpers with itself
	/// as the target, so reads and writes go through the pipeline.
	/// </summary>
	[ComVisible(true)]
	public class AdmO365TenantPipelined : AdmContainerPipelined, IAdmO365Tenant3
	{
		private AdmCollectionBase associatedScopeItems;

		public AdmO365TenantPipelined(AdmO365Tenant nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#region Explicit properties

		#region Implementation of IAdmO365Tenant

		#region Unsupported
		/// <summary>Unsupported.</summary>
		public IAdmCollection AssociatedScopeItems
		{
			get
			{
				// Built lazily and kept on this wrapper, separate from the non-pipelined object's
				// collection.
				if (associatedScopeItems == null)
				{
					this.associatedScopeItems = AdmO365TenantHelper.CreateAssociatedScopeItems(this);
				}
				return associatedScopeItems;
			}
		}
		#endregion // Implementation of IAdmO365Tenant
		#endregion // Explicit properties
		#endregion

		#region Implementation of IAdmO365Sync
		/// <summary>
		/// Single value of information about the company.
		/// </summary>
		public IAdmO365TenantCompanyInfo CompanyInfo
		{
			get { return AdmO365TenantHelper.GetCompanyInfo(this); }
		}

		/// <summary>
		/// Friendly tenant name.
		/// </summary>
		public string TenantName
		{
			get { return AdmO365TenantHelper.GetTenantName(this); }
			set { AdmO365TenantHelper.SetTenantName(this, value); }
		}

		/// <summary>
		/// Priority of synchronization. Higher number indicates higher precedence.
		/// </summary>
		public int Priority
		{
			get { return AdmO365TenantHelper.GetPriority(this); }
			set { AdmO365TenantHelper.SetPriority(this, value); }
		}

		/// <summary>
		/// Synchronize passwords of the users.
		/// </summary>
		public bool SynchronizePasswords
		{
			get { return AdmO365TenantHelper.GetSynchronizePasswords(this); }
			set { AdmO365TenantHelper.SetSynchronizePasswords(this, value); }
		}

		/// <summary>
		/// Displays the users temporary passwords in the Adaxes Service log.
		/// </summary>
		public bool DisplayTemporaryPasswords
		{
			get { return AdmO365TenantHelper.GetDisplayTemporaryPasswords(this); }
			set { AdmO365TenantHelper.SetDisplayTemporaryPasswords(this, value); }
		}

		/// <summary>
		/// Send an email to the notification list with the users temporary passwords.
		/// </summary>
		public bool EmailTemporaryPasswords
		{
			get { return AdmO365TenantHelper.GetEmailTemporaryPasswords(this); }
			set { AdmO365TenantHelper.SetEmailTemporaryPasswords(this, value); }
		}

		/// <summary>
		/// All recipients for a mail with users temporary passwords, separated by semi-colons.
		/// </summary>
		public string TemporaryPasswordsRecipients
		{
			get { return AdmO365TenantHelper.GetTemporaryPasswordsRecipients(this); }
			set { AdmO365TenantHelper.SetTemporaryPasswordsRecipients(this, value); }
		}

		/// <summary>
		/// User subscribed service plans for the tenant.
		/// </summary>
		public IAdmO365Sku[] Skus
		{
			get { return AdmO365TenantHelper.GetSkus(this); }
		}

		/// <summary>
		/// The username of the global administrator's account that established a connection with this Active Directory user account.
		/// </summary>
		public string UserName
		{
			get { return AdmO365TenantHelper.GetUserName(this); }
		}
		#endregion

		#region Implementation of IAdmTenant

		/// <summary>
		/// Finds all GL1 objects that are associated with this activity scope object. Returns an AdmCollection containing all GL1 objects within the scope.
		/// </summary>
		/// <returns>Returns an AdmCollection containing all GL1 objects within the scope.</returns>
		public object FindAssociatedObjects()
		{
			SearchParameters searchParams = AdmO365TenantHelper.GetFindAssociatedObjectsSearchParams(this);
			// Returns a pipelined search, unlike the plain DirectorySearcher in the non-pipelined
			// class.
			return new AdmDirectorySearchPipelined(searchParams, this.ObjectInfo.ClientContext);
		}
		#endregion // Implementation of IAdmTenant

		#region Implementation of IAdmO365Tenant

		/// <summary>
		/// Reload cached Office 365 tenant information from Microsoft Azure.
		/// </summary>
		public void ReloadData()
		{
			AdmO365TenantHelper.ReloadData(this);
		}

		/// <summary>
		/// Update Office 365 tenant credentials.
		/// </summary>
		/// <param name="usernameArg">
		/// Global admin account user name. Its password won't be changed.
		/// </param>
		/// <param name="passwordArg">
		/// Global admin account new password.
		/// </param>
		/// <param name="checkOnlyArg">
		/// true to check credentials without saving them, false to check and save.
		/// </param>
		public void SetCredentials(string usernameArg, string passwordArg, bool checkOnlyArg)
		{
			AdmO365TenantHelper.SetCredentials(this, usernameArg, passwordArg, checkOnlyArg);
		}
		#endregion // Implementation of IAdmO365Tenant

		#region Implementation of IAdmO365Tenant2

		/// <summary>
		/// Configures the tenant to support remote mailboxes of on-premises users.
		/// </summary>
		public object EnableRemoteMailboxes
		{
			get
			{
				bool? result = AdmO365TenantHelper.GetEnableRemoteMailboxes(this);
				// Null means the attribute is unset. Otherwise a boxed bool is returned.
				return result.HasValue ? (object)result.Value : null;
			}
			// Accepts only null or a boxed bool. Any other type throws InvalidCastException.
			set { AdmO365TenantHelper.SetEnableRemoteMailboxes(this, (bool?)value); }
		}

		/// <summary>
		/// Template for remote routing addresses of remote mailboxes.
		/// </summary>
		public string RemoteMailboxesRemoteRoutingAddress
		{
			get { return AdmO365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(this); }
			set { AdmO365TenantHelper.SetRemoteMailboxesRemoteRoutingAddress(this, value); }
		}

		/// <summary>
		/// Do not create new remote mailboxes for on-premises users. This option is ignored if EnableRemoteMailboxes option is false.
		/// </summary>
		public object DisableRemoteMailboxes
		{
			get
			{
				bool? result = AdmO365TenantHelper.GetDisableRemoteMailboxes(this);
				return result.HasValue ? (object)result.Value : null;
			}
			// Accepts only null or a boxed bool. Any other type throws InvalidCastException.
			set { AdmO365TenantHelper.SetDisableRemoteMailboxes(this, (bool?)value); }
		}

		#region Unsupported
		/// <summary>Unsupported.</summary>
		public void PingIAdmO365Tenant2()
		{
		}

		#endregion // Implementation of IAdmO365Tenant2
		#endregion // Implementation of IAdmO365Tenant2

		#region Implementation of IAdmO365Tenant3

		/// <summary>
		/// Specify a custom attribute for the Source Anchor, which is used to uniquely identify your users. You must specify an attribute that is read-only, is indexed and unique for each user in Active Directory.
		/// </summary>
		public string SourceAnchor
		{
			get { return AdmO365TenantHelper.GetSourceAnchor(this); }
			set { AdmO365TenantHelper.SetSourceAnchor(this, value); }
		}

		#region Unsupported
		/// <summary>Unsupported.</summary>
		public void PingIAdmO365Tenant3()
		{
		}

		#endregion // Implementation of IAdmO365Tenant3
		#endregion // Implementation of IAdmO365Tenant3
	}
}
