/*
 * Extension methods that turn an AdmObjectReference into a principal identifier or a directory
 * path. Each tries the reference's identifiers in a fixed order.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Security;

internal static class AdmObjectReferenceExtender
{
    private const int ErrorDSUnwillingToPerform = 8245;

    /// <summary>
    /// Order: the stored SID string, then the search result's objectSid bytes converted to SID
    /// text, then UnknownObjectId. If none exists, it throws a DirectoryComException carrying an
    /// HRESULT built from the Win32 code constant.
    /// </summary>
    public static string? ToPrincipalName(this AdmObjectReference objectReference)
    {
        if (!string.IsNullOrEmpty(objectReference.ObjectSid))
        {
            return objectReference.ObjectSid;
        }

        if (objectReference.SearchResult != null &&
            objectReference.SearchResult.ContainsProperty("objectSid"))
        {
            return new Sid(
                (byte[])objectReference.SearchResult.Properties["objectSid"].Value, 0).ToString();
        }

        if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
        {
            return objectReference.UnknownObjectId;
        }

        throw new DirectoryComException(
            string.Format(
                CultureInfo.CurrentCulture,
                AdsiStrings.ErrorConvertToSecurityIdentifierTemplate,
                objectReference),
            Daldalio.Adaxes.Interop.ComHresult.FromWin32(ErrorDSUnwillingToPerform));
    }

    /// <summary>
    /// Order: the search result's ADS path, then the stored DN extracted without escaping, then a
    /// path built from the GUID, then one built from the SID. With none of these, Debug.Fail
    /// asserts in debug builds and null is returned.
    /// </summary>
    public static string? ToDNValue(this AdmObjectReference objectReference)
    {
        if (objectReference.SearchResult != null)
        {
            return objectReference.SearchResult.AdsPath.Path;
        }

        if (!string.IsNullOrEmpty(objectReference.ObjectDN))
        {
            return AdmObjectReference.ExtractObjectDN(
                objectReference,
                EscapeAttributeValueOptions.None);
        }

        if (!string.IsNullOrEmpty(objectReference.ObjectGuid))
        {
            // new Guid throws FormatException if ObjectGuid is not a valid GUID string.
            return new AdsPath(new Guid(objectReference.ObjectGuid)).Path;
        }

        if (!string.IsNullOrEmpty(objectReference.ObjectSid))
        {
            Sid sid = new Sid(objectReference.ObjectSid);
            return new AdsPath("Adaxes", null, sid).Path;
        }

        Debug.Fail("objectReference.SearchResult should NOT be null and there is no object DN or object GUID or object SID.");
        return null;
    }
}
