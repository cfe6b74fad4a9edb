/*
 * Turns a flat key/value parameter collection into DN editor search settings. Each value is read
 * only when its matching enabled flag is true, otherwise it keeps its default. The constructor
 * does all the work, and the properties only expose what it computed.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
	public class DNEditorConfigurationOptions : ValueEditorConfigurationOptions
	{
		private bool resetDefaultFilter;
		private string baseContainerDN;
		private string ldapFilter;
		private string[] objectTypes;
		private SearchObjectTypes commonObjectTypes;
		private bool autoStartSearch;
		
		public DNEditorConfigurationOptions(KeyValueConfigurationCollection parameters)
		{
			// The base container is read only when its flag is on; otherwise BaseContainerDN stays
			// null.
			if (GetBooleanValue("baseContainerDNEnabled", parameters, false))
			{
				this.baseContainerDN = GetStringValue("baseContainerDN", parameters, null);
			}
			
			this.autoStartSearch = GetBooleanValue("autoStartSearch", parameters, false);

			bool ldapFilterEnabled = GetBooleanValue("ldapFilterEnabled", parameters, false);
			bool objectTypeFilterEnabled = GetBooleanValue("objectTypeFilterEnabled", parameters, false);
			
			// Either filter flag resets the default filter and starts objectTypes as an empty
			// array, so an LDAP-only filter still yields no object types.
			if (ldapFilterEnabled || objectTypeFilterEnabled)
			{
				this.resetDefaultFilter = true;
				this.objectTypes = new string[] { };
			}
				
			if (ldapFilterEnabled)
			{
				this.ldapFilter = GetStringValue("ldapFilter", parameters, null);
			}

			if (objectTypeFilterEnabled)
			{
				this.objectTypes = GetStringArrayValue("objectTypes", parameters);
				this.commonObjectTypes = GetEnumValue<SearchObjectTypes>("commonObjectTypes", parameters, SearchObjectTypes.None);
				// With the object type filter on but neither specific nor common types chosen, the
				// LDAP filter becomes a negation of "(objectClass=*)". This replaces any
				// ldapFilter read above.
				if (this.objectTypes == null || this.objectTypes.Length == 0)
				{
					if (this.commonObjectTypes == SearchObjectTypes.None)
					{
						this.ldapFilter = Ldap.FilterBuilder.CreateNegation("(objectClass=*)");
					}
				}
			}
		}

		public bool ResetDefaultFilter
		{
			get { return this.resetDefaultFilter; }
		}

		public string BaseContainerDN
		{
			get { return this.baseContainerDN; }
		}

		public string LdapFilter
		{
			get { return this.ldapFilter; }
		}

		public string[] ObjectTypes
		{
			get
			{
				// objectTypes is null when neither filter flag was set, so this getter never
				// returns null.
				if (this.objectTypes == null)
				{
					this.objectTypes = new string[] { };
				}

				return this.objectTypes;
			}
		}

		public SearchObjectTypes CommonObjectTypes
		{
			get { return this.commonObjectTypes; }
		}

		public bool AutoStartSearch
		{
			get { return this.autoStartSearch; }
		}
	}
}
