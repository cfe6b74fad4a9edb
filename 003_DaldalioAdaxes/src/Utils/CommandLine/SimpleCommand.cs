#region Usings

#endregion

namespace Daldalio.Adaxes.Utils.CommandLine
{
	using System;
	using System.Collections.Generic;

	///<summary>
	/// Represents a simple command that has no options.
	///</summary>
	public class SimpleCommand: CommandLineCommand
	{
		#region Constructors

		///<summary>
		/// Initializes a new instance of the <see cref="SimpleCommand"/> class.
		///</summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="description"/> is a <b>null</b> reference.
		/// <para>-or-</para>
		/// <para><paramref name="keys"/> is a <b>null</b> reference.</para>
		/// <para>-or-</para>
		/// <para><paramref name="executor"/> is a <b>null</b> reference.</para>
		///</exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="description"/> is an empty string ("").
		///</exception>
		public SimpleCommand(string description, ICollection<string> keys, SimpleCommandExecutor executor):
			base(keys, possibleArguments, possibleOptions)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(description, nameof(description));
			if (keys == null)
				throw new ArgumentNullException(nameof(keys));
			if (executor == null)
				throw new ArgumentNullException(nameof(executor));

			this.description = description;
			this.executor = executor;
		}

		///<summary>
		/// Initializes a new instance of the <see cref="SimpleCommand"/> class.
		///</summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="description"/> is a <b>null</b> reference.
		/// <para>-or-</para>
		/// <para><paramref name="keys"/> is a <b>null</b> reference.</para>
		/// <para>-or-</para>
		/// <para><paramref name="commandExecutor"/> is a <b>null</b> reference.</para>
		///</exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="description"/> is an empty string ("").
		///</exception>
		public SimpleCommand(string description, ICollection<string> keys,
			ICollection<CommandLineArgument> possibleArguments,
			Action<CommandLineCommand> commandExecutor) :
			base(keys, possibleArguments, possibleOptions)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(description, nameof(description));
			if (keys == null)
				throw new ArgumentNullException(nameof(keys));
			if (commandExecutor == null)
				throw new ArgumentNullException(nameof(commandExecutor));

			this.description = description;
			this.commandExecutor = commandExecutor;
		}

		#endregion // Constructors

		#region Overrides

		///<summary>
		/// Gets the description of the command.
		///</summary>
		protected override string Description { get { return description; } }

		///<summary>
		/// Executes the command.
		///</summary>
		protected override void Execute()
		{
			// Only one of the two delegates is ever set by the constructors, so the final throw
			// cannot happen for instances they create.
			if (executor != null)
				executor();
			else if (commandExecutor != null)
				commandExecutor(this);
			else
				throw new InvalidOperationException();
		}

		#endregion // Overrides

		#region Private Data

		private static readonly CommandLineArgument[] possibleArguments = Array.Empty<CommandLineArgument>();
		private static readonly CommandLineOption[] possibleOptions = Array.Empty<CommandLineOption>();

		private readonly string description;
		private readonly SimpleCommandExecutor executor;
		private readonly Action<CommandLineCommand> commandExecutor;

		#endregion // Private Data
	}
}
