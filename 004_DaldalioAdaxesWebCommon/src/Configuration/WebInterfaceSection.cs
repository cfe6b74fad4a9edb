using System;
using System.Configuration;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Class represents the section/dll.config/configSections/section[adaxes.web.ui] configuration section.
	/// </summary>
	public class WebInterfaceSection : ConfigurationSection
	{
		/// <summary>
		/// Name of configuration section.
		/// </summary>
		public const string SectionName = "adaxes.web.ui";

		/// <summary>Gets the web interface configuration section in read only mode.</summary>
		public static WebInterfaceSection ReadOnlyInstance
		{
			// Returns null when the section is not declared in the configuration file; the cast
			// then also yields null.
			get { return (WebInterfaceSection)ConfigurationManager.GetSection( SectionName ); }
		}

		/// <summary>
		/// Gets or sets uid of applicated Adaxes Configuration set.
		/// </summary>
		[ConfigurationProperty( "adaxesConfigurationSetId" )]
		public String ConfigurationSetId
		{
			get
			{
				String uid = (String)base[ "adaxesConfigurationSetId" ];
				// Both a missing and an empty attribute count as unset.
				if ( String.IsNullOrEmpty( uid ) )
				{
					// The empty format string gives the "D" form, so callers get all-zero dashed
					// GUID text rather than null or empty.
					return Guid.Empty.ToString( String.Empty, CultureInfo.InvariantCulture );
				}
				else
				{
					return uid;
				}
			}
			set
			{
				base[ "adaxesConfigurationSetId" ] = value;
			}
		}

		/// <summary>
		/// Gets or sets lookup service domain name.
		/// </summary>
		[ConfigurationProperty( "lookupServiceDomainName" )]
		public string LookupServiceDomainName
		{
			get
			{
				return (string)base[ "lookupServiceDomainName" ];
			}
			set
			{
				base[ "lookupServiceDomainName" ] = value;
			}
		}

		/// <summary>
		/// Gets or sets trace settings.
		/// </summary>
		[ConfigurationProperty( "trace" )]
		public TraceConfigurationElement Trace
		{
			get
			{
				// ConfigurationSection creates the element on read, so defaults apply when the
				// trace element is absent.
				return (TraceConfigurationElement)base[ "trace" ];
			}
			set
			{
				base[ "trace" ] = value;
			}
		}
	}
}
