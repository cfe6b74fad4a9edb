/*
 * Configuration element of a home action whose tag is modifyO365Properties, with a nested
 * parameters element. CreateAction hands the element and the request context to a new
 * ModifyO365PropertiesHomeAction.
 */
using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class ModifyO365PropertiesHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "modifyO365Properties"; } }

		private const string parametersElementName = "parameters";

		/// <summary>
		/// The parameters child is optional in the XML; the configuration system supplies an
		/// element with default values when it is absent.
		/// </summary>
		[ConfigurationProperty(parametersElementName)]
		public O365PropertiesElement Parameters {
			get { return (O365PropertiesElement)this[parametersElementName]; }
			set { this[parametersElementName] = value; }
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new ModifyO365PropertiesHomeAction(this, context);
		}
	}
}
