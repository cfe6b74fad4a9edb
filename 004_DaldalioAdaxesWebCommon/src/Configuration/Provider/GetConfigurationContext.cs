/*
 * Immutable holder that bundles the configuration provider, object provider, configuration
 * modifiers and cache-check period passed to it. The constructor rejects null providers or
 * modifier sequences, but accepts any TimeSpan, including zero or negative.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
	using System;
	using System.Collections.Generic;

	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;
	using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
	using Daldalio.Adaxes.Web.Common.Configuration.Operations;
	using Daldalio.Adaxes.Web.Common.Directory;
	using Daldalio.Adaxes.Web.Common.Utils;

	public class GetConfigurationContext
	{
		private readonly IWebUIConfigurationProvider configurationProvider;

		private readonly IAdmObjectProvider admObjectProvider;

		private readonly IEnumerable<IWebUIConfigurationModifier> modifiers;

		private readonly TimeSpan checkCachePeriod;

		public GetConfigurationContext(
			IWebUIConfigurationProvider configurationProvider, 
			IAdmObjectProvider admObjectProvider,
			IEnumerable<IWebUIConfigurationModifier> modifiers,
			TimeSpan checkCachePeriod)
		{
			if (configurationProvider == null)
			{
				throw new ArgumentNullException("configurationProvider");
			}

			if (admObjectProvider == null)
			{
				throw new ArgumentNullException("admObjectProvider");
			}

			if (modifiers == null)
			{
				throw new ArgumentNullException("modifiers");
			}

			this.configurationProvider = configurationProvider;
			this.admObjectProvider = admObjectProvider;
			// The modifier sequence is stored as given, so a lazily evaluated or later-changed
			// sequence is seen by whoever enumerates Modifiers.
			this.modifiers = modifiers;
			this.checkCachePeriod = checkCachePeriod;
		}

		public IWebUIConfigurationProvider ConfigurationProvider
		{
			get
			{
				return this.configurationProvider;
			}
		}

		public IAdmObjectProvider AdmObjectProvider
		{
			get 
			{
				return this.admObjectProvider; 
			}
		}

		public IEnumerable<IWebUIConfigurationModifier> Modifiers
		{
			get
			{
				return this.modifiers;
			}
		}

		public TimeSpan CheckCachePeriod
		{
			get
			{
				return this.checkCachePeriod;
			}
		}
	}
}
