/*
 * Extends a directory object with asynchronous member add and remove, each taking a
 * DirectoryObjectKey and returning an OperationResult.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmGroupWrapper : IAdmTopWrapper
    {
        Task<OperationResult> AddMemberAsync(DirectoryObjectKey member);
        Task<OperationResult> RemoveMemberAsync(DirectoryObjectKey member);
    }
}
