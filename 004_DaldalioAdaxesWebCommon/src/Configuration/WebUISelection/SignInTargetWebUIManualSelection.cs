using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;

namespace Daldalio.Adaxes.Web.Common.Configuration.WebUISelection
{
	/// <summary>
	/// Manual WebUI type selection settings for the target account on the sign-in page.
	/// </summary>
	[Serializable]
	public class SignInTargetWebUIManualSelection
	{
		/// <summary>
		/// The availability option decides which of the two name lists below applies.
		/// </summary>
		private readonly ADM_WEBUI_AVAILABLEWEBUI_ENUM availabilityOption;
		private ReadOnlyCollection<string> allowedOnly;
		private ReadOnlyCollection<string> deniedOnly;
		private readonly bool defaultWebUITypeEnabled;
		private readonly string defaultWebUIType;
		private readonly bool rememberSelectedWebUITypeEnabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignInTargetWebUIManualSelection"/> class.
		/// </summary>
		/// <param name="availabilityOption">Availability option of WebUI types.</param>
		/// <param name="allowedOnly">Names of WebUI types which are available when "all except denied" option is selected.</param>
		/// <param name="deniedOnly">Names of WebUI types which are available when "all except allowed" option is selected.</param>
		/// <param name="defaultWebUITypeEnabled">Indicates whether default WebUI type mode is enabled or not.</param>
		/// <param name="defaultWebUIType">Name of the default WebUI type.</param>
		/// <param name="rememberSelectedWebUITypeEnabled">Indicates whether remember selected WabUI type mode is enabled or not.</param>
		public SignInTargetWebUIManualSelection(
			ADM_WEBUI_AVAILABLEWEBUI_ENUM availabilityOption,
			string[] allowedOnly,
			string[] deniedOnly,
			bool defaultWebUITypeEnabled,
			string defaultWebUIType,
			bool rememberSelectedWebUITypeEnabled)
		{
			this.availabilityOption = availabilityOption;
			// A null list becomes empty, so AllowedOnly and DeniedOnly are never null. Each
			// collection wraps the caller's array without copying it.
			this.allowedOnly = new ReadOnlyCollection<string>(allowedOnly ?? new string[0]);
			this.deniedOnly = new ReadOnlyCollection<string>(deniedOnly ?? new string[0]);
			this.defaultWebUITypeEnabled = defaultWebUITypeEnabled;
			// The default type is stored by name, not by id. It is not checked against the lists
			// or against the enabled flag, and null is accepted.
			this.defaultWebUIType = defaultWebUIType;
			// This flag is stored separately from the default-type flag, and both may be true at
			// once.
			this.rememberSelectedWebUITypeEnabled = rememberSelectedWebUITypeEnabled;
		}

		/// <summary>
		/// Gets Availability option of WebUI types.
		/// </summary>
		/// <value>Availability option of WebUI types.</value>
		public ADM_WEBUI_AVAILABLEWEBUI_ENUM AvailabilityOption
		{
			get { return availabilityOption; }
		}

		/// <summary>
		/// Gets Names of WebUI types which are available when "all except denied" option is selected.
		/// </summary>
		/// <value>Names of WebUI types which are available when "all except denied" option is selected.</value>
		public ReadOnlyCollection<string> AllowedOnly
		{
			get { return allowedOnly; }
		}

		/// <summary>
		/// Gets Names of WebUI types which are available when "all except allowed" option is selected.
		/// </summary>
		/// <value>Names of WebUI types which are available when "all except allowed" option is selected.</value>
		public ReadOnlyCollection<string> DeniedOnly
		{
			get { return deniedOnly; }
		}

		/// <summary>
		/// Gets Indicates whether default WebUI type mode is enabled or not.
		/// </summary>
		/// <value>Indicates whether default WebUI type mode is enabled or not.</value>
		public bool DefaultWebUITypeEnabled
		{
			get { return defaultWebUITypeEnabled; }
		}

		/// <summary>
		/// Gets Name of the default WebUI type.
		/// </summary>
		/// <value>Name of the default WebUI type.</value>
		public string DefaultWebUIType
		{
			get { return defaultWebUIType; }
		}

		/// <summary>
		/// Gets Indicates whether remember selected WabUI type mode is enabled or not.
		/// </summary>
		/// <value>Indicates whether remember selected WabUI type mode is enabled or not.</value>
		public bool RememberSelectedWebUITypeEnabled
		{
			get { return rememberSelectedWebUITypeEnabled; }
		}
	}
}
