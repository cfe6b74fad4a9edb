/*
 * Records a save failure tied to one directory object and renders it as text naming the object,
 * the error and an optional extra message. The name comes from an explicitly set display name,
 * then the object's own display name, then its id.
 */
using System;
using System.Text;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store {
	internal class SaveDirectoryObjectFailure : AzureADSyncFailure {
		private readonly DirectoryObject @object;
		private readonly string additionalMessage;

		private string objectDisplayName;

		public SaveDirectoryObjectFailure(DirectoryObject obj, Exception exception, string additionalMessage = null)
			: base(exception) {
			@object = obj;
			this.additionalMessage = additionalMessage;
		}

		public DirectoryObject Object => @object;
		public string AdditionalMessage => additionalMessage;

		protected override string GetError() {
			// Falls back to the object id when no display name can be found.
			var objectName = GetObjectDisplayName()
			                 ?? Object.Id;

			string message;
			// For Graph OData errors, the inner error's message is used, and the exception's own
			// message only when that is absent.
			if(Exception is ODataError error) {
				message = error.Error?.Message ?? error.Message;
			}
			else {
				message = Exception.Message;
			}

			var failureMessage = new StringBuilder();

			failureMessage.Append(ObjectFailure);
			failureMessage.AppendLine(objectName);

			// With an additional message, the error ends its line and the extra text follows on
			// the next line. Without one, the text ends right after the error with no trailing
			// newline.
			if(!string.IsNullOrEmpty(AdditionalMessage)) {
				failureMessage.Append(ErrorFailure);
				failureMessage.AppendLine(message);
				failureMessage.Append(MessageFailure);
				failureMessage.Append(AdditionalMessage);
			}
			else {
				failureMessage.Append(ErrorFailure);
				failureMessage.Append(message);
			}

			return failureMessage.ToString();
		}

		public void SetObjectDisplayName(string value) {
			objectDisplayName = value;
		}

		/// <summary>
		/// Tries, in order, a value given to SetObjectDisplayName, then DisplayName for a User or
		/// Group, then a "displayName" additional property for any other type. A User or Group with
		/// an empty DisplayName returns null without trying the additional property, and empty
		/// strings count as missing throughout.
		/// </summary>
		public string GetObjectDisplayName() {
			if(!string.IsNullOrEmpty(objectDisplayName)) {
				return objectDisplayName;
			}

			if(Object is User user) {
				if(!string.IsNullOrEmpty(user.DisplayName)) {
					return user.DisplayName;
				}
			}
			else if(Object is Group group) {
				if(!string.IsNullOrEmpty(group.DisplayName)) {
					return group.DisplayName;
				}
			}
			else {
				if(AzureADExtensions.TryGetAdditionalProperty(Object, "displayName", out string value)) {
					if(!string.IsNullOrEmpty(value)) {
						return value;
					}
				}
			}

			return null;
		}
	}
}
