using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Provides interaction with the incoming configuration parameters for the DN editor
    /// </summary>
    public class DNEditorConfigurationOptions : ValueEditorConfigurationOptions
    {
        private bool resetDefaultFilter;
        private string baseContainerDN;

        private string ldapFilter;
        private string[] objectTypes;
        private SearchObjectTypes commonObjectTypes;

        private bool autoStartSearch;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameters">Provider parameters</param>
        public DNEditorConfigurationOptions(KeyValueConfigurationCollection parameters)
        {
            // The base container DN is read only when its switch is on, so a value without the
            // switch is ignored.
            bool baseContainerDNEnabled = GetBooleanValue("baseContainerDNEnabled",
                parameters, false);

            if (baseContainerDNEnabled)
            {
                baseContainerDN = GetStringValue("baseContainerDN", parameters, null);
            }
            autoStartSearch = GetBooleanValue("autoStartSearch", parameters,
                false);

            bool ldapFilterEnabled = GetBooleanValue("ldapFilterEnabled", parameters,
                false);
            bool objectFilterEnabled = GetBooleanValue("objectTypeFilterEnabled", parameters,
                false);

            // Either filter switch replaces the default search filter, and objectTypes is set to
            // an empty array so later reads never see null.
            if (ldapFilterEnabled || objectFilterEnabled)
            {
                resetDefaultFilter = true;
                objectTypes = new string[0]; // Initialize variable to prevent unecessary checking in ObjectType property
            }

            if (ldapFilterEnabled)
            {
                ldapFilter = GetStringValue("ldapFilter", parameters, null);
            }

            if (objectFilterEnabled)
            {
                // The object type filter loads the list and the common types together; both are
                // left unset when the switch is off.
                objectTypes = GetStringArrayValue("objectTypes", parameters);
                commonObjectTypes = GetEnumValue("commonObjectTypes",
                    parameters, SearchObjectTypes.None);

                // With the object type filter on but no types chosen, the search must match
                // nothing rather than everything, so the filter is a negation of the match-all
                // filter.
                if ((objectTypes == null || objectTypes.Length == 0) && commonObjectTypes == SearchObjectTypes.None)
                {
                    // Create ldapFilter that doesn't select any objects
                    ldapFilter = FilterBuilder.CreateNegation("(objectClass=*)");
                }
            }
        }

        /// <summary>
        /// See the description for ResolveValueReferences() in the base class for details.
        /// </summary>
        public override void ResolveValueReferences(IHttpContext context)
        {
            // Value references are resolved in place, so a second call works on text that has
            // already been resolved.
            if (!String.IsNullOrEmpty(baseContainerDN))
            {
                // Resolve static value reference
                baseContainerDN = ValueReferenceUtils.ResolveOnCurrentUser(baseContainerDN, context, false);
            }
            if (!String.IsNullOrEmpty(ldapFilter))
            {
                // Resolve static value reference
                ldapFilter = ValueReferenceUtils.ResolveOnCurrentUser(ldapFilter, context, false);
            }
        }

        /// <summary>
        /// See the description for GetUrlEncodedParams() in the base class for details.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", 
            Justification = "Saved intentionally to simplify support")]
        public override Dictionary<string, object> GetUrlEncodedParams()
        {
            Dictionary<string, object> urlProviderParams = new Dictionary<string, object>();

            if (!String.IsNullOrEmpty(baseContainerDN))
            {
                urlProviderParams.Add("BaseContainerDN", HttpUtility.UrlEncode(baseContainerDN));
            }
            if (!String.IsNullOrEmpty(ldapFilter))
            {
                urlProviderParams.Add("LdapFilter", HttpUtility.UrlEncode(ldapFilter));
            }

            // Each object type is URL-encoded on its own, so commas or other separators inside a
            // type cannot split or merge entries.
            string[] urlEncodedObjectTypes = new string[ObjectTypes.Length];
            for (int i = 0; i < ObjectTypes.Length; i++)
            {
                urlEncodedObjectTypes[i] = HttpUtility.UrlEncode(ObjectTypes[i]);
            }

            // These four values are always added, even when empty or false; the DN and LDAP filter
            // appear only when present.
            urlProviderParams.Add("ResetDefaultFilter", ResetDefaultFilter);
            urlProviderParams.Add("ObjectTypes", urlEncodedObjectTypes);
            urlProviderParams.Add("CommonObjectTypes", UrlBuilder.ConvertEnumToString(CommonObjectTypes));
            urlProviderParams.Add("AutoStartSearch", AutoStartSearch);

            return urlProviderParams;
        }

        /// <summary>
        /// Gets a value indicating whether the default directory search filter should be replaced with a new one specified here.
        /// </summary>
        public bool ResetDefaultFilter
        {
            get { return resetDefaultFilter; }
        }

        /// <summary>
        /// Gets a base container DN that will be initially focused in when search is opened.
        /// </summary>
        public string BaseContainerDN
        {
            get { return baseContainerDN; }
        }

        /// <summary>
        /// Gets the LDAP filter that will be used when searching for objects.
        /// </summary>
        public string LdapFilter
        {
            get { return ldapFilter; }
        }

        /// <summary>
        /// Gets an array of object types to be used when searching.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] ObjectTypes
        {
            get
            {
                // The array is created on first read when neither filter switch set it, so callers
                // can use Length without a null check.
                if (objectTypes == null)
                {
                    objectTypes = new string[0];
                }
                return objectTypes;
            }
        }

        /// <summary>
        /// Gets the common object types to display in the search dialog.
        /// </summary>
        public SearchObjectTypes CommonObjectTypes
        {
            get { return commonObjectTypes; }
        }

        /// <summary>
        /// Indicates whether the search should be started automatically 
        /// when user opens the selection dialog.
        /// </summary>
        public bool AutoStartSearch
        {
            get { return autoStartSearch; }
        }
    }
}
