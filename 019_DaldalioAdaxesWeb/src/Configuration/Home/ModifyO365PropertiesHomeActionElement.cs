using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.O365;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Holds target selection from the base class plus optional Office 365 property settings.
	/// </summary>
	public class ModifyO365PropertiesHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "modifyO365Properties"; } }

		private const string parametersElementName = "parameters";

		[ConfigurationProperty(parametersElementName)]
		public O365PropertiesElement Parameters {
			get { return (O365PropertiesElement)this[parametersElementName]; }
			set { this[parametersElementName] = value; }
		}
	}
}
