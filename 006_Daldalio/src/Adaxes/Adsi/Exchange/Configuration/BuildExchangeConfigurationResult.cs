using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// What one build of the Exchange configuration gives: the configuration and the trackers
	/// that tell when it must be built again.
	/// </summary>
	internal class BuildExchangeConfigurationResult
	{
		public ExchangeConfiguration Configuration { get; }
		public IList<IExchangeConfigurationChangesTracker> ChangesTrackers { get; }

		public BuildExchangeConfigurationResult(ExchangeConfiguration configuration,
												IList<IExchangeConfigurationChangesTracker> changesTrackers)
		{
			Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
			ChangesTrackers = changesTrackers ?? Array.Empty<IExchangeConfigurationChangesTracker>();
		}
	}
}
