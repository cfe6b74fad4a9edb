/*
 * Configuration element describing an SMTP server connection: host, port, user name, password and
 * whether default credentials are used. Port reads as 25 and defaultCredentials as false when
 * their attributes are absent.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Utils;

public class SmtpNetworkElement : ConfigurationElement
{
	[ConfigurationProperty("defaultCredentials", DefaultValue = false)]
	public bool DefaultCredentials
	{
		get
		{
			return (bool)this["defaultCredentials"];
		}
		set
		{
			this["defaultCredentials"] = value;
		}
	}

	[ConfigurationProperty("host")]
	public string Host
	{
		get
		{
			return (string)this["host"];
		}
		set
		{
			this["host"] = value;
		}
	}

	[ConfigurationProperty("password")]
	public string Password
	{
		get
		{
			return (string)this["password"];
		}
		set
		{
			this["password"] = value;
		}
	}

	[ConfigurationProperty("port", DefaultValue = 25)]
	public int Port
	{
		get
		{
			return (int)this["port"];
		}
		set
		{
			this["port"] = value;
		}
	}

	[ConfigurationProperty("userName")]
	public string UserName
	{
		get
		{
			return (string)this["userName"];
		}
		set
		{
			this["userName"] = value;
		}
	}
}
