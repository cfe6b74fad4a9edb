/*
 * Mutable set of options for one directory search, tied to a base object path that cannot change.
 * Each option keeps its type's default until it is set: zero for page size and size limit, false
 * for the flags, null for the filter and criteria, and the enum's zero value for the scope. The
 * property list starts empty.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class DirectoryObjectSearcherSettings
	{
		private readonly string baseObjectPath;
		private string searchFilter;
		private int pageSize;
		private ADSearchScope searchScope;
		private int sizeLimit;
		private bool tombstone;
		private bool virtualRoot;
		private readonly List<string> propertiesToLoad;
		private bool chaseReferrals;
		private Criteria criteria;

		public DirectoryObjectSearcherSettings(string baseObjectPath)
		{
			this.baseObjectPath = baseObjectPath;
			propertiesToLoad = new List<string>();
		}

		public string BaseObjectPath
		{
			get { return baseObjectPath; }
		}

		public bool ChaseReferrals
		{
			get { return chaseReferrals; }
			set { chaseReferrals = value; }
		}

		public int PageSize
		{
			get { return pageSize; }
			set { pageSize = value; }
		}

		/// <summary>
		/// Returns the live list, so callers add names to it directly; the list has no setter and
		/// cannot be replaced.
		/// </summary>
		public List<string> PropertiesToLoad
		{
			get { return propertiesToLoad; }
		}

		public string SearchFilter
		{
			get { return searchFilter; }
			set { searchFilter = value; }
		}

		public ADSearchScope SearchScope
		{
			get { return searchScope; }
			set { searchScope = value; }
		}

		public int SizeLimit
		{
			get { return sizeLimit; }
			set { sizeLimit = value; }
		}

		public bool Tombstone
		{
			get { return tombstone; }
			set { tombstone = value; }
		}

		public bool VirtualRoot
		{
			get { return virtualRoot; }
			set { virtualRoot = value; }
		}

		public Criteria Criteria
		{
			get { return criteria; }
			set { criteria = value; }
		}
	}
}
