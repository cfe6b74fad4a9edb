/*
 * Abstract directory container for a Web UI configuration. Nearly every public property and method
 * hands this object to the static AdmWebUIConfigurationHelper, which reads or writes the matching
 * setting. IsAllowedOn uses the web-server access-control settings to decide whether a given
 * server reference may use this configuration. A built-in flag, set by one constructor or by
 * ReadXml, blocks CreateObject and is written to XML as an attribute. A nested property handler
 * can rewrite the SAML sign-in settings value before it is written.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Utils;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;

namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>Represents an Adaxes Web UI configuration.</summary>
	public abstract class AdmWebUIConfiguration : AdmContainer, IAdmWebUIConfiguration
	{
        /// <summary>
        /// Shared by every instance and registered after the base class handlers in
        /// AddCustomPropertyHandlers, so each configuration gets the SAML handler on top of the
        /// inherited ones.
        /// </summary>
        private static readonly CustomPropertyHandler[] customPropertyHandlers = new CustomPropertyHandler[] {
            new AdmWebUISignInSamlSettingsHandler()
        };

		/// <summary>
		/// True only when the third constructor passes true or ReadXml finds the attribute set to
		/// true. While it is true, CreateObject refuses to run.
		/// </summary>
		private bool isBuiltInConfiguration;
		private const string IsBuiltInConfigurationAttrName = "isBuiltInConfiguration";
		private const int ErrorDsUnwillingToPerform = 8245;

		protected AdmWebUIConfiguration()
		{
		}

		protected AdmWebUIConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry) : base(objectInfo, entry)
		{
		}

		/// <summary>
		/// Chains to the two-argument constructor so the base class sees the same object info and
		/// search result, then records the built-in flag.
		/// </summary>
		protected AdmWebUIConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry, bool isBuiltInConfiguration) : this(objectInfo, entry)
		{
            this.isBuiltInConfiguration = isBuiltInConfiguration;
		}

        #region IAdmWebUIConfiguration Members
        public bool Enabled
        {
            get { return AdmWebUIConfigurationHelper.GetEnabled(this); }
            set { AdmWebUIConfigurationHelper.SetEnabled(this, value); }
        }

        public IAdmWebUISignInAutoLogonSettings SignInAutoLogonSettings
        {
            get { return AdmWebUIConfigurationHelper.GetSignInAutoLogonSettings(this); }
            set { AdmWebUIConfigurationHelper.SetCommonSignInAutoLogonSettings(this, value); }
        }

        public IAdmWebUISignInBruteForceProtectionSettings SignInBruteForceProtectionSettings
        {
            get { return AdmWebUIConfigurationHelper.GetSignInBruteForceProtectionSettings(this); }
            set { AdmWebUIConfigurationHelper.SetSignInBruteForceProtectionSettings(this, value); }
        }

        public IAdmWebUISignInUsernameSettings SignInUsernameSettings
        {
            get { return AdmWebUIConfigurationHelper.GetSignInUsernameSettings(this); }
            set { AdmWebUIConfigurationHelper.SetSignInUsernameSettings(this, value); }
        }

        public IAdmWebUISignInPageCustomizationSettings SignInPageCustomizationSettings
        {
            get { return AdmWebUIConfigurationHelper.GetSignInPageCustomizationSettings(this); }
            set { AdmWebUIConfigurationHelper.SetSignInPageCustomizationSettings(this, value); }
        }

        /// <summary>
        /// The true argument selects the web-server access-control settings. Each get reads them
        /// through the helper again, so IsAllowedOn sees the current values.
        /// </summary>
        public IAdmWebUIAccessControlSettings AccessControlForWebServers
        {
            get { return AdmWebUIConfigurationHelper.GetAccessControlSettings(this, true); }
            set { AdmWebUIConfigurationHelper.SetAccessControlSettings(this, true, value); }
        }

        public IAdmWebUIPageFooterSettings PageFooterSettings
        {
            get { return AdmWebUIConfigurationHelper.GetPageFooterSettings(this); }
            set { AdmWebUIConfigurationHelper.SetPageFooterSettings(this, value); }
        }

        public IAdmWebUIDesignLogoSettings DesignLogoSettings
        {
            get { return AdmWebUIConfigurationHelper.GetDesignLogoSettings(this); }
            set { AdmWebUIConfigurationHelper.SetDesignLogoSettings(this, value); }
        }

        public IAdmWebUIDesignFaviconSettings DesignFaviconSettings
        {
            get { return AdmWebUIConfigurationHelper.GetDesignFaviconSettings(this); }
            set { AdmWebUIConfigurationHelper.SetDesignFaviconSettings(this, value); }
        }

        public IAdmWebUIDesignColorsSettings DesignColorsSettings
        {
            get { return AdmWebUIConfigurationHelper.GetDesignColorsSettings(this); }
            set { AdmWebUIConfigurationHelper.SetDesignColorsSettings(this, value); }
        }

        public IAdmWebUIHelpSupportLinkSettings HelpSupportLinkSettings
        {
            get { return AdmWebUIConfigurationHelper.GetHelpSupportLinkSettings(this); }
            set { AdmWebUIConfigurationHelper.SetHelpSupportLinkSettings(this, value); }
        }

        public IAdmWebUIAdvancedParameters AdvancedParameters
        {
            get { return AdmWebUIConfigurationHelper.GetAdvancedParameters(this); }
            set { AdmWebUIConfigurationHelper.SetAdvancedParameters(this, value); }
        }

        public string InitialBuiltInConfigurationId
        {
            get { return AdmWebUIConfigurationHelper.GetInitialBuiltInConfigurationId(this); }
            set { AdmWebUIConfigurationHelper.SetInitialBuiltInConfigurationId(this, value); }
        }

        public IAdmWebUITranslation[] GetTranslations()
        {
            return AdmWebUIConfigurationHelper.GetTranslations(this);
        }

        public void SetTranslations(IAdmWebUITranslation[] translationsArg)
        {
            AdmWebUIConfigurationHelper.SetTranslations(this, translationsArg);
        }

        /// <summary>
        /// Reads the access-control settings once and branches on their type. Allow-all returns
        /// true. Allow-specific returns true only when the server is in the allowed list.
        /// Deny-specific returns true unless the server is in the denied list, so an empty denied
        /// list allows every server. Any other type throws NotSupportedException.
        /// </summary>
        public bool IsAllowedOn(Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference serverObjRefArg)
        {
            if (serverObjRefArg == null)
                throw new ArgumentNullException("serverObjRefArg");

            IAdmWebUIAccessControlSettings ac = AccessControlForWebServers;

            switch (ac.AccessControlType
                ) {
                case ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROLTYPE_ALLOWALL:
                    return true;

                case ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROLTYPE_ALLOWSPECIFICITEMSONLY: {
                        Interop.Adsi.IAdmObjectReference[] allowedObjRefs = ac.AllowedSpecificItems;
                        return IsObjectReferenceInList(serverObjRefArg, allowedObjRefs);
                    }

                case ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROLTYPE_DENYSPECIFICITEMS: {
                        Interop.Adsi.IAdmObjectReference[] deniedObjRefs = ac.DeniedSpecificItems;
                        return !IsObjectReferenceInList(serverObjRefArg, deniedObjRefs);
                    }

                default:
                    throw new NotSupportedException();
            }
        }


        #endregion IAdmWebUIConfiguration Members

        /// <summary>
        /// Throws before base.CreateObject for a built-in configuration, so no object is created.
        /// </summary>
        protected override void CreateObject(WritePropertiesContext writePropertiesContext)
        {
            if (writePropertiesContext == null)
                throw new ArgumentNullException("writePropertiesContext");

            if (isBuiltInConfiguration) {
                // The Win32 code is converted to a COM HRESULT and raised as a COM exception.
                throw new ComExceptionBuilder(Daldalio.Adaxes.Interop.ComHresult.FromWin32(ErrorDsUnwillingToPerform), null).CreateException();
            }

            base.CreateObject(writePropertiesContext);
        }

        /// <summary>
        /// The attribute is written only when the flag is true. ReadXml treats a missing attribute
        /// as false, so a non-built-in configuration survives the round trip without it.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
    		if (writer == null)
                throw new ArgumentNullException("writer");

    		// Emitted before base.WriteXml, so the attribute comes ahead of anything the base
    		// class writes.
    		if (isBuiltInConfiguration) {
                XmlSerializationHelper.WriteBoolAttribute(writer, IsBuiltInConfigurationAttrName, null, true);
    		}

    		base.WriteXml(writer);
        }

        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // The attribute is read from the current node, so the reader must be positioned on an
            // element.
            if (reader.NodeType != XmlNodeType.Element) {
                throw new ArgumentException(Daldalio.Adaxes.Resources.Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            // Read before base.ReadXml, while the reader is still on the element that carries the
            // attribute.
            isBuiltInConfiguration = XmlSerializationHelper.ReadBoolAttribute(reader, IsBuiltInConfigurationAttrName, null, false);

    		base.ReadXml(reader);
        }

        protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> container)
        {
            base.AddCustomPropertyHandlers(container);
            container.Add(new CustomPropertyHandlerCollection(AdmWebUIConfiguration.customPropertyHandlers));
        }

        /// <summary>
        /// Matches in two passes. The first compares converted references with Equals and needs no
        /// lookup. If that finds nothing, the reference being checked is resolved, and its DN, GUID
        /// and SID are compared against each entry. Example: the server is given by GUID and the
        /// list entry holds only a DN. Equals fails, resolution yields the server's DN, and
        /// DN.AreEqual then returns true.
        /// </summary>
        private static bool IsObjectReferenceInList(Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference objRef, Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference[] list)
        {
            // An empty list returns false at once, so no resolution is attempted.
            if (list.Length == 0) {
                return false;
            }
            AdmObjectReference objReferenceToCheck = AdmObjectReference.ToAdmObjectReference(objRef);

            foreach (Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference currentObjRef in list) {
                AdmObjectReference currentEditableObjRef = AdmObjectReference.ToAdmObjectReference(currentObjRef);

                if (objReferenceToCheck.Equals(currentEditableObjRef)) {
                    return true;
                }
            }

            AdmObjectReference[] objRefArray = {objReferenceToCheck};
            // Resolution fills SearchResult on the reference in the array. If the object cannot be
            // found it stays null and the method answers false.
            AdmObjectReferenceResolver.Instance.ResolveObjectReferences(objRefArray);

            if (objReferenceToCheck.SearchResult == null){
                return false;
            }

            AdmSearchResult ser = objReferenceToCheck.SearchResult;

            string dn = null;
            // A DN-type path already carries the DN. Otherwise the DN comes from the
            // distinguishedName property, if it is present.
            if (ser.AdsPath.PathType == AdsPathType.DN) {
                dn = ser.AdsPath.DN;
            } else {
                AdmSearchResultPropertyCollection props = ser.Properties;
                if (props.Contains("distinguishedName")) {
                    dn = (string)props["distinguishedName"].Value;
                }
            }

            Guid? guid = null;
            if (ser.Properties.Contains("objectGuid")) {
                guid = new Guid((byte[])ser.Properties["objectGuid"].Value);
            }

            Daldalio.Adaxes.Adsi.Sid sid = null;
            if (ser.Properties.Contains("objectSid")) {
                // Builds the SID from the raw objectSid bytes, starting at offset 0.
                sid = new Sid((byte[])ser.Properties["objectSid"].Value, 0);
            }

            // Each identifier is compared only when both the entry and the resolved object have a
            // value for it. An entry matches if any one of its DN, GUID or SID matches.
            foreach (Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference currentObjRef in list) {
                if ((!string.IsNullOrEmpty(currentObjRef.ObjectDN)) && (!string.IsNullOrEmpty(dn))) {
                    if (DN.AreEqual(dn, currentObjRef.ObjectDN))
                        return true;
                }
                if ((!string.IsNullOrEmpty(currentObjRef.ObjectGuid)) && (guid.HasValue)) {
                    if  (guid.Value.Equals(new Guid(currentObjRef.ObjectGuid)))
                        return true;
                }
                if ((!string.IsNullOrEmpty(currentObjRef.ObjectSid)) && (sid != null)) {
                    if (sid.Equals(new Sid(currentObjRef.ObjectSid)))
                        return true;
                }
            }

            return false;
        }

        internal bool IsBuiltInConfiguration
        {
            get { return isBuiltInConfiguration; }
        }

        #region AdmWebUISignInSamlSettingsHandler
        /// <summary>
        /// Only PrepareWrite does any work. The read hooks and WriteProperties are empty, so this
        /// property is read and written by the normal path.
        /// </summary>
        class AdmWebUISignInSamlSettingsHandler : CustomPropertyHandler
        {
            private const string propertyName = "adm-WebUISignInSamlSettings";

            public override IEnumerable<string> GetPropertyNames() {
                return new[] { propertyName };
            }

            public override void PrepareRead(ReadPropertiesContext context) {
            }

            public override void ReadProperties(ReadPropertiesContext context) {
            }

            public override void PrepareWrite(WritePropertiesContext context) {
                ExceptionHelper.ThrowIfNull(context, "context");

                // Acts only when the pending write includes the SAML settings property. A clear
                // operation carries no XML and is passed through unchanged.
                if (context.PropertiesToWrite.ContainsKey(propertyName)) {
                    PropertyModification propModification = context.PropertiesToWrite[propertyName];
                    if (propModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR) {
                        return;
                    }

                    string samlSettingsXml = propModification.GetValue<string>();
                    // When the helper reports that the settings need not be copied, the original
                    // modification is left in place.
                    if (!SamlConfigurationHelper.IsSamlSettingsShouldBeCopied(samlSettingsXml)) {
                        return;
                    }

                    // Parses the incoming XML into a settings object. ChangeModification then
                    // writes it back out as XML.
                    IAdmWebUISignInSamlSettings signInSamlSettings = SamlConfigurationHelper.GetSignInSamlSettingsFrom(samlSettingsXml, false);

                    ChangeModification(context, propModification, signInSamlSettings);
                }
            }

            public override void WriteProperties(WritePropertiesContext context) {
            }

            /// <summary>
            /// Serializes the settings with the XML serializer and swaps in a new modification. The
            /// new one keeps the original name, property type and control code but carries the new
            /// XML. The dictionary entry is replaced under the same key, so WriteProperties later
            /// writes the new value.
            /// </summary>
            private static void ChangeModification(WritePropertiesContext context, PropertyModification oldModification, IAdmWebUISignInSamlSettings samlSettings) {
                string samlSettingsXml = XmlSerializationHelper.SerializeObjectByXmlSerializer(samlSettings);

                PropertyModification newModification = new PropertyModification(
                    oldModification.PropertyName,
                    oldModification.PropertyType,
                    oldModification.ControlCode,
                    samlSettingsXml);

                context.PropertiesToWrite[propertyName] = newModification;
            }

        }
        #endregion //AdmWebUISignInSamlSettingsHandler

    }
}
