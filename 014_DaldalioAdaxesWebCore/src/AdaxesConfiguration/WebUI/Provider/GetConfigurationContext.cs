using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	/// <summary>
	/// The context of the configuration snapshot retrieving operation.
	/// </summary>
	public class GetConfigurationContext
	{
		private readonly IWebUIConfigurationProvider configurationProvider;
		private readonly IDirectoryObjectProvider directoryObjectProvider;
		private readonly IEnumerable<IWebUIConfigurationSnapshotModifier> modifiers;
		private readonly TimeSpan checkCachePeriod;

		/// <summary>
		/// Initializes a new instance of the <see cref="GetConfigurationContext"/> class with
		/// the specified actual configuration provider and configuration modifiers.
		/// </summary>
		public GetConfigurationContext(IWebUIConfigurationProvider configurationProvider, IDirectoryObjectProvider directoryObjectProvider, IEnumerable<IWebUIConfigurationSnapshotModifier> modifiers, TimeSpan checkCachePeriod)
		{
			if (configurationProvider == null)
			{
				throw new ArgumentNullException("configurationProvider");
			}
			if (directoryObjectProvider == null)
			{
				throw new ArgumentNullException("directoryObjectProvider");
			}
			// Modifiers may be empty but not null. The sequence is stored as given, so a lazy
			// sequence is evaluated again each time Modifiers is enumerated.
			if (modifiers == null)
			{
				throw new ArgumentNullException("modifiers");
			}

			this.configurationProvider = configurationProvider;
			this.directoryObjectProvider = directoryObjectProvider;
			this.modifiers = modifiers;
			// No range check: a zero or negative period is stored as given.
			this.checkCachePeriod = checkCachePeriod;
		}

		/// <summary>
		/// Gets the actual configuration provider.
		/// </summary>
		public IWebUIConfigurationProvider ConfigurationProvider
		{
			get { return this.configurationProvider; }
		}

		/// <summary>
		/// Gets the provider for accessing directory objects.
		/// </summary>
		public IDirectoryObjectProvider DirectoryObjectProvider
		{
			get { return directoryObjectProvider; }
		}
		
		/// <summary>
		/// Gets the modifiers to be applied for the configuration being returned.
		/// </summary>
		public IEnumerable<IWebUIConfigurationSnapshotModifier> Modifiers
		{
			get { return this.modifiers; }
		}

		/// <summary>
		/// Gets the time span that defines how often the modified time of configuration object
		/// should be checked to check for configuration object cache expiration.
		/// </summary>
		public TimeSpan CheckCachePeriod
		{
			get { return this.checkCachePeriod; }
		}
	}
}
