/*
 * Prepares property modifications or bare values asynchronously, with one overload for each form.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface IDirectoryPropertyModificationPreparer
    {
        Task<DirectoryPropertyModificationDto[]> PrepareAsync(DirectoryPropertyModificationDto[] modifications);
        Task<DirectoryValueDto[]> PrepareAsync(DirectoryValueDto[] values);
    }
}
