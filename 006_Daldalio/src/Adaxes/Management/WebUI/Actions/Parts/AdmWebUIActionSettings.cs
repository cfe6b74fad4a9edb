using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.O365;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
    /// <summary>
    /// Represents the
    /// <see cref="AdmWebUIChangePasswordAction.CustomizedSettings">
    /// customization of settings</see>
    /// of the <see cref="AdmWebUIChangePasswordAction">
    /// WebUI.Actions.AdmWebUIChangePasswordAction</see> action configuration object
    /// that can be customized with WebUI.Base.AdmWebUIChangePasswordSettings objects.
    /// </summary>
    public class AdmWebUIChangePasswordSettingsCustomization
        : AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIChangePasswordSettingsCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUIChangePasswordSettings}.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // Getter.
            get { return overrideDefaults; }

            // Setter.
            set { overrideDefaults = value; }
        }
        /// <summary>
        /// This flag is stored independently of customizedValue, so it can be true while no
        /// customized value has been saved.
        /// </summary>
        private bool overrideDefaults = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUIChangePasswordSettings}.CustomizedValue" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUIChangePasswordSettings CustomizedValue
        {
            // Getter.
            get { return customizedValue ?? new AdmWebUIChangePasswordSettings(); }

            // Setter.
            set { customizedValue = (AdmWebUIChangePasswordSettings)value; }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUISettingsCustomization.CustomizedValue
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIChangePasswordSettings CustomizedValueInternal
        {
            // Getter.
            get { return customizedValue; }

            // Setter.
            set { customizedValue = value; }
        }
        /// <summary>
        /// Null means no customized value is stored; CustomizedValue then returns a new default
        /// object and the XML gets no customizedValue element.
        /// </summary>
        private AdmWebUIChangePasswordSettings customizedValue;
    }

    /// <summary>
    /// Represents the
    /// <see cref="AdmWebUICustomCommandAction.CustomizedSettings">
    /// customization of settings</see>
    /// of the <see cref="AdmWebUICustomCommandAction">
    /// WebUI.Actions.AdmWebUICustomCommandAction</see> action configuration object
    /// that can be customized with WebUI.Base.AdmWebUICustomCommandSettings objects.
    /// </summary>
    [Serializable]
    public class AdmWebUICustomCommandSettingsCustomization 
        : Interop.Adsi.Management.WebUI.Actions.IAdmWebUICustomCommandSettingsCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomCommandSettings}.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // Getter.
            get { return overrideDefaults; }

            // Setter.
            set { overrideDefaults = value; }
        }
        /// <summary>
        /// This flag defaults to false and is written as the overrideDefaults attribute.
        /// </summary>
        private bool overrideDefaults = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomCommandSettings}.CustomizedValue" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomCommandSettings CustomizedValue
        {
            // Getter.
            get { return customizedValue ?? new AdmWebUICustomCommandSettings(); }

            // Setter.
            set { customizedValue = (AdmWebUICustomCommandSettings)value; }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUISettingsCustomization.CustomizedValue
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUICustomCommandSettings CustomizedValueInternal
        {
            // Getter.
            get { return customizedValue; }

            // Setter.
            set { customizedValue = value; }
        }
        /// <summary>
        /// Null means nothing was customized; the public getter returns a new default settings
        /// object and does not store it.
        /// </summary>
        private AdmWebUICustomCommandSettings customizedValue;
    }

    /// <summary>
    /// Represents the
    /// <see cref="AdmWebUICustomMessageAction.CustomizedSettings">customization of the settings</see>
    /// of the <see cref="AdmWebUICustomMessageAction">WebUI.Actions.AdmWebUICustomMessageAction</see>
    /// action configuration object that can be customized with <see cref="AdmWebUICustomMessage"/> objects.
    ///</summary>
    public class AdmWebUICustomMessageCustomization : 
        AdmWebUIConfigurationSettingsContainer, Interop.Adsi.Management.WebUI.Actions.IAdmWebUICustomMessageCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomMessage}.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // This flag is independent of the stored message and keeps its value even while
            // customMessage is null.
            get { return overrideDefaults; }

            set { overrideDefaults = value; }
        }

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomMessage}.CustomizedValue" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUICustomMessage CustomizedValue
        {
            get
            {
                // A new default message is returned while none is stored, but it is not kept, so
                // changing it does not change this object.
                return customMessage ?? new AdmWebUICustomMessage();
            }

            set
            {
                // Any value that is not an AdmWebUICustomMessage makes this cast throw an
                // InvalidCastException, so only that class can be assigned.
                customMessage = (AdmWebUICustomMessage) value;
            }
        }

        // Properties

        /// <summary>
        /// Provides the value
        /// of <see cref="AdmWebUICustomMessageCustomization.CustomizedValue" /> to be serialized,
        /// instead of the underlying collection.
        /// </summary>
        /// <remarks>For serialization and deserialization purposes only. Not intended for direct use.</remarks>
        [XmlElement("customizedView", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUICustomMessage CustomMessageInternal
        {
            get
            {
                return customMessage;
            }

            set
            {
                // This is the same field as CustomizedValue but saved under the element name
                // customizedView, not customizedValue.
                customMessage = value;
            }
        }

        private bool overrideDefaults;

        /// <summary>
        /// Null means no message is stored, so no customizedView element is written.
        /// </summary>
        private AdmWebUICustomMessage customMessage;

    }

    /// <summary>
    /// Represents the
    /// <see cref="AdmWebUIResetPasswordAction.CustomizedSettings">
    /// customization of settings</see>
    /// of the <see cref="AdmWebUIResetPasswordAction">
    /// WebUI.Actions.AdmWebUIResetPasswordAction</see> action configuration object
    /// that can be customized with WebUI.Base.AdmWebUIResetPasswordSettings objects.
    /// </summary>
    public class AdmWebUIResetPasswordSettingsCustomization 
        : AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIResetPasswordSettingsCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUIResetPasswordSettings}.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // Getter.
            get { return overrideDefaults; }

            // Setter.
            set { overrideDefaults = value; }
        }
        /// <summary>
        /// This flag defaults to false, so loaded XML without the overrideDefaults attribute keeps
        /// the defaults.
        /// </summary>
        private bool overrideDefaults = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Base.IAdmWebUIResetPasswordSettings}.CustomizedValue" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUIResetPasswordSettings CustomizedValue
        {
            // Getter.
            get { return customizedValue ?? new AdmWebUIResetPasswordSettings(); }

            // Setter.
            set { customizedValue = (AdmWebUIResetPasswordSettings)value; }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUISettingsCustomization.CustomizedValue
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIResetPasswordSettings CustomizedValueInternal
        {
            // Getter.
            get { return customizedValue; }

            // Setter.
            set { customizedValue = value; }
        }
        /// <summary>
        /// Null means no override is stored; CustomizedValue then returns a new default object that
        /// is not kept.
        /// </summary>
        private AdmWebUIResetPasswordSettings customizedValue;
    }

    /// <summary>
    /// Defines the ability to set
    /// a <see cref="Daldalio.Adaxes.Adsi.AdmObjectReference">reference to the target container</see>.
    /// The reference can be either <see cref="AdmWebUICopyObjectAction">Copy</see>
    /// or <see cref="AdmWebUIMoveObjectAction">Move</see> target container as an example.
    /// </summary>
    public class AdmWebUITargetContainerSelection :
        AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection2,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection
    {
        // Properties

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.RootContainerEnabled" />
        [XmlAttribute("rootContainerEnabled")]
        public bool RootContainerEnabled
        {
            // Getter.
            get { return rootContainerEnabled; }

            // Setter.
            set { rootContainerEnabled = value; }
        }
        /// <summary>
        /// A missing rootContainerEnabled attribute leaves this false.
        /// </summary>
        private bool rootContainerEnabled = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.RootContainer" />
        [XmlIgnore]
        public Interop.Adsi.IAdmObjectReference RootContainer
        {
            // Getter.
            get { return rootContainer; }

            // Setter.
            set
            {
                // Null clears the root container; without this check the conversion below would be
                // handed null.
                if (value == null)
                {
                    rootContainer = null;
                    return;
                }

                // Any interface implementation is turned into an AdmObjectReference, so the value
                // can be serialized through RootContainerInternal.
                rootContainer = AdmObjectReference.ToAdmObjectReference(value);
            }
        }
        private AdmObjectReference rootContainer;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.ExcludeRootContainerSelectionEnabled" />
        [XmlAttribute("excludeRootContainerSelectionEnabled")]
        public bool ExcludeRootContainerSelectionEnabled
        {
            // Getter.
            get { return excludeRootContainerSelectionEnabled; }

            // Setter.
            set { excludeRootContainerSelectionEnabled = value; }
        }
        private bool excludeRootContainerSelectionEnabled = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.DefaultContainerEnabled" />
        [XmlAttribute("defaultContainerEnabled")]
        public bool DefaultContainerEnabled
        {
            // Getter.
            get { return defaultContainerEnabled; }

            // Setter.
            set { defaultContainerEnabled = value; }
        }
        private bool defaultContainerEnabled = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.DefaultContainerForceUseEnabled" />
        [XmlAttribute("defaultContainerForceUseEnabled")]
        public bool DefaultContainerForceUseEnabled
        {
            // Getter.
            get { return defaultContainerForceUseEnabled; }

            // Setter.
            set { defaultContainerForceUseEnabled = value; }
        }
        private bool defaultContainerForceUseEnabled = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.DefaultContainer" />
        [XmlIgnore]
        public Interop.Adsi.IAdmObjectReference DefaultContainer
        {
            // Getter.
            get { return defaultContainer; }

            // Setter.
            set
            {
                if (value == null)
                {
                    defaultContainer = null;
                    return;
                }

                // A converted reference is stored so that DefaultContainerInternal can serialize
                // it.
                defaultContainer = AdmObjectReference.ToAdmObjectReference(value);
            }
        }
        private AdmObjectReference defaultContainer;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.SelectOnlyOrganizationalUnitsEnabled" />
        [XmlAttribute("selectOnlyOrganizationalUnitsEnabled")]
        public bool SelectOnlyOrganizationalUnitsEnabled
        {
            // Getter.
            get { return selectOnlyOrganizationalUnitsEnabled; }

            // Setter.
            set { selectOnlyOrganizationalUnitsEnabled = value; }
        }
        private bool selectOnlyOrganizationalUnitsEnabled;
        
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.LdapFilterEnabled" />
        [XmlAttribute("ldapFilterEnabled")]
        public bool LdapFilterEnabled
        {
            // Getter.
            get { return this.ldapFilterEnabled; }

            // Setter.
            set { this.ldapFilterEnabled = value; }
        }
        private bool ldapFilterEnabled;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.LdapFilter" />
        [XmlAttribute("ldapFilter")]
        public string LdapFilter
        {
            // Getter.
            get { return this.ldapFilter; }

            // Setter.
            set { this.ldapFilter = value; }
        }
        private string ldapFilter;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.AutoStartSearchEnabled" />
        [XmlAttribute("autoStartSearchEnabled")]
        public bool AutoStartSearchEnabled
        {
            // Getter.
            get { return autoStartSearchEnabled; }

            // Setter.
            set { autoStartSearchEnabled = value; }
        }
        /// <summary>
        /// This is the only flag here that defaults to true, so XML without autoStartSearchEnabled
        /// still starts the search.
        /// </summary>
        bool autoStartSearchEnabled = true;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection.ColumnsCustomization" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUIColumnSettingsCustomization ColumnsCustomization
        {
            // Getter.
            get { return columnsCustomization ?? new AdmWebUIColumnSettingsCustomization(); }

            // Setter.
            set { columnsCustomization = (AdmWebUIColumnSettingsCustomization)value; }
        }
        /// <summary>
        /// Null means no column customization is stored and the columnsCustomization element is
        /// left out.
        /// </summary>
        private AdmWebUIColumnSettingsCustomization columnsCustomization;

        public void PingIAdmWebUITargetContainerSelection2()
        {
            // no-op
        }

        internal override void AfterDeserialization(IAfterDeserializationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The base step runs first, before this object's own references are queued.
            base.AfterDeserialization(context);

            // Only references that are set are queued; a container left null needs nothing
            // resolved.
            if (this.RootContainer != null)
            {
                // References read from XML are registered with the context so they can be resolved
                // after the whole tree is loaded.
                context.AddAdmObjectReferencesToResolve(this.rootContainer);
            }

            if (this.DefaultContainer != null)
            {
                context.AddAdmObjectReferencesToResolve(this.defaultContainer);
            }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUITargetContainerSelection.RootContainer property
        /// to be serialized as a string.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlAttribute("rootContainer")]
        public string RootContainerInternal
        {
            // Getter.
            get
            {
                // A null reference gives a null string, so the serializer leaves out the
                // rootContainer attribute.
                if (this.rootContainer != null)
                {
                    return this.rootContainer.Serialize();
                }

                return null;
            }

            // Setter.
            set
            {
                // A missing attribute leaves the root container null rather than building a
                // reference from an empty value.
                if (value == null)
                {
                    this.rootContainer = null;
                }
                else
                {
                    // The reference built from the string is queued for resolution in
                    // AfterDeserialization.
                    this.rootContainer =
                        new AdmObjectReference(value);
                }
            }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUITargetContainerSelection.DefaultContainer property
        /// to be serialized as a string.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlAttribute("defaultContainer")]
        public string DefaultContainerInternal
        {
            // Getter.
            get
            {
                // A null reference gives a null string, so no defaultContainer attribute is
                // written.
                if (this.defaultContainer != null)
                {
                    return this.defaultContainer.Serialize();
                }

                return null;
            }

            // Setter.
            set
            {
                // A missing defaultContainer attribute is kept as null.
                if (value == null)
                {
                    this.defaultContainer = null;
                }
                else
                {
                    this.defaultContainer =
                        new AdmObjectReference(value);
                }
            }
        }
        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUITargetContainerSelection.ColumnsCustomization
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("columnsCustomization", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
        {
            // Getter.
            get { return columnsCustomization; }

            // Setter.
            set { columnsCustomization = value; }
        }
    }

    /// <summary>
    /// Defines the base functionality
    /// to allow a user to select an organizational unit
    /// where to copy or move an object (
    /// <see cref="AdmWebUIMoveObjectAction"/> and
    /// <see cref="AdmWebUICopyObjectAction"/>).
    /// </summary>
    public abstract class AdmWebUITargetContainerFormAction : AdmWebUIAction
    {
        // Creation.

        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <remarks>
        /// This constructor is used for deserialization.
        /// </remarks>
        protected AdmWebUITargetContainerFormAction()
        {}

        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// <i>id</i> is <see cref="System.Guid.Empty"/>.
        /// </exception>
        /// <remarks>
        /// This constructor is used for serialization.
        /// </remarks>
        /// <inheritdoc/>
        protected AdmWebUITargetContainerFormAction(Guid id, string displayName, string description,
            string confirmation, bool enabled) : base(id, displayName, description, confirmation, enabled)
        {}

        /// <summary>
        /// Adds child containers
        /// to the provided collection.
        /// </summary>
        /// <param name="children">
        /// The collection to be filled with child containers.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <i>children</i> is a <c>null</c> reference.
        /// </exception>
        /// <remarks>
        /// This method adds 
        /// <see cref="TargetContainerSelection">target container selection</see>
        /// container and the <see cref="FormCustomization"/>.
        /// </remarks>
        protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            // Rejecting null up front means the base call never gets a missing list.
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }

            base.AddChildContainers(children);

            // Both parts are always added, because the setters below never leave either of them
            // null.
            children.Add(this.targetContainerSelection);
            // The form customization is added after the target container selection, so it is
            // always the last child.
            children.Add(this.formCustomization);
        }

        // Properties

        /// <inheritdoc cref="IAdmWebUITargetContainerFormAction.TargetContainerSelection" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection TargetContainerSelection
        {
            // Never null, because the field is initialized and its serialization setter replaces
            // null with a new default.
            get { return targetContainerSelection; }
        }

        /// <inheritdoc cref="IAdmWebUITargetContainerFormAction.FormCustomization" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization FormCustomization
        {
            get { return this.formCustomization; }
        }

        /// <summary>
        /// Provides the value
        /// of the <see cref="AdmWebUITargetContainerFormAction.TargetContainerSelection">
        /// WebUI.Actions.AdmWebUITargetContainerFormAction.TargetContainerSelection</see>
        /// to be serialized, instead of the underlying container.
        /// </summary>
        /// <remarks>
        /// <para>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </para>
        /// </remarks>
        [XmlElement("targetContainerSelection", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUITargetContainerSelection TargetContainerSelectionInternal
        {
            // Getter.
            get { return targetContainerSelection; }

            // Setter.
            set { targetContainerSelection = value ?? new AdmWebUITargetContainerSelection(); }
        }

        /// <summary>
        /// Provides the value
        /// of the <see cref="AdmWebUITargetContainerFormAction.FormCustomization">
        /// WebUI.Actions.AdmWebUITargetContainerFormAction.FormCustomization</see>
        /// to be serialized, instead of the underlying container.
        /// </summary>
        /// <remarks>
        /// <para>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </para>
        /// </remarks>
        [XmlElement("formCustomization", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIFormCustomization FormCustomizationInternal
        {
            // Getter.
            get { return this.formCustomization; }

            // Setter.
            set { this.formCustomization = value ?? new AdmWebUIFormCustomization(); }
        }

        // Fields

        private AdmWebUITargetContainerSelection targetContainerSelection = new AdmWebUITargetContainerSelection();
        /// <summary>
        /// Both parts start as defaults, so an action loaded from XML without their elements still
        /// has usable objects.
        /// </summary>
        private AdmWebUIFormCustomization formCustomization = new AdmWebUIFormCustomization();
    }

    /// <summary>
    /// Represents the
    /// <see cref="AdmWebUIMoveExchangeMailboxAction.CustomizedSettings">
    /// customization of settings</see>
    /// of the <see cref="AdmWebUIMoveExchangeMailboxAction">
    /// WebUI.Actions.AdmWebUIMoveExchangeMailboxAction</see> action configuration object
    /// that can be customized with WebUI.Base.AdmWebUIMoveExchangeMailboxSettings objects.
    /// </summary>
    public class AdmWebUIMoveExchangeMailboxSettingsCustomization 
        : AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIMoveExchangeMailboxSettingsCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIMoveExchangeMailboxSettings}.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // Getter.
            get { return overrideDefaults; }

            // Setter.
            set { overrideDefaults = value; }
        }
        /// <summary>
        /// This flag defaults to false, so XML without overrideDefaults keeps the default
        /// mailbox-move settings.
        /// </summary>
        private bool overrideDefaults = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIMoveExchangeMailboxSettings}.CustomizedValue" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Exchange.IAdmWebUIMoveExchangeMailboxSettings CustomizedValue
        {
            // Getter.
            get { return customizedValue ?? new AdmWebUIMoveExchangeMailboxSettings(); }

            // Setter.
            set { customizedValue = (AdmWebUIMoveExchangeMailboxSettings)value; }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUISettingsCustomization.CustomizedValue
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIMoveExchangeMailboxSettings CustomizedValueInternal
        {
            // Getter.
            get { return customizedValue; }

            // Setter.
            set { customizedValue = value; }
        }
        /// <summary>
        /// Null means no override is stored and the customizedValue element is left out.
        /// </summary>
        private AdmWebUIMoveExchangeMailboxSettings customizedValue;
    }

    /// <summary>
    /// Represents the
    /// <see cref="AdmWebUIModifyO365PropertiesAction.CustomizedSettings">
    /// customization of settings</see>
    /// of the <see cref="AdmWebUIModifyO365PropertiesAction">
    /// WebUI.Actions.AdmWebUIModifyO365PropertiesAction</see> action configuration object
    /// that can be customized with WebUI.Base.AdmWebUIO365PropertiesSettings objects.
    /// </summary>
    public class AdmWebUIO365PropertiesSettingsCustomization 
        : AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIO365PropertiesSettingsCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365PropertiesSettings}.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // Getter.
            get { return overrideDefaults; }

            // Setter.
            set { overrideDefaults = value; }
        }
        /// <summary>
        /// This flag defaults to false, so XML without overrideDefaults keeps the default settings.
        /// </summary>
        private bool overrideDefaults = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUISettingsCustomization{Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365PropertiesSettings}.CustomizedValue" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.O365.IAdmWebUIO365PropertiesSettings CustomizedValue
        {
            // Getter.
            get { return customizedValue ?? new AdmWebUIO365PropertiesSettings(); }

            // Setter.
            set { customizedValue = (AdmWebUIO365PropertiesSettings)value; }
        }

        /// <summary>
        /// Provides the value
        /// of the WebUI.Actions.Parts.AdmWebUISettingsCustomization.CustomizedValue
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIO365PropertiesSettings CustomizedValueInternal
        {
            // Getter.
            get { return customizedValue; }

            // Setter.
            set { customizedValue = value; }
        }
        /// <summary>
        /// Null means no override is stored; CustomizedValue returns a new default object that is
        /// not kept.
        /// </summary>
        private AdmWebUIO365PropertiesSettings customizedValue;
    }

    /// <summary>
    /// Represents the settings customization
    /// of the <see cref="AdmWebUIRestoreObjectAction">restore an object action</see>.
    /// </summary>
    public class AdmWebUIRestoreObjectSettingsCustomization : 
        AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIRestoreObjectSettingsCustomization
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUIOverrideableSettingsCustomization.OverrideDefaults" />
        [XmlAttribute("overrideDefaults")]
        public bool OverrideDefaults
        {
            // Getter.
            get { return overrideDefaults; }

            // Setter.
            set { overrideDefaults = value; }
        }
        /// <summary>
        /// This flag defaults to false, so XML without overrideDefaults keeps the default restore
        /// settings.
        /// </summary>
        private bool overrideDefaults = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUIOverrideableSettingsCustomization.Settings" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Base.IAdmWebUIRestoreObjectSettings CustomizedValue
        {
            // Getter.
            get { return customizedValue ?? new AdmWebUIRestoreObjectSettings(); }

            // Setter.
            set { customizedValue = (AdmWebUIRestoreObjectSettings)value; }
        }

        /// <summary>
        /// Provides the Settings
        /// to be serialized, instead of the underlying collection.
        /// </summary>
        /// <remarks>
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </remarks>
        [XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIRestoreObjectSettings CustomizedValueInternal
        {
            // Getter.
            get { return customizedValue; }

            // Setter.
            set { customizedValue = value; }
        }
        /// <summary>
        /// Null means no restore settings are stored and the customizedValue element is left out.
        /// </summary>
        private AdmWebUIRestoreObjectSettings customizedValue;
    }

    /// <summary>
    /// Represents the basic settings of 
    /// the <see cref="AdmWebUIRestoreObjectAction">restore item action</see>.
    /// </summary>
    public class AdmWebUIRestoreObjectSettings : AdmWebUIConfigurationSettingsContainer, 
        Interop.Adsi.Management.WebUI.Base.IAdmWebUIRestoreObjectSettings
    {
        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Base.IAdmWebUIRestoreObjectSettings.AlwaysUseOriginalName"/>
        [XmlAttribute("alwaysUseOriginalName")]
        public bool AlwaysUseOriginalName
        {
            // Getter.
            get { return alwaysUseOriginalName; }

            // Setter.
            set { alwaysUseOriginalName = value; }
        }
        /// <summary>
        /// This flag defaults to false.
        /// </summary>
        private bool alwaysUseOriginalName = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Base.IAdmWebUIRestoreObjectSettings.AlwaysRestoreToLastKnownLocation"/>
        [XmlAttribute("alwaysRestoreToLastKnownLocation")]
        public bool AlwaysRestoreToLastKnownLocation
        {
            // Getter.
            get { return alwaysRestoreToLastKnownLocation; }

            // Setter.
            set { alwaysRestoreToLastKnownLocation = value; }
        }
        /// <summary>
        /// This flag defaults to false.
        /// </summary>
        private bool alwaysRestoreToLastKnownLocation = false;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Base.IAdmWebUIRestoreObjectSettings.TargetContainerSelection"/>
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection TargetContainerSelection
        {
            // Getter.
            get { return this.targetContainerSelection ?? new AdmWebUITargetContainerSelection(); }

            // Setter.
            set { this.targetContainerSelection = (AdmWebUITargetContainerSelection)value; }
        }

        /// <inheritdoc cref="AdmWebUIRestoreObjectSettings.TargetContainerSelection"/>
        [XmlElement("targetContainerSelection", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUITargetContainerSelection TargetContainerSelectionInternal
        {
            // Getter.
            get { return this.targetContainerSelection; }

            // Setter.
            set { this.targetContainerSelection = value; }
        }
        /// <summary>
        /// Unlike the form action this may stay null, and then the public getter returns a new
        /// default selection on each call without storing it.
        /// </summary>
        private AdmWebUITargetContainerSelection targetContainerSelection;
    }
}
