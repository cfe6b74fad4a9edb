using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    /// <summary>
    /// Provides a convenient way to change certain attributes of an Office 365 user account,
    /// including the account's location, licenses, and sign-in-blocked state.
    /// </summary>
    /// <remarks>
    /// When changing attribute values on an instance of this class, the instance actually
    /// stores two values for each modified attribute, one being the actual value of the attribute
    /// and the other being a flag indicating whether the modification is enabled or not.
    /// </remarks>
    [Serializable]
    [ComVisible(true)]
    [Guid("82D8DC0D-38DD-46D2-A19F-C2B14ACA810C")]
    [ProgId("Adaxes.AdmM365AccountProperties")]
    public class AdmM365AccountProperties : IAdmM365AccountProperties
    {
        #region Construction/destruction

        /// <summary>
        /// Initializes a new instance of <see cref="AdmM365AccountProperties"/>.
        /// </summary>
        public AdmM365AccountProperties()
        {
            // Starts with an empty license list, so Licenses, ContainsModifications and the revoke
            // check never meet a null list.
            licenses = new List<AdmM365License>();
        }
        
        /// <summary>
        /// Deep-copies any interface implementation, taking every license as a new AdmM365License,
        /// so later edits here never reach the prototype's license objects.
        /// </summary>
        internal AdmM365AccountProperties(IAdmM365AccountProperties prototype)
        {
            // An empty ObjectId on the prototype leaves objectId null; the getter still reports an
            // empty string.
            if (!string.IsNullOrEmpty(prototype.ObjectId))
            {
                objectId = prototype.ObjectId;
            }

            location = prototype.Location;
            locationModificationEnabled = prototype.LocationModificationEnabled;

            var licenses = prototype.Licenses;
            // Reads prototype.Licenses once and reuses the array; a null array from the prototype
            // throws here.
            this.licenses = new List<AdmM365License>(licenses.Length);
            foreach (var license in licenses)
            {
                this.licenses.Add(new AdmM365License(license));
            }

            signInBlocked = prototype.SignInBlocked;
            signInBlockedModificationEnabled = prototype.SignInBlockedModificationEnabled;
            revokeAllLicenses = prototype.RevokeAllLicenses;
            initialPassword = prototype.InitialPassword;
            // DateTime.MinValue is what LastDirSyncTimeUtc reports for "never synced", so it is
            // kept as null rather than as a real time.
            if (prototype.LastDirSyncTimeUtc != DateTime.MinValue)
            {
                this.lastDirSyncTimeUtc = prototype.LastDirSyncTimeUtc;
            }
        }

        /// <summary>
        /// Takes the given license objects themselves, not copies, so changes to them show through
        /// this instance.
        /// </summary>
        internal AdmM365AccountProperties(IEnumerable<AdmM365License> licenses)
        {
            this.licenses = new List<AdmM365License>(licenses);
        }

        #endregion

        #region IAdmM365AccountProperties Members

        /// <inheritdoc />
        public string Location
        {
            get => location;
            set
            {
                // Only a real change turns on the modification flag; assigning the same string,
                // compared ordinally and case-sensitively, leaves the flag alone.
                if (!StringComparer.Ordinal.Equals(location, value))
                {
                    location = value;
                    locationModificationEnabled = true;
                }
            }
        }

        /// <inheritdoc />
        public bool LocationModificationEnabled
        {
            get => locationModificationEnabled;
            set => locationModificationEnabled = value;
        }

        /// <inheritdoc />
        public IAdmM365License[] Licenses
        {
            // Returns a fresh array on every call, so replacing elements in it does not change
            // this instance, though editing a license in it does.
            get
            {
                var result = new IAdmM365License[licenses.Count];
                for (var i = 0; i < licenses.Count; i++)
                {
                    result[i] = licenses[i];
                }
                return result;
            }
            internal set
            {
                // Clears first, so a null value leaves an empty list rather than keeping the old
                // licenses.
                licenses.Clear();
                if (value != null)
                {
                    foreach (var license in value)
                    {
                        licenses.Add(new AdmM365License(license));
                    }
                }
            }
        }
        
        /// <inheritdoc />
        public string ObjectId
        {
            // Null is never handed to callers; an unset id reads as an empty string.
            get => objectId ?? string.Empty;
            internal set => objectId = value;
        }

        /// <inheritdoc />
        public bool SignInBlocked
        {
            get => signInBlocked;
            set
            {
                // As with Location, the flag is set only when the value actually changes, and
                // setting the same value again does not clear it.
                if (signInBlocked != value)
                {
                    signInBlocked = value;
                    signInBlockedModificationEnabled = true;
                }
            }
        }
        
        /// <inheritdoc />
        public bool SignInBlockedModificationEnabled
        {
            get => signInBlockedModificationEnabled;
            set => signInBlockedModificationEnabled = value;
        }

        /// <inheritdoc />
        public bool RevokeAllLicenses
        {
            get
            {
                // The stored flag may be stale once a license is edited directly, so it is
                // rechecked before being returned.
                EnsureRevokeAllLicensesSyncedWithLicenses();
                return revokeAllLicenses;
            }
            set
            {
                revokeAllLicenses = value;
                // Setting true marks every license unassigned with its change enabled; setting
                // false leaves the licenses as they are.
                if (revokeAllLicenses)
                {
                    foreach (var license in licenses)
                    {
                        license.Assigned = false;
                        license.AssignedModificationEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the password that is used at the account's first logon.
        /// </summary>
        public string InitialPassword
        {
            get => initialPassword;
            set => initialPassword = value;
        }

        /// <inheritdoc />
        public bool ContainsModifications
        {
            // Only location, license assignment and sign-in state count; password, revoke flag and
            // service plan changes are not checked here.
            get
            {
                if (locationModificationEnabled)
                {
                    return true;
                }
                if (licenses.Any(x => x.AssignedModificationEnabled))
                {
                    return true;
                }
                if (signInBlockedModificationEnabled)
                {
                    return true;
                }
                return false;
            }
        }
        
        /// <inheritdoc />
        public DateTime LastDirSyncTimeUtc
        {
            // Null, meaning unknown, is shown to COM callers as DateTime.MinValue.
            get => lastDirSyncTimeUtc ?? DateTime.MinValue;
        }

        #endregion

        /// <summary>
        /// Initializes <see cref="Licenses"/> with all licenses registered in <paramref name="m365ContainerArg"/>.
        /// </summary>
        /// <param name="m365ContainerArg">Cloud services container.</param>
        /// <param name="enabledOnlyArg">The value indicating whether to retrieve only the licenses that are enabled in the directory.</param>
        public void InitAllLicenses(IAdmM365Container m365ContainerArg, bool enabledOnlyArg)
        {
            if (m365ContainerArg == null)
            {
                throw new ArgumentNullException("m365ContainerArg");
            }

            // Replaces the whole list with copies of the registered licenses, so any earlier
            // per-license changes are lost.
            this.Licenses = m365ContainerArg.GetAllRegisteredLicenses(enabledOnlyArg);
        }

        #region Internal helpers

        internal bool MustChangePwdAtNextLogon
        {
            get => mustChangePwdAtNextLogon;
            set => mustChangePwdAtNextLogon = value;
        }

        internal DateTime? LastDirSyncTimeUtcInternal
        {
            get => lastDirSyncTimeUtc;
            set => lastDirSyncTimeUtc = value;
        }

        /// <summary>
        /// Hands out the live list itself; changes made through it skip the copying done by the
        /// Licenses setter.
        /// </summary>
        internal List<AdmM365License> LicenseList
        {
            get => licenses;
            set => licenses = value;
        }

        #endregion

        #region Methods for persisting and obtaining the properties with a property list

        /// <summary>
        /// Saves the account location, sign-in-blocked state, licences
        /// and initial password to a property list.
        /// May be used for updating properties of an existing AD object.
        /// </summary>
        /// <param name="propertyList">A property list to write to.</param>
        /// <param name="saveModificationsOnly">Specifies whether only the modifications
        /// are saved.</param>
        public void SaveToPropertyList(IAdmPropertyList propertyList, bool saveModificationsOnly)
        {
            if (propertyList == null)
            {
                throw new ArgumentNullException("propertyList");
            }

            // Clears any earlier account entries first, so a property that is now skipped does not
            // stay in the list from an earlier save.
            AdmM365AccountPersistHelper.RemoveM365AccountProperties(propertyList);

            var locationPropertyEntry = AdmM365AccountPersistHelper.SaveLocation(this, saveModificationsOnly);
            if (locationPropertyEntry != null)
            {
                propertyList.PutPropertyItem(locationPropertyEntry);
            }

            var signInBlockedPropertyEntry = AdmM365AccountPersistHelper.SaveSignInBlocked(this, saveModificationsOnly);
            if (signInBlockedPropertyEntry != null)
            {
                propertyList.PutPropertyItem(signInBlockedPropertyEntry);
            }

            // Licenses and initial password ignore saveModificationsOnly; only the helper decides
            // whether they produce an entry.
            var licensesPropertyEntry = AdmM365AccountPersistHelper.SaveLicenses(this);
            if (licensesPropertyEntry != null)
            {
                propertyList.PutPropertyItem(licensesPropertyEntry);
            }

            var initialPasswordPropertyEntry = AdmM365AccountPersistHelper.SaveInitialPassword(this);
            if (initialPasswordPropertyEntry != null)
            {
                propertyList.PutPropertyItem(initialPasswordPropertyEntry);
            }
        }

        /// <summary>
        /// Fills the current instance with account location, sign-in-blocked state, licences
        /// and initial password taken from a property list obtained from an AD object.
        /// </summary>
        /// <param name="propertyList">A property list taken from an AD object.
        /// Properties missing from the list are skipped.</param>
        public void LoadFromPropertyList(IADsPropertyList propertyList)
        {
            this.LoadFromPropertyList(propertyList, false);
        }

        /// <summary>
        /// Fills the current instance with account location, sign-in-blocked state, licences
        /// and initial password taken from a property list obtained from an AD object.
        /// </summary>
        /// <param name="propertyList">A property list taken from an AD object.
        /// Properties missing from the list are skipped.</param>
        /// <param name="removePropertyEntries">Specifies whether source property entries should be
        /// removed from the specified property list.</param>
        public void LoadFromPropertyList(IADsPropertyList propertyList, bool removePropertyEntries)
        {
            if (propertyList == null)
            {
                throw new ArgumentNullException("propertyList");
            }

            // Each property is loaded in its own try block, so a missing property skips only that
            // part and the others still load.
            try
            {
                var locationPropertyEntry = (IADsPropertyEntry) propertyList.Item("adm-O365AccountLocation");
                AdmM365AccountPersistHelper.LoadLocation(this, locationPropertyEntry);
                if (removePropertyEntries)
                {
                    propertyList.ResetPropertyItem("adm-O365AccountLocation");
                }
            }
            catch (COMException ex)
            {
                // Only "property not found" is swallowed; any other COM failure is passed on to
                // the caller.
                if (ex.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }
            }

            try
            {
                var signInBlockedPropertyEntry = (IADsPropertyEntry) propertyList.Item("adm-O365AccountBlocked");
                AdmM365AccountPersistHelper.LoadSignInBlocked(this, signInBlockedPropertyEntry);
                if (removePropertyEntries)
                {
                    propertyList.ResetPropertyItem("adm-O365AccountBlocked");
                }
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }
            }

            try
            {
                var licensesPropertyEntry = (IADsPropertyEntry) propertyList.Item("adm-O365AccountLicenses");
                AdmM365AccountPersistHelper.LoadLicenses(this, licensesPropertyEntry);
                if (removePropertyEntries)
                {
                    propertyList.ResetPropertyItem("adm-O365AccountLicenses");
                }
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }
            }

            try
            {
                var initialPasswordPropertyEntry = (IADsPropertyEntry) propertyList.Item("adm-O365AccountInitialPassword");
                AdmM365AccountPersistHelper.LoadInitialPassword(this, initialPasswordPropertyEntry);
                if (removePropertyEntries)
                {
                    propertyList.ResetPropertyItem("adm-O365AccountInitialPassword");
                }
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw;
                }
            }
        }

        #endregion

        internal static AdmM365AccountProperties ToAdmM365AccountProperties(
            IAdmM365AccountProperties interfaceInstance)
        {
            // Returns the same object when it is already this class, so edits to the result reach
            // the caller's instance; otherwise a copy is made.
            return (interfaceInstance as AdmM365AccountProperties) ?? new AdmM365AccountProperties(interfaceInstance);
        }

        #region Auxiliary Members

        /// <summary>
        /// The revoke flag holds only while every license is unassigned with its change enabled;
        /// one assigned or untouched license clears it for good. An empty license list keeps it
        /// true.
        /// </summary>
        private void EnsureRevokeAllLicensesSyncedWithLicenses()
        {
            if (revokeAllLicenses)
            {
                foreach (var license in licenses)
                {
                    if (!license.AssignedModificationEnabled || license.Assigned)
                    {
                        revokeAllLicenses = false;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Private data

        private string objectId;

        private string location;
        private bool locationModificationEnabled;

        private List<AdmM365License> licenses;

        private bool signInBlocked;
        private bool signInBlockedModificationEnabled;

        private bool revokeAllLicenses;

        private string initialPassword;

        private DateTime? lastDirSyncTimeUtc;

        private bool mustChangePwdAtNextLogon;
        #endregion
    }
}
