/*
 * Runs a custom command with the supplied parameter values; valueRefsAllowed is passed along to
 * say whether value references may be used.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public interface ICustomCommandExecutor
    {
        Task<OperationResult> ExecuteAsync(ICustomCommand customCommand, ParameterValueDtoBase[] parameterValues, bool valueRefsAllowed);
    }
}
