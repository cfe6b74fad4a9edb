using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// Configures the home action for creating a new Active Directory object.
    /// </summary>
    public class CreateObjectHomeActionElement : HomeActionElement
    {
        /// <summary>
        /// Override this in a derived class to return the name of the XML element
        /// representing the particular home action.
        /// </summary>
        /// <returns>The name of the XML element corresponding to the home action.</returns>
        public override string ElementName
        {
            // Must match the XML element name of this action. This class derives from
            // HomeActionElement, not TargetObjectHomeActionElement.
            get { return "createObject"; }
        }

        /// <summary>
        /// Specifies a distinguished name of an Active Directory class for creating an object of this type.
        /// </summary>
        [ConfigurationProperty("objectType", IsRequired = true)]
        public string ObjectType
        {
            get
            {
                // Required: a create action without objectType fails to load.
                return (string)this["objectType"];
            }
            set
            {
                this["objectType"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="ContainerSelectionElement"/> that specifies how a new object
        /// to be created with this command will be placed.
        /// </summary>
        [ConfigurationProperty("parentContainerSelectionInfo")]
        public ContainerSelectionElement ParentContainerSelectionInfo
        {
            get
            {
                // Read from parentContainerSelectionInfo, while the copy action uses
                // targetContainerSelection for the same type.
                return (ContainerSelectionElement)this["parentContainerSelectionInfo"];
            }
            set
            {
                this["parentContainerSelectionInfo"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to use a custom form to fill in the properties of the new object.
        /// </summary>
        [ConfigurationProperty("useCustomFormView")]
        public bool UseCustomFormView
        {
            get
            {
                // No DefaultValue, so this reads as false when the attribute is absent.
                return (bool)this["useCustomFormView"];
            }
            set
            {
                this["useCustomFormView"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="DirectoryObjectFormViewElement"/> element that specifies a custom form to be used
        /// instead of the default form "Properties" form when created an object of the type specified by the value of the
        /// <see cref="ObjectType"/> property are created. This property has effect only if the value of the
        /// <see cref="UseCustomFormView"/> property is <c>true</c>.
        /// </summary>
        [ConfigurationProperty("customFormView")]
        public DirectoryObjectFormViewElement CustomFormView
        {
            get
            {
                // Read whatever UseCustomFormView is; only that flag decides whether the form
                // applies.
                return (DirectoryObjectFormViewElement)this["customFormView"];
            }
            set
            {
                this["customFormView"] = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="KeyValueConfigurationCollection"/> element that specifies default values for properties of new objects
        /// created with this command.
        /// The name of each key is the LDAP name of an object property,
        /// while the value represents an unchanged value of the property.
        /// </summary>
        [ConfigurationProperty("defaultValues")]
        [ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
        public KeyValueConfigurationCollection DefaultValues
        {
            get
            {
                // The values are taken as written, not mapped from another object as in the copy
                // action's Values. For example, a key of department with the value Sales gives
                // every new object that department.
                return (KeyValueConfigurationCollection)this["defaultValues"];
            }
        }

        /// <summary>
        /// Builds the home page action this element describes, for the given request.
        /// </summary>
        public override HomeAction CreateAction(IHttpContext context)
        {
            return new CreateObjectHomeAction(this, context);
        }
    }
}
