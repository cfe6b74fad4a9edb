using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Directory
{
	/// <summary>
	/// This object is designed for the internal use of the
	/// <see cref="ManagedDomainCache"/> class only.
	/// </summary>
	public class ManagedForest
	{
		#region Constructors
		/// <summary>
		/// The domains are copied, so later changes to the source sequence do not affect this
		/// forest. A null name marks the group of domains whose forest is unknown.
		/// </summary>
		public ManagedForest(string name, IEnumerable<ManagedDomain> domains)
		{
			if (domains == null)
			{
				throw new ArgumentNullException("domains");
			}
			this.name = name;
			this.domains = new List<ManagedDomain>(domains);
		}
		#endregion


		#region Properties
		public string Name
		{
			get { return name; }
		}
		/// <summary>
		/// Gives a read-only view each time over the internal list, so callers cannot add or remove
		/// domains.
		/// </summary>
		public ReadOnlyCollection<ManagedDomain> Domains
		{
			get { return domains.AsReadOnly(); }
		}
		#endregion


		#region Fields
		private string name;
		private List<ManagedDomain> domains;
		#endregion
	}
}
