using System;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Defines a search scope consisting of one or more nested scopes
	/// </summary>
	public class AggregateDirectorySearchScope : DirectorySearchScope
	{
		/// <summary>
		/// Serializable type name for this scope.
		/// </summary>
		public const string TypeName = "Aggregate";

		private DirectorySearchScope[] innerScopes;

		private bool trackDuplicates;

		private bool ignoreBaseObjectNotFoundException;

		/// <summary>
		/// Initializes a new instance of the <see cref="AggregateDirectorySearchScope"/> class with the specified inner scopes.
		/// </summary>
		/// <param name="innerScopes">Inner scopes that this compound scope consists of.</param>
		/// <param name="trackDuplicates">Determines whether objects with duplicate GUIDs should be removed from search results.</param>
		/// <param name="ignoreBaseObjectNotFoundException">Value defining whether <see cref="Daldalio.Adaxes.Adsi.LdapBaseObjectNotFoundException"/> should be ignored when it is thrown.</param>
		public AggregateDirectorySearchScope(DirectorySearchScope[] innerScopes, bool trackDuplicates, bool ignoreBaseObjectNotFoundException)
		{
			if (innerScopes == null)
			{
				throw new ArgumentNullException(nameof(innerScopes));
			}

			// The array is kept by reference, not copied, so later changes by the caller show
			// through InnerScopes. An empty array is accepted.
			this.innerScopes = innerScopes;
			// Only stored here; this type does not remove duplicates itself.
			this.trackDuplicates = trackDuplicates;
			this.ignoreBaseObjectNotFoundException = ignoreBaseObjectNotFoundException;
		}

		/// <summary>
		/// Gets inner scopes that this compound scope consists of.
		/// </summary>
		public DirectorySearchScope[] InnerScopes
		{
			get { return innerScopes; }
		}

		/// <summary>
		/// Gets a value defining whether duplicate objects should be removed from search results.
		/// </summary>
		public bool TrackDuplicates
		{
			get { return trackDuplicates; }
		}
		/// <summary>
		/// Gets a value defining whether to ignore LdapBaseObjectNotFoundException.
		/// </summary>
		public bool IgnoreBaseObjectNotFoundException
		{
			get { return ignoreBaseObjectNotFoundException; }
		}
	}
}
