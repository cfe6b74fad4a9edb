using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows modifying
	/// all Office 365 related properties of an owner.
	/// </summary>
	public interface IModifyO365PropertiesHomeActionControl : ITargetObjectHomeActionControl
	{
		/// <summary>
		/// Gets a <see cref="IDirectoryObjectFormView"/> object that allows modifying the
		/// target object specified in the first step.
		/// </summary>
		IDirectoryObjectFormView FormView { get; }
		/// <summary>
		/// Configures the control from the supplied Office 365 properties configuration element,
		/// which sets how the form view for the target object is set up.
		/// </summary>
		void ConfigureO365Control(O365PropertiesElement configurationElement);
	}
}
