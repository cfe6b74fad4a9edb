using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Parameters are read with "as", so a value of another type yields null instead of throwing.
	/// </summary>
	public class MoveExchangeMailboxHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName => "moveExchangeMailbox";

		private const string parametersElementName = "parameters";

		[ConfigurationProperty(parametersElementName, IsRequired = false)]
		public MoveExchangeMailboxHomeActionParametersElement Parameters {
			get => this[parametersElementName] as MoveExchangeMailboxHomeActionParametersElement;
			set => this[parametersElementName] = value;
		}
	}
}
