/*
 * Reports a domain-status error with a fixed HResult. The status-based constructors build a
 * message from an optional domain name and a status through CreateMessage, then chain to the
 * message constructors. Each message constructor sets HResult after the base constructor runs.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class InvalidDomainException : DirectoryComException
	{
		private const int E_INVALID_DOMAIN = -2147463167;

		public InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus)
			: this(CreateMessage(null, domainStatus))
		{
		}

		public InvalidDomainException(string domainName, ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus)
			: this(CreateMessage(domainName, domainStatus))
		{
		}

		public InvalidDomainException(string domainName, ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus, Exception innerMessage)
			: this(CreateMessage(domainName, domainStatus), innerMessage)
		{
		}

		public InvalidDomainException() : base() { HResult = E_INVALID_DOMAIN; }
		public InvalidDomainException(string message) : base(message) { HResult = E_INVALID_DOMAIN; }
		public InvalidDomainException(string message, Exception innerException) : base(message, innerException) { HResult = E_INVALID_DOMAIN; }
		/// <summary>
		/// HResult is set again after deserialization, so any stored value is replaced by this
		/// class's constant.
		/// </summary>
		protected InvalidDomainException(SerializationInfo info, StreamingContext context) : base(info, context) { HResult = E_INVALID_DOMAIN; }

		private static string CreateMessage(string domainName, ADM_MANAGEDDOMAINSTATUS_ENUM domainStatus)
		{
			// Only the deactivated status selects the not-operating text; every other status,
			// including any value not listed, selects the not-managed text. A non-null domain name
			// is formatted into the chosen template.
			if (domainStatus == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_DEACTIVATED)
				return domainName != null
					? ExceptionHelper.FormatMessage(Strings.ErrorDomainIsNotOperatingTemplate, domainName)
					: Strings.ErrorDomainIsNotOperatingTemplate;
			else
				return domainName != null
					? ExceptionHelper.FormatMessage(Strings.ErrorDomainIsNotManagedTemplate, domainName)
					: Strings.ErrorDomainIsNotManaged;
		}
	}
}
