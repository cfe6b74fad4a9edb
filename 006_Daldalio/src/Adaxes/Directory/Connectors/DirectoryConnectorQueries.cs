/*
 * Abstract base for connector-specific query implementations. It keeps the connector passed at
 * construction and exposes it to subclasses, which supply lookup by GUID, search by criteria
 * within a managed forest, and GUID-to-DN conversion.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors
{
	internal abstract class DirectoryConnectorQueries<TDirectoryConnector> : IDirectoryConnectorQueries
		where TDirectoryConnector : IDirectoryConnector
	{
		private readonly TDirectoryConnector connector;

		public abstract AdmSearchResult FindObject(Guid objectGuid, params string[] requiredAttributes);

		public abstract IList<AdmSearchResult> FindObjects(ManagedForest forest, Criteria.Criteria criteria,
			bool oneObjectExpected, string[] requiredAttributes);

		public abstract IDictionary<Guid, string> ConvertToDNs(ManagedForest forest, IEnumerable<Guid> objectGuids);

		/// <summary>
		/// The connector is stored as given, with no null check here, and cannot be replaced after
		/// construction.
		/// </summary>
		protected DirectoryConnectorQueries(TDirectoryConnector connector)
		{ 
			this.connector = connector;
		}

		protected TDirectoryConnector Connector
		{
			get { return this.connector; }
		}
	}
}
