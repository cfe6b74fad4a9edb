/*
 * Turns the outcome of an Entra ID application rights check into either success or a user-facing
 * error. Missing Entra ID API permissions, missing Exchange Online admin roles and a missing mail
 * recipient role flag decide Succeeded, and ToErrorDtoCore picks one of three message forms from
 * them. ToErrorDto and ToException both wrap that core, and the latter maps the result onto a
 * DirectoryComException. Each message is built twice in lock step, as plain text and as
 * HTML-encoded markup.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal class EntraIdAppRightsValidateResult : IVerifyCredentialResult
	{
		private readonly string appName;
		private readonly EntraIdAppRightsValidationSubject subject;
		private readonly IList<string> missingEntraIdPermissions;
		private readonly IList<string> missingExchangeOnlinePermissions;
		private readonly bool missingMailRecipientRole;

		/// <summary>
		/// Used for a passed check: with no lists set, Succeeded is true and both ToErrorDto and
		/// ToException return null.
		/// </summary>
		public EntraIdAppRightsValidateResult()
		{
		}

		public EntraIdAppRightsValidateResult(
			string appName,
			EntraIdAppRightsValidationSubject subject)
		{
			this.appName = appName;
			this.subject = subject;
		}

		/// <summary>
		/// True only when both lists are null or empty and the mail recipient role is not flagged.
		/// </summary>
		public bool Succeeded
		{
			get
			{
				if (missingEntraIdPermissions != null && missingEntraIdPermissions.Count > 0)
					return false;
				if (missingMailRecipientRole)
					return false;
				if (missingExchangeOnlinePermissions != null && missingExchangeOnlinePermissions.Count > 0)
					return false;
				return true;
			}
		}

		public Exception ToException(bool forLegacy)
		{
			var errorDto = ToErrorDtoCore(forLegacy);
			if (errorDto is null)
				return null;
			// A continuable error carries an HRESULT built from Win32 code 1313, while a blocking
			// one uses the exception's default code, so the two kinds surface with different
			// codes.
			if (errorDto.CanContinue)
				return new DirectoryComException(errorDto.Message, ComHresult.FromWin32(1313));
			return new DirectoryComException(errorDto.Message);
		}

		public VerifyCredentialErrorDto ToErrorDto()
		{
			return ToErrorDtoCore(forLegacy: false);
		}
		
		/// <summary>
		/// Init-only, so the lists and the flag are fixed once the object initializer has run.
		/// </summary>
		public IList<string> MissingEntraIdPermissions
		{
			get { return missingEntraIdPermissions; }
			init { missingEntraIdPermissions = value; }
		}

		public IList<string> MissingExchangeOnlinePermissions
		{
			get { return missingExchangeOnlinePermissions; }
			init { missingExchangeOnlinePermissions = value; }
		}

		public bool MissingMailRecipientRole
		{
			get { return missingMailRecipientRole; }
			init { missingMailRecipientRole = value; }
		}

		private VerifyCredentialErrorDto ToErrorDtoCore(bool forLegacy)
		{
			if (Succeeded)
				return null;

			// For a domain subject, a missing User.ReadWrite.All or Group.ReadWrite.All outranks
			// every other finding. It yields a non-continuable error naming just those two, even
			// if Exchange roles are also missing.
			if (subject == EntraIdAppRightsValidationSubject.Domain && missingEntraIdPermissions != null)
			{
				bool usersPermissionMissing = missingEntraIdPermissions.Contains(EntraIdAppRightsValidator.UserReadWriteAllName);
				bool groupsPermissionMissing = missingEntraIdPermissions.Contains(EntraIdAppRightsValidator.GroupReadWriteAllName);
				if (usersPermissionMissing || groupsPermissionMissing)
				{
					VerifyCredentialErrorDto err = new VerifyCredentialErrorDto
					{
						CanContinue = false,
						Title = AccessControlStrings.MissingPermissions
					};
					if (usersPermissionMissing && groupsPermissionMissing)
						err.Message = String.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorAppNeedsUserAndGroupReadWriteAllPermission, appName);
					else if (usersPermissionMissing)
						err.Message = String.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorAppNeedsUserReadWriteAllPermission, appName);
					else
						err.Message = String.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorAppNeedsGroupReadWriteAllPermission, appName);
					err.MessageHtml = WebUtility.HtmlEncode(err.Message);
					return err;
				}
			}

			// With no Entra ID gaps but the mail recipient role flagged, a continuable message
			// from a separate template replaces the detailed list.
			if ((missingEntraIdPermissions == null || missingEntraIdPermissions.Count == 0)
				&& missingMailRecipientRole)
			{
				string message =
					String.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorUnableToVerifyMissingExchangeAdminRolesTemplate, appName);
				return new VerifyCredentialErrorDto
				{
					CanContinue = true,
					Title = AccessControlStrings.ReviewMissingPermissions,
					Message = message,
					MessageHtml = WebUtility.HtmlEncode(message)
				};
			}

			// General case: a header, a blank line, then an Entra ID section and an Exchange
			// section, each only when it has content. For example, one missing Entra ID permission
			// and no Exchange gaps gives the header, the EntraIdApiPermissions label and a single
			// " - name" item.
			StringBuilder message1 = new StringBuilder();
			StringBuilder messageHtml = new StringBuilder();

			AppendString(message1, messageHtml, String.Format(CultureInfo.CurrentCulture, AccessControlStrings.ErrorApplicationHasInsufficientPermissionsTemplate, appName));
			AppendLineBreak(message1, messageHtml, 2);

			if (missingEntraIdPermissions != null && missingEntraIdPermissions.Count > 0)
			{
				AppendString(message1, messageHtml, AccessControlStrings.EntraIdApiPermissions);
				AppendListStart(message1, messageHtml);
				for (int i = 0; i < missingEntraIdPermissions.Count; i++)
				{
					AppendListItem(message1, messageHtml, missingEntraIdPermissions[i]);
				}
				AppendListEnd(message1, messageHtml);
			}

			// When the role is flagged, a fixed sentence stands in for the Exchange role list, and
			// the list is then not shown even if it has items.
			if (missingMailRecipientRole)
			{
				AppendString(message1, messageHtml, AccessControlStrings.ExchangeAdminRoles);
				AppendString(message1, messageHtml, " ");
				AppendString(message1, messageHtml, AccessControlStrings.ErrorApplicationIsNotAssignedRoleManagementRole);
			}
			else if (missingExchangeOnlinePermissions != null && missingExchangeOnlinePermissions.Count > 0)
			{
				AppendString(message1, messageHtml, AccessControlStrings.ExchangeAdminRoles);
				AppendListStart(message1, messageHtml);
				for (int i = 0; i < missingExchangeOnlinePermissions.Count; i++)
				{
					AppendListItem(message1, messageHtml, missingExchangeOnlinePermissions[i]);
				}
				AppendListEnd(message1, messageHtml);
			}

			// Legacy callers get no subject-specific closing sentence, and a subject other than
			// Domain or Tenant adds none either.
			if (forLegacy == false)
				switch (subject)
				{
					case EntraIdAppRightsValidationSubject.Domain:
						AppendString(message1, messageHtml, AccessControlStrings.ErrorApplicationHasInsufficientPermissionsSuffixDomain);
						break;
					case EntraIdAppRightsValidationSubject.Tenant:
						AppendString(message1, messageHtml, AccessControlStrings.ErrorApplicationHasInsufficientPermissionsSuffixTenant);
						break;
				}

			// Only the plain text is trimmed, which drops the trailing newlines that list endings
			// leave; the HTML keeps its markup as built.
			return new VerifyCredentialErrorDto
			{
				CanContinue = true,
				Title = AccessControlStrings.ReviewMissingPermissions,
				Message = message1.ToString().Trim(),
				MessageHtml = messageHtml.ToString()
			};
		}

		/// <summary>
		/// Text fragments pass through here or the list-item helper, so the HTML copy gets them
		/// encoded while the plain copy keeps them raw.
		/// </summary>
		private void AppendString(StringBuilder message, StringBuilder messageHtml, string str)
		{
			message.Append(str);
			messageHtml.Append(WebUtility.HtmlEncode(str));
		}

		private void AppendLineBreak(StringBuilder message, StringBuilder messageHtml, int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				message.AppendLine();
				messageHtml.Append("<br/>");
			}
		}

		private void AppendListStart(StringBuilder message, StringBuilder messageHtml)
		{
			message.AppendLine();
			messageHtml.Append("<ul>");
		}

		private void AppendListItem(
			StringBuilder message,
			StringBuilder messageHtml,
			string item)
		{
			// Plain text shows each item as an indented dash line, and the HTML wraps the encoded
			// item in li tags inside the ul opened by AppendListStart.
			message.AppendLine($" - {item}");
			messageHtml.Append("<li>");
			messageHtml.Append(WebUtility.HtmlEncode(item));
			messageHtml.Append("</li>");
		}

		private void AppendListEnd(StringBuilder message, StringBuilder messageHtml)
		{
			message.AppendLine();
			messageHtml.Append("</ul>");
		}
	}
}
