/*
 * A single directory operation whose only member, ExecuteAsync, produces an OperationResult.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    public interface IDirectoryOperation
    {
        Task<OperationResult> ExecuteAsync();
    }
}
