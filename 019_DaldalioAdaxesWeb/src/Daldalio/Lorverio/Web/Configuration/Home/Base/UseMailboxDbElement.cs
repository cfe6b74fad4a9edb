/*
 * Adds an optional useValue flag, defaulting to false, to the mailbox database element's select,
 * id and hideFromUI settings.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home.Base
{
	public class UseMailboxDbElement : MailboxDbElement
	{
		const string useValuePropName = "useValue";
		[ConfigurationProperty(useValuePropName, DefaultValue = false, IsRequired = false)]
		public bool UseValue
		{
			get { return (bool)base[useValuePropName]; }
			set { base[useValuePropName] = value; }
		}
	}
}
