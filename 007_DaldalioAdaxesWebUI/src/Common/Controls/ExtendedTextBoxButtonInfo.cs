using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;
using BaseTextBox = System.Web.UI.WebControls.TextBox;
using ResourceStrings = Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents information about an extended text's box button.
	/// </summary>
	public class ExtendedTextBoxButtonInfo
	{
		/// <summary>
		/// The command name for the button.
		/// </summary>
		private string commandName;

		/// <summary>
		/// The image index for a sprite to use for the button.
		/// </summary>
		private int iconIndex;

		/// <summary>
		/// The disabled image index for a sprite to use for the button.
		/// </summary>
		private int? disabledIconIndex = null;

		/// <summary>
		/// The button's title.
		/// </summary>
		private string title;

		/// <summary>
		/// Creates an instance of <see cref="ExtendedTextBoxButtonInfo"/>.
		/// </summary>
		public ExtendedTextBoxButtonInfo() { }

		/// <summary>
		/// Creates an instance of <see cref="ExtendedTextBoxButtonInfo"/> with the specified command name, images and title.
		/// </summary>
		/// <param name="commandName">Button's command name</param>
		/// <param name="iconIndex">Enabled image icon index in sprite</param>
		/// <param name="title">Button title</param>
		public ExtendedTextBoxButtonInfo(string commandName, int iconIndex, string title)
		{
			// The disabled icon index stays null unless it is set through the property.
			this.commandName = commandName;
			this.iconIndex = iconIndex;
			this.title = title;
		}

		/// <summary>
		/// The command name for the button.
		/// </summary>
		public string CommandName
		{
			get { return commandName; }
			set { commandName = value; }
		}

		/// <summary>
		/// The index for the image to use for the button.
		/// </summary>
		public int IconIndex
		{
			get { return iconIndex; }
			set { iconIndex = value; }
		}

		/// <summary>
		/// The index for the image to use for the button when it is disabled.
		/// </summary>
		public int? DisabledIconIndex
		{
			// Null means no separate icon is defined for the disabled state.
			get { return disabledIconIndex; }
			set { disabledIconIndex = value; }
		}

		/// <summary>
		/// The button's title.
		/// </summary>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}
	}
}
