using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils.CommandLine
{
    /// <summary>
    /// Represents command line command with possible arguments and options (0 or more) and specified arguments and options (0 or more).
    /// </summary>
    public interface ICommandLineCommand
    {
        /// <summary>
        /// List of possible arguments for this command.
        /// </summary>
        IList<CommandLineArgument> PossibleArguments { get; }
        /// <summary>
        /// List of possible options for this command.
        /// </summary>
        IList<CommandLineOption> PossibleOptions { get; }
        /// <summary>
        /// List of specified arguments.
        /// </summary>
        IList<CommandLineArgument> SpecifiedArguments { get; }
        /// <summary>
        /// List of specified options.
        /// </summary>
        IList<CommandLineOption> SpecifiedOptions { get; }

        /// <summary>
        /// Keys identifying this command.
        /// </summary>
        IList<string> Keys { get; }
        /// <summary>
        /// Command description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Executes the command.
        /// </summary>
        void Execute();
    }
}
