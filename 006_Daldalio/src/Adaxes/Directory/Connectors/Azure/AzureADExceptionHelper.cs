/*
 * Turns Graph, authentication and other exceptions into COM exceptions with user-facing messages
 * for the Azure AD connector. ToComException is the common conversion. HandleUpdateObjectException
 * builds messages that name the properties that failed to save. The Throw methods pick message
 * templates from the object types found by binding the given DNs. A 403 Graph error keeps an
 * access-denied HRESULT, while other Graph errors get the DirectoryComException default code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Azure.Identity;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Microsoft.Identity.Client;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal static class AzureADExceptionHelper
	{
		/// <summary>
		/// An existing COMException passes through unchanged. An authentication failure is
		/// converted only when its inner exception is an MSAL service exception. Anything else
		/// keeps only its message.
		/// </summary>
		public static COMException ToComException(Exception exception)
		{
			if (exception is COMException comException)
			{
				return comException;
			}

			if (exception is AuthenticationFailedException authenticationFailedException
				&& authenticationFailedException.InnerException is MsalServiceException msalServiceException)
			{
				return msalServiceException.ToComException();
			}

			if (exception is ODataError odataError)
			{
				return ToComException(odataError);
			}

			return new DirectoryComException(exception.Message);
		}

		/// <summary>
		/// Builds the error for a failed object update. A group update refused with
		/// ErrorGroupsAccessDenied gets a dedicated message when the changed properties include
		/// AllowExternalSenders or AutoSubscribeNewMembers. Otherwise the Graph property names are
		/// mapped to backend attributes and display names, and the message lists them with the
		/// converted error text.
		/// </summary>
		public static COMException HandleUpdateObjectException<T>(T obj, Exception exception,
			IList<string> azureProperties,
			AzureADPropertyBinder<T> propertyBinder)
			where T : DirectoryObject
		{
			string properExceptionMessage = null;
			if (exception is ODataError
				&& obj is Microsoft.Graph.Beta.Models.Group)
			{
				ODataError odataError = (ODataError)exception;
				if (!string.IsNullOrEmpty(odataError.Error?.Code)
					&& odataError.Error.Code.Equals("ErrorGroupsAccessDenied", StringComparison.OrdinalIgnoreCase))
				{
					string allowExternalSendersName =
						AzureADExtensions.ExtractPropertyName<Microsoft.Graph.Beta.Models.Group>(g => g.AllowExternalSenders);
					string autoSubscribeNewMembersName =
						AzureADExtensions.ExtractPropertyName<Microsoft.Graph.Beta.Models.Group>(g => g.AutoSubscribeNewMembers);

					// Only the first matching property is named in the message.
					foreach (string azureProperty in azureProperties)
					{
						if (azureProperty.Equals(allowExternalSendersName, StringComparison.OrdinalIgnoreCase)
							|| azureProperty.Equals(autoSubscribeNewMembersName, StringComparison.OrdinalIgnoreCase))
						{
							properExceptionMessage = string.Format(CultureInfo.CurrentCulture,
								DirectoryStrings.ErrorAppOnlyPermissionsNotSupportedForPropertyTemplate,
								azureProperty);
							break;
						}
					}
				}
			}

			if (string.IsNullOrEmpty(properExceptionMessage))
			{
				IEnumerable<string> backendProperties =
					propertyBinder.ToBackendProperties(azureProperties)
						.Select(AzureADAttributeMap.FromBackendAttribute);

				string objectType;
				// The object class selects which display names are used; anything that is neither
				// a user nor a group falls back to top.
				if (obj is Microsoft.Graph.Beta.Models.User)
				{
					objectType = "user";
				}
				else if (obj is Microsoft.Graph.Beta.Models.Group)
				{
					objectType = "group";
				}
				else
				{
					objectType = "top";
				}

				List<string> propertyDisplayNames = backendProperties.Select(p =>
						PropertyNameHelper.GetDisplayName(p, objectClass: objectType,
							serviceContext: Adsi.Utils.ServiceContext.Instance))
					.ToList();

				// A single property uses the singular template; zero or several properties use the
				// plural one with an and-joined list.
				if (propertyDisplayNames.Count == 1)
				{
					properExceptionMessage =
						string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorUnableToSetPropertyTemplate,
							FormattedMessageUtils.EnclosePropertyName(propertyDisplayNames.ElementAt(0), false),
							ToComException(exception).Message);
				}
				else
				{
					properExceptionMessage =
						string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorUnableToSetPropertiesTemplate,
							FormattedMessageUtils.FormatItemsWithAndTemplate(propertyDisplayNames, true),
							ToComException(exception).Message);
				}
			}

			// The original exception is kept as the inner exception.
			return new DirectoryComException(properExceptionMessage, exception);
		}

		public static void ThrowNotAvailableInDomain(string dn, ManagedDomain domain)
		{
			string objectName = ObjectNameHelper.GetObjectNameForErrorMessage(dn);
			string domainName = ObjectNameHelper.GetDomainNameForErrorMessage(domain?.Name, domain?.DisplayName);
			// If binding the DN fails, the type is empty and the generic template below is used.
			string objectType = GetObjectTypeFromDN(dn) ?? string.Empty;

			string strMessage;
			// The parameter order for the error must be <target item> <location>.
			if (objectType.Equals("user", StringComparison.OrdinalIgnoreCase))
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInAzureDomainUserTemplate, objectName,
					domainName);
			}
			else if (objectType.Equals("group", StringComparison.OrdinalIgnoreCase))
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInAzureDomainGroupTemplate,
					objectName, domainName);
			}
			else
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInAzureDomainTemplate,
					objectName, domainName);
			}

			// Uses the same Win32-based code as ThrowNotAvailableInOnPremWhileObjSynced, so both
			// conditions share one HRESULT.
			throw new DirectoryComException(strMessage, ComHresult.FromWin32(8373));
		}

		public static void ThrowNotAvailableInOnPremWhileObjSynced(string dnValue, IAdmObject obj,
			ManagedDomain domain)
		{
			string dnObjectName = ObjectNameHelper.GetObjectNameForErrorMessage(dnValue);
			string objObjectName = ObjectNameHelper.GetObjectNameForErrorMessage(obj);
			string objDomainName = ObjectNameHelper.GetDomainNameForErrorMessage(domain?.Name, domain?.DisplayName);

			string dnObjectType = GetObjectTypeFromDN(dnValue) ?? string.Empty;
			string objObjectType = AdsiHelper.GetObjectClassName(obj) ?? string.Empty;

			string strMessage;
			// Four templates cover each user/group pairing of the DN's object and the given
			// object, and any other class on either side gets the generic template. Example: a
			// group DN with a user object uses the GroupUser template.
			if (dnObjectType.Equals("user", StringComparison.OrdinalIgnoreCase)
				&& objObjectType.Equals("user", StringComparison.OrdinalIgnoreCase))
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInOnPremWhileObjSyncedUserUserTemplate,
					dnObjectName, objObjectName, objDomainName);
			}
			else if (dnObjectType.Equals("user", StringComparison.OrdinalIgnoreCase)
				&& objObjectType.Equals("group", StringComparison.OrdinalIgnoreCase))
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInOnPremWhileObjSyncedUserGroupTemplate,
					dnObjectName, objObjectName, objDomainName);
			}
			else if (dnObjectType.Equals("group", StringComparison.OrdinalIgnoreCase)
				&& objObjectType.Equals("user", StringComparison.OrdinalIgnoreCase))
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInOnPremWhileObjSyncedGroupUserTemplate,
					dnObjectName, objObjectName, objDomainName);
			}
			else if (dnObjectType.Equals("group", StringComparison.OrdinalIgnoreCase)
				&& objObjectType.Equals("group", StringComparison.OrdinalIgnoreCase))
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInOnPremWhileObjSyncedGroupGroupTemplate,
					dnObjectName, objObjectName, objDomainName);
			}
			else
			{
				strMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorNotAvailableInOnPremWhileObjSyncedTemplate,
					dnObjectName, objObjectName, objDomainName);
			}

			throw new DirectoryComException(strMessage, ComHresult.FromWin32(8373));
		}

		public static void ThrowUnableToUpdateProperty(string propertyName, string objectType, Exception e)
		{
			string errMessage;

			// Changes to the owner list get their own message, without a property display name.
			if (propertyName.Equals("adm-ManagedByList", StringComparison.OrdinalIgnoreCase))
			{
				errMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorUnableToUpdateOwnersTemplate, e.Message);
			}
			else
			{
				string propDisplayName = PropertyNameHelper.GetDisplayName(propertyName,
					objectClass: objectType, serviceContext: Adsi.Utils.ServiceContext.Instance);

				errMessage = ExceptionHelper.FormatMessage(DirectoryStrings.ErrorUnableToSetPropertyTemplate,
					FormattedMessageUtils.EnclosePropertyName(propDisplayName, false), e.Message);
			}

			// The HRESULT is taken from the original exception, which is also kept as the inner
			// exception.
			throw new DirectoryComException(errMessage, ExceptionHelper.ExtractHResult(e), e);
		}

		public static void ThrowNotSupportedByGraphApiForSynced()
		{
			throw new DirectoryComException(DirectoryStrings.ErrorOperationNotSupportedByGraphApiForSynced,
				ComHresult.FromWin32(8256));
		}

		public static void AddFailuresAsWarnings(SaveDirectoryObjectFailure[] failures,
			DirectoryConnectorOperationContext context)
		{
			// Null or empty arrays log nothing; otherwise each failure is logged as one warning
			// rather than thrown.
			if (failures.IsNullOrEmpty())
			{
				return;
			}

			foreach (SaveDirectoryObjectFailure saveDirectoryObjectFailure in failures)
			{
				context.LogWarning(saveDirectoryObjectFailure.Exception.Message);
			}
		}

		public static bool IsResourceNotFoundException(Exception e)
		{
			// Only Graph OData errors with HTTP status 404 count; every other exception type
			// returns false.
			return e is ODataError odataError && odataError.ResponseStatusCode == 404;
		}

		private static COMException ToComException(ODataError exception)
		{
			// The Graph error body's message is preferred over the exception's own message when it
			// is non-empty.
			string message = !string.IsNullOrEmpty(exception.Error?.Message)
				? exception.Error.Message
				: exception.Message;

			if (exception.ResponseStatusCode == 403)
			{
				return new DirectoryComException(message, ComHresult.E_ACCESSDENIED);
			}

			return new DirectoryComException(message);
		}

		private static string GetObjectTypeFromDN(string dn)
		{
			// Any bind failure is swallowed and reported as null, which the callers turn into an
			// empty type and the generic message template.
			try
			{
				var adsPath = new AdsPath("Adaxes:", null, dn);
				var obj = AdmObjectBinder.BindToObject(adsPath, null, false, null);
				return AdsiHelper.GetObjectClassName(obj);
			}
			catch
			{
			}

			return null;
		}
	}
}
