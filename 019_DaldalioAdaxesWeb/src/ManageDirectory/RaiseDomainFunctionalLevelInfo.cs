using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Represents the info about raising the functional level of a domain.
	/// </summary>
	public sealed class RaiseDomainFunctionalLevelInfo
	{
		#region Private fields

		private Dictionary<int, string> availableLevels;
		private List<string> notAppropriateDCs;

		#endregion Private fields

		#region Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="RaiseDomainFunctionalLevelInfo"/> class.
		/// </summary>
		/// <param name="availableLevels">Available levels.</param>
		/// <param name="notAppropriateDCs">Not appropriate DCs.</param>
		public RaiseDomainFunctionalLevelInfo(IDictionary<int, string> availableLevels, IEnumerable<string> notAppropriateDCs)
		{
			if (availableLevels == null)
			{
				throw new ArgumentNullException("availableLevels");
			}
			if (notAppropriateDCs == null)
			{
				throw new ArgumentNullException("notAppropriateDCs");
			}
			// Inputs are copied so later changes to the caller's collections do not affect this
			// object.
			this.availableLevels = new Dictionary<int, string>(availableLevels);
			this.notAppropriateDCs = new List<string>(notAppropriateDCs);
		}

		#endregion Constructors

		#region Public properties

		/// <summary>
		/// Gets a value indicating whether the domain is at the highest functional level.
		/// </summary>
		/// <value>
		/// <c>true</c> if the domain can't be raised any more.
		/// </value>
		public bool IsDomainAtHighestLevel
		{
			// Empty levels alone do not mean highest: listed DCs mean a raise exists but is
			// blocked.
			get { return this.availableLevels.Count == 0 && this.notAppropriateDCs.Count == 0; }
		}

		/// <summary>
		/// Gets the available levels.
		/// </summary>
		/// <value>
		/// The available levels.
		/// </value>
		public IDictionary<int, string> AvailableLevels
		{
			// Returns the internal dictionary itself, so callers can modify it, unlike the
			// read-only DC list.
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

		#endregion Public properties
	}
}
