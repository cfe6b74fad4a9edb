#region Usings

#endregion

namespace Daldalio.Adaxes.Utils.CommandLine
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    #endregion

    ///<summary>
    /// Represents an option of a command.
    ///</summary>
	public class CommandLineOption
	{
		#region Constructors

		///<summary>
		/// Initializes a new instance of the <see cref="CommandLineOption"/> class.
		///</summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="name"/> is a <b>null</b> reference.
		/// <para>-or-</para>
		/// <para><paramref name="description"/> is a <b>null</b> reference.</para>
		/// <para>-or-</para>
		/// <para><paramref name="keys"/> is a <b>null</b> reference.</para>
		/// <para>-or-</para>
		/// <para><paramref name="possibleArguments"/> is a <b>null</b> reference.</para>
		///</exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="name"/> is an empty string ("").
		/// <para>-or-</para>
		/// <para><paramref name="description"/> is an empty string ("").</para>
		///</exception>
		public CommandLineOption(
			string name, string description,
			string[] keys, bool required, ICollection<CommandLineArgument> possibleArguments)
		{
			// Keys and possibleArguments may be empty, but the required-option error message reads
			// Keys[0], so a required option needs at least one key.
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(description, "description");
			if (keys == null)
				throw new ArgumentNullException("keys");
			if (possibleArguments == null)
				throw new ArgumentNullException("possibleArguments");

			this.name = name;
			this.description = description;
			// Copied so the caller's array cannot change the option afterwards.
			this.keys = new List<string>(keys);
			this.required = required;
			this.possibleArguments = new List<CommandLineArgument>(possibleArguments);
		}

		#endregion // Constructors

		#region Properties

		///<summary>
		/// Gets the name of the option.
		///</summary>
		public string Name
		{
			get { return name; }
		}

		///<summary>
		/// Gets the description of the option.
		///</summary>
		public string Description
		{
			get { return description; }
		}

		///<summary>
		/// Gets the keys of the option.
		///</summary>
		public IList<string> Keys
		{
			get { return keys.AsReadOnly(); }
		}

		///<summary>
		/// Gets the possible arguments of the option.
		///</summary>
		public IList<CommandLineArgument> PossibleArguments
		{
			get { return possibleArguments.AsReadOnly(); }
		}

		///<summary>
		/// Gets a value indicating if the option is required.
		///</summary>
		public bool Required
		{
			get { return required; }
		}

		///<summary>
		/// Gets the arguments of the option specified by the user.
		///</summary>
		public IList<CommandLineArgument> SpecifiedArguments
		{
			get
			{
				// Created lazily and only appended to by the processor, never cleared.
				if (specifiedArguments == null)
					specifiedArguments = new List<CommandLineArgument>();
				return specifiedArguments;
			}
		}

		#endregion // Properties

		#region Private Data

		private readonly string description;
		private readonly List<string> keys;
		private readonly string name;
		private readonly List<CommandLineArgument> possibleArguments;
		private readonly bool required;
		private List<CommandLineArgument> specifiedArguments;

		#endregion // Private Data
	}
}
