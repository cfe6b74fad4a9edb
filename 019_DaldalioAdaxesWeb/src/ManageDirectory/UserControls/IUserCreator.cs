using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Creator for user objects; adds a Create Mailbox check box whose enabled and checked states
	/// are set separately.
	/// </summary>
	public interface IUserCreator : IDirectoryObjectCreator
	{
		/// <summary>
		/// Gets/Sets a value indicating whether the Create Mailbox check box is enabled
		/// </summary>
		bool IsCreateMailboxCheckBoxEnabled { get; set; }

		/// <summary>
		/// Gets/Sets a value indicating whether the Create Mailbox check box is checked
		/// </summary>
		bool IsCreateMailboxCheckBoxChecked { get; set; }
	}
}
