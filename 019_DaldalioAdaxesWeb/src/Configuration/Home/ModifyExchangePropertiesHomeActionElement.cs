/*
 * Configuration element of a home action whose tag is modifyExchangeProperties; its target objects
 * come through the inherited target object selection. It adds a recipientType attribute and a
 * nested exchangeProperties element. CreateAction passes the element and the request context to a
 * new ModifyExchangePropertiesHomeAction.
 */
using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class ModifyExchangePropertiesHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "modifyExchangeProperties"; } }

		private const string exchangePropertiesElementName = "exchangeProperties";
		private const string recipientTypeElementName = "recipientType";

		[ConfigurationProperty(recipientTypeElementName)]
		public RecipientType RecipientType {
			get { return (RecipientType)this[recipientTypeElementName]; }
			set { this[recipientTypeElementName] = value; }
		}

		/// <summary>
		/// Because its type is a configuration element, exchangeProperties is read as a child
		/// element, not as an attribute.
		/// </summary>
		[ConfigurationProperty(exchangePropertiesElementName)]
		public ExchangePropertiesElement ExchangeProperties {
			get { return (ExchangePropertiesElement)this[exchangePropertiesElementName]; }
			set { this[exchangePropertiesElementName] = value; }
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			// A new action is built on every call and carries this element and the given context.
			return new ModifyExchangePropertiesHomeAction(this, context);
		}
	}
}
