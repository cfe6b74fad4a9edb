using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using AdmObject = Daldalio.Adaxes.Adsi.IAdmObject;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

/// <summary>
/// Helpers that map cloud object IDs to GUIDs and SIDs, and read schema write rules for the cloud
/// directory.
/// </summary>
internal static class AzureADUtils
{
    /// <summary>
    /// Fixed namespace for name-based GUIDs; changing it changes every derived GUID, and stored
    /// references to them would no longer match.
    /// </summary>
    private static readonly Guid azureADGuidNamespace = new("4D70B723-9713-480C-9F63-E7FCDA396968");

    /// <summary>
    /// IDs that already parse as GUIDs are returned unchanged; other strings get a stable SHA-1
    /// name-based (version 5) GUID, so the same ID always maps to the same GUID.
    /// </summary>
    public static Guid ToObjectGuid(string objectId)
    {
        if (Guid.TryParse(objectId, out Guid guid))
        {
            return guid;
        }

        //  Build a name-based GUID from the SHA1 hash of the namespace and the object ID.
        byte[] inp = Encoding.UTF8.GetBytes(objectId);
        byte[] nameSpaceBytes = azureADGuidNamespace.ToByteArray();
        // Guid.ToByteArray stores the first three fields little-endian; swapping gives the
        // big-endian order the name-based scheme hashes over.
        SwapByteOrder(nameSpaceBytes);

        byte[] hashBytes;

        using (HashAlgorithm algorithm = SHA1.Create())
        {
            algorithm.TransformBlock(nameSpaceBytes, 0, nameSpaceBytes.Length, null, 0);
            algorithm.TransformFinalBlock(inp, 0, inp.Length);
            hashBytes = algorithm.Hash;
        }

        byte[] newGuid = new byte[16];
        // Only the first 16 of the 20 SHA-1 bytes are kept.
        Array.Copy(hashBytes, 0, newGuid, 0, 16);

        // set the four most significant bits (bits 12 through 15) of the
        // time_hi_and_version field to the appropriate 4-bit version number
        // from Section 4.1.3.
        newGuid[6] = (byte)((newGuid[6] & 0x0F) | 0x50);

        // Set the two most significant bits (bits 6 and 7) of the
        // clock_seq_hi_and_reserved to zero and one, respectively.
        newGuid[8] = (byte)((newGuid[8] & 0x3F) | 0x80);

        // Swap back so the big-endian bytes land in the right fields of the .NET Guid constructor.
        SwapByteOrder(newGuid);
        return new Guid(newGuid);
    }

    public static Sid ToObjectSid(Guid domainId, Guid? objectId = null)
    {
        return new Sid(ToObjectSidBinary(domainId, objectId), 0);
    }

    /// <summary>
    /// Layout: revision 1, sub-authority count, 6-byte authority, 4-byte domain hash, then 16 GUID
    /// bytes as four more sub-authorities. Domain only gives 12 bytes; with an object ID, 28.
    /// </summary>
    public static byte[] ToObjectSidBinary(Guid domainId, Guid? objectId = null)
    {
        int len = 12;   // To store revision(1), identifiers count(1), identifier authority(6) and first rid(4)

        //  Bytes we need to store objectId (2nd to 5th rid)
        if (objectId.HasValue)
        {
            len += 16;
        }

        byte[] byteArray = new byte[len];

        //  Adding revision. We have to do this on the first place to keep correct order of the byte array.
        int i = 0;
        byteArray[i] = 1;
        ++i;

        //  Adding additional identifiers count. If objectId is specified then we have five additional identifiers,
        //  otherwise, if only domain is given, we have only one additional identifier
        byteArray[i] = (byte)(objectId != null ? 5 : 1);
        ++i;

        //  Adding identifier authority.
        //  We only have to assign appropriate constant here.
        Sid.SecurityAppPackageAuthority.CopyTo(byteArray, i);
        i += 6;

        //  The first additional identifier is the unique identifier of the domain and since we store
        //  unique Guid, we have to convert it to 4 byte value.

        //  This function provides us with the necessary transformation with high probability of getting unique value.
        byte[] hash = BitConverter.GetBytes(Fnv32.GetHash(domainId.ToByteArray()));

        hash.CopyTo(byteArray, i);
        i += hash.Length;

        if (objectId != null)
        {
            //  The rest is for objectId Guid
            objectId.Value.ToByteArray().CopyTo(byteArray, i);
            i += 16;
        }

        return byteArray;
    }

    /// <summary>
    /// A property is read-only unless its options carry the write flag for that operation.
    /// </summary>
    public static bool IsPropertyReadOnlyOnUpdate(AttributeType property)
    {
        return (property.OptionsAzureAD & AttributeTypeOptions.CanWrite) == 0;
    }

    public static bool IsPropertyReadOnlyOnCreate(AttributeType property)
    {
        return (property.OptionsAzureAD & AttributeTypeOptions.CanWriteOnCreate) == 0;
    }

    /// <summary>
    /// Returns null both for a null object and when the attribute is missing or unreadable.
    /// </summary>
    public static bool? IsSyncedWithOnPrem(AdmObject? obj)
    {
        if (obj == null)
        {
            return null;
        }

        bool? syncedWithOnPrem = AdsiHelper.GetAttributeValue<bool?>(
            obj
            , "onPremisesSyncEnabled"
            , null
            , false
        );

        return syncedWithOnPrem;
    }

    private static void SwapByteOrder(byte[] guid)
    {
        SwapBytes(guid, 0, 3);
        SwapBytes(guid, 1, 2);
        SwapBytes(guid, 4, 5);
        SwapBytes(guid, 6, 7);
    }

    private static void SwapBytes(byte[] guid, int left, int right)
    {
        (guid[right], guid[left]) = (guid[left], guid[right]);
    }
}
