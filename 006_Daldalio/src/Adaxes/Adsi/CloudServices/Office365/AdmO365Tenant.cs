using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Tenant object stored as a directory container. Every property reads or writes an attribute
	/// through AdmO365TenantHelper, so the pipelined wrapper shares the same storage rules.
	/// </summary>
	public class AdmO365Tenant : AdmContainer, IAdmO365Tenant3
	{
		public AdmO365Tenant()
		{
		}

		public AdmO365Tenant(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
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
				// The scope item collection is built once on first access and kept for the life of
				// this instance.
				if (associatedScopeItems == null)
				{
					this.associatedScopeItems = AdmO365TenantHelper.CreateAssociatedScopeItems(this);
				}
				return associatedScopeItems;
			}
		}
		#endregion // Implementation of IAdmO365Tenant
		#endregion // Explicit properties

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
			// The directory searcher built here comes from the helper's scope-based factory, not
			// from an LDAP filter over the container. The false argument marks this as the
			// non-pipelined search.
			SearchParameters searchParams = AdmO365TenantHelper.GetFindAssociatedObjectsSearchParams(this);
			return new DirectorySearcher(
				searchParams,
				this.ObjectInfo.ClientContext,
				false);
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
				// A missing attribute comes back as null rather than false, so callers can tell
				// "never set" apart from an explicit false.
				bool? result = AdmO365TenantHelper.GetEnableRemoteMailboxes(this);
				return result.HasValue ? (object)result.Value : null;
			}
			// The value must be null or a boxed bool. Any other type makes the cast throw
			// InvalidCastException.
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
				// Same null-versus-false rule as EnableRemoteMailboxes.
				bool? result = AdmO365TenantHelper.GetDisableRemoteMailboxes(this);
				return result.HasValue ? (object)result.Value : null;
			}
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

		#endregion


		#region Static members

		/// <summary>
		/// Gap between tenant priorities when one is auto-assigned. If the current highest stored
		/// priority is 30, a new tenant with no priority gets 40.
		/// </summary>
		internal const int PriorityStep = 10;
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmO365TenantPipelined),
			typeof(IAdmO365Tenant));

		/// <summary>
		/// Returns <see cref="ObjectTypeInfo"/> for <see cref="AdmO365Tenant"/>.
		/// </summary>
		/// <value></value>
		/// <returns>The <see cref="AdmObjectTypeInfo"/> object for this <see cref="IAdmTop"/> instance.</returns>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}
		#endregion


		#region AdmObject SPI implementation

		/// <summary>
		/// Creates the pipelined wrapper for this object.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmO365TenantPipelined(this);
		}

		/// <summary>
		/// Implements inherited <see cref="AdmObject.CreateObject"/> method.
		/// </summary>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			// Rejects a null context before any priority handling.
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			// if PRIORITY is not assigned => set lowest
			bool assignPriorityValue = false;
			// A missing adm-Priority, or a value of -1, both mean "assign automatically".
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-Priority"))
			{
				assignPriorityValue = true;
			}
			else
			{
				PropertyModification priorityPropertyModification = writePropertiesContext.PropertiesToWrite["adm-Priority"];
				try
				{
					// A priority value that cannot be read as int is kept as written and is not
					// replaced.
					if (priorityPropertyModification.GetValue<int>() == -1)
					{
						assignPriorityValue = true;
					}
				}
				catch (InvalidCastException)
				{ }
			}
			if (assignPriorityValue)
			{
				// Despite its name, this returns the highest stored priority, because the search
				// sorts descending. Adding PriorityStep therefore puts the new tenant above all
				// existing ones. With no tenants yet, the new tenant gets 10.
				int lowestPriority = GetLowerestPriority();

				var settingsProperty = new PropertyModification(
					"adm-Priority",
					ADSTYPEENUM.ADSTYPE_INTEGER,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					new object[] { lowestPriority + PriorityStep });

				// The write context is changed before base.CreateObject, so the assigned priority
				// is saved together with the other properties.
				writePropertiesContext.PropertiesToWrite["adm-Priority"] = settingsProperty;
			}

			// Runs last so it persists the priority set above.
			base.CreateObject(writePropertiesContext);
		}

		/// <summary>
		/// Calls inherited <see cref=
		///  "AdmObject.ModifyObject"/> method and resets the cached tenant data.
		/// </summary>
		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			base.ModifyObject(writePropertiesContext);
			// Resets the tenant cache only after the base write succeeds. If the write throws, the
			// cache is left alone.
			O365TenantManager.Instance.Cache.Reset();
		}

		/// <summary>
		/// Calls inherited <see cref=
		///  "AdmObject.DeleteEntry"/> method and resets the cached tenant data.
		/// </summary>
		protected override void DeleteEntry(bool deleteSubtree)
		{
			base.DeleteEntry(deleteSubtree);
			// Resets the cache after deletion so the registered tenant list no longer includes
			// this tenant.
			O365TenantManager.Instance.Cache.Reset();
		}
		#endregion


		private static int GetLowerestPriority()
		{
			// A null client context means this search does not run under the caller's security
			// context.
			DirectorySearcher searcher = new DirectorySearcher((ClientContext)null, false);
			searcher.SearchParameters.BaseObjectPath = O365ConfigurationSettings.Instance.TopContainerPath;
			searcher.SearchParameters.Filter = FilterBuilder.CreateObjectTypesFilter(new[] { "adm-O365Tenant" });
			// Only one result is needed, the tenant with the largest adm-Priority, because of the
			// descending sort below.
			searcher.SearchParameters.SizeLimit = 1;
			searcher.SearchParameters.PropertiesToLoad.Add("adm-Priority");
			searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			// One-level scope covers only tenants placed directly under the top container.
			searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
			searcher.SearchParameters.Sort = new AdmSortOption("adm-Priority", AdmSortDirection.Descending);

			try
			{
				foreach (AdmSearchResult searchResult in searcher)
				{
					// Returns 0 if the top tenant has no stored priority.
					if (!searchResult.Properties.Contains("adm-Priority"))
						return 0;
					return (int)searchResult.Properties["adm-Priority"].Value;
				}
				// No tenants found also gives 0.
				return 0;
			}
			catch (COMException)
			{
				// probably Container doesn't exist yet
				return 0;
			}
		}

		private AdmCollectionBase associatedScopeItems;
	}
}
