/*
 * Adds a Boolean attribute named default to the inherited move-mailbox parameters; it reads as
 * true when the configuration omits it.
 */
using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class MoveExchangeMailboxHomeActionParametersElement : MoveMailboxParametersElement {
		private const string useDefaultPropName = "default";

		[ConfigurationProperty(useDefaultPropName, IsRequired = false, DefaultValue = true)]
		public bool UseDefault {
			get => (bool)this[useDefaultPropName];
			set => this[useDefaultPropName] = value;
		}
	}
}
