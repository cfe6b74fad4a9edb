using System.Xml.Serialization;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// View of an object's group membership with optional nested listing.
	/// </summary>
	public interface IMembershipInfoControl : IView
	{
		/// <summary>
		/// Gets or sets custom message on how modification should be applied
		/// </summary>
		string CustomConfirmation { get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		string GridViewStatusTitle { get; set; }
		/// <summary>
		/// Read-only here; the control itself decides whether nested membership is shown.
		/// </summary>
		bool ShowNested { get; }
		string TargetObjectPath { get; set; }
		string AdditionalFilter { get; set; }

		/// <summary>
		/// Makes the view read-only for membership changes.
		/// </summary>
		void HideAddRemoveButtons();
	}
}
