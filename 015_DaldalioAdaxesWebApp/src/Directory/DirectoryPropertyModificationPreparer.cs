/*
 * Rewrites directory values in place before they are sent on. Security-sensitive values are
 * decrypted with the injected crypto manager and retyped as plain case-exact strings. Binary blobs
 * that carry only an Id get their bytes loaded through the binary data provider. Two PrepareAsync
 * overloads, one for modification arrays and one for value arrays, send each item through the same
 * per-type helpers. Items of other types pass through untouched, and each overload returns the
 * array it was given.
 */
using System.Threading.Tasks;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.Directory;

// Processes directory property data, prior to sending it to Adaxes
[ServiceRegistration(typeof(IDirectoryPropertyModificationPreparer))]
public class DirectoryPropertyModificationPreparer :
    IDirectoryPropertyModificationPreparer
{
    private readonly IBinaryDataProvider binaryDataProvider;
    private readonly ICryptoManager cryptoManager;

    public DirectoryPropertyModificationPreparer(
        IBinaryDataProvider binaryDataProvider,
        ICryptoManager cryptoManager)
    {
        this.binaryDataProvider = binaryDataProvider;
        this.cryptoManager = cryptoManager;
    }

    /// <summary>
    /// Items are processed one at a time, and each blob load finishes before the next item starts.
    /// An exception from any item stops the loop, and the items before it stay changed.
    /// </summary>
    public async Task<DirectoryPropertyModificationDto[]> PrepareAsync(DirectoryPropertyModificationDto[] modifications)
    {
        modifications.ThrowIfNull("modifications");
        foreach (DirectoryPropertyModificationDto modification in modifications)
        {
            switch (modification.PropertyType)
            {
                case DirectoryValueType.SecuritySensitive:
                    PrepareSecuritySensitiveValues(modification);
                    break;
                case DirectoryValueType.BinaryBlob:
                    await PrepareBinaryBlobValuesAsync(modification);
                    break;
            }
        }

        return modifications;
    }

    public async Task<DirectoryValueDto[]> PrepareAsync(DirectoryValueDto[] values)
    {
        values.ThrowIfNull("values");
        foreach (DirectoryValueDto value in values)
        {
            switch (value.Type)
            {
                case DirectoryValueType.SecuritySensitive:
                    PrepareSecuritySensitiveValues(value);
                    break;
                case DirectoryValueType.BinaryBlob:
                    await PrepareBinaryBlobValuesAsync(value);
                    break;
            }
        }

        return values;
    }

    /// <summary>
    /// The type is switched to CaseExactString before the loop. Every value must be a
    /// SecuritySensitiveData or the cast throws, and each one is decrypted and replaced by its
    /// Value.
    /// </summary>
    private void PrepareSecuritySensitiveValues(DirectoryPropertyModificationDto modification)
    {
        modification.PropertyType = DirectoryValueType.CaseExactString;
        if (modification.Values != null)
        {
            for (int i = 0; i < modification.Values.Length; i++)
            {
                var securityValue = (SecuritySensitiveData)modification.Values[i];
                securityValue.Decrypt(this.cryptoManager);
                modification.Values[i] = securityValue.Value;
            }
        }
    }

    /// <summary>
    /// Unlike the modification overload, a value that is not SecuritySensitiveData is left as it
    /// is, although the type still becomes CaseExactString.
    /// </summary>
    private void PrepareSecuritySensitiveValues(DirectoryValueDto value)
    {
        value.Type = DirectoryValueType.CaseExactString;
        var securityValue = value.Value as SecuritySensitiveData;
        if (securityValue != null)
        {
            securityValue.Decrypt(this.cryptoManager);
            value.Value = securityValue.Value;
        }
    }

    private async Task PrepareBinaryBlobValuesAsync(DirectoryPropertyModificationDto modification)
    {
        if (modification.Values != null)
        {
            for (int i = 0; i < modification.Values.Length; i++)
            {
                if (modification.Values[i] is BinaryBlobDto value)
                {
                    modification.Values[i] = await this.PrepareBinaryBlobValueAsync(value);
                }
            }
        }
    }

    private async Task PrepareBinaryBlobValuesAsync(DirectoryValueDto value)
    {
        if (value.Value is BinaryBlobDto blobValue)
        {
            value.Value = await this.PrepareBinaryBlobValueAsync(blobValue);
        }
    }

    /// <summary>
    /// A blob that already has Data is returned unchanged. Otherwise Id is required, the bytes are
    /// fetched, and Size and the MIME type string are derived from them, so a 3-byte payload gets
    /// Size 3.
    /// </summary>
    private async Task<BinaryBlobDto> PrepareBinaryBlobValueAsync(BinaryBlobDto value)
    {
        if (value.Data == null)
        {
            if (value.Id == null)
            {
                throw new InvalidRequestException();
            }

            byte[] data;
            try
            {
                data = await binaryDataProvider.GetDataAsync(value.Id, false);
            }
            catch (BinaryDataNotExistException e)
            {
                // A stored blob that cannot be found surfaces as an invalid request carrying the
                // provider's message.
                throw new InvalidRequestException(e.Message);
            }

            value.Data = data;
            value.Size = data.Length;
            value.Type = MimeTypes.ConvertToString(MimeParser.Detect(data));
        }

        return value;
    }
}
