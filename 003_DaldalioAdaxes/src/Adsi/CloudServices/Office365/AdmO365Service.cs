using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Represent the service that could be assigned to a user account.
	/// </summary>
	[ComVisible(true)]
	[Guid("9F9EEAB8-A8DC-4208-9271-1177EA3A781A")]
	[ProgId("Adaxes.AdmO365Service")]
	[System.Serializable]
	public class AdmO365Service : IAdmO365Service3
	{
		private string serviceName;
		private bool enabled;
		private bool isAutoAssignable;
		private bool isUnavailable;
		private string customDisplayName;


		/// <summary>
		/// Creates the empty instance of this class.
		/// </summary>
		public AdmO365Service() { }


		/// <summary>
		/// Creates instance of this class and initializes it with specified named service name, enabled and auto-assignable flags.
		/// </summary>
		/// <remarks>
		/// This constructor does not initialize the <see cref="IAdmO365Service3.CustomDisplayName"/> propery and
		/// does not set the flag <see cref="IAdmO365Service.IsUnavailable"/> to <see langword="true"/>.
		/// </remarks>
		/// <param name="serviceName">The name of the service.</param>
		/// <param name="enabled">Indicates that service is enabled.</param>
		/// <param name="isAutoAssignable">Indicates that service could be assigned automatically.</param>
		public AdmO365Service(string serviceName, bool enabled, bool isAutoAssignable)
		{
			// An empty or null name is rejected here, so instances built this way always have a
			// name that the display name lookup accepts.
			ExceptionHelper.ThrowIfNullOrEmpty(serviceName, nameof(serviceName));

			this.serviceName = serviceName;
			this.enabled = enabled;
			this.isAutoAssignable = isAutoAssignable;
		}


		/// <summary>
		/// Creates instance of this class and initializes it with specified prototype.
		/// </summary>
		public AdmO365Service(IAdmO365Service prototype)
		{
			if (prototype == null)
				throw new System.ArgumentNullException(nameof(prototype));

			this.enabled = prototype.Enabled;
			this.serviceName = prototype.ServiceName;

			// Older implementations expose only the base interface; in that case the
			// auto-assignable flag stays false and the custom display name stays null.
			if (prototype is IAdmO365Service2 sinceAdaxes400)
				this.isAutoAssignable = sinceAdaxes400.IsAutoAssignable;

			// The unavailable flag is copied with the custom display name, so a copy of an
			// unavailable service reports itself as unavailable too.
			if (prototype is IAdmO365Service3 sinceAdaxes501)
			{
				this.customDisplayName = sinceAdaxes501.CustomDisplayName;
				this.isUnavailable = sinceAdaxes501.IsUnavailable;
			}
		}


		/// <summary>
		/// Gets or sets the name of the service. For example, SharePoint services has names `"SHAREPOINTWAC"` and `"SHAREPOINTSTORAGE"`.
		/// </summary>
		[XmlAttribute("serviceName")]
		public string ServiceName
		{
			get
			{
				return serviceName;
			}

			set
			{
				serviceName = value;
			}
		}


		/// <summary>
		/// Gets the display name of the service. If <see cref="CustomDisplayName"/> is set, it is returned.
		/// If <see cref="CustomDisplayName"/> is `null` or empty, <see cref="DefaultDisplayName"/> is returned.
		/// </summary>
		[XmlIgnore]
		public string ServiceDisplayName
		{
			get
			{
				return GetDisplayName(true);
			}
		}


		/// <summary>
		/// Gets or sets a value indicating that the service is enabled. Values of this property might be absent (or
		/// does not make sense) when the accounts's `accountSku` object class is not present in the directory (i.e
		/// when <see cref="IAdmO365Service.IsUnavailable"/> is `true`).
		/// </summary>
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}

			set
			{
				enabled = value;
			}
		}


		/// <summary>
		/// When <see langword="true"/> specifies that service might be assigned automatically i.e. when portion of new license SKU assigned.
		/// </summary>
		[XmlAttribute("isAutoAssignable")]
		public bool IsAutoAssignable
		{
			get
			{
				return isAutoAssignable;
			}

			set
			{
				isAutoAssignable = value;
			}
		}


		/// <summary>
		/// Gets or sets the user-defined custom display name of the service. 
		/// </summary>
		[XmlAttribute("customDisplayName")]
		public string CustomDisplayName
		{
			get
			{
				return customDisplayName;
			}

			set
			{
				customDisplayName = value;
			}
		}


		/// <summary>
		/// Gets the default display name of the service. In contrast to the <see cref="ServiceDisplayName"/> this property
		/// returns always the default value. 
		/// </summary>
		[XmlIgnore]
		public string DefaultDisplayName
		{
			get
			{
				return GetDisplayName(false);
			}
		}


		/// <summary>
		/// When <see langword="true"/> specifies that this service is present on the user object, but in the directory
		/// it is represented as a part of `accountSku` object class that has no instances (i.e. that can not be found).
		/// </summary>
		[XmlAttribute("isUnavailable")]
		public bool IsUnavailable
		{
			get
			{
				return isUnavailable;
			}
		}


		/// <summary>
		/// Returns the service name.
		/// </summary>
		/// <returns>
		/// Returns the service name.
		/// </returns>
		public override string ToString()
		{
			return serviceName;
		}


		/// <summary>
		/// Determines whether the specified object is equal to the current instance.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
		/// </returns>
		/// <param name="obj">
		/// The object to compare with the current instance.
		/// </param>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			AdmO365Service service = obj as AdmO365Service;
			if (service == null)
				return false;

			// Names compare case-insensitively, while a null and an empty custom display name
			// count as equal; the hash code follows both rules so equal instances hash alike.
			bool isEquals = string.Equals(serviceName, service.serviceName, System.StringComparison.OrdinalIgnoreCase) &&
							enabled == service.enabled &&
							isAutoAssignable == service.isAutoAssignable &&
							isUnavailable == service.isUnavailable &&
						    string.Equals(customDisplayName ?? string.Empty, service.customDisplayName ?? string.Empty, System.StringComparison.Ordinal);

			return isEquals;
		}


		/// <summary>
		/// Serves as a hash function for the current instance.
		/// </summary>
		/// <returns>
		/// A hash code for current instance.
		/// </returns>
		public override int GetHashCode()
		{
			// The name is hashed with the same case-insensitive comparer that Equals uses, so
			// "SHAREPOINTWAC" and "sharepointwac" land in the same bucket.
			int hash = (serviceName != null ? System.StringComparer.OrdinalIgnoreCase.GetHashCode(serviceName) : 0);

			hash = (hash * 397) ^ enabled.GetHashCode();
			hash = (hash * 397) ^ isAutoAssignable.GetHashCode();
			hash = (hash * 397) ^ isUnavailable.GetHashCode();

			// A null or empty custom name is skipped rather than hashed, matching Equals treating
			// the two as the same.
			if (!string.IsNullOrEmpty(customDisplayName))
				hash = (hash * 397) ^ customDisplayName.GetHashCode();

			return hash;
		}


		/// <summary>
		/// Determines if this service is the service of Exchange Online type.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if this service is the service of Exchange Online type; otherwise, <see langword="false"/>.
		/// </returns>
		/// <param name="ignoredServices">
		/// The list of service names in upper case that will be excluded from checkup.
		/// </param>
		public bool IsExchangeService(IList<string> ignoredServices)
		{
			// Office 365 service that has "exchange" within its name most likely belongs to Exchange Online servie type
			if (serviceName.IndexOf("EXCHANGE", System.StringComparison.OrdinalIgnoreCase) < 0)
				return false;

			// some services with "exchange" within their names do not belong to Exchange Online because they could be
			// assigned at some bundled services (i.e. MCOSTANDARD)
			if (ignoredServices != null && ignoredServices.Contains(serviceName))
				return false;

			// The ignore list is checked with its own Contains, so matching is exact and
			// case-sensitive for a List; names must be passed in upper case as the service names
			// are.
			return true;
		}


		/// <summary>
		/// Returns the same instance when it already has the concrete type, so changes made to the
		/// result also change the source; only other implementations are copied.
		/// </summary>
		internal static AdmO365Service ToAdmService(IAdmO365Service source)
		{
			if (source == null)
				return null;

			AdmO365Service typedSource = source as AdmO365Service;
			if (typedSource != null)
				return typedSource;

			return new AdmO365Service(source);
		}


		/// <summary>
		/// Builds a disabled, non-auto-assignable service marked unavailable; this is the only
		/// shown place that sets the unavailable flag.
		/// </summary>
		internal static AdmO365Service CreateUnavailableService(string serviceName)
		{
			var unavailableService = new AdmO365Service(serviceName, false, false);
			unavailableService.isUnavailable = true;

			return unavailableService;
		}


		/// <summary>
		/// The custom name wins only when non-empty; an empty name falls back to the localized
		/// default, and a missing service name yields an empty string instead of throwing.
		/// </summary>
		private string GetDisplayName(bool useCustomDisplayName)
		{
			if (useCustomDisplayName && !string.IsNullOrEmpty(customDisplayName))
				return customDisplayName;

			if (string.IsNullOrEmpty(serviceName))
				return string.Empty;

			return ServiceDisplayNameProvider.GetServiceDisplayName(serviceName);
		}
	}
}
