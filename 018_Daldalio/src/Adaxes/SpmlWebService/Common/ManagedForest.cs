/*
 * Pairs a forest name with a fixed list of domains, copied at construction and exposed only as a
 * read-only view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.SpmlWebService.Common
{
	public class ManagedForest
	{
		public ManagedForest(string name, IEnumerable<ManagedDomain> domains)
		{
			if (domains == null)
			{
				throw new ArgumentNullException("domains");
			}
			// The name is not checked, so null is stored as given.
			this.name = name;
			this.domains = new List<ManagedDomain>(domains);
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public ReadOnlyCollection<ManagedDomain> Domains
		{
			get
			{
				return this.domains.AsReadOnly();
			}
		}

		private readonly string name;

		private readonly List<ManagedDomain> domains;
	}
}
