using System;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.App.Logging
{
    /// <summary>
    /// The target object of the operation.
    /// </summary>
    public class OperationTargetObject
    {
        DirectoryObjectKey key;
        string displayName;
        string type;
        bool isNavigating;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationTargetObject"/>
        /// class.
        /// </summary>
        /// <param name="key">The DN or GUID of an object.</param>
        /// <param name="displayName">The display name of the object.</param>
        /// <param name="type">The type of the object.</param>
        /// <param name="isNavigating">True, if the client should redirect to the object.</param>
        public OperationTargetObject(
            DirectoryObjectKey key,
            string displayName,
            string type,
            bool isNavigating)
        {
            // The key is null when the target could not be resolved; displayName and type still
            // come from the log record.
            this.key = key;
            this.displayName = displayName;
            this.type = type;
            this.isNavigating = isNavigating;
        }


        /// <summary>
        /// Gets the DN or GUID of an object.
        /// </summary>
        public DirectoryObjectKey Key
        {
            get { return this.key; }
        }

        /// <summary>
        /// Gets the display name of the object.
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
        }

        /// <summary>
        /// Gets the type of the object.
        /// </summary>
        public string Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Gets a value indicating if the client should redirect to the object.
        /// </summary>
        public bool IsNavigating
        {
            // True only when the target resolved and its type is readable; a backend container
            // must also lie under the root domain naming context.
            get { return this.isNavigating; }
        }
    }
}
