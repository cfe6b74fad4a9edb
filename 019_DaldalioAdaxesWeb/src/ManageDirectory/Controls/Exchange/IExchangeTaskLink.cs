using System;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represent linkbutton, which makes an ajax call via the provided CallbackManager
	/// </summary>
	public interface IExchangeTaskLink : IPanel
	{
		/// <summary>
		/// Occures on Link Button Click after visual effect had been finished
		/// </summary>
		event EventHandler Click;

		/// <summary>
		/// Gets or sets the task enumeration value.
		/// </summary>
		ExchangeTask ExchangeTask { get; set; }

		/// <summary>
		/// Gets or sets link text
		/// </summary>
		string Text { get; set; }
	}
}
