/*
 * Turns an AccountsDirectorySearchScopeFilter into an LDAP filter over account objects. The
 * handler creates one setter per filter and no domain DNS setter. The nested setter keeps only
 * types from its fixed account set that the build context reports readable, narrowed by the
 * filter's ObjectTypes when they are given. It then ANDs the object-type filter with an optional
 * userAccountControl condition taken from EnabledState.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class AccountsDirectorySearchScopeFilterHandler : DirectorySearchScopeFilterHandler<AccountsDirectorySearchScopeFilter>
    {
        protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(AccountsDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");
            if (context == null)
                throw new ArgumentNullException("context");

            return new IDirectorySearchScopeFilterSetter[]
            {
                new AccountsDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context)
            };
        }

        /// <summary>
        /// Returning null means this handler supplies no domain DNS setter.
        /// </summary>
        protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(AccountsDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            return null;
        }

        private class AccountsDirectorySearchScopeFilterSetter : ConstantDirectorySearchScopeFilterSetter
        {
            /// <summary>
            /// Fixed set of account object types compared case-insensitively; requested types
            /// outside it are dropped.
            /// </summary>
            private static readonly HashSet<string> accountObjectTypes
                = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "user", "computer", "adm-RoomMailbox", "adm-EquipmentMailbox", "adm-LinkedMailbox" };

            public AccountsDirectorySearchScopeFilterSetter(AccountsDirectorySearchScopeFilter filter, string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext)
                : base(filter, additionalLdapFilter, createSearcherContext)
            {
            }

            protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
            {
                if (buildFilterContext == null)
                    throw new ArgumentNullException("buildFilterContext");

                var validObjectTypes = new List<string>();
                // Requested types are intersected with the account set and with readability.
                // Example: ObjectTypes {"User", "group"} with user readable yields {"User"},
                // because group is not an account type. A null or empty ObjectTypes uses every
                // readable account type instead.
                if (base.Filter.ObjectTypes != null && base.Filter.ObjectTypes.Length > 0)
                {
                    foreach (string objectType in base.Filter.ObjectTypes)
                    {
                        if (accountObjectTypes.Contains(objectType)
                            && buildFilterContext.IsObjectTypeReadable(objectType))
                        {
                            validObjectTypes.Add(objectType);
                        }
                    }
                }
                else
                {
                    foreach (string accountObjectType in accountObjectTypes)
                    {
                        if (buildFilterContext.IsObjectTypeReadable(accountObjectType))
                        {
                            validObjectTypes.Add(accountObjectType);
                        }
                    }
                }

                // If no type survives, the no-object filter is returned instead of an AND with
                // nothing in it.
                if (validObjectTypes.Count == 0)
                {
                    return FilterBuilder.CreateNoObjectFilter();
                }
                
                StringBuilder sb = new StringBuilder();
                sb.Append("(&");
                sb.Append(buildFilterContext.CreateObjectTypesFilter(validObjectTypes));

                // The bit-AND match of value 2 on userAccountControl is treated as the inactive
                // condition. True appends its negation, false appends it as is, and null adds
                // nothing, which leaves only the object-type filter inside the AND.
                if (base.Filter.EnabledState.HasValue)
                {
                    string inactiveMatch = FilterBuilder.CreateBitAndMatch(
                        "userAccountControl",
                        2);
                    if (base.Filter.EnabledState.Value)
                    {
                        // enabled
                        sb.Append(FilterBuilder.CreateNegation(inactiveMatch));
                    }
                    else
                    {
                        sb.Append(inactiveMatch);
                    }
                }

                sb.Append(")");
                return sb.ToString();
            }
        }
    }
}
