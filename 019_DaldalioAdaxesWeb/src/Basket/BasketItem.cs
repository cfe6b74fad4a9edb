using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Basket
{
    /// <summary>
    /// Represents an item of the <see cref="BasketItemCollection"/> collection.
    /// </summary>
    [Serializable]
    public class BasketItem
    {
        /// <summary>
        /// Kept as a private copy; the constructor and GetObjectId both copy, so outside code
        /// cannot change the stored id.
        /// </summary>
        private byte[] objectId;
        private string objectName;

        /// <summary>
        /// Creates a new instance of the <see cref="BasketItem"/> class.
        /// </summary>
        /// <param name="objectId">The Adaxes object identifier.</param>
        /// <param name="objectName">The object full name.</param>
        /// <exception cref="ArgumentNullException"><paramref name="objectId"/>
        /// or <paramref name="objectName"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="objectName"/>
        /// is <see cref="string.Empty"/>.</exception>
        public BasketItem(byte[] objectId, string objectName)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(objectName, "objectName");

            // Copied so that later changes to the caller's array cannot change this item's
            // identity or its key in a collection.
            this.objectId = new byte[objectId.Length];
            objectId.CopyTo(this.objectId, 0);
            this.objectName = objectName;
        }

        /// <summary>
        /// Gets the Adaxes object name.
        /// </summary>
        public string ObjectName
        {
            get { return objectName; }
        }

        /// <summary>
        /// Gets the object identifier.
        /// </summary>
        /// <returns>The binary object identifier.</returns>
        public byte[] GetObjectId()
        {
            // A copy is returned because collections use the id as a dictionary key; changing the
            // stored array would break lookups.
            byte[] retval = new byte[this.objectId.Length];
            this.objectId.CopyTo(retval, 0);

            return retval;
        }
    }
}
