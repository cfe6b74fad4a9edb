/*
 * Holds the on/off switches for the web interface components (favorites, basket, password
 * self-service, approvals, service notifications and the MyMenu entries) together with the
 * password self-service enrollment options, and moves them between XML and a DTO. XmlSerializer
 * writes every flag as an attribute of componentsSettings. The enroll prompt frequency goes
 * through an int mirror property, and the nested password self-service settings go through an
 * element property that reads the raw field. ToDto copies every value out. FromDto overwrites the
 * plain flags but changes nullable DTO values and the nested settings only when the DTO supplies
 * them. Each public property and its XML-facing counterpart read and write the same private field
 * declared at the end.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Settings of the components that should be enabled in web interface.
    /// </summary>
    [XmlRoot ("componentsSettings", Namespace = "http://configuration.example/adaxes")]
    public class ComponentsSettings: ConfigurationSettingsContainer
    {
        #region Public properties

        /// <summary>
        /// Flag indicating whether the favorites component should be enabled.
        /// </summary>
        [XmlAttribute ("favoritesEnabled")]
        public bool FavoritesEnabled {
            get {
                return favoritesEnabled;
            }
            set {
                favoritesEnabled = value;
            }
        }

        /// <summary>
        /// Flag indicating whether the basket component should be enabled.
        /// </summary>
        [XmlAttribute ("basketEnabled")]
        public bool BasketEnabled {
            get {
                return basketEnabled;
            }
            set {
                basketEnabled = value;
            }
        }

        //
        // 'Password Self-Service' component.
        //

        /// <summary>
        /// Flag indicating whether the password self-service component should be enabled.
        /// </summary>
        [XmlAttribute ("passwordSelfServiceEnabled")]
        public bool PasswordSelfServiceEnabled {
            get {
                return passwordSelfServiceEnabled;
            }
            set {
                passwordSelfServiceEnabled = value;
            }
        }

        /// <summary>
        /// Serialized as an attribute like the other flags, but its DTO counterpart is nullable.
        /// FromDto changes this value only when the DTO carries one, and a missing value keeps what
        /// is already stored.
        /// </summary>
        [XmlAttribute ("passwordSelfServiceEnrollInvitationEnabled")]
        public bool PasswordSelfServiceEnrollInvitationEnabled {
            get {
                return passwordSelfServiceEnrollInvitationEnabled;
            }
            set {
                passwordSelfServiceEnrollInvitationEnabled = value;
            }
        }

        /// <summary>
        /// FromDto treats this the same way as the invitation flag above: a DTO without this value
        /// leaves the current setting untouched.
        /// </summary>
        [XmlAttribute ("passwordSelfServiceEnforceEnroll")]
        public bool PasswordSelfServiceEnforceEnroll {
            get {
                return passwordSelfServiceEnforceEnroll;
            }
            set {
                passwordSelfServiceEnforceEnroll = value;
            }
        }

        /// <summary>
        /// Excluded from XML so the enum is not written by name.
        /// PromptUserToEnrollFrequencyInternal stores it as its integer value in the
        /// promptUserToEnrollFrequency attribute, and both properties share one field.
        /// </summary>
        [XmlIgnore]
        public PasswordSelfServiceEnrollPromptFrequency PromptUserToEnrollFrequency {
            get {
                return promptUserToEnrollFrequency;
            }
            set {
                promptUserToEnrollFrequency = value;
            }
        }

        //
        // 'Approvals' component
        //

        /// <summary>
        /// Flag indicating whether the approvals component should be enabled.
        /// </summary>
        [XmlAttribute ("approvalsEnabled")]
        public bool ApprovalsEnabled {
            get {
                return approvalsEnabled;
            }
            set {
                approvalsEnabled = value;
            }
        }

        /// <summary>
        /// Flag indicating whether the approvals component dropdown should be enabled.
        /// </summary>
        [XmlAttribute ("approvalsDropdownEnabled")]
        public bool ApprovalsDropdownEnabled {
            // Its DTO value is nullable, so FromDto overwrites it only when present.
            // ApprovalsEnabled, by contrast, is overwritten on every FromDto call.
            get {
                return approvalsDropdownEnabled;
            }
            set {
                approvalsDropdownEnabled = value;
            }
        }

        /// <summary>
        /// Flag indicating whether the service notifications component should be enabled.
        /// </summary>
        [XmlAttribute ("serviceNotificationsEnabled")]
        public bool ServiceNotificationsEnabled {
            // Copied unconditionally in FromDto, like the other non-nullable flags.
            get {
                return serviceNotificationsEnabled;
            }
            set {
                serviceNotificationsEnabled = value;
            }
        }

        //
        // 'MyMenu' component
        //

        [XmlAttribute ("myMenuEnabled")]
        public bool MyMenuEnabled {
            // MyMenuEnabled and the MyMenu flags below are each stored and serialized
            // independently. Nothing in this class makes a sub-flag depend on MyMenuEnabled, and
            // FromDto overwrites all of them.
            get {
                return myMenuEnabled;
            }
            set {
                myMenuEnabled = value;
            }
        }

        [XmlAttribute ("myMenuWebUIEnabled")]
        public bool MyMenuWebUIEnabled {
            get {
                return myMenuWebUIEnabled;
            }
            set {
                myMenuWebUIEnabled = value;
            }
        }

        [XmlAttribute ("myMenuMyAccountEnabled")]
        public bool MyMenuMyAccountEnabled {
            get {
                return myMenuMyAccountEnabled;
            }
            set {
                myMenuMyAccountEnabled = value;
            }
        }

        [XmlAttribute ("myMenuMyApprovalsEnabled")]
        public bool MyMenuMyApprovalsEnabled {
            get {
                return myMenuMyApprovalsEnabled;
            }
            set {
                myMenuMyApprovalsEnabled = value;
            }
        }

        [XmlAttribute ("myMenuMyRequestsEnabled")]
        public bool MyMenuMyRequestsEnabled {
            get {
                return myMenuMyRequestsEnabled;
            }
            set {
                myMenuMyRequestsEnabled = value;
            }
        }

        [XmlAttribute ("myMenuAllRequestsEnabled")]
        public bool MyMenuAllRequestsEnabled {
            get {
                return myMenuAllRequestsEnabled;
            }
            set {
                myMenuAllRequestsEnabled = value;
            }
        }

        [XmlAttribute ("myMenuMyManagedObjectsEnabled")]
        public bool MyMenuMyManagedObjectsEnabled {
            get {
                return myMenuMyManagedObjectsEnabled;
            }
            set {
                myMenuMyManagedObjectsEnabled = value;
            }
        }

        [XmlAttribute ("myMenuMyDepartmentEnabled")]
        public bool MyMenuMyDepartmentEnabled {
            get {
                return myMenuMyDepartmentEnabled;
            }
            set {
                myMenuMyDepartmentEnabled = value;
            }
        }

        [XmlAttribute ("myMenuMyTeamEnabled")]
        public bool MyMenuMyTeamEnabled {
            get {
                return myMenuMyTeamEnabled;
            }
            set {
                myMenuMyTeamEnabled = value;
            }
        }

        [XmlAttribute ("myMenuPssEnabled")]
        public bool MyMenuPssEnabled {
            get {
                return myMenuPssEnabled;
            }
            set {
                myMenuPssEnabled = value;
            }
        }

        [XmlAttribute ("myMenuPssEnrollEnabled")]
        public bool MyMenuPssEnrollEnabled {
            get {
                return myMenuPssEnrollEnabled;
            }
            set {
                myMenuPssEnrollEnabled = value;
            }
        }

        [XmlAttribute ("myMenuPssReenrollEnabled")]
        public bool MyMenuPssReenrollEnabled {
            get {
                return myMenuPssReenrollEnabled;
            }
            set {
                myMenuPssReenrollEnabled = value;
            }
        }

        [XmlAttribute ("myMenuPssDisenrollEnabled")]
        public bool MyMenuPssDisenrollEnabled {
            get {
                return myMenuPssDisenrollEnabled;
            }
            set {
                myMenuPssDisenrollEnabled = value;
            }
        }

        [XmlAttribute ("myMenuSettingsEnabled")]
        public bool MyMenuSettingsEnabled {
            get {
                return myMenuSettingsEnabled;
            }
            set {
                myMenuSettingsEnabled = value;
            }
        }

        [XmlAttribute ("myMenuSignOutEnabled")]
        public bool MyMenuSignOutEnabled {
            get {
                return myMenuSignOutEnabled;
            }
            set {
                myMenuSignOutEnabled = value;
            }
        }
        /// <summary>
        /// Component structure containing additional password self-service settings.
        /// </summary>
        [XmlIgnore]
        public PasswordSelfServiceComponentSettings PasswordSelfServiceSettings {
            get {
                // Creates an empty settings object on first read and keeps it, so callers,
                // including ToDto, get an object even when the XML had no
                // passwordSelfServiceSettings element.
                return passwordSelfServiceSettings ?? (passwordSelfServiceSettings = new PasswordSelfServiceComponentSettings ());
            }
            // A null assigned here is replaced with a fresh empty object on the next read of the
            // getter above.
            set {
                passwordSelfServiceSettings = value;
            }
        }

        #endregion

        #region XML serialization for delayed values initializing

        /// <summary>
        /// Specifies how often to prompt the user to enroll into password self-service.
        /// </summary>
        [XmlAttribute ("promptUserToEnrollFrequency")]
        public int PromptUserToEnrollFrequencyInternal {
            // Writes the enum as its underlying number. For example, a member whose value is 2
            // appears in XML as promptUserToEnrollFrequency="2".
            get {
                return (int) promptUserToEnrollFrequency;
            }
            set {
                // Reading reverses the cast above, turning the attribute's integer back into the
                // enum kept in the shared field.
                promptUserToEnrollFrequency = (PasswordSelfServiceEnrollPromptFrequency) value;
            }
        }

        /// <summary>
        /// Container for additional password self-service settings.
        /// </summary>
        [XmlElement ("passwordSelfServiceSettings", Namespace = "http://configuration.example/adaxes")]
        public PasswordSelfServiceComponentSettings PasswordSelfServiceSettingsInternal {
            // Returns the raw field rather than the lazily created object. When nothing has
            // touched the nested settings the field is still null, and XmlSerializer then writes
            // no passwordSelfServiceSettings element.
            get {
                return passwordSelfServiceSettings;
            }
            set {
                passwordSelfServiceSettings = value;
            }
        }

        #endregion

        #region Conversion to/from DTO

        /// <summary>
        /// Converts current settings to DTO representation.
        /// </summary>
        /// <returns>DTO representation of current settings.</returns>
        public ComponentsSettingsDto ToDto ()
        {
            // Reads through the public properties, so PasswordSelfServiceSettings is created on
            // demand here and the result always contains a nested settings DTO. The frequency is
            // copied as the enum, not as the int mirror.
            return new ComponentsSettingsDto {
                FavoritesEnabled = FavoritesEnabled,
                BasketEnabled = BasketEnabled,
                PasswordSelfServiceEnabled = PasswordSelfServiceEnabled,
                PasswordSelfServiceEnrollInvitationEnabled = PasswordSelfServiceEnrollInvitationEnabled,
                PasswordSelfServiceEnforceEnroll = PasswordSelfServiceEnforceEnroll,
                PromptUserToEnrollFrequency = PromptUserToEnrollFrequency,
                ApprovalsEnabled = ApprovalsEnabled,
                ApprovalsDropdownEnabled = ApprovalsDropdownEnabled,
                ServiceNotificationsEnabled = ServiceNotificationsEnabled,
                MyMenuEnabled = MyMenuEnabled,
                MyMenuWebUIEnabled = MyMenuWebUIEnabled,
                MyMenuMyAccountEnabled = MyMenuMyAccountEnabled,
                MyMenuMyApprovalsEnabled = MyMenuMyApprovalsEnabled,
                MyMenuMyRequestsEnabled = MyMenuMyRequestsEnabled,
                MyMenuAllRequestsEnabled = MyMenuAllRequestsEnabled,
                MyMenuMyManagedObjectsEnabled = MyMenuMyManagedObjectsEnabled,
                MyMenuMyDepartmentEnabled = MyMenuMyDepartmentEnabled,
                MyMenuMyTeamEnabled = MyMenuMyTeamEnabled,
                MyMenuPssEnabled = MyMenuPssEnabled,
                MyMenuPssEnrollEnabled = MyMenuPssEnrollEnabled,
                MyMenuPssReenrollEnabled = MyMenuPssReenrollEnabled,
                MyMenuPssDisenrollEnabled = MyMenuPssDisenrollEnabled,
                MyMenuSettingsEnabled = MyMenuSettingsEnabled,
                MyMenuSignOutEnabled = MyMenuSignOutEnabled,
                PasswordSelfServiceSettings = PasswordSelfServiceSettings.ToDto ()
            };
        }

        /// <summary>
        /// Copies current settings from DTO representation.
        /// </summary>
        /// <param name="dto">DTO representation to copy from.</param>
        public void FromDto (ComponentsSettingsDto dto)
        {
            // Plain booleans in the DTO are copied unconditionally, so a DTO field left at false
            // turns that component off here.
            FavoritesEnabled = dto.FavoritesEnabled;
            BasketEnabled = dto.BasketEnabled;
            PasswordSelfServiceEnabled = dto.PasswordSelfServiceEnabled;
            // Nullable DTO values are checked with HasValue. For example, a null
            // PasswordSelfServiceEnrollInvitationEnabled keeps the current flag, while false
            // clears it.
            if (dto.PasswordSelfServiceEnrollInvitationEnabled.HasValue) {
                PasswordSelfServiceEnrollInvitationEnabled = dto.PasswordSelfServiceEnrollInvitationEnabled.Value;
            }
            if (dto.PasswordSelfServiceEnforceEnroll.HasValue) {
                PasswordSelfServiceEnforceEnroll = dto.PasswordSelfServiceEnforceEnroll.Value;
            }
            ApprovalsEnabled = dto.ApprovalsEnabled;
            if (dto.ApprovalsDropdownEnabled.HasValue) {
                ApprovalsDropdownEnabled = dto.ApprovalsDropdownEnabled.Value;
            }
            ServiceNotificationsEnabled = dto.ServiceNotificationsEnabled;
            // The frequency is applied only when supplied; otherwise the stored enum, and with it
            // the XML attribute, stays as it was.
            if (dto.PromptUserToEnrollFrequency.HasValue) {
                PromptUserToEnrollFrequency = dto.PromptUserToEnrollFrequency.Value;
            }
            MyMenuEnabled = dto.MyMenuEnabled;
            MyMenuWebUIEnabled = dto.MyMenuWebUIEnabled;
            MyMenuMyAccountEnabled = dto.MyMenuMyAccountEnabled;
            MyMenuMyApprovalsEnabled = dto.MyMenuMyApprovalsEnabled;
            MyMenuMyRequestsEnabled = dto.MyMenuMyRequestsEnabled;
            MyMenuAllRequestsEnabled = dto.MyMenuAllRequestsEnabled;
            MyMenuMyManagedObjectsEnabled = dto.MyMenuMyManagedObjectsEnabled;
            MyMenuMyDepartmentEnabled = dto.MyMenuMyDepartmentEnabled;
            MyMenuMyTeamEnabled = dto.MyMenuMyTeamEnabled;
            MyMenuPssEnabled = dto.MyMenuPssEnabled;
            MyMenuPssEnrollEnabled = dto.MyMenuPssEnrollEnabled;
            MyMenuPssReenrollEnabled = dto.MyMenuPssReenrollEnabled;
            MyMenuPssDisenrollEnabled = dto.MyMenuPssDisenrollEnabled;
            MyMenuSettingsEnabled = dto.MyMenuSettingsEnabled;
            MyMenuSignOutEnabled = dto.MyMenuSignOutEnabled;
            // A null nested DTO leaves the existing settings alone. Otherwise the getter creates
            // the object if needed, and its FromDto updates that object in place rather than
            // replacing it.
            if (dto.PasswordSelfServiceSettings != null) {
                PasswordSelfServiceSettings.FromDto(dto.PasswordSelfServiceSettings);
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Backing fields for the public and XML properties. All booleans start false, and
        /// promptUserToEnrollFrequency starts at the enum's zero value until XML or FromDto sets
        /// them.
        /// </summary>
        private bool favoritesEnabled;
        private bool basketEnabled;

        // PSS component
        private bool passwordSelfServiceEnabled;
        private bool passwordSelfServiceEnrollInvitationEnabled;
        private bool passwordSelfServiceEnforceEnroll;
        private PasswordSelfServiceEnrollPromptFrequency promptUserToEnrollFrequency;

        // Approvals component
        private bool approvalsEnabled;
        private bool approvalsDropdownEnabled;

        // Service notifications component
        private bool serviceNotificationsEnabled;

        // MyMenu component
        private bool myMenuEnabled;
        private bool myMenuWebUIEnabled;
        private bool myMenuMyAccountEnabled;
        private bool myMenuMyApprovalsEnabled;
        private bool myMenuMyRequestsEnabled;
        private bool myMenuAllRequestsEnabled;
        private bool myMenuMyManagedObjectsEnabled;
        private bool myMenuMyDepartmentEnabled;
        private bool myMenuMyTeamEnabled;
        private bool myMenuPssEnabled;
        private bool myMenuPssEnrollEnabled;
        private bool myMenuPssReenrollEnabled;
        private bool myMenuPssDisenrollEnabled;
        private bool myMenuSettingsEnabled;
        private bool myMenuSignOutEnabled;

        /// <summary>
        /// Stays null until PasswordSelfServiceSettings is read, a setter assigns it, or the XML
        /// contains the element. The Internal property exposes that null state to the serializer.
        /// </summary>
        private PasswordSelfServiceComponentSettings passwordSelfServiceSettings;

        #endregion
    }
}
