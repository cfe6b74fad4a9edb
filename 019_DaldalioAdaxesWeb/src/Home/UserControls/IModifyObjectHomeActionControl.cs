using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
	/// <summary>
	/// Represents a view for a custom Home page action that allows modifying
	/// of a target object properties.
	/// </summary>
	public interface IModifyObjectHomeActionControl : ITargetObjectHomeActionControl
	{
		/// <summary>
		/// Gets a panel that should contain an embedded
		/// <see cref="Common.DirectoryObjectInfo"/> object.
		/// </summary>
		IPanel FormViewPanel { get; }
	}
}
