using System.Configuration;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Trace settings of the web interface configuration section.
	/// </summary>
	public class TraceConfigurationElement : ConfigurationElement
	{
		/// <summary>
		/// Gets or sets whether tracing is enabled.
		/// </summary>
		[ConfigurationProperty( "enabled", DefaultValue = false )]
		public bool Enabled
		{
			get
			{
				// The cast is safe because the attribute's DefaultValue supplies false when the
				// attribute is absent.
				return (bool)base[ "enabled" ];
			}
			set
			{
				base[ "enabled" ] = value;
			}
		}

		/// <summary>
		/// Gets or sets path of the trace file.
		/// </summary>
		[ConfigurationProperty( "filePath", DefaultValue = "${basedir}/adaxes.webui.trace.txt" )]
		public string FilePath
		{
			get
			{
				// Falls back to the DefaultValue path when the attribute is not set.
				return (string)base[ "filePath" ];
			}
			set
			{
				base[ "filePath" ] = value;
			}
		}
	}
}
