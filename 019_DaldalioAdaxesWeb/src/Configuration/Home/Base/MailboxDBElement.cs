/*
 * A configuration element for a mailbox database choice, with a required "select" option, a
 * required store "id" and an optional "hideFromUI" flag that defaults to false.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home.Base {
	public class MailboxDBElement : ConfigurationElement {
		private const string selectOptionPropName = "select";
		private const string storeIdPropName = "id";
		private const string hideFromUIPropName = "hideFromUI";

		[ConfigurationProperty(selectOptionPropName, IsRequired = true)]
		public StorageSelectOption SelectOption {
			get { return (StorageSelectOption)this[selectOptionPropName]; }
			set { this[selectOptionPropName] = value; }
		}

		/// <summary>
		/// When no id has been set, the default makes this getter return an empty string rather
		/// than null.
		/// </summary>
		[ConfigurationProperty(storeIdPropName, DefaultValue = "", IsRequired = true)]
		public string Id {
			get { return (string)this[storeIdPropName]; }
			set { this[storeIdPropName] = value; }
		}

		[ConfigurationProperty(hideFromUIPropName, DefaultValue = false, IsRequired = false)]
		public bool HideFromUI {
			get { return (bool)this[hideFromUIPropName]; }
			set { this[hideFromUIPropName] = value; }
		}
	}
}
