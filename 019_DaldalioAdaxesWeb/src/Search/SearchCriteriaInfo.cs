/*
 * Turns one search criterion (a property name, a condition and a list of values) into an LDAP
 * filter string. ToSearchFilter chooses between two paths. The ANR path applies the criterion to
 * each name in a caller-supplied attribute list, and the ordinary path applies it to the property
 * itself. Both paths map the condition to one static filter-creator delegate and call it once per
 * value, or once with no value for IsEmpty/IsNotEmpty. They then drop the null results and OR the
 * rest together. ConvertToString turns each value into filter text, handling binary, date and
 * boolean values specially.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// Contains information about search criteria.
    /// </summary>
    public class SearchCriteriaInfo
    {
		#region Fields

        /// <summary>
        /// Matches any entry. Its negation is returned wherever no usable filter can be built, so
        /// the criterion selects nothing rather than everything.
        /// </summary>
        private const string objectClassFilter = "(objectClass=*)";

        private string propertyName;
        private readonly SearchCondition condition;
		private readonly List<object> values;

        #endregion

        #region Constructors

	    /// <summary>
	    /// Default constructor. Creates the object.
	    /// </summary>
	    public SearchCriteriaInfo()
	    {
	        // The list is non-null after both constructors, so Values and the loops over it never
	        // see null.
	        this.values = new List<object>();
	    }

	    /// <summary>
	    /// Constructor. Creates the object and initializes its properties with specified values.
	    /// </summary>
	    public SearchCriteriaInfo(string propertyName, SearchCondition condition, IList<object> values)
	    {
	        this.propertyName = propertyName;
            this.condition = condition;
            // The values are copied into a new list, so later changes to the caller's list do not
            // affect this criterion.
            if (values != null)
                this.values = new List<object>(values);
            else
                this.values = new List<object>();
	    }

	    #endregion

        #region Public properties

        /// <summary>
        /// The name of the ADSI property.
        /// </summary>
        public string PropertyName
        {
            get { return propertyName; }
        }

        /// <summary>
        /// The search condition.
        /// </summary>
        public SearchCondition Condition
        {
            get { return condition; }
        }

        /// <summary>
        /// The search values.
        /// </summary>
        public IList<object> Values
        {
            // Each call returns a new read-only wrapper over the internal list, so callers cannot
            // add or remove values.
            get { return values.AsReadOnly(); }
        }

        #endregion

        /// <summary>
        /// Converts all search criteria to the string representation
        /// as a valid LDAP search filter.
        /// </summary>
        /// <param name="anrAttributes">Attributes names used in Ambiguous Name Resolution search.</param>
        /// <returns>Part of search filter.</returns>
        public string ToSearchFilter(IList<string> anrAttributes)
        {
            // A criterion without values gives null, meaning no filter part at all. IsEmpty and
            // IsNotEmpty are the exceptions because they do not use values.
            if (Values.Count == 0 && Condition != SearchCondition.IsEmpty && Condition != SearchCondition.IsNotEmpty)
                return null;

            // A property named "anr" in any letter case is expanded across anrAttributes.
            // StartWith skips this and goes through the ordinary path with "anr" as the attribute
            // name.
            if (condition != SearchCondition.StartWith && StringComparer.OrdinalIgnoreCase.Equals(propertyName, "anr"))
                return CreateAnrFilter(anrAttributes);

            return CreateFilterWithValues();
        }

        #region Filter creation

        private string CreateAnrFilter(IList<string> anrAttributes)
        {
            // When the caller passes an empty list, "name" is added to that same list, so the
            // caller also sees it afterwards.
            if (anrAttributes.Count == 0)
                anrAttributes.Add("name");

            bool crateNegation;
            // Negative conditions are combined across attributes with AND, so an entry passes only
            // if every ANR attribute passes. IsEmpty belongs here because its creator already
            // produces a negated presence test.
            if (Condition == SearchCondition.DoesNotContain ||
                Condition == SearchCondition.DoesNotEndWith ||
                Condition == SearchCondition.DoesNotEqual ||
                Condition == SearchCondition.DoesNotStartWith ||
                Condition == SearchCondition.IsEmpty)
            {
                crateNegation = true;
            }
            else if (Condition == SearchCondition.Contains ||
                     Condition == SearchCondition.EndsWith ||
                     Condition == SearchCondition.Equals ||
                     Condition == SearchCondition.IsNotEmpty)
            {
                crateNegation = false;
            }
            else
            {
                // We can not create search filter for specified by user search condition.
                return FilterBuilder.CreateNegation(objectClassFilter);
            }

            // Any condition not listed in the two branches above has already returned the
            // match-nothing filter.
            SearchFilterCreator filterCreator = GetSearchFilterCreator();
            if (filterCreator == null)
                return FilterBuilder.CreateNegation(objectClassFilter);

            // The capacity is only a hint, sized for one filter per value.
            List<string> resultFilters = new List<string>(Values.Count);

            // IsEmpty/IsNotEmpty don't consider given values 
            if (filterCreator == new SearchFilterCreator(CreateIsEmpty) ||
                filterCreator == new SearchFilterCreator(CreateIsNotEmpty))
            {
                // The delegate comparison above works because two delegates for the same static
                // method compare equal even when created separately. Passing null as the value is
                // fine because both empty-test creators ignore it.
                string filterWithoutValues = CreateFilterForAnrAttributes(filterCreator, anrAttributes, null,
                    crateNegation);
                // CreateFilterForAnrAttributes returns an empty string when no attribute produced
                // a filter, so that result is skipped rather than added.
                if (!string.IsNullOrEmpty(filterWithoutValues))
                    resultFilters.Add(filterWithoutValues);
            }
            else
            {
                // We can not create valid search filter without values.
                if (Values.Count == 0)
                    return FilterBuilder.CreateNegation(objectClassFilter);

                // Example: Contains with values "jo" and "an" over attributes cn and mail gives
                // "(|(cn=*jo*)(mail=*jo*))" and "(|(cn=*an*)(mail=*an*))", which GetResultFilter
                // then ORs together.
                foreach (object value in Values)
                {
                    string filter = CreateFilterForAnrAttributes(filterCreator, anrAttributes, value, crateNegation);
                    if (!string.IsNullOrEmpty(filter))
                        resultFilters.Add(filter);
                }
            }

            return GetResultFilter(resultFilters);
        }

        /// <summary>
        /// Combines per-value filters with OR. No filters gives the match-nothing filter, one
        /// filter is returned as it is, and two or more become "(|f1f2...)".
        /// </summary>
        private static string GetResultFilter(List<string> filters)
        {
            if (filters.Count == 0)
                return FilterBuilder.CreateNegation(objectClassFilter);

            if (filters.Count == 1)
                return filters[0];

            StringBuilder builder = new StringBuilder();
            builder.Append("(|");
            foreach (string filter in filters)
                builder.Append(filter);
            builder.Append(")");
            return builder.ToString();
        }

	    /// <summary>
	    /// Builds the filter for one attribute and one value. It returns null when either is
	    /// unusable, so callers can drop that result.
	    /// </summary>
	    private delegate string SearchFilterCreator(string propName, object value);

        /// <summary>
        /// Maps Condition to its creator. A condition value without a case leaves null, which both
        /// callers turn into the match-nothing filter.
        /// </summary>
        private SearchFilterCreator GetSearchFilterCreator()
	    {
            SearchFilterCreator filterCreator = null;
	        switch (Condition)
	        {
	            case SearchCondition.Equals:
	                filterCreator = new SearchFilterCreator(CreateEquals);
	                break;
                case SearchCondition.EndsWith:
	                filterCreator = new SearchFilterCreator(CreateEndsWith);
	                break;
	            case SearchCondition.Contains:
	                filterCreator = new SearchFilterCreator(CreateContains);
	                break;
	            case SearchCondition.DoesNotEqual:
	                filterCreator = new SearchFilterCreator(CreateDoesNotEqual);
	                break;
	            case SearchCondition.DoesNotStartWith:
	                filterCreator = new SearchFilterCreator(CreateDoesNotStartWith);
	                break;
	            case SearchCondition.DoesNotEndWith:
	                filterCreator = new SearchFilterCreator(CreateDoesNotEndWith);
	                break;
	            case SearchCondition.DoesNotContain:
	                filterCreator = new SearchFilterCreator(CreateDoesNotContain);
	                break;
	            case SearchCondition.IsEmpty:
	                filterCreator = new SearchFilterCreator(CreateIsEmpty);
	                break;
	            case SearchCondition.IsNotEmpty:
	                filterCreator = new SearchFilterCreator(CreateIsNotEmpty);
	                break;
	            case SearchCondition.IsLessOrEqual:
	                filterCreator = new SearchFilterCreator(CreateLessOrEqual);
	                break;
	            case SearchCondition.IsGreaterOrEqual:
	                filterCreator = new SearchFilterCreator(CreateGreaterOrEqual);
	                break;
                case SearchCondition.Custom:
                    filterCreator = new SearchFilterCreator(CreateCustomComparison);
                    break;
                case SearchCondition.StartWith:
                    filterCreator = new SearchFilterCreator(CreateStartsWith);
                    break;
	        }
	        return filterCreator;
	    }

        /// <summary>
        /// Joins the per-attribute filters with "(&amp;" when negation is set and with "(|"
        /// otherwise. In the negated case each attribute's filter is ORed with an IsEmpty test, so
        /// entries lacking that attribute still pass. Example: DoesNotEqual "x" over cn and mail
        /// gives "(&amp;(|A B)(|C D))", where A negates (cn=x), B negates (cn=*), and C and D do
        /// the same for mail. It returns an empty string when nothing was produced.
        /// </summary>
        private static string CreateFilterForAnrAttributes(SearchFilterCreator creator, IList<string> anrAttributes, object value, bool negation)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string attrName in anrAttributes)
            {
                string filter = null;
                if (negation)
                {
                    // In the negated case, attributes with empty names are skipped here. In the
                    // other case the creator itself returns null for them.
                    if(!string.IsNullOrEmpty(attrName))
                        filter = "(|" + creator(attrName, value) + CreateIsEmpty(attrName, null) + ")";
                }
                else
                {
                    filter = creator(attrName, value);
                }

                if (filter != null)
                {
                    // The opening operator is written only once a first filter exists, which is
                    // why the closing parenthesis is added only when the builder is non-empty.
                    if (builder.Length == 0)
                        builder.Append(negation ? "(&" : "(|");
                    builder.Append(filter);
                }
            }
            if(builder.Length > 0)
                builder.Append(")");

            return builder.ToString();
        }

	    /// <summary>
	    /// Ordinary path: the same per-value expansion as the ANR path, but applied to PropertyName
	    /// alone.
	    /// </summary>
	    private string CreateFilterWithValues()
	    {
            SearchFilterCreator filterCreator = GetSearchFilterCreator();
            if (filterCreator == null)
                return FilterBuilder.CreateNegation(objectClassFilter);

            List<string> resultFilters = new List<string>(Values.Count);
            // IsEmpty/IsNotEmpty don't consider given values 
            if (filterCreator == new SearchFilterCreator(CreateIsEmpty) ||
                filterCreator == new SearchFilterCreator(CreateIsNotEmpty))
            {
                string filter = filterCreator(PropertyName, null);
                if (filter != null)
                    resultFilters.Add(filter);
            }
            else
            {
                // We can not create valid search filter without values.
                if (Values.Count == 0)
                    return FilterBuilder.CreateNegation(objectClassFilter);

                // Values whose creator returns null are dropped, such as null values or non-custom
                // values under Custom. If every value is dropped, GetResultFilter returns the
                // match-nothing filter.
                foreach (object value in Values)
                {
                    string filter = filterCreator(PropertyName, value);
                    if (filter != null)
                        resultFilters.Add(filter);
                }
            }

            return GetResultFilter(resultFilters);
	    }

        /// <summary>
        /// Renders a value as filter text. Byte arrays and DateTime values go through their
        /// Transform helpers, booleans become upper-case words, and any other value is escaped from
        /// its ToString text. Null stays null, so every value-based creator returns null for it.
        /// </summary>
        private static string ConvertToString(object value)
        {
            if (value == null)
                return null;
            byte[] bytes = value as byte[];
            if (bytes != null)
                return Transform.ToRfc2254HexString(bytes);

            if (value is DateTime)
                return Transform.ToGeneralizedTime((DateTime) value);

            if (value is bool)
            {
                if (!((bool) value))
                {
                    // bool.FalseString and bool.TrueString are "False" and "True", so the filter
                    // receives "FALSE" or "TRUE".
                    return bool.FalseString.ToUpperInvariant();
                }
                else
                {
                    return bool.TrueString.ToUpperInvariant();
                }
            }

            return Transform.EscapeLdapFilterValue(value.ToString());
        }

        #endregion

        #region Filter Creators

        /// <summary>
        /// Example: propName "cn" with value "ab" gives "(cn=ab)".
        /// </summary>
        private static string CreateEquals(string propName, object value)
        {
            string strValue = ConvertToString(value);
            if (strValue == null || string.IsNullOrEmpty(propName))
                return null;

            return "(" + propName + "=" + strValue + ")";
        }

	    /// <summary>
	    /// The negated creators reuse the positive ones and pass their null through, so an unusable
	    /// value stays dropped instead of becoming a negation of nothing.
	    /// </summary>
	    private static string CreateDoesNotEqual(string propName, object value)
        {
            string s = CreateEquals(propName, value);
            if (s == null)
                return null;
		    return FilterBuilder.CreateNegation(s);
	    }

        /// <summary>
        /// Example: "cn" with "ab" gives "(cn=ab*)".
        /// </summary>
        private static string CreateStartsWith(string propName, object value)
        {
            string strValue = ConvertToString(value);
            if (strValue == null || string.IsNullOrEmpty(propName))
                return null;

            return "(" + propName + "=" + strValue 
                + "*)";
        }

        private static string CreateDoesNotStartWith(string propName, object value)
        {
            string s = CreateStartsWith(propName, value);
            if (s == null)
                return null;
            return FilterBuilder.CreateNegation(s);
        }

        /// <summary>
        /// Example: "cn" with "ab" gives "(cn=*ab*)".
        /// </summary>
        private static string CreateContains(string propName, object value)
        {
            string strValue = ConvertToString(value);
            if (strValue == null || string.IsNullOrEmpty(propName))
                return null;

            return "(" + propName + "="
                   + "*" + strValue + "*)";
        }

        private static string CreateDoesNotContain(string propName, object value)
        {
            string s = CreateContains(propName, value);
            if (s == null)
                return null;
            return FilterBuilder.CreateNegation(s);
        }

        /// <summary>
        /// Example: "cn" with "ab" gives "(cn=*ab)".
        /// </summary>
        private static string CreateEndsWith(string propName, object value)
        {
            string strValue = ConvertToString(value);
            if (strValue == null || String.IsNullOrEmpty(propName))
                return null;

            return "(" + propName + "=" + 
                "*" + strValue + ")";
        }

        private static string CreateDoesNotEndWith(string propName, object value)
        {
            string s = CreateEndsWith(propName, value);
            if (s == null)
                return null;
            return FilterBuilder.CreateNegation(s);
        }

        /// <summary>
        /// The ordering filters are built by FilterBuilder from the converted string, so DateTime
        /// values are compared in their generalized-time form.
        /// </summary>
        private static string CreateLessOrEqual(string propName, object value)
        {
            string strValue = ConvertToString(value);
            if (strValue == null || String.IsNullOrEmpty(propName))
                return null;

            return FilterBuilder.CreateLess(propName, strValue);
        }

	    private static string CreateGreaterOrEqual(string propName, object value)
	    {
            string strValue = ConvertToString(value);
            if (strValue == null || String.IsNullOrEmpty(propName))
                return null;

            return FilterBuilder.CreateGreater(propName, strValue);
	    }

        /// <summary>
        /// Ignores value. "(cn=*)" is the presence test for the attribute.
        /// </summary>
        private static string CreateIsNotEmpty(string propName, object value)
        {
            if (string.IsNullOrEmpty(propName))
                return null;
            return "(" + propName + "=*)";
        }

        /// <summary>
        /// IsEmpty is the negation of the presence test, and it also returns null for an empty
        /// property name.
        /// </summary>
        private static string CreateIsEmpty(string propName, object value)
        {
            string s = CreateIsNotEmpty(propName, value);
            if (s == null)
                return null;
            return FilterBuilder.CreateNegation(s);
        }

        /// <summary>
        /// Used for Custom conditions: the value builds its own filter, as GroupTypeComparisonValue
        /// does. Any other value type yields null and is dropped.
        /// </summary>
        private static string CreateCustomComparison(string propName, object value)
        {
            ICustomSearchValue customSearchValue = value as ICustomSearchValue;
            if (customSearchValue == null)
                return null;
            return customSearchValue.ToSearchFilter(propName);
        }

        #endregion
    }
}
