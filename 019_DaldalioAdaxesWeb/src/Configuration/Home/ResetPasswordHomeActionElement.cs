/*
 * Configuration element of a home action whose tag is resetPassword, with an optional parameters
 * child element. CreateAction hands the element and the request context to a new
 * ResetPasswordHomeAction.
 */
using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class ResetPasswordHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName => "resetPassword";

		private const string parametersElementName = "parameters";

		[ConfigurationProperty(parametersElementName, IsRequired = false)]
		public ResetPasswordHomeActionParametersElement Parameters {
			// The as cast gives null rather than throwing if the stored value is of another type.
			get => this[parametersElementName] as ResetPasswordHomeActionParametersElement;
			set => this[parametersElementName] = value;
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new ResetPasswordHomeAction(this, context);
		}
	}
}
