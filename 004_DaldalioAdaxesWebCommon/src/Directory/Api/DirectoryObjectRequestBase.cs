/*
 * Request models that each carry a DirectoryObjectKey naming the directory object an operation
 * targets. The key is marked [Required], so DataAnnotations validation reports a request without
 * it. The abstract base also offers a protected empty constructor for derived classes. The two
 * concrete requests do not inherit the base: they repeat the same field and property, and their
 * only constructor takes the key.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Common.Directory.Api
{
    public abstract class DirectoryObjectRequestBase
    {
        private DirectoryObjectKey directoryObject;

        protected DirectoryObjectRequestBase()
        {
        }

        protected DirectoryObjectRequestBase(DirectoryObjectKey directoryObject)
        {
            this.directoryObject = directoryObject;
        }

        /// <summary>
        /// Validation reads [Required] on this property, so a null key fails validation even though
        /// the setter accepts null.
        /// </summary>
        [Required]
        public DirectoryObjectKey DirectoryObject
        {
            get
            {
                return this.directoryObject;
            }
            set
            {
                this.directoryObject = value;
            }
        }
    }


    public class GetPasswordPolicyRequest
    {
        private DirectoryObjectKey directoryObject;

        /// <summary>
        /// This is the only constructor, so the key must be given when the object is built; the
        /// public setter can still replace it later.
        /// </summary>
        public GetPasswordPolicyRequest(DirectoryObjectKey directoryObject)
        {
            this.directoryObject = directoryObject;
        }

        [Required]
        public DirectoryObjectKey DirectoryObject
        {
            get
            {
                return this.directoryObject;
            }
            set
            {
                this.directoryObject = value;
            }
        }
    }


    public class GeneratePasswordRequest
    {
        private DirectoryObjectKey directoryObject;

        public GeneratePasswordRequest(DirectoryObjectKey directoryObject)
        {
            this.directoryObject = directoryObject;
        }

        [Required]
        public DirectoryObjectKey DirectoryObject
        {
            get
            {
                return this.directoryObject;
            }
            set
            {
                this.directoryObject = value;
            }
        }
    }
}
