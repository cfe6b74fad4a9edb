/*
 * Holds one mailbox database choice in configuration: a required selection mode, a required store
 * id and an optional flag that hides it from the UI. Each property reads and writes the base
 * element's property bag under the same constant name its ConfigurationProperty attribute
 * declares, so the name is defined once per property.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home.Base
{
	public class MailboxDbElement : ConfigurationElement
	{
		const string selectOptionPropName = "select";
		[ConfigurationProperty(selectOptionPropName, IsRequired = true)]
		public StorageSelectOptions SelectOption
		{
			get { return (StorageSelectOptions)base[selectOptionPropName]; }
			set { base[selectOptionPropName] = value; }
		}
		const string storeIdPropName = "id";
		[ConfigurationProperty(storeIdPropName, DefaultValue = "", IsRequired = true)]
		public string Id
		{
			get { return (string)base[storeIdPropName]; }
			set { base[storeIdPropName] = value; }
		}
		const string hideFromUIPropName = "hideFromUI";
		[ConfigurationProperty(hideFromUIPropName, DefaultValue = false, IsRequired = false)]
		public bool HideFromUI
		{
			get { return (bool)base[hideFromUIPropName]; }
			set { base[hideFromUIPropName] = value; }
		}
	}
}
