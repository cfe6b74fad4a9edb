/*
 * Builds the error text for a failure of the save process as a whole rather than of one object,
 * joining a caller-supplied message with the exception's message.
 */
using System;
using Microsoft.Graph.Beta.Models.ODataErrors;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store {
	internal class SaveAzureProcessFailure : AzureADSyncFailure {
		private readonly string message;
		private readonly bool tryShowPartOfError;

		public SaveAzureProcessFailure(Exception exception, string message, bool tryShowPartOfError = false)
			: base(exception) {
			this.message = message;
			this.tryShowPartOfError = tryShowPartOfError;
		}

		/// <summary>
		/// With tryShowPartOfError, an ODataError adds only its inner error message, or its own
		/// message if that is absent, directly after the text with no line break. For example,
		/// "Cannot read users: " and "Forbidden" become one line. Other exceptions, and the default
		/// path, put the exception message on a new line.
		/// </summary>
		protected override string GetError() {
			if(tryShowPartOfError) {
				string exceptionMessage;
				if(Exception is ODataError error) {
					exceptionMessage = error.Error?.Message ?? error.Message;
				}
				else {
					exceptionMessage = Environment.NewLine + Exception.Message;
				}

				return message + exceptionMessage;
			}

			return message + Environment.NewLine + Exception.Message;
		}
	}
}
