using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements event arguments that are raised when an error occurs while resolving
	/// a value reference.
	/// </summary>
	public class ResolveValueReferenceErrorEventArgs : EventArgs
	{
		#region Class Members

		/// <summary>
		/// <see cref="ValueReference"/> that failed to resolve.
		/// </summary>
		private readonly ValueReference valueReference;

		/// <summary>
		/// <see cref="Exception"/> occurred while resolving the value reference.
		/// </summary>
		private readonly Exception exception;

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolveValueReferenceErrorEventArgs"/> class
		/// with the specified reference and exception.
		/// </summary>
		/// <param name="valueReference"><see cref="ValueReference"/> that failed to resolve.
		/// Cannot be <see langword="null"/>.</param>
		/// <param name="exception"><see cref="Exception"/> occurred while resolving
		/// the value reference. Cannot be <see langword="null"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="valueReference"/> or <paramref name="exception"/> is <see langword="null"/>.
		/// </exception>
		public ResolveValueReferenceErrorEventArgs(ValueReference valueReference, Exception exception)
		{
			// Both arguments are required, so handlers can read either property without a null
			// check.
			if (valueReference == null)
			{
				throw new ArgumentNullException("valueReference");
			}
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			this.valueReference = valueReference;
			this.exception = exception;
		}

		/// <summary>
		/// Gets the property of the <see cref="ValueReference"/> failed to resolve.
		/// </summary>
		public ValueReference ValueReference
		{
			get
			{
				return this.valueReference;
			}
		}

		/// <summary>
		/// Gets the exception occurred while resolving the value reference.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return this.exception;
			}
		}
		#endregion
	}
}
