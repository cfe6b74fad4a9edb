/*
 * Base for directory searches. It holds the connection and a settings object built from the base
 * object path, and leaves the search itself to subclasses.
 */
using Daldalio.Adaxes.Adsi.Search;
using System.Collections.Generic;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal abstract class DirectoryObjectSearcher
	{
		private readonly DirectoryObjectSearcherSettings settings;
		private readonly AdsConnection connection;

		protected DirectoryObjectSearcher(string baseObjectPath, AdsConnection connection)
		{
			settings = new DirectoryObjectSearcherSettings(baseObjectPath);
			this.connection = connection;
		}

		public DirectoryObjectSearcherSettings Settings
		{
			get { return settings; }
		}

		protected AdsConnection Connection
		{
			get { return connection; }
		}

		public AdmSearchResult ExecuteSearchForSingleObject()
		{
			// Only the first item is pulled. The using block then disposes the enumerator, so any
			// remaining results are never requested, and an empty search returns null.
			using (IEnumerator<AdmSearchResult> enumerator = ExecuteSearch().GetEnumerator())
			{
				if (!enumerator.MoveNext())
				{
					return null;
				}

                return enumerator.Current;
            }
		}

		public abstract IEnumerable<AdmSearchResult> ExecuteSearch();
	}
}
