/*
 * Turns DN-valued property modifications into object GUID values and writes them to an object
 * through its ADSI property cache. Each value is given as a GUID, DN or SID path; it is bound to
 * its directory object and replaced by that object's GUID bytes. The cache changes are then
 * committed in one SetInfoEx call naming the touched properties. Values that are not strings, fail
 * to parse, have another path type or fail to bind raise an invalid-name-reference error.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal static class BackendDNPropertyHelper
    {
        /// <summary>
        /// Win32 error code turned into the HRESULT of every exception this helper raises.
        /// </summary>
        private const int ErrorDsNameReferenceInvalid = 8373;

        public static void SavePropertyValue(IAdmObject extendingObject, PropertyModification modification)
        {
            SavePropertyValues(extendingObject, new[] { modification });
        }

        /// <summary>
        /// Clears use Put with null, and other operations use PutEx with converted values. If every
        /// entry is ADS_PROPERTY_NONE, SetInfoEx is not called at all.
        /// </summary>
        public static void SavePropertyValues(IAdmObject extendingObject, IEnumerable<PropertyModification> modifications)
        {
            var objectsToSave = new List<string>();
            foreach (PropertyModification modification in modifications)
            {
                if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
                {
                    continue;
                }

                if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    extendingObject.Put(modification.PropertyName, null);
                }
                else
                {
                    var values = ToObjectGuids(modification.Values);
                    extendingObject.PutEx(modification.ControlCode, modification.PropertyName, values);
                }

                // Collects the names passed to SetInfoEx; skipped entries are left out.
                objectsToSave.Add(modification.PropertyName);
            }

            if (objectsToSave.Count != 0)
            {
                extendingObject.SetInfoEx(objectsToSave.ToArray());
            }
        }

        /// <summary>
        /// Checks every value first, then binds all references in a single BindToObjects call.
        /// </summary>
        private static object[] ToObjectGuids(IList<object> values)
        {
            var guidValues = new List<object>();
            var referenceList = new List<AdsPath>(values.Count);
            foreach (object value in values)
            {
                string strValue = value as string;
                if (strValue is null)
                {
                    throw CreateInvalidNameReferenceException();
                }

                AdsPath adsPath;
                try
                {
                    adsPath = new AdsPath(null, strValue);
                }
                catch (Exception ex)
                {
                    throw CreateInvalidNameReferenceException(ex);
                }

                if (adsPath.PathType == AdsPathType.Guid)
                {
                    referenceList.Add(adsPath);
                }
                else if (adsPath.PathType == AdsPathType.DN)
                {
                    // A DN is paired with the server returned for its replica, when one is found,
                    // so the bind goes to that server.
                    var dnServer = AdsiHelper.GetObjectReplicaServerName(new DN(adsPath.DN));
                    if (!string.IsNullOrEmpty(dnServer))
                    {
                        adsPath = new AdsPath(dnServer, adsPath.DN);
                    }

                    referenceList.Add(adsPath);
                }
                else if (adsPath.PathType == AdsPathType.Sid)
                {
                    referenceList.Add(adsPath);
                }
                else
                {
                    throw CreateInvalidNameReferenceException();
                }
            }

            if (referenceList.Count != 0)
            {
                var references = AdmObjectBinder.BindToObjects(referenceList);
                foreach (IAdmObject reference in references)
                {
                    guidValues.Add(reference.ObjectInfo.ObjectGuid.ToByteArray());
                }
            }

            // Guards against references that did not bind: two input values yielding one object
            // throws instead of saving a shorter list. An empty value list passes and yields an
            // empty array.
            if (guidValues.Count != values.Count)
            {
                throw CreateInvalidNameReferenceException();
            }

            return guidValues.ToArray();
        }

        private static DirectoryComException CreateInvalidNameReferenceException(Exception innerException = null)
        {
            return new ComExceptionBuilder(
                    ComHresult.FromWin32(ErrorDsNameReferenceInvalid),
                    innerException)
                .CreateException();
        }
    }
}
