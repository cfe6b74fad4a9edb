using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
    /// <summary>
    /// Legacy collection of directory object type elements, keyed by the type name regardless of
    /// case.
    /// </summary>
    public class DirectoryObjectTypeElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Returns the element whose name is exactly <paramref name="objectTypeName"/> (ignoring
        /// case), or null.
        /// </summary>
        public DirectoryObjectTypeElement GetExactObjectTypeElement(string objectTypeName)
        {
            if (string.IsNullOrEmpty(objectTypeName))
            {
                return null;
            }

            return (DirectoryObjectTypeElement)BaseGet(objectTypeName.ToUpperInvariant());
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DirectoryObjectTypeElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Directory object type keys are not case-sensitive.
            return ((DirectoryObjectTypeElement)element).Name.ToUpperInvariant();
        }
    }
}
