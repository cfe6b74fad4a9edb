using System.Web.UI;
using Daldalio.Adaxes.Web.Common.UserControls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a common view for a custom Home page action that uses the first
	/// step of a wizard to select a target object.
	/// </summary>
	public interface ITargetObjectHomeActionControl : IHomeActionControl 
	{
		/// <summary>
		/// Gets a <see cref="ISelectDirectoryObjectControl"/> object which represents the first
		/// step of the action wizard (all actions that embed this
		/// mode of operation can use the second wizard step and the confirmation panel).
		/// </summary>
		ISelectDirectoryObjectControl SelectTargetObjectControl { get; }
	}
}
