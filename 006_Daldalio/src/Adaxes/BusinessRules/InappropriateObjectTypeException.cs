using System;
using Daldalio.Adaxes.CommandPipeline;

namespace Daldalio.Adaxes.BusinessRules
{
	/// <summary>
	/// The exception that is thrown when the target object of <see cref="ICommand"/>
	/// has an inapropriate type for some condition.
	/// </summary>
	public class InappropriateObjectTypeException : InvalidCastException
	{

		#region Construction

		/// <summary>
		/// Initializes new instance of the InappropriateObjectTypeException class.
		/// </summary>
		public InappropriateObjectTypeException()
		{
		}

		/// <summary>
		/// Initializes new instance of the InappropriateObjectTypeException class
		/// with specified error message.
		/// </summary>
		public InappropriateObjectTypeException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes new instance of the InappropriateObjectTypeException class
		/// with specified error message and inner exception.
		/// </summary>
		public InappropriateObjectTypeException(string message, Exception inner)
			: base(message, inner)
		{
		}

		#endregion
	}
}
