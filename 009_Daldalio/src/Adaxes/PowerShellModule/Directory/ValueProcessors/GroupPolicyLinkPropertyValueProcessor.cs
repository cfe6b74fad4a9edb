using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class GroupPolicyLinkPropertyValueProcessor : StringPropertyValueProcessor
    {
        private const string dnGroupName = "DNGroup";
        private static readonly Regex parseRegEx = new Regex("LDAP://(?'" + dnGroupName + @"'[^;]+);[^]]*\]$", RegexOptions.Compiled | RegexOptions.Singleline);
        private static readonly char[] splitChars = new char[] { '[' };

        public GroupPolicyLinkPropertyValueProcessor(string directoryAttribute)
            : base(directoryAttribute)
        {
        }

        public override ADProperty BuildADProperty(AdmSearchResult searchResult, AdsConnection connection)
        {
            if (!searchResult.Properties.Contains(DirectoryAttribute))
            {
                return null;
            }
            ADProperty result = new ADProperty(PropertyDescriptor.PropertyName);

            foreach (object attributeValue in searchResult.Properties[DirectoryAttribute].Values)
            {
                string attributeValueSource = (string)ConvertFromDirectoryValue(attributeValue, connection);
                if (attributeValueSource != null)
                {
                    string[] attributeValues = attributeValueSource.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string attributeValueWraped in attributeValues)
                    {
                        Match parseResult = parseRegEx.Match(attributeValueWraped);
                        if (parseResult.Success)
                        {
                            result.Values.Add(parseResult.Groups[dnGroupName].Value);
                        }
                    }
                }
            }

            // Returns null rather than an empty property both when the attribute is absent and
            // when no entry parsed, so callers see a missing value in either case.
            if (result.Values.Count == 0)
            {
                return null;
            }
            return result;
        }

        public override SearchFilterNode BuildSearchFilter(SearchFilterOperator searchFilterOperator, object value, AdsConnection connection)
        {
            switch (searchFilterOperator)
            {
                case SearchFilterOperator.Eq:
                case SearchFilterOperator.Ne:
                case SearchFilterOperator.Like:
                case SearchFilterOperator.NotLike:
                    break;

                default:
                    throw new NotSupportedException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorOperatorNotSupportedPropertyTemplate,
                            SearchFilterNode.ConvertOperatorToString(searchFilterOperator),
                            PropertyDescriptor.PropertyName,
                            SearchFilterNode.ConvertOperatorsToString(
                                new SearchFilterOperator[]
                                    {
                                        SearchFilterOperator.Eq,
                                        SearchFilterOperator.Ne,
                                        SearchFilterOperator.Like,
                                        SearchFilterOperator.NotLike,
                                    })));
            }

            string searchValue = (string)ConvertFromArbitraryValue(value);

            // Eq is run as a substring match because each DN is only one part of the stored
            // string. Escaping wildcards here keeps a '*' in the value literal, so Eq still
            // matches exactly this DN.
            if (searchFilterOperator == SearchFilterOperator.Eq)
            {
                searchFilterOperator = SearchFilterOperator.Like;
                searchValue = Transform.EscapeLdapFilterValue(searchValue, false);
            }
            else if (searchFilterOperator == SearchFilterOperator.Ne)
            {
                searchFilterOperator = SearchFilterOperator.NotLike;
                searchValue = Transform.EscapeLdapFilterValue(searchValue, false);
            }
            else
            {
                // Wildcards should not be escaped
                searchValue = Transform.EscapeLdapFilterValue(searchValue, true);
            }

            // "[LDAP://CN={...},CN=Policies,CN=System,DC=test,DC=local;0]"
            StringBuilder condition = new StringBuilder();
            condition.Append('(');
            condition.Append(DirectoryAttribute);
            condition.Append('=');
            condition.Append("*[LDAP://");
            condition.Append(searchValue);
            condition.Append(";*]*");
            condition.Append(')');

            string ldapFilter = condition.ToString();

            // Ne has already been mapped to NotLike above, so this one check negates both negative
            // operators.
            if (searchFilterOperator == SearchFilterOperator.NotLike)
            {
                ldapFilter = FilterBuilder.CreateNegation(ldapFilter);
            }

            return new LdapSearchFilterNode(ldapFilter);
        }
    }
}
