/*
 * Holds the requirements for a directory object as mutable public properties: a default domain, a
 * list of allowed domains, default criteria, per-domain criteria and a flag for searching from the
 * root. The explicit IAdmDirectoryObjectRequirements members expose the same data read-only to
 * COM. They copy the collections into new arrays on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary xml:lang="en">
	/// Represents the implementation of <see cref="IAdmDirectoryObjectRequirements"/>.
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("E0A5DE30-6055-49FA-BE31-A64B0CFBF089")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification = "The class is a part of ADSI instances. It cannot be created on its own.")]
	public class AdmDirectoryObjectRequirements : IAdmDirectoryObjectRequirements
	{
		public string DefaultDomain { get; set; }

		public List<string> AllowedDomains { get; } = new List<string>();

		public Criteria DefaultCriteria { get; set; }

		/// <summary>
		/// Domain keys compare case-insensitively, so "Example.com" and "example.com" refer to the
		/// same entry.
		/// </summary>
		public Dictionary<string, Criteria> DomainCriteria { get; } = new Dictionary<string, Criteria>(StringComparer.OrdinalIgnoreCase);

		public bool SearchFromRoot { get; set; }

		string IAdmDirectoryObjectRequirements.DefaultDomain
		{
			get { return DefaultDomain; }
		}

		string[] IAdmDirectoryObjectRequirements.AllowedDomains
		{
			// Each read returns a new array, so changes the caller makes to the returned array do
			// not reach the list.
			get { return AllowedDomains.ToArray(); }
		}

		IAdmCriteria IAdmDirectoryObjectRequirements.DefaultCriteria
		{
			get { return DefaultCriteria; }
		}

		IAdmKeyValuePair[] IAdmDirectoryObjectRequirements.DomainCriteria
		{
			get
			{
				// Each dictionary entry is wrapped in a new AdmKeyValuePair, in the dictionary's
				// enumeration order.
				return DomainCriteria
					.Select(i => new AdmKeyValuePair(i.Key, i.Value))
					.Cast<IAdmKeyValuePair>()
					.ToArray();
			}
		}

		bool IAdmDirectoryObjectRequirements.SearchFromRoot
		{
			get { return SearchFromRoot; }
		}
	}
}
