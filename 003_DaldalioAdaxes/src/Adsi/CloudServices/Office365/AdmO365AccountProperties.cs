namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.InteropServices;

	using Interop.Adsi.Cache;
	using Interop.Adsi.CloudServices.Office365;


	/// <summary>
	/// Contains the data associated with service principal in Office 365. 
	/// </summary>
	[ComVisible(true)]
	[Guid("82D8DC0D-38DD-46D2-A19F-C2B14ACA810C")]
	[ProgId("Adaxes.AdmO365AccountProperties")]
	[System.Serializable]
	public class AdmO365AccountProperties : IAdmO365AccountProperties2, IAdmO365AccountProperties
	{
		/// <summary>
		/// The ADSI error code returned when a property is absent from the cache; only this code is
		/// swallowed while loading.
		/// </summary>
		private const int UnknownPropertyErrorCode = unchecked((int)0x8000500D);

		private Guid? objectId;
		private string location;
		private bool locationModificationEnabled;
		private List<AdmO365License> licenses;
		private bool signInBlocked;
		private bool signInBlockedModificationEnabled;
		private bool revokeAllLicenses;
		private string initialPassword;
		private System.DateTime? lastDirSyncTimeUtc;


		/// <summary>
		/// Creates an instance of service properties.
		/// </summary>
		public AdmO365AccountProperties()
		{
			this.licenses = new List<AdmO365License>();
		}


		/// <summary>
		/// Creates a shallow copy of a specified object.
		/// </summary>
		/// <param name="prototype">A prototype object.</param>
		internal AdmO365AccountProperties(IAdmO365AccountProperties prototype)
		{
			// An empty ObjectId leaves the id null, and a non-empty value that is not a Guid
			// throws here.
			if (!String.IsNullOrEmpty(prototype.ObjectId))
				this.objectId = new Guid(prototype.ObjectId);

			this.location = prototype.Location;
			this.locationModificationEnabled = prototype.LocationModificationEnabled;

			var licensesDef = prototype.Licenses;
			// The prototype's license array must not be null; each license is copied so the new
			// object does not share license instances with the prototype.
			this.licenses = new List<AdmO365License>(licensesDef.Length);
			foreach (IAdmO365License license in licensesDef)
				this.licenses.Add(new AdmO365License(license));

			this.signInBlocked = prototype.SignInBlocked;
			this.signInBlockedModificationEnabled = prototype.SignInBlockedModificationEnabled;
			this.revokeAllLicenses = prototype.RevokeAllLicenses;
			this.initialPassword = prototype.InitialPassword;

			// MinValue stands for an unknown time, so it is stored as null rather than as a real
			// timestamp.
			if (prototype is IAdmO365AccountProperties2 sinceAdaxes501 && sinceAdaxes501.LastDirSyncTimeUtc != DateTime.MinValue)
				this.lastDirSyncTimeUtc = sinceAdaxes501.LastDirSyncTimeUtc;
		}


		/// <summary>
		/// Creates instance of this class with specified licenses prototypes.
		/// </summary>
		/// <param name="licenses">The license prototypes.</param>
		internal AdmO365AccountProperties(IEnumerable<AdmO365License> licenses)
		{
			// Copies the sequence into a new list, but the license objects themselves are shared
			// with the caller.
			this.licenses = new List<AdmO365License>(licenses);
		}


		/// <summary>
		/// Gets or sets the name of the country or geographic shortcode as defined for Microsoft Office 365 geographies.
		/// </summary>
		public string Location
		{
			get
			{
				return location;
			}

			set
			{
				// The comparison is ordinal, so a change only in letter case still counts as a
				// modification; setting the same value leaves the flag untouched.
				if (!StringComparer.Ordinal.Equals(this.location, value))
				{
					this.location = value;
					this.locationModificationEnabled = true;
				}
			}
		}


		/// <summary>
		/// Represents the state of `location` property. When the value of this property is `true` it means that the value
		/// of `location` was changed (with setter).
		/// </summary>
		public bool LocationModificationEnabled
		{
			get
			{
				return locationModificationEnabled;
			}

			set
			{
				locationModificationEnabled = value;
			}
		}


		/// <summary>
		/// Gets or sets the licenses which describes services assignments.
		/// </summary>
		public IAdmO365License[] Licenses
		{
			get
			{
				// Returns a fresh array each call, so changing the array does not change the list,
				// though the licenses inside are the live objects.
				var licensesArr = new IAdmO365License[licenses.Count];
				for (int i = 0; i < licenses.Count; i++)
					licensesArr[i] = this.licenses[i];
		
				return licensesArr;
			}

			internal set
			{
				// Every incoming license is copied, even one of the concrete type; null clears the
				// list.
				licenses.Clear();

				if (value != null)
				{
					foreach (IAdmO365License license in value)
						licenses.Add(new AdmO365License(license));
				}
			}
		}
		
		
		/// <summary>
		/// Gets the unique identifier (of type string) of the user. For example: <c>{0749E6EB-13AD-492F-B0AB-0779AD8E7A7E}</c>
		/// </summary>
		public string ObjectId
		{
			get
			{
				if (this.objectId != null)
					return this.objectId.Value.ToString("B", CultureInfo.InvariantCulture);
				else
					return string.Empty;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating that user account is blocked from signing into Azure or Office 365.
		/// </summary>
		public bool SignInBlocked
		{
			get
			{
				return signInBlocked;
			}

			set
			{
				if (this.signInBlocked != value)
				{
					this.signInBlocked = value;
					this.signInBlockedModificationEnabled = true;
				}
			}
		}


		/// <summary>
		/// Represents the state of the `signInBlocked` object. If its value is `true`, it means that the value
		/// of `signInBlocked` is changed with `setter`.
		/// </summary>
		public bool SignInBlockedModificationEnabled
		{
			get
			{
				return signInBlockedModificationEnabled;
			}

			set
			{
				signInBlockedModificationEnabled = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating that all Office 365 licenses are revoked from the user. Setting it to `true`
		/// sets <see cref="IAdmO365License.Assigned"/> to `false` for each item of <see cref="Licenses"/>.
		/// </summary>
		public bool RevokeAllLicenses
		{
			get
			{
				// The flag is reconciled before reading, so once any license is reassigned or
				// loses its change mark, the getter reports false and the flag stays cleared.
				EnsureRevokeAllLicensesSyncedWithLicenses();
				return revokeAllLicenses;
			}

			set
			{
				revokeAllLicenses = value;
				if (revokeAllLicenses)
				{
					// Setting false does not restore any license; it only stops further
					// revocation, and the modification flag is set even for licenses already
					// unassigned.
					foreach (AdmO365License license in this.licenses)
					{
						license.Assigned = false;
						license.AssignedModificationEnabled = true;
					}
				}
			}
		}


		/// <summary>
		/// Gets or sets an initial password for the Azure AD account.
		/// </summary>
		public string InitialPassword
		{
			get
			{
				return initialPassword;
			}
			
			set
			{
				initialPassword = value;
			}
		}


		/// <summary>
		/// Readonly property which returns a value indicating that the object has been modified.
		/// </summary>
		public bool ContainsModifications
		{
			get
			{
				if (this.locationModificationEnabled)
					return true;

				// Only license assignment changes count; the revoke flag and the initial password
				// never mark the object as modified by themselves.
				if (licenses.Any(x => x.AssignedModificationEnabled))
					return true;

				if (this.signInBlockedModificationEnabled)
					return true;

				return false;
			}
		}


		/// <summary>
		/// Inits <see cref="Licenses" /> collection with sku information from a provided collection of license SKUs.
		/// </summary>
		/// <remarks>
		/// The existing licenses are cleared and a new license is created for each non-null item of the specified
		/// collection.
		/// </remarks>
		/// <param name="skusArg">Array of sku information.</param>
		[Obsolete("Method InitLicenses is deprecated, use InitAllLicenses instead.")]
		public void InitLicenses(IAdmO365SkuInfo[] skusArg)
		{
			if (skusArg == null)
				throw new ArgumentNullException(nameof(skusArg));

			this.licenses.Clear();
			foreach (IAdmO365SkuInfo skuArg in skusArg)
			{
				if (skuArg != null)
				{
					// Skus of the concrete type are reused, so the new licenses share them with
					// the caller's array; other implementations are copied.
					var newSku = skuArg as AdmO365SkuInfo;
					if (newSku == null)
						newSku = new AdmO365SkuInfo(skuArg);

					var newLicense = new AdmO365License(newSku, null);
					this.licenses.Add(newLicense);
				}
			}
		}


		/// <summary>
		/// The time (in Coordinated Universal Time) at which the object was last written by a directory synchronization
		/// tool, or <see cref="System.DateTime.MinValue"/> if it is not known.
		/// </summary>
		public System.DateTime LastDirSyncTimeUtc
		{
			get 
			{ 
				return lastDirSyncTimeUtc ?? System.DateTime.MinValue; 
			}
		}


		/// <summary>
		/// Inits <see cref="Licenses" /> property with a fresh list of prototypes returned from a portal using
		/// <see cref="IAdmO365Container2.GetAllRegisteredLicenses(bool)"/>. It is useful when '"bare" instance of
		/// <see cref="IAdmO365AccountProperties"/> is created with just <see cref="AdmO365AccountProperties"/> consructor
		/// and should be initialized with list of all licenses that could be assigned.
		/// </summary>
		/// <param name="o365ContainerArg">The instance of <see cref="IAdmO365Container"/> that provides data for init.</param>
		/// <param name="enabledOnlyArg">
		/// <see langword="true"/> to include only enabled licenses in result; otherwise <see langword="false"/> this should
		/// include all licenses (including those that have all assignments disabled).
		/// </param>
		public void InitAllLicenses(IAdmO365Container o365ContainerArg, bool enabledOnlyArg)
		{
			if (o365ContainerArg == null)
				throw new System.ArgumentNullException(nameof(o365ContainerArg));

			var container = o365ContainerArg as IAdmO365Container2;
			// Only the newer container interface offers the full license list, so older containers
			// are rejected with a cast error instead of partial data.
			if (container == null)
				throw new System.InvalidCastException();

			// Goes through the Licenses setter, so the returned licenses are copied and any
			// previous ones are dropped.
			this.Licenses = container.GetAllRegisteredLicenses(enabledOnlyArg);
		}


		internal System.Guid? ObjectIdInternal
		{
			get
			{
				return this.objectId;
			}

			set
			{
				this.objectId = value;
			}
		}


		internal System.DateTime? LastDirSyncTimeUtcInternal
		{
			get 
			{ 
				return lastDirSyncTimeUtc; 
			}

			set 
			{ 
				lastDirSyncTimeUtc = value; 
			}
		}


		internal List<AdmO365License> LicenseList
		{
			get
			{
				return licenses;
			}

			set
			{
				licenses = value;
			}
		}


		/// <summary>
		/// Saves a properties to the property list.
		/// </summary>
		/// <param name="propertyList">The property list.</param>
		/// <param name="saveModificationsOnly">When <see langword="true"/> saves only modifications.</param>
		public void SaveToPropertyList(IAdmPropertyList propertyList, bool saveModificationsOnly)
		{
			if (propertyList == null)
				throw new ArgumentNullException(nameof(propertyList));

			// Existing account entries are cleared first so an entry skipped below, such as an
			// unmodified location, does not leave an old value in the list.
			AdmO365AccountPersistHelper.RemoveO365AccountProperties(propertyList);

			var propEntry = AdmO365AccountPersistHelper.SaveLocation(this, saveModificationsOnly);
			if (propEntry != null)
				propertyList.PutPropertyItem(propEntry);

			propEntry = AdmO365AccountPersistHelper.SaveSignInBlocked(this, saveModificationsOnly);
			if (propEntry != null)
				propertyList.PutPropertyItem(propEntry);

			// Licenses and the initial password are not filtered by the modifications-only flag;
			// only location and sign-in blocking are.
			propEntry = AdmO365AccountPersistHelper.SaveLicenses(this);
			if (propEntry != null)
				propertyList.PutPropertyItem(propEntry);

			propEntry = AdmO365AccountPersistHelper.SaveInitialPassword(this);
			if (propEntry != null)
				propertyList.PutPropertyItem(propEntry);
		}


		/// <summary>
		/// Loads the properties from the property list.
		/// </summary>
		/// <param name="propertyList">The property list.</param>
		public void LoadFromPropertyList(IADsPropertyList propertyList)
		{
			this.LoadFromPropertyList(propertyList, false);
		}


		/// <summary>
		/// Loads the properties from the property list.
		/// </summary>
		/// <param name="propertyList">The property list.</param>
		/// <param name="removePropertyEntries">
		/// If <see langword="true"/> then removes specific properties from cache after loading to object.</param>
		public void LoadFromPropertyList(IADsPropertyList propertyList, bool removePropertyEntries)
		{
			if (propertyList == null)
				throw new ArgumentNullException(nameof(propertyList));

			try
			{
				// Each property is loaded in its own block so one absent entry does not stop the
				// others from loading.
				var prop = (IADsPropertyEntry)propertyList.Item("adm-O365AccountLocation");
				AdmO365AccountPersistHelper.LoadLocation(this, prop);

				if (removePropertyEntries)
					propertyList.ResetPropertyItem("adm-O365AccountLocation");
			}
			catch (COMException ex)
			{
				// Any other COM error is rethrown, as is any exception not of COM type.
				if (ex.ErrorCode != UnknownPropertyErrorCode)
					throw;
			}

			try
			{
				var prop = (IADsPropertyEntry)propertyList.Item("adm-O365AccountBlocked");
				AdmO365AccountPersistHelper.LoadSignInBlocked(this, prop);

				if (removePropertyEntries)
					propertyList.ResetPropertyItem("adm-O365AccountBlocked");
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != UnknownPropertyErrorCode)
					throw;
			}

			try
			{
				var prop = (IADsPropertyEntry)propertyList.Item("adm-O365AccountLicenses");
				AdmO365AccountPersistHelper.LoadLicenses(this, prop);

				if (removePropertyEntries)
					propertyList.ResetPropertyItem("adm-O365AccountLicenses");
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != UnknownPropertyErrorCode)
					throw;
			}

			try
			{
				var prop = (IADsPropertyEntry)propertyList.Item("adm-O365AccountInitialPassword");
				AdmO365AccountPersistHelper.LoadInitialPassword(this, prop);

				if (removePropertyEntries)
					propertyList.ResetPropertyItem("adm-O365AccountInitialPassword");
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != UnknownPropertyErrorCode)
					throw;
			}
		}


		internal static AdmO365AccountProperties ToAdmO365AccountProperties(IAdmO365AccountProperties interfaceInstance)
		{
			// An instance of the concrete type is returned as is, so changes affect the caller's
			// object; a null argument makes the copy constructor throw.
			var typedInstance = interfaceInstance as AdmO365AccountProperties;
			if (typedInstance == null)
				typedInstance = new AdmO365AccountProperties(interfaceInstance);

			return typedInstance;
		}


		private void EnsureRevokeAllLicensesSyncedWithLicenses()
		{
			if (this.revokeAllLicenses)
			{
				foreach (AdmO365License license in this.licenses)
				{
					// Revocation holds only while every license is unassigned and marked modified;
					// one license that is assigned, or untouched since load, clears the flag for
					// good.
					if (!license.AssignedModificationEnabled || license.Assigned)
					{
						this.revokeAllLicenses = false;
						return;
					}
				}
			}
		}
	}
}
