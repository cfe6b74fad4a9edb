using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home
{
    /// <summary>
    /// Configures the home action for creating a new object by copying an existing one.
    /// </summary>
    public class CopyObjectHomeActionElement : TargetObjectHomeActionElement
    {
        #region HomeActionElement overrides

        /// <summary>
        /// Override this in a derived class to return the name of the XML element
        /// representing the particular home action.
        /// </summary>
        /// <returns>The name of the XML element corresponding to the home action.</returns>
        public override string ElementName
        {
            // Must match the XML element name of this action.
            get { return "copyObject"; }
        }

        #endregion


        /// <summary>
        /// Gets or sets a <see cref="ContainerSelectionElement"/> that specifies how a new object
        /// to be created with this command will be placed.
        /// </summary>
        [ConfigurationProperty("targetContainerSelection")]
        public ContainerSelectionElement TargetContainerSelectionInfo
        {
            get
            {
                // Stored under targetContainerSelection, while the create action stores the same
                // type under parentContainerSelectionInfo. The two names are not interchangeable.
                return (ContainerSelectionElement)this["targetContainerSelection"];
            }
            set
            {
                this["targetContainerSelection"] = value;
            }
        }

        /// <summary>
        /// Specifies a distinguished name of an Active Directory class which will be the type
        /// of the new object to be created with the command.
        /// </summary>
        [ConfigurationProperty("objectType", IsRequired = true)]
        public String ObjectType
        {
            get
            {
                // Required: a copy action without objectType fails to load.
                return (String)this["objectType"];
            }
            set
            {
                this["objectType"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to use a custom form to fill in the properties of the new object.
        /// </summary>
        [ConfigurationProperty("useCustomFormView")]
        public Boolean UseCustomFormView
        {
            get
            {
                // No DefaultValue, so this reads as false when the attribute is absent.
                return (Boolean)this["useCustomFormView"];
            }
            set
            {
                this["useCustomFormView"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="DirectoryObjectFormViewElement"/> element that specifies a custom form to be used
        /// instead of the default form "Properties" form when created an object with the command
        /// if the <see cref="UseCustomFormView"/> property is set to <c>true</c>.
        /// </summary>
        [ConfigurationProperty("customFormView")]
        public DirectoryObjectFormViewElement CustomFormView
        {
            get
            {
                // Read whether or not UseCustomFormView is true.
                return (DirectoryObjectFormViewElement)this["customFormView"];
            }
            set
            {
                this["customFormView"] = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="KeyValueConfigurationCollection"/> element that specifies the values
        /// of the properties of the new object to be copied.
        /// The name of each key is the LDAP name of an object property,
        /// while the value represents the server property name of the LDAP property with the same name from the original object.
        /// </summary>
        [ConfigurationProperty("values")]
        [ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
        public KeyValueConfigurationCollection Values
        {
            get
            {
                // The keys are LDAP names on the new object, and the values name properties of the
                // source object, so the two sides may differ. For example, a key of description
                // whose value names the source's department property copies the department into
                // the new object's description.
                return (KeyValueConfigurationCollection)this["values"];
            }
        }
    }
}
