/*
 * Pairs a value of type T with a directory object key named CopyFrom.
 */
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class CopyObjectDataDto<T>
    {
        public T Data { get; set; }

        public DirectoryObjectKey CopyFrom { get; set; }
    }
}
