/*
 * Base class for commands that CommandLineProcessor matches and fills. The constructor copies the
 * keys, possible arguments and possible options into private lists. The explicit
 * ICommandLineCommand members forward to protected virtual properties, so derived classes can
 * override what the processor sees. The processor reads the keys and possible lists through the
 * interface, appends matched objects to SpecifiedArguments and SpecifiedOptions, and the caller
 * then runs Execute for the derived action. TryGetArgValueByName reads those values afterwards.
 */
#region Usings

#endregion

namespace Daldalio.Adaxes.Utils.CommandLine
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    ///<summary>
    /// Represents a command.
    ///</summary>
	public abstract class CommandLineCommand: ICommandLineCommand
	{
		#region Constructors

		///<summary>
		/// Initializes a new instance of the <see cref="CommandLineCommand"/> class.
		///</summary>
		protected CommandLineCommand(
			ICollection<string> keys, ICollection<CommandLineArgument> possibleArguments,
			ICollection<CommandLineOption> possibleOptions)
		{
			// A null collection becomes an empty list and a non-null one is copied, so later
			// changes to the caller's collection do not reach the command.
			this.keys = keys == null ? new List<string>()
				: new List<string>(keys);
			this.possibleArguments = possibleArguments == null ? new List<CommandLineArgument>()
				: new List<CommandLineArgument>(possibleArguments);
			this.possibleOptions = possibleOptions == null ? new List<CommandLineOption>()
				: new List<CommandLineOption>(possibleOptions);
		}

		#endregion // Constructors

		#region ICommandLineCommand Members

		string ICommandLineCommand.Description
		{
			get
			{
				return Description;
			}
		}

		IList<string> ICommandLineCommand.Keys
		{
			get
			{
				return Keys;
			}
		}

		IList<CommandLineArgument> ICommandLineCommand.PossibleArguments
		{
			get
			{
				return PossibleArguments;
			}
		}

		IList<CommandLineOption> ICommandLineCommand.PossibleOptions
		{
			get
			{
				return PossibleOptions;
			}
		}

		IList<CommandLineArgument> ICommandLineCommand.SpecifiedArguments
		{
			get
			{
				return SpecifiedArguments;
			}
		}

		IList<CommandLineOption> ICommandLineCommand.SpecifiedOptions
		{
			get
			{
				return SpecifiedOptions;
			}
		}

		void ICommandLineCommand.Execute()
		{
			Execute();
		}

		#endregion // ICommandLineCommand Members

		#region Properties

		///<summary>
		/// Gets the description of the command.
		///</summary>
		protected abstract string Description { get; }

		///<summary>
		/// Gets the keys of the command.
		///</summary>
		protected virtual IList<string> Keys
		{
			// The read-only wrapper stops callers from adding or removing keys through the
			// interface.
			get { return keys.AsReadOnly(); }
		}

		///<summary>
		/// Gets the possible arguments of the command.
		///</summary>
		protected virtual IList<CommandLineArgument> PossibleArguments
		{
			get { return possibleArguments.AsReadOnly(); }
		}

		///<summary>
		/// Gets the possible options.
		///</summary>
		protected virtual IList<CommandLineOption> PossibleOptions
		{ 
			get { return possibleOptions.AsReadOnly(); }
		}

		///<summary>
		/// Gets the arguments of the command specified by the user.
		///</summary>
		protected virtual IList<CommandLineArgument> SpecifiedArguments
		{
			get
			{
				// Created on first access and then kept. Unlike the possible lists it is returned
				// writable, because the processor adds to it.
				return specifiedArguments ?? (specifiedArguments = new List<CommandLineArgument>());
			}
		}

		///<summary>
		/// Gets the options specified by the user.
		///</summary>
		protected virtual IList<CommandLineOption> SpecifiedOptions 
		{ 
			get
			{
				return specifiedOptions ?? (specifiedOptions = new List<CommandLineOption>());
			}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Names match case-insensitively. Returns null for a null or empty name, for a name that
		/// is not among the possible arguments, or for an argument that was not specified.
		/// Otherwise it returns the specified Value. For example, possible argument "Path" given on
		/// the command line as "C:\temp" returns "C:\temp" when looked up as "path".
		/// </summary>
		public string TryGetArgValueByName(string argName)
		{
			if (string.IsNullOrEmpty(argName))
				return null;

			var possibleArgument = PossibleArguments.FirstOrDefault(a => argName.Equals(a.Name, System.StringComparison.OrdinalIgnoreCase));
			if (possibleArgument == null)
				return null;

			// Specified arguments are the possible-argument objects themselves, with Value set by
			// the processor.
			var specifiedArgument = SpecifiedArguments.FirstOrDefault(a => argName.Equals(a.Name, System.StringComparison.OrdinalIgnoreCase));

			if (specifiedArgument == null && possibleArgument.Required)
				return null;

			if (specifiedArgument != null)
				return specifiedArgument.Value;

			return null;
		}

		///<summary>
		/// Executes the command.
		///</summary>
		protected abstract void Execute();

		#endregion // Methods

		#region Private Data

		private const StringComparison Cmp = StringComparison.OrdinalIgnoreCase;

		private readonly List<string> keys;
		private readonly List<CommandLineArgument> possibleArguments;
		private readonly List<CommandLineOption> possibleOptions;
		private List<CommandLineArgument> specifiedArguments;
		private List<CommandLineOption> specifiedOptions;

		#endregion // Private Data
	}
}
