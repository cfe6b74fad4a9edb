using System;
using System.Configuration;

namespace Daldalio.Adaxes.Utils.Tracing
{
	/// <summary>
	/// <para>Configures trace.</para>
	/// </summary>
	public class TraceConfigurationElement : ConfigurationElement
	{
		/// <summary>
		/// <para>Specifies whether tracing is enabled.</para>
		/// <para>Type: <c>System.Boolean</c></para>
		/// <para>Default value: false</para>
		/// </summary>
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get
			{
				return (bool)this["enabled"];
			}
			set
			{
				this["enabled"] = value;
			}
		}

		/// <summary>
		/// <para>Specifies a relative path where trace information is saved.</para>
		/// <para>Type: <c>System.String</c></para>
		/// <para>Default value: empty string</para>
		/// </summary>
		[ConfigurationProperty("outputFilePath")]
		public string OutputFilePath
		{
			get
			{
				return (string)this["outputFilePath"];
			}
			set
			{
				this["outputFilePath"] = value;
			}
		}
	}
}
