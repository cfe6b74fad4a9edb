#region Using Directives

using System;

#endregion

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Exception indicating that action execution failed and the wrapper passing this exception must
	/// determine how to handle this exception based on the specified options. 
	/// </summary>
	public class ExecuteActionWrapperException : Exception
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecuteActionWrapperException"/> class.
		/// </summary>
		/// <param name="options">
		/// <see cref="ExecuteActionWrapperExceptionOptions"/> value specifying how the wrapper must
		/// handle this exception when the wrapper will have processed it.
		/// </param>
		/// <param name="origException">Original exception that was thrown during action execution.</param>
		public ExecuteActionWrapperException (ExecuteActionWrapperExceptionOptions options,
			Exception origException)
			: base (GetMessageFromException (origException), GetInnerExceptionFromException (origException))
		{
			// The wrapper reads this value to decide how to handle the failure; the message and
			// inner exception are already copied from the original.
			this.options = options;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets options that indicate how the wrapper must handle this exception.
		/// </summary>
		public ExecuteActionWrapperExceptionOptions Options
		{
			get
			{
				return options;
			}
		}

		#endregion

		#region Implementation helpers

		/// <summary>
		/// Returns the <see cref="Exception.Message"/> property value of the specified exception.
		/// </summary>
		/// <param name="origException">Exception to return the message of.</param>
		/// <returns>A string that describes the error.</returns>
		private static string GetMessageFromException (Exception origException)
		{
			// Runs during base constructor argument evaluation, so a null original exception fails
			// here before any base state is built.
			if (origException == null)
			{
				throw new ArgumentNullException ("origException");
			}
			return origException.Message;
		}

		/// <summary>
		/// Returns the <see cref="Exception.InnerException"/> property value of the specified exception.
		/// </summary>
		/// <param name="origException">Exception to return the inner exception of.</param>
		/// <returns>Inner exception instance.</returns>
		private static Exception GetInnerExceptionFromException (Exception origException)
		{
			// Same null check as for the message, because the two helpers are evaluated
			// independently as base constructor arguments.
			if (origException == null)
			{
				throw new ArgumentNullException ("origException");
			}
			// The original exception itself is not kept, only its inner exception, so its own type
			// and stack trace do not carry through this wrapper.
			return origException.InnerException;
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// <see cref="ExecuteActionWrapperExceptionOptions"/> value specifying how the wrapper must
		/// handle this exception when the wrapper will have processed it.
		/// </summary>
		private readonly ExecuteActionWrapperExceptionOptions options;

		#endregion
	}
}
