using System.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Represents Exchange Server remoting settings
	/// </summary>
	public class ExchangePowerShellRemotingSettingsElement : ConfigurationElement
	{
		/// <summary>
		/// Gets or sets the template for connection uri when connect to the remote exchange server
		/// </summary>
		[ConfigurationProperty("connectionUriTemplate")]
		public string ConnectionUriTemplate
		{
			get
			{
				// Has no default value, so it is null when the attribute is missing.
				return (string)this["connectionUriTemplate"];
			}
			set
			{
				this["connectionUriTemplate"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the authentication type when connect to the remote exchange server
		/// </summary>
		[ConfigurationProperty("authenticationType")]
		public RemotePowerShellAuthMechanism AuthenticationType
		{
			get
			{
				// Has no DefaultValue, so when the attribute is missing the configuration system
				// supplies the enum's default value.
				return (RemotePowerShellAuthMechanism)this["authenticationType"];
			}
			set
			{
				this["authenticationType"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ca check should be skipped when connect to the remote exchange server
		/// </summary>
		[ConfigurationProperty("skipCACheck", DefaultValue = false)]
		public bool SkipCACheck
		{
			get
			{
				return (bool)this["skipCACheck"];
			}
			set
			{
				this["skipCACheck"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether cn check should be skipped when connect to the remote exchange server
		/// </summary>
		[ConfigurationProperty("skipCNCheck", DefaultValue = false)]
		public bool SkipCNCheck
		{
			get
			{
				return (bool)this["skipCNCheck"];
			}
			set
			{
				this["skipCNCheck"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether revocation check should be skipped when connect to the remote exchange server
		/// </summary>
		[ConfigurationProperty("skipRevocationCheck", DefaultValue = false)]
		public bool SkipRevocationCheck
		{
			get
			{
				return (bool)this["skipRevocationCheck"];
			}
			set
			{
				this["skipRevocationCheck"] = value;
			}
		}
	}

	/// <summary>
	/// Represents Exchange Server remoting settings
	/// </summary>
	public class ExchangePowerShellServerSettingsElement : ConfigurationElement
	{
		/// <summary>
		/// Gets or sets the exchange server name
		/// </summary>
		[ConfigurationProperty("serverName", IsRequired = true, IsKey = true)]
		public string ServerName
		{
			get
			{
				return (string)this["serverName"];
			}
			set
			{
				this["serverName"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the remoting settings for the exchange server
		/// </summary>
		[ConfigurationProperty("remotingSettings")]
		public ExchangePowerShellRemotingSettingsElement RemotingSettings
		{
			get
			{
				return (ExchangePowerShellRemotingSettingsElement)this["remotingSettings"];
			}
			set
			{
				this["remotingSettings"] = value;
			}
		}
	}
}
