/*
 * Reads identity values from COM object references and converts those references to and from the
 * directory key and DTO models. Each getter first uses the value stored on the reference as a
 * string. Some getters then fall back to the attached search result, swallowing COMException when
 * it cannot be read. ToDirectoryObjectKey builds on GetObjectGuid and GetObjectDN. FromDto and
 * ToDto map between a reference's Template/DN/GUID/SID fields and concrete or template DTOs. The
 * two GetReferencedObject variants copy DN, display name, class, GUID and SID out of the search
 * result; the legacy one adds recipient and group details.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Utils;
using DisplayNameBuilder = Daldalio.Adaxes.Utils.DisplayNameBuilder;
using COMException = System.Runtime.InteropServices.COMException;
using DirectoryGroupType = Daldalio.Adaxes.Models.DirectoryGroupType;

namespace Daldalio.Adaxes.Adsi
{
    public static class AdmObjectReferenceExtensions
    {
        /// <summary>
        /// Unlike the other getters, a null reference returns null here instead of throwing.
        /// </summary>
        public static string GetObjectDN(
            this Interop.Adsi.IAdmObjectReference reference,
            bool skipSearchResult = false)
        {
            if (reference == null)
            {
                return null;
            }

            // The stored DN wins even if the search result would give a different one. An empty
            // string counts as absent.
            if (!string.IsNullOrEmpty(reference.ObjectDN))
            {
                return reference.ObjectDN;
            }

            if (!skipSearchResult)
            {
                // Reading SearchResult itself may throw COMException. That case and a null result
                // both end in null.
                try
                {
                    Interop.Adsi.Search.IAdmSearchResult searchResult =
                        reference.SearchResult;

                    if (searchResult != null)
                    {
                        return searchResult.GetObjectDN();
                    }
                }
                catch (COMException)
                {
                    // SearchResult may be unavailable
                }
            }

            return null;
        }

        /// <summary>
        /// The stored GUID string is parsed with new Guid(string), so a malformed value throws
        /// FormatException rather than returning null.
        /// </summary>
        public static Guid? GetObjectGuid(
            this Interop.Adsi.IAdmObjectReference reference,
            bool skipSearchResult = false)
        {
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }

            if (!string.IsNullOrEmpty(reference.ObjectGuid))
            {
                return new Guid(reference.ObjectGuid);
            }

            if (!skipSearchResult)
            {
                try
                {
                    Interop.Adsi.Search.IAdmSearchResult searchResult =
                        reference.SearchResult;

                    if (searchResult != null)
                    {
                        return searchResult.GetObjectGuid();
                    }
                }
                catch (COMException)
                {
                    // SearchResult may be unavailable
                }
            }

            return null;
        }

        /// <summary>
        /// Has no skip flag, so the search result is consulted whenever no SID string is stored. In
        /// that case the SID comes from the raw objectSid bytes, read from offset 0.
        /// </summary>
        public static Sid GetObjectSid(
            this Interop.Adsi.IAdmObjectReference reference)
        {
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }

            if (!string.IsNullOrEmpty(reference.ObjectSid))
            {
                return new Sid(reference.ObjectSid);
            }

            try
            {
                Interop.Adsi.Search.IAdmSearchResult searchResult =
                    reference.SearchResult;

                if (searchResult != null)
                {
                    byte[] sidBytes =
                        searchResult.GetPropertyValue<byte[]>("objectSid", null);

                    if (sidBytes != null)
                    {
                        return new Sid(sidBytes, 0);
                    }
                }
            }
            catch (COMException)
            {
                // SearchResult may be unavailable
            }

            return null;
        }

        /// <summary>
        /// A reference counts as unknown only when Template, ObjectDN, ObjectGuid and ObjectSid are
        /// all empty while Identifier is set. For example, Identifier "abc" with everything else
        /// empty returns true, whereas setting any one of the four returns false.
        /// </summary>
        public static bool IsUnknown(
            this Interop.Adsi.IAdmObjectReference reference,
            out string unknownObjectId)
        {
            ExceptionHelper.ThrowIfNull(reference, nameof(reference));

            // Check if all characteristic values of this instance are null or empty.
            if (!(string.IsNullOrEmpty(reference.Template)
                  && string.IsNullOrEmpty(reference.ObjectDN)
                  && string.IsNullOrEmpty(reference.ObjectGuid)
                  && string.IsNullOrEmpty(reference.ObjectSid))
                || string.IsNullOrEmpty(reference.Identifier))
            {
                unknownObjectId = null;
                return false;
            }
            
            // The unknown id comes from the converted AdmObjectReference, not straight from
            // Identifier.
            AdmObjectReference objectReference =
                AdmObjectReference.ToAdmObjectReference(reference);
            unknownObjectId = objectReference.UnknownObjectId;
            return true;
        }

        /// <summary>
        /// Key preference order is GUID, then SID, then DN; returns null when none is available,
        /// or with <paramref name="throwOnNotFound"/> throws ERROR_DS_OBJ_NOT_FOUND.
        /// </summary>
        public static DirectoryObjectKey ToDirectoryObjectKey(
            this Interop.Adsi.IAdmObjectReference reference,
            bool skipSearchResult = false, bool throwOnNotFound = false)
        {
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }

            // The GUID step may consult the search result unless skipSearchResult is set.
            Guid? objectGuid =
                AdmObjectReferenceExtensions.GetObjectGuid(reference,
                    skipSearchResult);
            if (objectGuid.HasValue)
            {
                return new GuidDirectoryObjectKey(objectGuid.Value);
            }

            // The SID step reads only the stored SID string and never the search result.
            if (!string.IsNullOrEmpty(reference.ObjectSid))
            {
                return new SidDirectoryObjectKey(new Sid(reference.ObjectSid));
            }

            // Passing true means only a stored DN is used here, whatever the caller's
            // skipSearchResult.
            string objectDn = AdmObjectReferenceExtensions.GetObjectDN(
                reference,
                true);
            if (objectDn != null)
            {
                return new DNDirectoryObjectKey(objectDn);
            }

            if (throwOnNotFound)
            {
                throw new ComExceptionBuilder(Interop.ComHresult.FromWin32(Interop.Win32Error.ERROR_DS_OBJ_NOT_FOUND)).CreateException();
            }

            return null;
        }

        /// <summary>
        /// Falls back to "top" when there is no readable search result, so callers always get a
        /// non-null class name.
        /// </summary>
        public static string GetObjectClass(
            this Interop.Adsi.IAdmObjectReference reference)
        {
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }

            try
            {
                if (reference.SearchResult != null)
                {
                    return reference.SearchResult.ObjectType;
                }
            }
            catch (COMException)
            {
                // SearchResult may be unavailable
            }


            return "top";
        }

        /// <summary>
        /// Returns default(T) when the search result is missing or unreadable, and also when the
        /// attribute is absent, because default(T) is the value passed as the fallback.
        /// </summary>
        public static T GetPropertyValue<T>(
            this Interop.Adsi.IAdmObjectReference reference,
            string attributeName)
        {
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }

            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));

            try
            {
                var searchResult = reference.SearchResult;
                if (searchResult != null)
                {
                    return searchResult.GetPropertyValue(
                        attributeName,
                        default(T));
                }
            }
            catch (COMException)
            {
                // The SearchResult may be unavailable
            }

            return default(T);
        }

        /// <summary>
        /// Sets exactly one field on the instance from the DTO, without clearing the others. DTO
        /// types other than concrete and template are ignored.
        /// </summary>
        public static void FromDto(
            this Interop.Adsi.IAdmObjectReference instance,
            DirectoryObjectReferenceDto dto)
        {
            ExceptionHelper.ThrowIfNull(instance, nameof(instance));
            ExceptionHelper.ThrowIfNull(dto, nameof(dto));

            if (dto is ConcreteDirectoryObjectReferenceDto concreteDto)
            {
                if (concreteDto.Id is GuidDirectoryObjectKey)
                {
                    instance.ObjectGuid = concreteDto.Id.ToString();
                }
                else if (concreteDto.Id is SidDirectoryObjectKey)
                {
                    instance.ObjectSid = concreteDto.Id.ToString();
                }
                else
                {
                    // Any key type other than GUID or SID is written as a DN string.
                    instance.ObjectDN = concreteDto.Id.ToString();
                }
            }
            else if (dto is TemplateDirectoryObjectReferenceDto templateRefDto)
            {
                instance.Template = templateRefDto.Template;
            }
        }

        /// <summary>
        /// For template references this returns null when value references are not allowed.
        /// Otherwise it behaves like ToDto().
        /// </summary>
        public static DirectoryObjectReferenceDto ToDto(
            this Interop.Adsi.IAdmObjectReference source,
            bool valueRefsAllowed)
        {
            ExceptionHelper.ThrowIfNull(source, nameof(source));
            if (!valueRefsAllowed && !string.IsNullOrEmpty(source.Template))
            {
                return null;
            }

            return source.ToDto();
        }

        /// <summary>
        /// Uses only the stored strings, in the order Template, DN, GUID, SID. This order differs
        /// from ToDirectoryObjectKey, which prefers the GUID. It returns null when all four are
        /// empty.
        /// </summary>
        public static DirectoryObjectReferenceDto ToDto(
            this Interop.Adsi.IAdmObjectReference source)
        {
            ExceptionHelper.ThrowIfNull(source, nameof(source));

            if (!string.IsNullOrEmpty(source.Template))
            {
                return new TemplateDirectoryObjectReferenceDto(source.Template);
            }

            if (!string.IsNullOrEmpty(source.ObjectDN))
            {
                return new ConcreteDirectoryObjectReferenceDto(
                    new DNDirectoryObjectKey(source.ObjectDN));
            }

            if (!string.IsNullOrEmpty(source.ObjectGuid))
            {
                return new ConcreteDirectoryObjectReferenceDto(
                    new GuidDirectoryObjectKey(new Guid(source.ObjectGuid)));
            }

            if (!string.IsNullOrEmpty(source.ObjectSid))
            {
                return new ConcreteDirectoryObjectReferenceDto(
                    new SidDirectoryObjectKey(new Sid(source.ObjectSid)));
            }

            return null;
        }

        [Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
        public static DirectoryObjectReferenceDto ToDto(
            this Interop.Adsi.IAdmObjectReference source,
            IAdmServiceContext context)
        {
            ExceptionHelper.ThrowIfNull(source, nameof(source));
            // Only concrete DTOs get referenced-object info attached; template DTOs are returned
            // as built.
            var dto = source.ToDto();

            if (dto is ConcreteDirectoryObjectReferenceDto concreteDto)
            {
                concreteDto.RefObjectInfo =
                    source.GetReferencedObjectLegacy(context);
            }

            return dto;
        }

        /// <summary>
        /// Returns null unless the reference has a search result and a resolvable DN.
        /// </summary>
        public static ReferencedObjectInfoDto GetReferencedObject(
          this Interop.Adsi.IAdmObjectReference source,
          IAdmServiceContext context)
        {
          ExceptionHelper.ThrowIfNull(source, nameof(source));

          ReferencedObjectInfoDto refObjectInfo = null;

          try
          {
            Interop.Adsi.Search.IAdmSearchResult searchResult =
                source.SearchResult;
            if (searchResult != null)
            {
              string dn = source.GetObjectDN(false);
              if (dn != null)
              {
                string displayName;
                // Real objects get a name derived from the DN alone. Other references use
                // GetDisplayName with its second argument false.
                if (source.IsRealObject)
                {
                  displayName = DisplayNameBuilder.GetNameOnly(dn, context);
                }
                else
                {
                  displayName = source.GetDisplayName(context, false);
                }

                var admSearchResult =
                    AdmSearchResult.ToAdmSearchResult(searchResult);
                string objectType = admSearchResult.ObjectType;

                // A missing objectGuid leaves Guid.Empty, and a missing objectSid leaves sid null.
                var guid = Guid.Empty;
                if (admSearchResult.ContainsProperty("objectGuid"))
                {
                  var guidBytes =
                      (byte[])admSearchResult.Properties["objectGuid"].Value;
                  guid = new Guid(guidBytes);
                }

                Sid sid = null;
                if (admSearchResult.ContainsProperty("objectSid"))
                {
                  sid = new Sid(
                      (byte[])admSearchResult.Properties["objectSid"].Value,
                      0);
                }

                // The DTO is assigned only after every read succeeds. A swallowed COMException
                // therefore still yields null, never a partly filled object.
                refObjectInfo = new ReferencedObjectInfoDto()
                {
                  ObjectType = objectType,
                  DN = dn,
                  Guid = guid,
                  Sid = sid,
                  DisplayName = displayName
                };
              }
            }
          }
          catch (COMException ex)
          {
            // E_ADS_PROPERTY_NOT_SET is ok
            if (ex.ErrorCode != unchecked((int)0x80005005))
            {
              throw;
            }
          }

          return refObjectInfo;
        }

        /// <summary>
        /// Builds the same data as GetReferencedObject and adds msExchRecipientTypeDetails, which
        /// defaults to 0 when absent. Groups get a group DTO with scope and type.
        /// </summary>
        [Obsolete("Will be removed when version 3.19 (2026.2) is no longer supported.")]
        private static DirectoryObjectReferenceReferencedObjectInfoDto
            GetReferencedObjectLegacy(
                this Interop.Adsi.IAdmObjectReference source,
                IAdmServiceContext context)
        {
            ExceptionHelper.ThrowIfNull(source, nameof(source));

            DirectoryObjectReferenceReferencedObjectInfoDto refObjectInfo =
                null;

            try
            {
                Interop.Adsi.Search.IAdmSearchResult searchResult =
                    source.SearchResult;
                if (searchResult != null)
                {
                    string dn = source.GetObjectDN(false);
                    if (dn != null)
                    {
                        string displayName;
                        if (source.IsRealObject)
                        {
                            displayName =
                                DisplayNameBuilder.GetNameOnly(dn, context);
                        }
                        else
                        {
                            displayName = source.GetDisplayName(context, false);
                        }

                        var admSearchResult =
                            AdmSearchResult.ToAdmSearchResult(searchResult);
                        string objectType = admSearchResult.ObjectType;

                        var guid = Guid.Empty;
                        if (admSearchResult.ContainsProperty("objectGuid"))
                        {
                            byte[] guidBytes =
                                (byte[])admSearchResult.Properties["objectGuid"].Value;
                            guid = new Guid(guidBytes);
                        }

                        Sid sid = null;
                        if (admSearchResult.ContainsProperty("objectSid"))
                        {
                            sid = new Sid(
                                (byte[])admSearchResult.Properties["objectSid"].Value,
                                0);
                        }

                        long recipientTypeDetails = 0L;
                        if (admSearchResult.ContainsProperty(
                                "msExchRecipientTypeDetails"))
                        {
                            recipientTypeDetails =
                                (long)admSearchResult.Properties[
                                "msExchRecipientTypeDetails"].Value;
                        }

                        // The class name is matched case-insensitively, and the group DTO is
                        // always tagged "group" in lowercase.
                        if (StringComparer.OrdinalIgnoreCase.Equals(
                                objectType,
                                "group"))
                        {
                            // When groupType is absent, these defaults of Local scope and
                            // Distribution type stay in place.
                            DirectoryGroupScope groupScope =
                                DirectoryGroupScope.Local;
                            DirectoryGroupType groupType =
                                DirectoryGroupType.Distribution;
                            if (admSearchResult.Properties.Contains(
                                    "groupType"))
                            {
                                // Both scope and type are decoded from the same groupType integer
                                // by AdsiConvert.
                                int groupTypeValue =
                                    (int)admSearchResult.Properties[
                                    "groupType"].Value;
                                groupScope =
                                    AdsiConvert.ExtractGroupScope(
                                        groupTypeValue);
                                groupType =
                                    AdsiConvert.ExtractGroupType(
                                        groupTypeValue);
                            }

                            refObjectInfo =
                                new DirectoryObjectReferenceReferencedGroupInfoDto()
                                {
                                    ObjectType = "group",
                                    DN = dn,
                                    Guid = guid,
                                    Sid = sid,
                                    DisplayName = displayName,
                                    RecipientTypeDetails =
                                        recipientTypeDetails,
                                    GroupType = groupType,
                                    GroupScope = groupScope
                                };
                        }
                        else
                        {
                            refObjectInfo =
                                new DirectoryObjectReferenceReferencedObjectInfoDto()
                                {
                                    ObjectType = objectType,
                                    DN = dn,
                                    Guid = guid,
                                    Sid = sid,
                                    DisplayName = displayName,
                                    RecipientTypeDetails =
                                        recipientTypeDetails
                                };
                        }
                    }
                }
            }
            catch (COMException ex)
            {
                // E_ADS_PROPERTY_NOT_SET is ok
                if (ex.ErrorCode != unchecked((int)0x80005005))
                {
                    throw;
                }
            }

            return refObjectInfo;
        }
    }
}
