using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Represents info about raising the functional level of the forest.
	/// </summary>
	public sealed class RaiseForestFunctionalLevelInfo
	{
		#region Private fields

		private Dictionary<int, string> availableLevels;
		private List<string> notAppropriateDCs;
		private List<string> ntMixedModeDomains;
		private List<string> windows2003InterimDomains;

		#endregion Private fields

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="ManageDirectory.RaiseForestFunctionalLevelInfo"/> class.
		/// </summary>
		/// <param name="availableLevels">Available levels.</param>
		/// <param name="notAppropriateDCs">Not appropriate DCs.</param>
		/// <param name="ntMixedModeDomains">The NT mixed mode domains.</param>
		/// <param name="windows2003InterimDomains">Domains in the Windows 2003 interim mode.</param>
		public RaiseForestFunctionalLevelInfo(IDictionary<int, string> availableLevels,
			IEnumerable<string> notAppropriateDCs, IEnumerable<string> ntMixedModeDomains,
			IEnumerable<string> windows2003InterimDomains)
		{
			if (availableLevels == null)
			{
				throw new ArgumentNullException("availableLevels");
			}
			if (notAppropriateDCs == null)
			{
				throw new ArgumentNullException("notAppropriateDCs");
			}
			if (ntMixedModeDomains == null)
			{
				throw new ArgumentNullException("ntMixedModeDomains");
			}
			if (windows2003InterimDomains == null)
			{
				throw new ArgumentNullException("windows2003InterimDomains");
			}
			// Copies decouple this object from the caller's collections.
			this.availableLevels = new Dictionary<int, string>(availableLevels);
			this.notAppropriateDCs = new List<string>(notAppropriateDCs);
			this.ntMixedModeDomains = new List<string>(ntMixedModeDomains);
			this.windows2003InterimDomains = new List<string>(windows2003InterimDomains);
		}

		#endregion Constructors

		#region Public properties

		/// <summary>
		/// Gets a value indicating whether the forest is at the highest functional level.
		/// </summary>
		/// <value>
		/// <c>true</c> if the forest can't be raised any more.
		/// </value>
		public bool IsForestAtHighestLevel
		{
			// The forest counts as highest only when there are no levels to offer and no DC or
			// domain is listed as an obstacle; any nonempty list means a raise is possible once it
			// is resolved.
			get
			{
				return this.availableLevels.Count == 0 && this.notAppropriateDCs.Count == 0 &&
					this.ntMixedModeDomains.Count == 0 && this.windows2003InterimDomains.Count == 0;
			}
		}

		/// <summary>
		/// Gets the available levels.
		/// </summary>
		/// <value>
		/// The available levels.
		/// </value>
		public IDictionary<int, string> AvailableLevels
		{
			// The internal dictionary is exposed directly and stays writable, while the three
			// lists are handed out read-only.
			get { return this.availableLevels; }
		}

		/// <summary>
		/// Gets the not appropriate DCs.
		/// </summary>
		/// <value>
		/// The not appropriate DCS.
		/// </value>
		public ReadOnlyCollection<string> NotAppropriateDCs
		{
			get { return this.notAppropriateDCs.AsReadOnly(); }
		}

		/// <summary>
		/// Gets the NT mixed mode domains.
		/// </summary>
		/// <value>
		/// The NT mixed mode domains.
		/// </value>
		public ReadOnlyCollection<string> NTMixedModeDomains
		{
			get { return this.ntMixedModeDomains.AsReadOnly(); }
		}

		/// <summary>
		/// Gets the domains in the Windows 2003 interim mode.
		/// </summary>
		/// <value>
		/// The domains in the Windows 2003 interim mode.
		/// </value>
		public ReadOnlyCollection<string> Windows2003InterimDomains
		{
			get { return this.windows2003InterimDomains.AsReadOnly(); }
		}

		#endregion Public properties
	}
}
