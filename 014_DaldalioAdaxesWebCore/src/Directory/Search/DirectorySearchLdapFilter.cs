/*
 * Search filter carrying a raw LDAP filter string exactly as given, serialized with "$type" set to
 * "ldap".
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
	public class DirectorySearchLdapFilter : DirectorySearchFilter
	{
		public const string TypeName = "ldap";

		private readonly string value;

		public DirectorySearchLdapFilter(string value)
		{
			this.value = value;
		}

		[JsonProperty("$type")]
		public override string Type
		{
			get { return TypeName; }
		}

		public string Value
		{
			get { return value; }
		}
	}
}
