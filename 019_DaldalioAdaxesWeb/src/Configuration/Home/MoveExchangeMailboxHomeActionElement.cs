/*
 * Configuration element of a home action whose tag is moveExchangeMailbox, with an optional
 * parameters child element. CreateAction hands the element and the request context to a new
 * MoveExchangeMailboxHomeAction.
 */
using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class MoveExchangeMailboxHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName => "moveExchangeMailbox";

		private const string parametersElementName = "parameters";

		[ConfigurationProperty(parametersElementName, IsRequired = false)]
		public MoveExchangeMailboxHomeActionParametersElement Parameters {
			// The as cast gives null rather than throwing if the stored value is of another type.
			get => this[parametersElementName] as MoveExchangeMailboxHomeActionParametersElement;
			set => this[parametersElementName] = value;
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new MoveExchangeMailboxHomeAction(this, context);
		}
	}
}
