using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control that allows to view and edit Message Size Restrictions parameters.
	/// </summary>
	public interface IMessageSizeRestrictionsEditor : IPanel
	{
		/// <summary>
		/// Applies configuration.
		/// </summary>
		void ConfigVisibility(ExchangePropertyMessageSizeRestrictionsElement configElement);

		/// <summary>
		/// Specifies sections that user has permission to modify.
		/// </summary>
		/// <param name="allowToEditParameters">A collection of parameters that user has permission to modify.</param>
		void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters);

		/// <summary>
		/// Displays Message Size Restrictions exchange parameters, represented by <c>msgSizeRestriction</c>.
		/// </summary>
		/// <param name="msgSizeRestriction">An <c>IAdmExchangeMessageSizeRestrictions</c>
		/// object that represents message size restrictions exchange parameters and contains server limits.</param>
		void DisplayParameters(IAdmExchangeMessageSizeRestrictions msgSizeRestriction);

		/// <summary>
		/// Assigns the message size restrictions parameters to the specified <c>msgSizeRestrictions</c> object.
		/// </summary>
		/// <param name="msgSizeRestriction">An <c>IAdmExchangeMessageSizeRestrictions</c>
		/// object that represents message size restrictions exchange parameters.</param>
		void SetParameters(IAdmExchangeMessageSizeRestrictions msgSizeRestriction);
	}
}
