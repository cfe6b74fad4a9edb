/*
 * Adds an optional "useValue" flag, default false, to the mailbox database element, alongside its
 * selection, id and hide settings.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home.Base {
	public class UseMailboxDBElement : MailboxDBElement {
		private const string useValuePropName = "useValue";

		[ConfigurationProperty(useValuePropName, DefaultValue = false, IsRequired = false)]
		public bool UseValue {
			get { return (bool)this[useValuePropName]; }
			set { this[useValuePropName] = value; }
		}
	}
}
