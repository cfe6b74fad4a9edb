#region Usings

#endregion

namespace Daldalio.Adaxes.Utils.CommandLine
{
    #region Using Directives

    using System;

    #endregion

    ///<summary>
    /// Represents a command argument.
    ///</summary>
	public class CommandLineArgument
	{
		#region Constructors

		///<summary>
		/// Initializes a new instance of the <see cref="CommandLineArgument"/> class.
		///</summary>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="name"/> is a <b>null</b> reference.
		/// <para>-or-</para>
		/// <para><paramref name="title"/> is a <b>null</b> reference.</para>
		///</exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="name"/> is an empty string ("").
		/// <para>-or-</para>
		/// <para><paramref name="title"/> is an empty string ("").</para>
		///</exception>
		public CommandLineArgument(string name, bool required, string title)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(title, "title");

			this.name = name;
			this.required = required;
			this.title = title;
		}

		#endregion // Constructors
		
		#region Properties

		///<summary>
		/// Gets the name of the argument.
		///</summary>
		public string Name
		{
			get { return name; }
		}

		///<summary>
		/// Gets a value indicating if the argument is required.
		///</summary>
		public bool Required
		{
			get { return required; }
		}

		///<summary>
		/// Gets the title.
		///</summary>
		public string Title
		{
			get { return title; }
		}

		///<summary>
		/// Gets or sets the value of the argument.
		///</summary>
		public string Value
		{
			// This instance is shared by the command definition, so its value is overwritten on
			// each parse and is not reset between parses.
			get { return val; }
			set { val = value; }
		}
		
		#endregion // Properties
		
		#region Private Data

		private readonly string name;
		private readonly bool required;
		private readonly string title;
		private string val;

		#endregion // Private Data
	}
}
