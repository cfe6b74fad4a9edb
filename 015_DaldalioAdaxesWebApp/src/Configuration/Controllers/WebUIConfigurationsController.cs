/*
 * Lists web interface configurations: the controller loads every configuration from the well-known
 * configuration container and hands them to the base class, whose CreateAvailableWebUITypes builds
 * the returned list. WebUITypeConfigurationInfo describes one configuration and is compared by
 * value over its identifier, name, display name and priority.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Mvc;
using Autofac;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Configuration.Controllers {

	public class WebUIConfigurationsController : WebUIConfigurationsControllerBase {
		private readonly IDirectoryObjectProvider admObjectProvider;

		public WebUIConfigurationsController(IDirectoryObjectProvider admObjectProvider, IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker, AppHttpRequestState requestState) : base(configurationAvailabilityChecker, requestState) {
			if (admObjectProvider == null) {
				throw new ArgumentNullException("admObjectProvider");
			}
			this.admObjectProvider = admObjectProvider;
		}

		public IList<WebUITypeConfigurationInfo> GetConfigurations() {
			IWebInterfaceConfigurationDirectoryContainer configurationContainer = admObjectProvider.GetWellKnownObject<IWebInterfaceConfigurationDirectoryContainer>(Models.WellKnownDirectoryObject.WebInterfaceConfigurationContainer);

			var configurations = configurationContainer.GetWebInterfaceConfigurations();
			return CreateAvailableWebUITypes(configurations);
		}
	}

	public class WebUITypeConfigurationInfo {

		private Guid id;
		private string name;
		private string displayName;
		private readonly int priority;

		/// <summary>
		/// Name and display name must be non-empty here; the copying constructor below takes them
		/// from the prototype without that check.
		/// </summary>
		public WebUITypeConfigurationInfo(Guid id, string name, string displayName, int priority) {
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(displayName, "displayName");

			this.id = id;
			this.name = name;
			this.displayName = displayName;
			this.priority = priority;
		}

		public WebUITypeConfigurationInfo(WebInterfaceConfiguration prototype) {
			if (prototype == null) {
				throw new ArgumentNullException("prototype");
			}
			this.id = prototype.Id;
			this.name = prototype.Name;
			this.displayName = prototype.DisplayName;
			this.priority = prototype.Priority;
		}

		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			// Reference equality short-cuts the field comparison.
			if (this == obj) {
				return true;
			}
			var info = obj as WebUITypeConfigurationInfo;
			if (info == null) {
				return false;
			}

			// All four fields must match, and names compare by ordinal string equality.
			return this.id == info.id && this.name == info.name && this.displayName == info.displayName
				   && this.priority == info.priority;
		}

		/// <summary>
		/// Mixes the same four fields using the multiplier 397. Id, Name and DisplayName have
		/// setters, so changing one after the object is placed in a hashed collection changes its
		/// hash and lookups miss it.
		/// </summary>
		public override int GetHashCode() {
			return ((((id.GetHashCode() * 397) ^ name.GetHashCode()) * 397) ^ displayName.GetHashCode()) * 397
				   ^ priority.GetHashCode();
		}

		public Guid Id {
			get { return id; }
			set { id = value; }
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public string DisplayName {
			get { return displayName; }
			set { displayName = value; }
		}

		/// <summary>
		/// Priority has no setter and is fixed at construction.
		/// </summary>
		public int Priority {
			get { return priority; }
		}
	}
}
