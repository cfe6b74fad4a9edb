/*
 * Event data pairing a command newly added to a pipeline with the existing command it was placed
 * after; only this assembly can create it, and neither reference is checked for null.
 */
using System;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// Provides data for the command processing events.
	/// </summary>
	public class CommandInsertedEventArgs : EventArgs
	{
		
		#region Private fields
		
		private readonly ICommand newCommand;
		/// <summary>
		/// The existing command that NewCommand follows, stored as given at construction.
		/// </summary>
		private readonly ICommand insertedAfterCommand;
		
		#endregion
		
		
		#region Constructors

		internal CommandInsertedEventArgs(ICommand newCommand, ICommand insertedAfterCommand)
		{
			this.newCommand = newCommand;
			this.insertedAfterCommand = insertedAfterCommand;
		}
		
		#endregion
		
		
		#region Public properties
		
		/// <summary>
		/// Gets the <see cref="ICommand"/> instance that was added to the pipeline.
		/// </summary>
		public ICommand NewCommand
		{
			get { return newCommand; }
		}
		
		/// <summary>
		/// Gets the original <see cref="ICommand"/> instance after which <see cref="NewCommand"/> is inserted.
		/// </summary>
		public ICommand InsertedAfterCommand
		{
			get { return insertedAfterCommand; }
		}
		
		#endregion
	}
}
