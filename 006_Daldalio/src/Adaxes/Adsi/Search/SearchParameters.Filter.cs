using System;

namespace Daldalio.Adaxes.Adsi.Search
{
	public partial class SearchParameters
	{
		private String filter;

		/// <summary>
		/// Gets or sets the search filter as an LDAP filter string. Setting it replaces
		/// <see cref="Criteria"/> with an advanced criteria over all object types holding that
		/// filter (as DirectorySearcher.AppendFilter builds it); an empty filter and the match-all
		/// filter "(objectClass=*)" clear the criteria, so the search matches every object.
		/// </summary>
		public String Filter
		{
			get
			{
				return this.filter;
			}
			set
			{
				this.filter = value;
				this.criteria = String.IsNullOrEmpty(value) || StringComparer.InvariantCultureIgnoreCase.Equals(value, "(objectClass=*)")
					? null
					: Daldalio.Adaxes.Directory.Criteria.Criteria.CreateAdvanced(value, "*");
			}
		}
	}
}
