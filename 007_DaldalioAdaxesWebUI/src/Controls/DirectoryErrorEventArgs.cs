using System;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Provides event data for <see cref="DirectoryDataSource.Error"/> event.
	/// </summary>
	public class DirectoryErrorEventArgs : EventArgs
	{
		private Exception exception;
		private bool exceptionHandled;

		#region Public interface

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryErrorEventArgs"/> class.
		/// </summary>
		/// <param name="exception">The <see cref="Exception"/> that was thrown while retrieving data.</param>
		public DirectoryErrorEventArgs( Exception exception )
		{
			// An error event always carries a non-null exception.
			if ( null == exception )
				throw new ArgumentNullException( "exception" );
			this.exception = exception;
		}

		/// <summary>
		/// Gets the exception that was thrown while retrieving data.
		/// </summary>
		/// <value>The exception that was being thrown in Data Binding operation.</value>
		public Exception Exception
		{
			get
			{
				return exception;
			}
		}

		/// <summary>
		/// Gets or sets a value whether <see cref="Exception"/> was handled by the event handler.
		/// </summary>
		/// <value>Value whether the exception was handled yet.</value>
		public bool ExceptionHandled
		{
			get
			{
				return exceptionHandled;
			}

			set
			{
				exceptionHandled = value;
			}
		}

		#endregion
	}
}
