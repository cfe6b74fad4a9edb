/*
 * Reads and writes the settings of a Microsoft 365 tenant object, which are kept as directory
 * attributes on an IAdmObject, and exposes them to COM clients through a pipelined tenant object.
 * AdmM365TenantHelper holds the attribute logic as static methods; AdmM365TenantPipelined forwards
 * each property and method to it, passing itself as the object. Plain settings are read and
 * written directly on the object, while a credential change is sent through the operation pipeline
 * as a SetM365TenantCredentialAction command. SKU lists and the search for associated objects are
 * built from the tenant's stored SKU paths and from the tenants registered with M365TenantManager.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi.CloudServices;
using Microsoft.Win32;
using System.IO;
using System.Drawing.Imaging;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Adsi.Utils;
using MimeKit;

using System.Text.Json;
using System.Text.Json.Nodes;


namespace Daldalio.Adaxes.Adsi.Microsoft365
{
	/// <summary>
	/// Static helpers shared by the pipelined tenant; each method takes the tenant object as an
	/// argument and keeps no state between calls.
	/// </summary>
	internal static class AdmM365TenantHelper
	{
		/// <summary>
		/// Builds a collection over the tenant's activity scope items. Items can be added and
		/// removed, new items default to the scope item class, and the original order is kept.
		/// </summary>
		public static AdmCollectionBase CreateAssociatedScopeItems(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			AdmCollectionSettings settings = new AdmCollectionSettings(obj, "adm-ActivityScopeItems");
			settings.DefaultItemObjectClass = "adm-ActivityScopeItem";
			settings.CanManageItems = true;
			settings.Sorted = false;
			return AdmCollectionBase.Create(settings);
		}


		/// <summary>
		/// Never returns null: if the attribute is missing or empty, a new default company info
		/// object is returned instead of deserializing.
		/// </summary>
		public static AdmM365TenantCompanyInfo GetCompanyInfo(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			string rawValue = AdsiHelper.GetAttributeValue<string>(obj, "adm-O365TenantCompanyInfo", null, false);
			if (string.IsNullOrEmpty(rawValue))
			{
				return new AdmM365TenantCompanyInfo();
			}

			// The attribute holds the company info as XML, the same form SetCompanyInfo writes.
			return XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmM365TenantCompanyInfo>(rawValue);
		}

		public static void SetCompanyInfo(IAdmObject obj, AdmM365TenantCompanyInfo companyInfo)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			string rawValue = null;
			// A null companyInfo leaves rawValue null, so null is written to the attribute.
			if (companyInfo != null)
			{
				rawValue = XmlSerializationHelper.SerializeObjectByXmlSerializer(companyInfo, false, false);
			}
			obj.Put("adm-O365TenantCompanyInfo", rawValue);
		}


		public static string GetTenantName(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			return AdsiHelper.GetAttributeValue(obj, "name", string.Empty);
		}

		/// <summary>
		/// Rejects a null or empty name before anything is written.
		/// </summary>
		public static void SetTenantName(IAdmObject obj, string value)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

			obj.Put("name", value);
		}



		public static int GetPriority(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			// A tenant with no stored priority reads as 0.
			return AdsiHelper.GetAttributeValue<int>(obj, "adm-Priority", 0);
		}

		public static void SetPriority(IAdmObject obj, int value)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			obj.Put("adm-Priority", value);
		}



		public static bool GetSynchronizePasswords(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			return AdsiHelper.GetAttributeValue<bool>(obj, "adm-O365TenantSynchronizePasswords", false);
		}

		public static void SetSynchronizePasswords(IAdmObject obj, bool value)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			obj.Put("adm-O365TenantSynchronizePasswords", value);
		}



		/// <summary>
		/// Resolves the stored SKU paths into SKU objects sorted by their display names in the
		/// current culture. A missing or empty attribute gives an empty array, not null.
		/// </summary>
		public static IAdmM365Sku[] GetSkus(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			string[] DNs = AdsiHelper.GetAttributeValues<string>(obj, "adm-O365TenantSkus");
			if (DNs == null || DNs.Length == 0)
			{
				return Array.Empty<IAdmM365Sku>();
			}

			// Each stored value is a distinguished name only, so it is combined with the backend
			// server to form a full AdsPath for binding.
			string backendServer = BackendInfo.Instance.Server;

			IList<IAdmObject> skuObjects = AdmObjectBinder.BindToObjects(
				Array.ConvertAll<string, AdsPath>(DNs, delegate(string serviceDN) { return new AdsPath(backendServer, serviceDN); }),
				obj.ObjectInfo.ClientContext,  obj.Pipelined, null
			);

			List<AdmM365SkuHolder> skuHolders = new List<AdmM365SkuHolder>(skuObjects.Count);
			// Bound objects that do not implement IAdmM365Sku are skipped, so the result can be
			// shorter than the number of stored paths.
			foreach (IAdmObject skuObject in skuObjects)
			{
				if (skuObject is IAdmM365Sku)
				{
					skuHolders.Add(new AdmM365SkuHolder((IAdmM365Sku)skuObject));
				}
			}
			// Sorting uses AdmM365SkuHolder.CompareTo, so a SKU with a custom display name is
			// ordered by that name and not by its default name.
			skuHolders.Sort();

			IAdmM365Sku[] skus = new IAdmM365Sku[skuHolders.Count];
			for (int i = 0; i < skuHolders.Count; i++)
			{
				skus[i] = skuHolders[i].Sku;
			}
			return skus;
		}

		/// <summary>
		/// Pairs a SKU with a display name that is computed once, so the name is not read again
		/// each time the sort compares two entries.
		/// </summary>
		private class AdmM365SkuHolder : IComparable<AdmM365SkuHolder>
		{
			private readonly IAdmM365Sku sku;
			private readonly string displayName;

			public AdmM365SkuHolder(IAdmM365Sku sku)
			{
				this.sku = sku;

				// The display name is read from the pipelined form of the SKU. CustomDisplayName
				// wins when it is not null; otherwise DefaultDisplayName is used.
				IAdmM365Sku pipelined = AdsiHelper.GetPipelined<IAdmM365Sku>(sku, false);

				this.displayName = pipelined.CustomDisplayName ?? pipelined.DefaultDisplayName;
			}

			public int CompareTo(AdmM365SkuHolder other)
			{
				// Culture-aware comparison; as with StringComparer, a null display name sorts
				// before any non-null one.
				return StringComparer.CurrentCulture.Compare(this.displayName, other.displayName);
			}

			public IAdmM365Sku Sku
			{
				get { return this.sku; }
			}
		}


		/// <summary>
		/// Returns a user name only when the tenant uses username/password credentials; for an
		/// app-secret credential or any other type it returns null.
		/// </summary>
		public static string GetUserName(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			M365Tenant tenant = new M365Tenant(obj);
			if (tenant.Credential is M365UsernamePwdTenantCredential)
			{
				return ((M365UsernamePwdTenantCredential)tenant.Credential).Username;
			}
			return null;
		}


		/// <summary>
		/// Builds search parameters for the users, contacts, groups and mailbox-type objects in
		/// this tenant's associated scope. Tenants earlier in the registered list are collected as
		/// higher scopes and passed to the search along with this tenant's scope.
		/// </summary>
		public static Daldalio.Adaxes.Adsi.Search.SearchParameters GetFindAssociatedObjectsSearchParams(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			// The tenant is built from the pipelined form of obj, and its scope becomes the main
			// segment of the search.
			M365Tenant tenant = new M365Tenant(AdsiHelper.GetPipelined(obj));
			IList<M365Tenant> registeredTenants = M365TenantManager.Instance.GetRegisteredTenants();

			List<ActivityScope.ActivityScope> higherNamedScopeSegments = new List<Daldalio.Adaxes.Adsi.ActivityScope.ActivityScope>();
			ActivityScope.ActivityScope resultSegments = tenant.AssociatedObjectsScope;

			// Walks the registered tenants in the order the manager returns them and collects each
			// scope until it reaches this tenant's name. Example: registered A, B, C and current B
			// gives only A's scope. If the name is never matched, the scopes of all of A, B and C
			// are collected. The == comparison is ordinal and case-sensitive.
			foreach (M365Tenant registeredTenant in registeredTenants)
			{
				if (registeredTenant.Name == tenant.Name)
				{
					// We found the current tenant, so there is nothing else.
					break;
				}
				higherNamedScopeSegments.Add(registeredTenant.AssociatedObjectsScope);
			}

			Daldalio.Adaxes.Adsi.Search.SearchParameters result = new Daldalio.Adaxes.Adsi.Search.SearchParameters();

			Criteria criteria = new Criteria().AddTypes(new string[] {
				"user",
				"inetOrgPerson",
				"adm-LinkedMailbox",
				"adm-RoomMailbox",
				"adm-EquipmentMailbox",
				"group",
				"contact" });

			result.SearchResultSourceFactory = new ScopeAffectedObjectsSearchResultSourceFactory(
				resultSegments, 
				higherNamedScopeSegments, 
				criteria);

			// The search is rooted at the tenant object's own path.
			result.BaseObjectPath = obj.ObjectInfo.Path;

			return result;
		}

		/// <summary>
		/// Hands the reload to M365TenantManager, which acts on the given object.
		/// </summary>
		public static void ReloadData(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			M365TenantManager.Instance.ReloadTenantData(obj);
		}


		public static IAdmM365TenantCredential GetCredential(IAdmObject tenant)
		{
			ExceptionHelper.ThrowIfNull(tenant, "tenant");

			return M365TenantManager.Instance.GetTenantCredential(tenant);
		}


		public static bool GetDisplayTemporaryPasswords(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			return AdsiHelper.GetAttributeValue<bool>(obj, "adm-O365TenantDisplayTemporaryPasswords", false);
		}

		public static void SetDisplayTemporaryPasswords(IAdmObject obj, bool value)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			obj.Put("adm-O365TenantDisplayTemporaryPasswords", value);
		}


		public static string GetTemporaryPasswordsRecipients(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			return AdsiHelper.GetAttributeValue<string>(obj, "adm-O365TenantTemporaryPasswordsRecipients", string.Empty);
		}

		public static void SetTemporaryPasswordsRecipients(IAdmObject obj, string value)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			// An empty recipients string is stored as null, so empty and cleared values are
			// written the same way.
			obj.Put("adm-O365TenantTemporaryPasswordsRecipients", (string.IsNullOrEmpty(value)? null : value));
		}


		public static bool GetEmailTemporaryPasswords(IAdmObject obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			return AdsiHelper.GetAttributeValue<bool>(obj, "adm-O365TenantEmailTemporaryPasswords", false);
		}

		public static void SetEmailTemporaryPasswords(IAdmObject obj, bool value)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");

			obj.Put("adm-O365TenantEmailTemporaryPasswords", value);
		}



		/// <summary>
		/// Three-state setting: a missing attribute reads as null, which is different from an
		/// explicit false.
		/// </summary>
		public static bool? GetEnableRemoteMailboxes(IAdmObject obj)
		{
			return AdsiHelper.GetAttributeValue(obj, "adm-O365TenantEnableRemoteMailboxes", default(bool?));
		}

		/// <summary>
		/// A null value writes null to the attribute; any other value writes the plain bool.
		/// </summary>
		public static void SetEnableRemoteMailboxes(IAdmObject obj, bool? value)
		{
			if (value != null)
			{
				obj.Put("adm-O365TenantEnableRemoteMailboxes", value.Value);
			}
			else
			{
				obj.Put("adm-O365TenantEnableRemoteMailboxes", null);
			}
		}


		public static string GetRemoteMailboxesRemoteRoutingAddress(IAdmObject obj)
		{
			return AdsiHelper.GetAttributeValue<string>(obj, "adm-O365TenantRemoteRoutingAddressTemplate", null);
		}

		public static void SetRemoteMailboxesRemoteRoutingAddress(IAdmObject obj, string value)
		{
			// An empty address is written as null.
			obj.Put("adm-O365TenantRemoteRoutingAddressTemplate", (string.IsNullOrEmpty(value)? null : value));
		}


		public static bool? GetDisableRemoteMailboxes(IAdmObject obj)
		{
			return AdsiHelper.GetAttributeValue(obj, "adm-O365TenantDisableRemoteMailboxes", default(bool?));
		}

		public static void SetDisableRemoteMailboxes(IAdmObject obj, bool? value)
		{
			if (value != null)
			{
				obj.Put("adm-O365TenantDisableRemoteMailboxes", value.Value);
			}
			else
			{
				obj.Put("adm-O365TenantDisableRemoteMailboxes", null);
			}
		}


		public static string GetSourceAnchor(IAdmObject obj)
		{
			return AdsiHelper.GetAttributeValue<string>(obj, "adm-O365TenantSourceAnchor", null);
		}

		public static void SetSourceAnchor(IAdmObject obj, string value)
		{
			// An empty anchor is written as null.
			obj.Put("adm-O365TenantSourceAnchor", (string.IsNullOrEmpty(value)? null : value));
		}

		public static bool? GetPreCreateSyncedObjectEnabled(IAdmObject obj)
		{
			return AdsiHelper.GetAttributeValue(obj, "adm-PreCreateAzureSyncedObjects", default(bool?));
		}

		public static void SetPreCreateSyncedObjectEnabled(IAdmObject obj, bool? value)
		{
			if (value != null)
			{
				obj.Put("adm-PreCreateAzureSyncedObjects", value.Value);
			}
			else
			{
				obj.Put("adm-PreCreateAzureSyncedObjects", null);
			}
		}

		/// <summary>
		/// A missing attribute gives Guid.Empty. Otherwise the stored bytes go to the Guid(byte[])
		/// constructor, which throws if the array is not exactly 16 bytes long.
		/// </summary>
		public static Guid GetTenantId(IAdmObject obj)
		{
			byte[] tenantGuidBytes = AdsiHelper.GetAttributeValue<byte[]>(obj, "adm-O365TenantGuid", null);
			if (tenantGuidBytes == null)
			{
				return Guid.Empty;
			}
			return new Guid(tenantGuidBytes);
		}

		public static ADM_M365NATIONALCLOUD_ENUM GetNationalCloud(IAdmObject obj)
		{
			// A missing attribute reads as 0 and is cast to the enum without checking.
			return (ADM_M365NATIONALCLOUD_ENUM)AdsiHelper.GetAttributeValue<int>(obj, "adm-O365TenantNationalCloud", 0);
		}

		/// <summary>
		/// Returns a new empty credential object of the requested kind for the caller to fill in
		/// and pass to SetCredentials. Any value other than the two supported types throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static IAdmM365TenantCredential CreateCredentials(ADM_M365TENANT_CREDTYPE_ENUM type)
		{
			switch (type)
			{
				case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_USERNAMEPWD:
					{
						return new AdmM365UsernamePwdTenantCredential();
					}
				case ADM_M365TENANT_CREDTYPE_ENUM.ADM_M365TENANT_CREDTYPE_APPSECRET:
					{
						return new AdmM365AppSecretTenantCredential();
					}
				default:
					{
						throw new ArgumentOutOfRangeException("type", type, null);
					}
			}
		}
	}

	/// <summary>
	/// COM-visible tenant object whose members mostly forward to AdmM365TenantHelper, passing
	/// itself so that reads and writes go through the pipelined object.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmM365TenantPipelined : AdmContainerPipelined, IAdmM365Tenant
	{
		/// <summary>
		/// Filled in the first time AssociatedScopeItems is read, then reused for the life of this
		/// instance.
		/// </summary>
		private AdmCollectionBase associatedScopeItems;


		public AdmM365TenantPipelined(AdmM365Tenant nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		public Guid TenantId
		{
			get { return AdmM365TenantHelper.GetTenantId(this); }
		}

		public ADM_M365NATIONALCLOUD_ENUM NationalCloud
		{
			get { return AdmM365TenantHelper.GetNationalCloud(this); }
		}

		public IAdmCollection AssociatedScopeItems
		{
			get
			{
				if (this.associatedScopeItems == null)
				{
					this.associatedScopeItems = AdmM365TenantHelper.CreateAssociatedScopeItems(this);
				}
				return this.associatedScopeItems;
			}
		}

		public IAdmM365TenantCompanyInfo CompanyInfo
		{
			get { return AdmM365TenantHelper.GetCompanyInfo(this); }
		}

		public string TenantName
		{
			get { return AdmM365TenantHelper.GetTenantName(this); }
			set { AdmM365TenantHelper.SetTenantName(this, value); }
		}

		public int Priority
		{
			get { return AdmM365TenantHelper.GetPriority(this); }
			set { AdmM365TenantHelper.SetPriority(this, value); }
		}

		public bool SynchronizePasswords
		{
			get { return AdmM365TenantHelper.GetSynchronizePasswords(this); }
			set { AdmM365TenantHelper.SetSynchronizePasswords(this, value); }
		}

		public bool DisplayTemporaryPasswords
		{
			get { return AdmM365TenantHelper.GetDisplayTemporaryPasswords(this); }
			set { AdmM365TenantHelper.SetDisplayTemporaryPasswords(this, value); }
		}

		public bool EmailTemporaryPasswords
		{
			get { return AdmM365TenantHelper.GetEmailTemporaryPasswords(this); }
			set { AdmM365TenantHelper.SetEmailTemporaryPasswords(this, value); }
		}

		public string TemporaryPasswordsRecipients
		{
			get { return AdmM365TenantHelper.GetTemporaryPasswordsRecipients(this); }
			set { AdmM365TenantHelper.SetTemporaryPasswordsRecipients(this, value); }
		}

		public IAdmM365Sku[] Skus
		{
			get { return AdmM365TenantHelper.GetSkus(this); }
		}

		public string UserName
		{
			get { return AdmM365TenantHelper.GetUserName(this); }
		}

		/// <summary>
		/// Returns a pipelined directory search over the tenant's associated objects, using the
		/// caller's client context.
		/// </summary>
		public object FindAssociatedObjects()
		{
			return new Daldalio.Adaxes.Adsi.Search.AdmDirectorySearchPipelined(
				AdmM365TenantHelper.GetFindAssociatedObjectsSearchParams(this),
				this.ObjectInfo.ClientContext);
		}

		public void ReloadData()
		{
			AdmM365TenantHelper.ReloadData(this);
		}

		/// <summary>
		/// With checkOnlyArg true, the call goes straight to the non-pipelined object with
		/// checkOnly set and no pipeline operation is run. Otherwise the change is wrapped in a
		/// SetCredentialOperation and run through ExecuteOperation.
		/// </summary>
		public void SetCredentials(IAdmM365TenantCredential newCredentialArg, bool checkOnlyArg)
		{
			if (newCredentialArg == null)
			{
				throw new ArgumentNullException("newCredentialArg");
			}

			if (!checkOnlyArg)
			{
				SetCredentialOperation operation = new SetCredentialOperation(this, newCredentialArg);
				this.ExecuteOperation(operation, false);
			}
			else
			{
				((IAdmM365Tenant)this.NonPipelinedObject).SetCredentials(newCredentialArg, true);
			}
		}

		public IAdmM365TenantCredential GetCredential()
		{
			return AdmM365TenantHelper.GetCredential(this);
		}

		public IAdmM365TenantCredential CreateCredential(ADM_M365TENANT_CREDTYPE_ENUM credentialTypeArg)
		{
			return AdmM365TenantHelper.CreateCredentials(credentialTypeArg);
		}

		/// <summary>
		/// Typed as object so COM clients can pass and receive null for "not set". The setter's
		/// (bool?) cast accepts only null or a boxed bool and throws InvalidCastException for any
		/// other value.
		/// </summary>
		public object EnableRemoteMailboxes
		{
			get
			{
				bool? value = AdmM365TenantHelper.GetEnableRemoteMailboxes(this);
				return value.HasValue ? (object)value.Value : null;
			}
			set { AdmM365TenantHelper.SetEnableRemoteMailboxes(this, (bool?)value); }
		}

		public string RemoteMailboxesRemoteRoutingAddress
		{
			get { return AdmM365TenantHelper.GetRemoteMailboxesRemoteRoutingAddress(this); }
			set { AdmM365TenantHelper.SetRemoteMailboxesRemoteRoutingAddress(this, value); }
		}

		public object DisableRemoteMailboxes
		{
			get
			{
				bool? value = AdmM365TenantHelper.GetDisableRemoteMailboxes(this);
				return value.HasValue ? (object)value.Value : null;
			}
			set { AdmM365TenantHelper.SetDisableRemoteMailboxes(this, (bool?)value); }
		}

		public string SourceAnchor
		{
			get { return AdmM365TenantHelper.GetSourceAnchor(this); }
			set { AdmM365TenantHelper.SetSourceAnchor(this, value); }
		}

		/// <summary>
		/// Boxing the bool? gives either null or a boxed bool, the same shapes the
		/// EnableRemoteMailboxes getter returns; the setter has the same cast rules.
		/// </summary>
		public object PreCreateSyncedObjectEnabled
		{
			get { return AdmM365TenantHelper.GetPreCreateSyncedObjectEnabled(this); }
			set { AdmM365TenantHelper.SetPreCreateSyncedObjectEnabled(this, (bool?)value); }
		}

		#region SetCredentialOperation

		/// <summary>
		/// Pipeline operation that turns a credential change into a SetM365TenantCredentialAction
		/// for the non-pipelined tenant.
		/// </summary>
		private class SetCredentialOperation : PipelinedObjectOperation
		{
			private readonly IAdmM365TenantCredential credential;

			public SetCredentialOperation(AdmM365TenantPipelined parentObject, IAdmM365TenantCredential credential)
				: base(parentObject)
			{
				this.credential = credential;
			}

			protected override string BuildOperationNameWithoutCommand()
			{
				// The operation name comes from a freshly built action with no naming format
				// applied.
				return CreateAction().GetOperationName(this.ParentObject.AsNonPipelined(), ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
			}

			protected override ICommand CreateCommand(bool resolveValueRefs)
			{
				// The command targets the non-pipelined tenant, is marked as sent by the client,
				// and carries the parent's client context.
				return CreateAction().ToCommand(this.ParentObject.AsNonPipelined(), CommandSender.Client, this.ParentObject.ObjectInfo.ClientContext);
			}

			/// <summary>
			/// A new action is built on every call, so the operation name and the command each get
			/// their own instance carrying the same stored credential.
			/// </summary>
			private SetM365TenantCredentialAction CreateAction()
			{
				SetM365TenantCredentialAction action = new SetM365TenantCredentialAction(this.ParentObject.ObjectInfo.ClientContext, false);
				action.SetCredential(this.credential);
				return action;
			}
		}

		#endregion
	}
}
