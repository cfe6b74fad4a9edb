/*
 * Client value for one entry of a directory-object column, pairing an object key with its display
 * name and a deleted flag. All three are set once in the constructor.
 */
using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    public class DNColumnClientValue
    {
        private readonly DirectoryObjectKey objectKey;
        private readonly string displayName;
        private readonly bool isDeleted;

        /// <summary>
        /// A null key, or a null or empty display name, throws; isDeleted is not checked.
        /// </summary>
        public DNColumnClientValue(DirectoryObjectKey objectKey, string displayName, bool isDeleted)
        {
            if (objectKey == null)
                throw new ArgumentNullException(nameof(objectKey));
            ExceptionHelper.ThrowIfNullOrEmpty(displayName, nameof(displayName));

            this.objectKey = objectKey;
            this.displayName = displayName;
            this.isDeleted = isDeleted;
        }

        public DirectoryObjectKey ObjectKey => objectKey;

        public string DisplayName => displayName;

        public bool IsDeleted => isDeleted;
    }
}
