using Daldalio.Adaxes.Interop.Adsi.CustomCommands;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Directory object operations that run a custom command with the values of its parameters
    /// (the web app's custom command executor calls it).
    /// </summary>
    public interface IAdmTop6
    {
        /// <summary>
        /// Runs the custom command with the given identifier on the object, with the given arguments.
        /// </summary>
        void ExecuteCustomCommand(string commandIdArg, IAdmCustomCommandArguments argumentsArg);
    }
}
