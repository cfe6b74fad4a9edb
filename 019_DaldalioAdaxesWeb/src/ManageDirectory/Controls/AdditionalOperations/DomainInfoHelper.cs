/*
 * Static helpers that turn domain information into display text: a comma-separated server list,
 * and localized names for domain and forest functional levels. Each level mapper returns one
 * resource string for each enum member it lists. Any value without a case maps to Strings.Unknown,
 * so new levels show as unknown until a case is added for them.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
    internal static class DomainInfoHelper
    {
        /// <summary>
        /// Joins the entries with ", " and adds no separator after the last one. Example:
        /// ["a","b","c"] gives "a, b, c", a single entry gives just that entry, and an empty list
        /// gives an empty string. A null entry appends nothing but is still followed by a separator
        /// if it is not last.
        /// </summary>
        public static string JoinServerNames(IList<string> servers)
        {
            if (servers == null)
                throw new ArgumentNullException("servers");

            var sb = new StringBuilder();
            for (int i = 0; i < servers.Count; ++i)
            {
                sb.Append(servers[i]);
                // The separator is appended after every index except Count - 1. For three servers
                // that means after indexes 0 and 1 only.
                if (i != servers.Count - 1)
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The domain mapper has separate strings for the 2000 mixed and 2000 native modes. A value
        /// not listed, including one cast from an out-of-range number, falls to the default and
        /// returns Unknown.
        /// </summary>
        public static string ConvertDomainFunctionalLevelToString(ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM level)
        {
            switch (level)
            {
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED:
                    return Strings.Windows2000Mixed;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE:
                    return Strings.Windows2000Native;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM:
                    return Strings.Windows2003Interim;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003:
                    return Strings.Windows2003;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008:
                    return Strings.Windows2008;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2:
                    return Strings.Windows2008R2;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012:
                    return Strings.Windows2012;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2:
                    return Strings.Windows2012R2;
                case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016:
                    return Strings.Windows2016;
                default:
                    return Strings.Unknown;
            }
        }

        /// <summary>
        /// The forest enum has a single 2000 member, which is shown as Strings.Windows2000, unlike
        /// the domain mapper's mixed and native strings. The cases from 2003 interim to 2016 reuse
        /// the same resource strings as the domain mapper.
        /// </summary>
        public static string ConvertForestLevelToString(ADM_FOREST_FUNCTIONAL_LEVEL_ENUM level)
        {
            switch (level)
            {
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000:
                    return Strings.Windows2000;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM:
                    return Strings.Windows2003Interim;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003:
                    return Strings.Windows2003;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008:
                    return Strings.Windows2008;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008R2:
                    return Strings.Windows2008R2;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012:
                    return Strings.Windows2012;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012R2:
                    return Strings.Windows2012R2;
                case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2016:
                    return Strings.Windows2016;
                default:
                    return Strings.Unknown;
            }
        }
    }
}
