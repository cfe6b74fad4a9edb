using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for the basic custom actions on Home page.
	/// </summary>
	public interface IHomeActionControl : IView2 
	{
		/// <summary>
		/// Gets or sets an action for the control.
		/// </summary>
		HomeAction Action { get; set; }

		/// <summary>
		/// Gets a <see cref="IHomeActionTitleControl"/> object.
		/// </summary>
		IHomeActionTitleControl TitleControl { get; }
	}
}
