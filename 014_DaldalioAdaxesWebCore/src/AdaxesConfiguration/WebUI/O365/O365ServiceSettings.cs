using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.O365
{
	/// <summary>
	/// Represents settings about O365 Services.
	/// </summary>
	public class O365ServiceSettings
	{
		private readonly string serviceName;
		private readonly bool defaultState;
		private readonly bool visible;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.O365ServiceSettings"/> class with
		/// the specified the service name, the default service state, and the visibility of the service.
		/// </summary>
		public O365ServiceSettings(string serviceName, bool defaultState, bool visible)
		{
			// An empty name is rejected as well as null, and both cases throw
			// ArgumentNullException, so callers catching by exception type must expect that type
			// for an empty string too.
			if (string.IsNullOrEmpty(serviceName))
			{
				throw new ArgumentNullException("serviceName");
			}

			this.serviceName = serviceName;
			this.defaultState = defaultState;
			this.visible = visible;
		}

		/// <summary>
		/// Gets the service name.
		/// </summary>
		public string ServiceName
		{
			get { return this.serviceName; }
		}

		/// <summary>
		/// Gets a value indicating whether the service must be enabled by default.
		/// </summary>
		public bool DefaultState
		{
			get { return this.defaultState; }
		}

		/// <summary>
		/// Gets a value indicating whether users can view the service assignment state.
		/// </summary>
		public bool Visible
		{
			get { return this.visible; }
		}
	}
}
