/*
 * Base configuration element giving a control its controlPath attribute, which is empty when the
 * configuration leaves it out.
 */
using System.ComponentModel;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	public abstract class DirectoryObjectControlElement : ConfigurationElement
	{
		[ConfigurationProperty("controlPath", DefaultValue="")]
		public string ControlPath
		{
			get { return (string)this["controlPath"]; }
			set { this["controlPath"] = value; }
		}
	}
}
