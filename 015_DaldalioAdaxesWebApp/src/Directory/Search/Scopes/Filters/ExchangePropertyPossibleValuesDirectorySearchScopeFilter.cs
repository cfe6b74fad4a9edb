/*
 * Holds the settings that the Exchange property possible-values handler reads when it builds an
 * LDAP filter: which kind of Exchange property is being edited, where the recipient is located,
 * and an optional linked-mailbox domain whose forest is compared with the searched object's
 * domain.
 */
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	public class ExchangePropertyPossibleValuesDirectorySearchScopeFilter :
		DirectorySearchScopeFilter
	{
		public const string TypeName = "ExchangePropertyPossibleValues";

		private EditExchangePropertyFilterType filterType;
		private ExchangeRecipientLocationType recipientLocation;
		private string linkedMailboxDomain;

		public EditExchangePropertyFilterType FilterType
		{
			get { return filterType; }
			set { filterType = value; }
		}

		public ExchangeRecipientLocationType RecipientLocation
		{
			get { return recipientLocation; }
			set { recipientLocation = value; }
		}

		public string LinkedMailboxDomain
		{
			get { return linkedMailboxDomain; }
			set { linkedMailboxDomain = value; }
		}
	}
}
