using System;

using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Web.Directory
{
    /// <summary>
    /// Provides information on a directory object whose unique identifier is represented by a guid.
    /// </summary>
    public sealed class DirectoryObjectContext
    {
        private string objectClass;
        private IAdmTop directoryObject;
        private IAdmObjectSnapshot snapshot;


        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectContext"/> class with the specified AD LDS directory object.
        /// </summary>
        /// <param name="directoryObject">The directory object that provides an entry for the context.</param>
        /// 
        /// <exception cref="ArgumentNullException">
        /// <paramref name="directoryObject"/> is <b>null</b>.
        /// </exception>
        public DirectoryObjectContext(IAdmTop directoryObject)
        {
            if (directoryObject == null)
                throw new ArgumentNullException("directoryObject");
            this.directoryObject = directoryObject;
        }

        /// <summary>
        /// Gets the directory object which is described by the calling context.
        /// </summary>
        /// <returns>
        /// The directory object which is described by the calling context.
        /// </returns>
        public IAdmTop DirectoryObject
        {
            get { return this.directoryObject; }
        }


        /// <summary>
        /// Gets the most derived object class of the current directory object.
        /// </summary>
        public string ObjectClass
        {
            get
            {
                // The class is cached after the first read, so a snapshot created later does not
                // change a value that was already read.
                if (objectClass == null)
                {
                    // The snapshot is preferred so that no ADSI call is made. Note that it takes
                    // the snapshot's Class as the class.
                    if (snapshot != null)
                        objectClass = snapshot.Class;
                    else
                        objectClass = ((IADs)directoryObject).Class;
                }
                return objectClass;
            }
        }

        /// <summary>
        /// Gets an <see cref="IAdmObjectSnapshot"/> object that represents a snapshot of <see cref="DirectoryObject"/>.
        /// </summary>
        public IAdmObjectSnapshot Snapshot
        {
            get
            {
                // Access before CreateSnapshot is a programming error, so this throws instead of
                // returning null.
                if (snapshot == null)
                    throw new InvalidOperationException(Strings.PropertyCanNotBeUsedSnapshot);
                return snapshot;
            }
        }


        /// <summary>
        /// Creates a snapshot of the <see cref="DirectoryObject"/>.
        /// </summary>
        /// <param name="propertiesToLoad">
        /// The attribute names of properties that should be included into the snapshot.
        /// Use <b>"all"</b> to load all available properties.
        /// </param>
        internal void CreateSnapshot(string[] propertiesToLoad)
        {
            // Only the first snapshot is kept; later calls with different properties are ignored,
            // so the first caller decides what is loaded.
            if (snapshot != null)
                return;

            this.snapshot = directoryObject.GetSnapshot(propertiesToLoad);
        }
    }
}
