/*
 * Event data naming the single command an event is about; only this assembly can create it, and
 * the constructor does not check the command for null.
 */
using System;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// Provides data for the command processing events.
	/// </summary>
	public class CommandEventArgs : EventArgs
	{
		
		#region Private fields
		
		private readonly ICommand command;
		
		#endregion
		
		
		#region Constructors

		internal CommandEventArgs(ICommand command)
		{
			this.command = command;
		}
		
		#endregion
		
		
		#region Public properties
		
		/// <summary>
		/// Gets the command.
		/// </summary>
		public ICommand Command
		{
			get { return command; }
		}
		
		#endregion
	}
}
