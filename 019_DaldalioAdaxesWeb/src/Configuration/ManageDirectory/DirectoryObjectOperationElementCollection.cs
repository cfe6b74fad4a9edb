using System;
using System.Configuration;
using System.Diagnostics;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
    /// <summary>
    /// Represents a collection of Adaxes commands.
    /// </summary>
    public class DirectoryObjectOperationElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="DirectoryObjectOperationElement"/>.
        /// </summary>
        /// <returns>A new <see cref="DirectoryObjectOperationElement"/>.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new DirectoryObjectOperationElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="ConfigurationElement"/> to return the key for.</param>
        /// <returns>
        /// An <see cref="Object"/> that acts as the key for the specified <see cref="ConfigurationElement"/>.
        /// </returns>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            // Operations are keyed by Name, so two operations with the same name collide on one
            // key.
            return ((DirectoryObjectOperationElement)element).Name;
        }

        /// <summary>
        /// Adds a configuration element to the configuration element collection.
        /// </summary>
        /// <param name="element">The <see cref="DirectoryObjectOperationElement"/> to add.</param>
        public void Add(DirectoryObjectOperationElement element)
        {
            BaseAdd(element);
        }

        /// <summary>
        /// Clears the configuration element collection.
        /// </summary>
        public void Clear()
        {
            BaseClear();
        }

        /// <summary>
        /// Gets the index of a specified <see cref="DirectoryObjectOperationElement"/> in the collection.
        /// </summary>
        /// <param name="name">The name of the command to search for.</param>
        /// <returns>The index of the specified <see cref="DirectoryObjectOperationElement"/>.</returns>
        public Int32 IndexOf(String name)
        {
            DirectoryObjectOperationElement element = GetOperation(name);

            // Returns -1 when nothing matches, after GetOperation has also tried its custom
            // command fallback.
            return element != null
                ? BaseIndexOf(element)
                : -1;
        }

        /// <summary>
        /// Returns a <see cref="DirectoryObjectOperationElement"/> with a specified name.
        /// </summary>
        /// <param name="name">The name of the operation to return.</param>
        /// <returns>A <see cref="DirectoryObjectOperationElement"/>.</returns>
        public DirectoryObjectOperationElement GetOperation(String name)
        {
            // Checked only in debug builds; a release build passes the name on to BaseGet
            // unchecked.
            Debug.Assert(name != null);

            // An exact key match on the stored name is tried first.
            DirectoryObjectOperationElement element =
                (DirectoryObjectOperationElement)BaseGet(name);

            if (element != null)
            {
                return element;
            }

            Guid commandId;

            // Fallback for custom commands: a name that encodes a command ID matches any stored
            // operation whose name encodes the same ID, even when the two names differ as strings.
            if (OperationNames.IsCustomCommandName(name, out commandId))
            {
                // Linear scan; the first match in collection order wins.
                foreach (DirectoryObjectOperationElement operation in this)
                {
                    Guid operationCommandId;

                    if (OperationNames.IsCustomCommandName(
                            operation.Name, out operationCommandId)
                        && commandId.Equals(operationCommandId))
                    {
                        return operation;
                    }
                }
            }

            // Also reached for a name that is not a custom command name and has no exact match.
            return null;
        }
        
        /// <summary>
        /// Removes a <see cref="DirectoryObjectOperationElement"/> from the collection.
        /// </summary>
        /// <param name="element">The <see cref="DirectoryObjectOperationElement"/> to remove.</param>
        public void Remove(DirectoryObjectOperationElement element)
        {
            // An element that is not in the collection is ignored instead of being passed to
            // BaseRemove.
            if (BaseIndexOf(element) >= 0)
            {
                BaseRemove(GetElementKey(element));
            }
        }
    }
}
