/*
 * Searches the directory for user and computer accounts in one condition state (disabled, password
 * never expires, password expired, expiring, expired, inactive or locked out) and writes each
 * match to the pipeline. BeginProcessing sets up the searcher and picks one of two
 * FilterInitializer subclasses: criteria when an Adaxes service is named, or an LDAP filter string
 * otherwise. That initializer writes its filter onto the searcher and may leave an
 * AccountPredicate. BeginProcessing then applies the predicate on the client to each account built
 * from a result. Only the first set condition switch in a fixed order is used, and with no switch
 * set nothing is searched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	internal class SearchAdmAccountCommandExecutor : BaseCommandExecutor<ISearchAdmAccountCommand>
	{
		#region Constructors

		public SearchAdmAccountCommandExecutor(ISearchAdmAccountCommand command)
			: base(command)
		{
		}

		#endregion
		
		#region Overrides of CommandExecutor

		public override void BeginProcessing()
		{
			// These names are converted to LDAP attributes for loading and are also passed to the
			// create context. The client-side predicates read LockedOut and PasswordExpired from
			// them, so dropping those names would leave the predicates with no property to read.
			string[] fetchProperties = new[]
			{
				"Enabled", "LockedOut", "PasswordNeverExpires", "PasswordExpired",
				"AccountExpirationDate", "LastLogonDate"
			};
			var accountTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADAccount));
			var createContext = new CreateADEntityContext(fetchProperties, Connection);

			// The check runs before any search is built, so asking for both account kinds fails at
			// once instead of silently preferring computers.
			if (Command.ComputersOnly && Command.UsersOnly)
			{
				throw new System.Management.Automation.ParameterBindingException(String.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorBothParamsCanNotSpecifiedTemplate,
					"ComputersOnly", "UsersOnly"
				));
			}

			var searchBase = GetSearchBase(Command.SearchBase);
			var searcher = Connection.CreateSearcher(searchBase);
			searcher.Settings.PageSize = Command.ResultPageSize;
			var ldapProperties = accountTypeDescriptor.ConvertToDirectoryProperties(fetchProperties);
			searcher.Settings.PropertiesToLoad.AddRange(ldapProperties);
			searcher.Settings.SearchScope = Command.SearchScope;
			// SizeLimit caps the results the server returns before the client-side predicate runs.
			// So with a predicate set, fewer than ResultSetSize accounts can be written even when
			// more matching accounts exist.
			if (Command.ResultSetSize.HasValue)
			{
				searcher.Settings.SizeLimit = Command.ResultSetSize.Value;
			}

			// The criteria path needs a named Adaxes service. Both paths expand the same switches
			// but write different searcher settings: Criteria on one, SearchFilter on the other.
			FilterInitializer filterInitializer;
			if (!String.IsNullOrEmpty(Command.AdaxesService))
			{
				filterInitializer = new CriteriaInitializer(Command, accountTypeDescriptor, Connection);
			}
			else
			{
				filterInitializer = new LdapFilterInitializer(Command, accountTypeDescriptor, Connection);
			}

			// False means no condition switch was set; the method then returns without running a
			// search or writing output.
			if (!filterInitializer.Initialize(searcher))
			{
				return;
			}

			var accountPredicate = filterInitializer.AccountPredicate;
			foreach (AdmSearchResult result in searcher.ExecuteSearch())
			{
				var tempAccount = (ADAccount) accountTypeDescriptor.ObjectFactory.Create(result, createContext);
				// A null predicate means the server-side filter alone decides the match. Otherwise
				// an account is written only when the predicate accepts it.
				if (accountPredicate == null || accountPredicate(tempAccount))
				{
					Command.WriteObject(tempAccount, false);
				}
			}
		}

		/// <summary>
		/// All work happens in BeginProcessing, so the search runs once per invocation no matter
		/// how many pipeline records arrive.
		/// </summary>
		public override void ProcessRecord()
		{
		}

		public override void EndProcessing()
		{
		}

		#endregion

		#region Helper classes

		/// <summary>
		/// Holds the command, account type descriptor and connection, and offers shared date and
		/// property helpers to both filter builders. Initialize must run before AccountPredicate is
		/// read, because the predicate is set only while Initialize runs.
		/// </summary>
		private abstract class FilterInitializer
		{
			protected FilterInitializer(ISearchAdmAccountCommand command,
			                            ADEntityTypeDescriptor accountTypeDescriptor,
			                            AdsConnection connection)
			{
				Command				= command;
				AccountTypeDescriptor = accountTypeDescriptor;
				Connection			= connection;
			}

			public Predicate<ADAccount> AccountPredicate
			{
				get;
				protected set;
			}
			
			protected ISearchAdmAccountCommand Command
			{
				get;
			}
			protected ADEntityTypeDescriptor AccountTypeDescriptor
			{
				get;
			}
			protected AdsConnection Connection
			{
				get;
			}

			public abstract bool Initialize(DirectoryObjectSearcher searcher);

			/// <summary>
			/// A missing LockedOut property counts as not locked, so any account built without that
			/// property is filtered out.
			/// </summary>
			protected static bool IsAccountLockedOut(ADAccount account)
			{
				if (!account.Properties.Contains("LockedOut"))
				{
					return false;
				}

				return (bool) account.Properties["LockedOut"].Values.Value;
			}

			protected static bool IsAccountPasswordExpired(ADAccount account)
			{
				if (!account.Properties.Contains("PasswordExpired"))
				{
					return false;
				}

				return (bool) account.Properties["PasswordExpired"].Values.Value;
			}

			/// <summary>
			/// DateTime wins when it is not MinValue; otherwise TimeSpan is added to now; with
			/// neither given, the default is five days ahead. Example: TimeSpan of 2 days at 10:00
			/// gives 10:00 two days later, the upper bound for expiring accounts.
			/// </summary>
			protected DateTime GetAccountExpiringDateTime()
			{
				DateTime dateTime;
				if (Command.DateTime != DateTime.MinValue)
				{
					dateTime = Command.DateTime;
				}
				else if (Command.TimeSpan != TimeSpan.Zero)
				{
					dateTime = DateTime.Now.Add(Command.TimeSpan);
				}
				else
				{
					var tempTimeSpan = TimeSpan.FromDays(5);
					dateTime = DateTime.Now.Add(tempTimeSpan);
				}

				return dateTime;
			}
			/// <summary>
			/// Mirrors the expiring helper but moves backward, giving the cutoff before which the
			/// last logon makes an account inactive. Example: TimeSpan of 30 days gives now minus
			/// 30 days, and with no input the cutoff is 15 days ago.
			/// </summary>
			protected DateTime GetAccountInactiveDateTime()
			{
				DateTime dateTime;
				if (Command.DateTime != DateTime.MinValue)
				{
					dateTime = Command.DateTime;
				}
				else if (Command.TimeSpan != TimeSpan.Zero)
				{
					dateTime = DateTime.Now.Add(-Command.TimeSpan);
				}
				else
				{
					var tempTimeSpan = TimeSpan.FromDays(15);
					dateTime = DateTime.Now.Add(-tempTimeSpan);
				}

				return dateTime;
			}
		}

		private class CriteriaInitializer : FilterInitializer
		{
			#region Constructors

			public CriteriaInitializer(ISearchAdmAccountCommand command,
			                           ADEntityTypeDescriptor accountTypeDescriptor,
			                           AdsConnection connection)
				: base (command, accountTypeDescriptor, connection)
			{
			}

			#endregion

			#region Overrides of FilterInitializer

			/// <summary>
			/// Builds criteria over the object types for computers, users or all accounts, then
			/// adds the conditions for the first set switch. It returns false when no condition was
			/// added.
			/// </summary>
			public override bool Initialize(DirectoryObjectSearcher searcher)
			{
				var criteria = new CompoundCriteriaItem();
				var objectTypes = new List<string>();
				if (Command.ComputersOnly)
				{
					var computerTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADComputer));
					objectTypes.AddRange(computerTypeDescriptor.FetchObjectTypes);
				}
				else if (Command.UsersOnly)
				{
					var userTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser));
					objectTypes.AddRange(userTypeDescriptor.FetchObjectTypes);
				}
				else
				{
					objectTypes.AddRange(AccountTypeDescriptor.FetchObjectTypes);
				}

				// The else-if chain means one condition at most; with AccountDisabled and
				// LockedOut both set, only the disabled condition is used.
				if (Command.AccountDisabled)
				{
					criteria.Add(new SimpleCriteriaItem { Property = "adm-SearchAttrAccountDisabled", Operator = "eq", Values = { true } });
				}
				else if (Command.PasswordNeverExpires)
				{
					criteria.Add(new SimpleCriteriaItem { Property = "adm-SearchAttrPasswordNeverExpires", Operator = "eq", Values = { true } });
				}
				else if (Command.PasswordExpired)
				{
					if (Connection.IsServerGlobalCatalog)
					{
						throw new NotSupportedException(Strings.ErrorSearchCanNotPerformedGC);
					}

					// The server excludes accounts whose password never expires and accounts with
					// pwdLastSet 0. The remaining accounts are narrowed on the client by
					// IsAccountPasswordExpired.
					criteria.Add(new SimpleCriteriaItem { Property = "adm-SearchAttrPasswordNeverExpires", Operator = "eq", Values = { false } });
					criteria.Add(new SimpleCriteriaItem { Property = "pwdLastSet", Operator = "ne", Values = { 0 } });
					AccountPredicate = IsAccountPasswordExpired;
				}
				else if (Command.AccountExpiring)
				{
					var tempDateTime = GetAccountExpiringDateTime().ToUniversalTime();
					criteria.Add(new SimpleCriteriaItem { Property = "accountExpires", Operator = "lt", Values = { tempDateTime } });
					criteria.Add(new SimpleCriteriaItem { Property = "accountExpires", Operator = "gt", Values = { DateTime.Now } });
				}
				else if (Command.AccountExpired)
				{
					criteria.Add(new SimpleCriteriaItem { Property = "accountExpires", Operator = "expired", Values = { true } });
				}
				else if (Command.AccountInactive)
				{
					var tempDateTime = GetAccountInactiveDateTime().ToUniversalTime();
					// This gives OR(lastLogonTimestamp before the cutoff, AND(no
					// lastLogonTimestamp, created before the cutoff)). An account that never
					// logged on therefore counts as inactive only once it is older than the
					// cutoff.
					var subNode = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.Or }
					              .Add(new SimpleCriteriaItem { Property = "lastLogonTimestamp", Operator = "lt", Values = { tempDateTime } });
					var node = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.And }
					           .Add(new SimpleCriteriaItem { Property = "lastLogonTimestamp", Operator = "empty", Values = { true } })
					           .Add(new SimpleCriteriaItem { Property = "whenCreated", Operator = "lt", Values = { tempDateTime } });
					var rootNode = subNode.Add(node);
					criteria.Add(rootNode);
				}
				else if (Command.LockedOut)
				{
					criteria.Add(new SimpleCriteriaItem { Property = "adm-SearchAttrLockout", Operator = "eq", Values = { true } });
				}

				if (criteria.Items.Count == 0)
				{
					return false;
				}

				var searchCriteria = CriteriaBuilder.CreateCriteria(objectTypes, criteria);
				searcher.Settings.Criteria = searchCriteria;

				return true;
			}

			#endregion
		}

		private class LdapFilterInitializer : FilterInitializer
		{
			public LdapFilterInitializer(ISearchAdmAccountCommand command,
			                             ADEntityTypeDescriptor accountTypeDescriptor,
			                             AdsConnection connection)
				: base (command, accountTypeDescriptor, connection)
			{
			}

			/// <summary>
			/// The first node is always the object-type filter, so every switch condition adds at
			/// least one more node. That makes a count of one mean no switch was set.
			/// </summary>
			public override bool Initialize(DirectoryObjectSearcher searcher)
			{
				var nodes = new List<SearchFilterNode>();
				if (Command.ComputersOnly)
				{
					var computerTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADComputer));
					nodes.Add(new LdapSearchFilterNode(computerTypeDescriptor.FetchObjectLdapFilter));
				}
				else if (Command.UsersOnly)
				{
					var userTypeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser));
					nodes.Add(new LdapSearchFilterNode(userTypeDescriptor.FetchObjectLdapFilter));
				}
				else
				{
					nodes.Add(new LdapSearchFilterNode(AccountTypeDescriptor.FetchObjectLdapFilter));
				}

				if (Command.AccountDisabled)
				{
					nodes.Add(new BinarySearchFilterNode("Enabled", SearchFilterOperator.Eq, false, false));
				}
				else if (Command.PasswordNeverExpires)
				{
					nodes.Add(new BinarySearchFilterNode("PasswordNeverExpires", SearchFilterOperator.Eq, true, false));
				}
				else if (Command.PasswordExpired)
				{
					if (Connection.IsServerGlobalCatalog)
					{
						throw new NotSupportedException(Strings.ErrorSearchCanNotPerformedGC);
					}

					nodes.Add(new BinarySearchFilterNode("PasswordNeverExpires", SearchFilterOperator.Eq, false, false));
					nodes.Add(new BinarySearchFilterNode("pwdLastSet", SearchFilterOperator.Ne, 0, true));
					AccountPredicate = IsAccountPasswordExpired;
				}
				else if (Command.AccountExpiring)
				{
					var tempDateTime = GetAccountExpiringDateTime();
					nodes.Add(new BinarySearchFilterNode("AccountExpirationDate", SearchFilterOperator.Lt, tempDateTime, false));
					nodes.Add(new BinarySearchFilterNode("AccountExpirationDate", SearchFilterOperator.Gt, DateTime.Now, false));
				}
				else if (Command.AccountExpired)
				{
					nodes.Add(new BinarySearchFilterNode("AccountExpirationDate", SearchFilterOperator.Lt, DateTime.Now, false));
				}
				else if (Command.AccountInactive)
				{
					var tempDateTime = GetAccountInactiveDateTime();
					var first = new BinarySearchFilterNode("LastLogonDate", SearchFilterOperator.Lt, tempDateTime, false);
					// NotLike "*" matches accounts with no LastLogonDate value. Here whenCreated
					// is compared against the cutoff in generalized-time text form.
					var nullDateTimeFilter = new BinarySearchFilterNode("LastLogonDate", SearchFilterOperator.NotLike, "*", false);
					var creationDateTimeFilter = new BinarySearchFilterNode("whenCreated",
					                                                        SearchFilterOperator.Lt,
					                                                        Transform.ToGeneralizedTime(tempDateTime),
					                                                        false);
					var second = new CompositeSearchFilterNode(SearchFilterOperator.And,
					                                           nullDateTimeFilter, creationDateTimeFilter);
					var tempNode = new CompositeSearchFilterNode(SearchFilterOperator.Or, first, second);
					nodes.Add(tempNode);
				}
				else if (Command.LockedOut)
				{
					// The server picks accounts with a nonzero lockoutTime, and IsAccountLockedOut
					// then keeps only those whose computed LockedOut property is true.
					nodes.Add(new BinarySearchFilterNode("lockoutTime", SearchFilterOperator.Ge, 1, true));
					AccountPredicate = IsAccountLockedOut;
				}

				if (nodes.Count <= 1)
				{
					return false;
				}

				SearchFilterNode rootNode;
				if (nodes.Count == 1)
				{
					rootNode = nodes[0];
				}
				else
				{
					rootNode = new CompositeSearchFilterNode(SearchFilterOperator.And, nodes);
				}

				// The context carries the account descriptor's properties, which map names such as
				// Enabled or AccountExpirationDate onto LDAP attributes when the string filter is
				// built.
				var builderContext = new BuildLdapFilterContext(AccountTypeDescriptor.Properties, Command, Connection);

				var searchFilter = rootNode.BuildLdapFilter(builderContext);

				searcher.Settings.SearchFilter = searchFilter;

				return true;
			}
		}

		#endregion
	}
}
