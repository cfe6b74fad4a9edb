/*
 * Represents one named attribute of a ConfigurationElement without holding a value of its own. It
 * keeps only the parent element and the property name, and every read or write goes back through
 * that parent. Nothing is cached, so each access reflects the element's current state.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.IISAdmin
{
    class ConfigurationAttribute
    {
        #region class methods

        internal ConfigurationAttribute(string initPropertyName, ConfigurationElement initParentElement)
        {
            parentElement = initParentElement;
            propertyName = initPropertyName;
        }

        #endregion class methods

        #region class properties

        #region IsInheritedFromDefaultValue

        internal bool IsInheritedFromDefaultValue
        {
            get
            {
                // Reads the "isDefaultValue" metadata of the property on the parent's underlying
                // element. The unboxing cast throws if that metadata is not a bool.
                return (bool)parentElement.AppHostElement.GetPropertyByName(propertyName).GetMetadata("isDefaultValue");
            }
        }

        #endregion IsInheritedFromDefaultValue

        #region IsProtected

        internal bool IsProtected
        {
            get
            {
                // Reads the "isPropertyEncrypted" metadata in the same way, with the same bool
                // requirement.
                return (bool)parentElement.AppHostElement.GetPropertyByName(propertyName).GetMetadata("isPropertyEncrypted");
            }
        }

        #endregion IsProtected

        #region Name

        internal string Name
        {
            get
            {
                return propertyName;
            }
        }

        #endregion Name

        #region Value

        internal object Value
        {
            get
            {
                // Delegates to the parent element by name, so reads and writes stay consistent
                // with other accessors of that element.
                return parentElement.GetAttributeValue(Name);
            }
            set
            {
                parentElement.SetAttributeValue(Name, value);
            }
        }

        #endregion Value

        #endregion class properties

        #region class members

        private readonly ConfigurationElement parentElement;
        private readonly string propertyName;

        #endregion class members
    }
}
