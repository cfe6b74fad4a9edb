/*
 * Declares a custom command, identified by CustomCommandId, that turns ParameterBaseValue values
 * into command arguments and lists its parameters for a target object, optionally resolving value
 * references.
 */
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Web.Common.Parameters;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmCustomCommandWrapper
    {
        string CustomCommandId { get; }

        IAdmCustomCommandArguments CreateCustomCommandArguments(ParameterBaseValue[] parameters, bool allowValueReference);
        ParameterInfo[] GetCustomCommandParameters(IAdmTopWrapper admTopWrapper, bool resolveValueReferences, ParameterBaseValue[] defaultValues);
    }
}
