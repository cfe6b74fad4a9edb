using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Parameters are optional and read with "as", giving null rather than an exception on a type
	/// mismatch.
	/// </summary>
	public class ResetPasswordHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName => "resetPassword";

		private const string parametersElementName = "parameters";

		[ConfigurationProperty(parametersElementName, IsRequired = false)]
		public ResetPasswordHomeActionParametersElement Parameters {
			get => this[parametersElementName] as ResetPasswordHomeActionParametersElement;
			set => this[parametersElementName] = value;
		}
	}
}
