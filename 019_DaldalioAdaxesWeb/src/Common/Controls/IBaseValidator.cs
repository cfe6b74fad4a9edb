using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
    /// Represents a validator control.
    /// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IBaseValidator : IWebControl, IValidator {
		/// <summary>
		/// Gets or sets value indicating whether the control is to perform validation
		/// only when the form is submitted.
		/// </summary>
		bool PerformValidationOnlyOnSubmit {
			// When true, validation is meant to run only when the form is submitted.
			get;
			set;
		}
	}
}
