using System;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   Provides data for object operation events.
    /// </summary>
    internal class ObjectOperationEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor; may be null since the constructor does not check it.
        /// </summary>
        private AdmObjectInfo objectInfo;

        /// <summary>
        ///   Initializes a new instance of the <see cref="ObjectOperationEventArgs"/> class
        /// </summary>
        /// <param name="objectInfo"><see cref="AdmObjectInfo"/> for this event</param>
        public ObjectOperationEventArgs(AdmObjectInfo objectInfo)
        {
            this.objectInfo = objectInfo;
        }

        /// <summary>
        ///   Gets <see cref="AdmObjectInfo" /> for this event.
        /// </summary>
        public AdmObjectInfo ObjectInfo
        {
            get
            {
                return this.objectInfo;
            }
        }
    }
}
