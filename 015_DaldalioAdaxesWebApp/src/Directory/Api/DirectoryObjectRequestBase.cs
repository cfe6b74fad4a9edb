using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
    /// <summary>
    /// Base class for request models that work with directory object operations.
    /// </summary>
    public abstract class DirectoryObjectRequestBase
    {
        /// <summary>
        /// Stays null after the parameterless constructor until a serializer or caller sets
        /// ObjectKey.
        /// </summary>
        private DirectoryObjectKey objectKey;

        // maintain (de)serialization
        protected DirectoryObjectRequestBase()
        {
        }

        /// <summary>
        /// Only this constructor rejects a null key, and the public setter can still assign null
        /// later.
        /// </summary>
        protected DirectoryObjectRequestBase( DirectoryObjectKey objectKey )
        {
            if ( objectKey == null )
            {
                throw new ArgumentNullException( "objectKey" );
            }

            this.objectKey = objectKey;
        }

        /// <summary>
        /// The directory object key.
        /// </summary>
        public DirectoryObjectKey ObjectKey
        {
            get { return objectKey; }
            set { objectKey = value; }
        }
    }
}
