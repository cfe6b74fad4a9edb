/*
 * Captures a directory object's GUID, path, class and display name once, at construction, so the
 * log sees the target as it was when the command finished. Class and name reads that fail or
 * return null are replaced by the localized "not available" text, so the getters never return
 * null.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Logging
{
    internal class LoggedCommandTargetObjectInfo
    {
        private readonly Guid objectGuid;
        private readonly AdsPath objectPath;
        private readonly string objectType;
        private readonly string objectName;
        
        public LoggedCommandTargetObjectInfo(IAdmObject admObject)
        {
            objectGuid = admObject.ObjectInfo.ObjectGuid;
            objectPath = admObject.ObjectInfo.Path;

            // rootDSE reports an empty class, so it gets a fixed type name instead.
            if (admObject.ObjectInfo is {Path.PathType: AdsPathType.RootDse})
            {
                // For rootDSE, IADs.Class returns an empty string.
                objectType = "RootDSE";
            }
            else
            {
                try
                {
                    objectType = admObject.Class;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // A COM failure while reading the class is logged as "not available" rather
                    // than stopping the log record.
                    objectType = Strings.NotAvailable;
                }
            }
            
            objectName = ObjectNameHelper.GetObjectName(admObject,
                    default(ObjectNameFormattingOptions));
        }

        public Guid ObjectGuid
        {
            get { return objectGuid; }
        }

        public AdsPath ObjectPath
        {
            get { return objectPath; }
        }

        public string ObjectType
        {
            get
            {
                // The null check covers objects whose class came back null.
                return objectType ?? Strings.NotAvailable;
            }
        }

        public string ObjectName
        {
            get
            {
                // The name helper may return null, and the log then shows "not available".
                return objectName ?? Strings.NotAvailable;
            }
        }
    }
}
