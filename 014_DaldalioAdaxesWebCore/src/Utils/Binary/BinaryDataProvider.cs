/*
 * Hands a provider id to the registered binary data source whose Id matches its source part,
 * passing the remaining arguments on. An unknown source and null data are treated alike: null when
 * suppressed, otherwise a not-exist exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	[ServiceRegistration(typeof(IBinaryDataProvider))]
	public class BinaryDataProvider : IBinaryDataProvider
	{
		private readonly Dictionary<string, IBinaryDataSource> sources;

		public BinaryDataProvider(IEnumerable<IBinaryDataSource> sources)
		{
			ArgumentNullException.ThrowIfNull(sources, nameof(sources));

			// ToDictionary throws if two sources share an Id, and lookup compares ids
			// case-sensitively.
			this.sources = sources.ToDictionary(
				static s => s.Id, StringComparer.Ordinal);
		}
		
		public async Task<byte[]> GetDataAsync(
			BinaryDataProviderId id, bool suppressException)
		{
			if (sources.TryGetValue(id.SourceId, out var source))
			{
				var data = await source.GetDataAsync(id.Args);
				if (data != null)
					return data;
			}
			
			if (suppressException)
				return null;
			
			throw new BinaryDataNotExistException();
		}
	}
}
