/*
 * Fills in binary blob values that arrive without their bytes, before modifications or single
 * values are applied. Both PrepareAsync overloads edit the passed objects in place and return the
 * same array. They handle only entries typed BinaryBlob, and within those only values that are
 * BinaryBlobDto instances. Each blob whose Data is null is loaded by Id from the binary data
 * provider. Its size and MIME type are then set from the loaded bytes. Blobs are handled one at a
 * time in array order.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    [ServiceRegistration(typeof(IDirectoryPropertyModificationPreparer))]
    public class DirectoryPropertyModificationPreparer : IDirectoryPropertyModificationPreparer
    {
        private readonly IBinaryDataProvider binaryDataProvider;

        public DirectoryPropertyModificationPreparer(IBinaryDataProvider binaryDataProvider)
        {
            this.binaryDataProvider = binaryDataProvider;
        }

        public async Task<DirectoryPropertyModificationDto[]> PrepareAsync(DirectoryPropertyModificationDto[] modifications)
        {
            ExceptionHelper.ThrowIfNull(modifications);

            foreach (var modification in modifications)
            {
                // Only BinaryBlob-typed modifications are touched. Values of any other type pass
                // through unchanged.
                if (modification.PropertyType == DirectoryValueType.BinaryBlob)
                {
                    await PrepareBinaryBlobValuesAsync(modification);
                }
            }

            return modifications;
        }

        public async Task<DirectoryValueDto[]> PrepareAsync(DirectoryValueDto[] values)
        {
            ExceptionHelper.ThrowIfNull(values);

            foreach (var value in values)
            {
                if (value.Type == DirectoryValueType.BinaryBlob)
                {
                    await PrepareBinaryBlobValuesAsync(value);
                }
            }

            return values;
        }

        private async Task PrepareBinaryBlobValuesAsync(DirectoryPropertyModificationDto modification)
        {
            if (modification.Values != null)
            {
                // Elements that are not BinaryBlobDto stay in place, and each blob is replaced in
                // its own slot, so value order is kept.
                for (var i = 0; i < modification.Values.Length; i++)
                {
                    if (modification.Values[i] is BinaryBlobDto blob)
                    {
                        modification.Values[i] = await PrepareBinaryBlobValueAsync(blob);
                    }
                }
            }
        }

        private async Task PrepareBinaryBlobValuesAsync(DirectoryValueDto value)
        {
            if (value.Value is BinaryBlobDto blob)
            {
                value.Value = await PrepareBinaryBlobValueAsync(blob);
            }
        }

        private async Task<BinaryBlobDto> PrepareBinaryBlobValueAsync(BinaryBlobDto value)
        {
            // A blob that already carries Data is returned as is, with its Size and Type left
            // unchanged.
            if (value.Data == null)
            {
                if (value.Id == null)
                {
                    // A blob with neither bytes nor an Id cannot be resolved, so the request is
                    // rejected.
                    throw new InvalidRequestException();
                }

                byte[] data;
                try
                {
                    data = await binaryDataProvider.GetDataAsync(value.Id, false);
                }
                catch (BinaryDataNotExistException ex)
                {
                    // A missing stored blob is reported as an invalid request that carries the
                    // provider's message, not as a server error.
                    throw new InvalidRequestException(ex.Message);
                }

                value.Data = data;
                // Size and Type are derived from the loaded bytes. For example, 2048 bytes give
                // Size 2048, and the MIME string comes from detecting the content.
                value.Size = data.Length;
                value.Type = MimeTypes.ConvertToString(MimeParser.Detect(data));
            }

            return value;
        }
    }
}
