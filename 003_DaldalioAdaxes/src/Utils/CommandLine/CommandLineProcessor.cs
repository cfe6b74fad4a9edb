/*
 * Turns an array of command line tokens into configured command objects and builds usage text for
 * them. Callers fill PossibleCommands, and may set CanBeSpecifiedManyCommands, before calling
 * Parse. Parsing runs in two passes. ParseArguments groups raw tokens into CommandInfo and
 * OptionInfo records by their '/' and '-' prefixes. ToCommand then matches each record to a
 * possible command by exact key and copies the token values into that command's argument and
 * option objects in declaration order. BuildUsageString renders the same possible commands,
 * options and arguments through CommandLineStrings templates.
 */
#region Usings

#endregion

namespace Daldalio.Adaxes.Utils.CommandLine
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using Daldalio.Adaxes.Adsi.Resources;

    #endregion

    ///<summary>
    /// Represents a command line processor.
    ///</summary>
	public class CommandLineProcessor
	{
		#region Constructors

		///<summary>
		/// Initializes a new instance of the <see cref="CommandLineProcessor"/> class.
		///</summary>
		public CommandLineProcessor()
		{
		}

		#endregion // Constructors

		#region Properties

		///<summary>
		/// Gets or sets a value indicating if a command line may contain many commands.
		///</summary>
		public bool CanBeSpecifiedManyCommands
		{
			get { return canBeSpecifiedManyCommands; }
			set { canBeSpecifiedManyCommands = value; }
		}

		///<summary>
		/// Gets the possible commands.
		///</summary>
		public IList<ICommandLineCommand> PossibleCommands
		{
			get { return possibleCommands; }
		}

		/// <summary>
		/// True as soon as any possible command declares at least one option, and false for an
		/// empty command list. It only decides whether the options placeholder appears in the
		/// synopsis.
		/// </summary>
		private bool HasOptions
		{
			get
			{
				foreach (ICommandLineCommand command in PossibleCommands)
				{
					if (command.PossibleOptions.Count > 0)
						return true;
				}
				return false;
			}
		}

		#endregion // Properties

		#region Methods

		///<summary>
		/// Builds the command line usage information.
		///</summary>
		///<param name="commandLineFilename">
		/// The name of the file which contains the command line.
		///</param>
		public string BuildUsageString(string commandLineFilename)
		{
			// The template receives three values: the file name, the synopsis from
			// BuildCommandLineString, and the command and option listing.
			return string.Format(CultureInfo.CurrentCulture,
				CommandLineStrings.CommandLineUsageInfoTemplate,
				commandLineFilename, BuildCommandLineString(),
				BuildCommandsAndOptionsDescription());
		}

		///<summary>
		/// Parses the arguments.
		///</summary>
		///<remarks>
		/// The command line must follow these rules:
		/// <list type="bullet">
		/// <item>
		/// A command is preceded by the character '<c>/</c>' and must be specified first.
		/// </item>
		/// <item>
		/// There may be many commands specified only if <see cref="CanBeSpecifiedManyCommands"/>
		/// is <b>true</b>; in this case, each command starts with the character '<c>/</c>'.
		/// </item>
		/// <item>
		/// An option is preceded by the character '<c>-</c>'.
		/// Arguments that follow an option belong to the option;
		/// otherwise they belong to the command.
		/// </item>
		/// </list>
		/// </remarks>
		///<param name="args">
		/// The command line arguments.
		///</param>
		///<exception cref="ArgumentNullException">
		/// <paramref name="args"/> is a <b>null</b> reference.
		///</exception>
		///<exception cref="FormatException">
		/// The command line contains syntax errors.
		///</exception>
		public IList<ICommandLineCommand> Parse(string[] args)
		{
			if (args == null)
				throw new ArgumentNullException("args");

			List<CommandInfo> commandInfos = ParseArguments(args);
			// The limit is checked only after all tokens are grouped, so a second '/' token fails
			// here and not during grouping.
			if (!CanBeSpecifiedManyCommands && commandInfos.Count > 1)
				throw new FormatException(CommandLineStrings.OneCommandCanBeSpecified);

			List<ICommandLineCommand> commands = new List<ICommandLineCommand>();
			// Records are resolved in order, and the first unknown command or missing required
			// value throws FormatException. The returned items are the instances held in
			// PossibleCommands.
			foreach (CommandInfo commandInfo in commandInfos)
				commands.Add(ToCommand(commandInfo));
			return commands;
		}

		#endregion // Methods

		#region Private implementation

		private string BuildCommandLineString()
		{
			bool hasOptions = HasOptions;
			StringBuilder sb = new StringBuilder();
			// When many commands are allowed, the synopsis shows a first and an Nth command
			// separated by an ellipsis. Otherwise it shows one command with an empty index.
			if (CanBeSpecifiedManyCommands)
			{
				sb.Append(BuildCommandLineCommandString("1", hasOptions));
				sb.Append(" ... ");
				sb.Append(BuildCommandLineCommandString("N", hasOptions));
			}
			else
			{
				sb.Append(BuildCommandLineCommandString(string.Empty, hasOptions));
			}
			return sb.ToString();
		}

		private static string BuildCommandLineCommandString(string commandIndex, bool hasOptions)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<");
			// Both templates are formatted with the index, such as "1", "N" or empty.
			sb.AppendFormat(CultureInfo.CurrentCulture, CommandLineStrings.CommandTemplate, commandIndex);
			sb.Append(">");
			if (hasOptions)
			{
				sb.Append(" [<");
				sb.AppendFormat(CultureInfo.CurrentCulture, CommandLineStrings.OptionsTemplate, commandIndex);
				sb.Append(">]");
			}
			return sb.ToString();
		}

		private string BuildCommandsAndOptionsDescription()
		{
			// Options are collected by name across all commands, so an option listed by several
			// commands is described once in the options section.
			Dictionary<string, CommandLineOption> options = new Dictionary<string, CommandLineOption>();
			StringBuilder result = new StringBuilder();

			StringBuilder commands = new StringBuilder();
			const string tab = "  ";
			foreach (var command in PossibleCommands)
			{
				commands.Append(tab);
				commands.Append(commandPrefix);
				// Keys are joined with '|', so keys "add" and "a" render as "/add|a".
				for (int i = 0; i < command.Keys.Count; i++)
				{
					commands.Append(command.Keys[i]);
					if (i < command.Keys.Count - 1)
						commands.Append("|");
				}
				foreach (CommandLineArgument argument in command.PossibleArguments)
				{
					commands.Append(" ");
					commands.Append(BuildArgumentDescription(argument));
				}
				foreach (CommandLineOption option in command.PossibleOptions)
				{
					commands.Append(" ");
					// Passing true brackets optional options inline. The separate options section
					// passes false.
					commands.Append(BuildOptionDescription(option, true));
					// The first option seen under a name is the one described. Later options with
					// the same name are skipped.
					if (!options.ContainsKey(option.Name))
						options.Add(option.Name, option);
				}
				commands.AppendLine();
				commands.Append(tab);
				commands.Append(tab);
				commands.Append(command.Description);
				commands.AppendLine();
			}

			result.AppendFormat(CultureInfo.CurrentCulture,
				CommandLineStrings.CommandsDescriptionTemplate, commands);

			if (options.Count > 0)
			{
				StringBuilder optionsDescription = new StringBuilder();
				foreach (KeyValuePair<string, CommandLineOption> pair in options)
				{
					optionsDescription.Append(tab);
					optionsDescription.Append(BuildOptionDescription(pair.Value, false));
					optionsDescription.AppendLine();
					optionsDescription.Append(tab);
					optionsDescription.Append(tab);
					optionsDescription.Append(pair.Value.Description);
					optionsDescription.AppendLine();
				}
				result.AppendFormat(CultureInfo.CurrentCulture,
					CommandLineStrings.OptionsDescriptionTemplate, optionsDescription);
			}
			return result.ToString();
		}

		/// <summary>
		/// Required arguments render as &lt;Title&gt; and optional ones as [&lt;Title&gt;].
		/// </summary>
		private static string BuildArgumentDescription(CommandLineArgument argument)
		{
			if (argument.Required)
				return "<" + argument.Title + ">";
			else
				return "[<" + argument.Title + ">]";
		}

		private static string BuildOptionDescription(CommandLineOption option, bool encloseIfOptional)
		{
			StringBuilder sb = new StringBuilder();
			if (encloseIfOptional && !option.Required)
				sb.Append("[");
			sb.Append(optionPrefix);
			for (int i = 0; i < option.Keys.Count; i++)
			{
				sb.Append(option.Keys[i]);
				if (i < option.Keys.Count - 1)
					sb.Append('|');
			}
			foreach (CommandLineArgument argument in option.PossibleArguments)
			{
				sb.Append(" ");
				sb.Append(BuildArgumentDescription(argument));
			}
			if (encloseIfOptional && !option.Required)
				sb.Append("]");
			return sb.ToString();
		}

		private static List<CommandInfo> ParseArguments(string[] args)
		{
			List<CommandInfo> result = new List<CommandInfo>();
			CommandInfo currentCommandInfo = null;
			OptionInfo currentOptionInfo = null;
			// Each token is classified by its first character only, and the prefix is dropped with
			// Substring(1). A '/' token starts a new command record and resets the current option.
			// For example, "/copy a -to b c" gives command "copy" with argument "a", and option
			// "to" with arguments "b" and "c".
			for (int index = 0; index < args.Length; index++)
			{
				string arg = args[index];
				if (arg[0] == commandPrefix)
				{
					currentCommandInfo = new CommandInfo(arg.Substring(1));
					currentOptionInfo = null;
					result.Add(currentCommandInfo);
					continue;
				}
				// Argument or option
				//
				if (currentCommandInfo == null)
					throw new FormatException(CommandLineStrings.CommandNotSpecified);

				// After an option, every unprefixed token belongs to that option until the next
				// '-' or '/' token. Tokens cannot go back to the command's own arguments within
				// the same command.
				if (args[index][0] == optionPrefix)
				{
					currentOptionInfo = new OptionInfo(args[index].Substring(1));
					currentCommandInfo.Options.Add(currentOptionInfo);
				}
				else if (currentOptionInfo != null)
				{
					currentOptionInfo.Arguments.Add(arg);
				}
				else
				{
					currentCommandInfo.Arguments.Add(arg);
				}
			}
			return result;
		}

		/// <summary>
		/// Keys are compared ordinally, so matching is case-sensitive and the first possible
		/// command with a matching key wins.
		/// </summary>
		private ICommandLineCommand ToCommand(CommandInfo specifiedCommandInfo)
		{
			ICommandLineCommand command = null;
			foreach (ICommandLineCommand possibleCommand in PossibleCommands)
			{
				foreach (string key in possibleCommand.Keys)
				{
					if (StringComparer.Ordinal.Equals(key, specifiedCommandInfo.Key))
					{
						command = possibleCommand;
						break;
					}
				}
				if (command != null)
					break;
			}
			if (command == null)
			{
				throw new FormatException(ExceptionHelper.FormatMessage(
					CommandLineStrings.UnknownCommandTemplate,
					commandPrefix + specifiedCommandInfo.Key));
			}

			// Positional arguments are bound first, then options.
			AddSpecifiedArguments(command, specifiedCommandInfo);
			AddSpecifiedOptions(command, specifiedCommandInfo);
			return command;
		}

		private static void AddSpecifiedArguments(
			ICommandLineCommand command, CommandInfo specifiedCommandInfo)
		{
			// Binding is positional: the i-th token fills the i-th possible argument. When tokens
			// run out, the loop stops at the first optional argument and throws at a required one.
			// Extra tokens are ignored. For example, with <src> [<dst>] and the single token "a",
			// only src is bound.
			for (int argIndex = 0; argIndex < command.PossibleArguments.Count; argIndex++)
			{
				CommandLineArgument possibleArg = command.PossibleArguments[argIndex];
				if (argIndex > specifiedCommandInfo.Arguments.Count - 1)
				{
					if (!possibleArg.Required)
						break;
					throw new FormatException(ExceptionHelper.FormatMessage(
						CommandLineStrings.RequiredArgNotSpecifiedCommandTemplate,
						possibleArg.Title, commandPrefix + specifiedCommandInfo.Key));
				}
				// The value is written on the possible-argument object itself, which is then
				// listed as specified.
				possibleArg.Value = specifiedCommandInfo.Arguments[argIndex];
				command.SpecifiedArguments.Add(possibleArg);
			}
		}

		private static void AddSpecifiedOptions(
			ICommandLineCommand command, CommandInfo specifiedCommandInfo)
		{
			// For each possible option, its keys are tried in order against the specified option
			// records, case-sensitively, and the first match is used. A repeated option is
			// therefore bound only once. Specified options that match no possible option are
			// ignored.
			for (int optIndex = 0; optIndex < command.PossibleOptions.Count; optIndex++)
			{
				CommandLineOption possibleOpt = command.PossibleOptions[optIndex];
				OptionInfo optionInfo = null;
				foreach (string key in possibleOpt.Keys)
				{
					foreach (OptionInfo info in specifiedCommandInfo.Options)
					{
						if (StringComparer.Ordinal.Equals(key, info.Key))
						{
							optionInfo = info;
							break;
						}
					}
					if (optionInfo != null)
						break;
				}
				if (optionInfo == null)
				{
					if (possibleOpt.Required)
					{
						throw new FormatException(ExceptionHelper.FormatMessage(
							CommandLineStrings.RequiredOptionNotSpecifiedTemplate,
							optionPrefix + possibleOpt.Keys[0], commandPrefix + specifiedCommandInfo.Key));
					}
					continue;
				}
				command.SpecifiedOptions.Add(possibleOpt);
				// Same positional binding as for command arguments, applied to the option's own
				// tokens.
				for (int argIndex = 0; argIndex < possibleOpt.PossibleArguments.Count; argIndex++)
				{
					CommandLineArgument possibleArg = possibleOpt.PossibleArguments[argIndex];
					if (argIndex > optionInfo.Arguments.Count - 1)
					{
						if (!possibleArg.Required)
							break;
						throw new FormatException(ExceptionHelper.FormatMessage(
							CommandLineStrings.RequiredArgNotSpecifiedOptionTemplate,
							possibleArg.Title, optionPrefix + optionInfo.Key));
					}
					possibleArg.Value = optionInfo.Arguments[argIndex];
					possibleOpt.SpecifiedArguments.Add(possibleArg);
				}
			}
		}


		/// <summary>
		/// These prefixes are used both to classify tokens and to render usage and error text.
		/// </summary>
		private const char commandPrefix = '/';
		private const char optionPrefix = '-';
		private const string tab = "  ";

		#endregion // Private implementation

		#region Private Data

		private bool canBeSpecifiedManyCommands;
		private readonly List<ICommandLineCommand> possibleCommands = new List<ICommandLineCommand>();

		#endregion // Private Data

		#region Nested Types

		/// <summary>
		/// Raw grouping for one '/' token: its key without the prefix, the plain tokens that
		/// followed it, and its option records.
		/// </summary>
		private class CommandInfo
		{
			#region Constructor

			public CommandInfo(string key)
			{
				this.key = key;
				arguments = new List<string>();
				options = new List<OptionInfo>();
			}

			#endregion // Constructor

			#region Methods

			public string Key
			{
				get { return key; }
			}

			public List<string> Arguments
			{
				get { return arguments; }
			}

			public List<OptionInfo> Options
			{
				get { return options; }
			}

			#endregion // Methods

			#region Private Data

			private readonly List<string> arguments;
			private readonly string key;
			private readonly List<OptionInfo> options;

			#endregion // Private Data
		}

		/// <summary>
		/// Raw grouping for one '-' token: its key without the prefix and the tokens that followed
		/// it.
		/// </summary>
		private class OptionInfo
		{
			#region Constructor

			public OptionInfo(string key)
			{
				this.key = key;
				arguments = new List<string>();
			}

			#endregion // Constructor

			#region Methods

			public string Key
			{
				get { return key; }
			}

			public List<string> Arguments
			{
				get { return arguments; }
			}

			#endregion // Methods

			#region Private Data

			private readonly List<string> arguments;
			private readonly string key;

			#endregion // Private Data
		}

		#endregion // Nested Types
	}
}
