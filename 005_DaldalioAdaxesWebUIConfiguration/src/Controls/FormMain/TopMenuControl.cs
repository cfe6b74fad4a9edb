/*
 * Shows a drop-down button listing the web interface configurations kept by
 * WebInterfaceConfigurationManager, plus a reset button and two links, and passes user actions to
 * the owner through delegate properties. Initialize rebuilds the menu: one item per configuration
 * tagged with its type, then a separator, a "new" item and a "remove" item. It then sizes the menu
 * and selects the first configuration. Choosing a configuration goes through ConfigItemClick,
 * which lets SelectedConfigChanging handlers veto the change before SelectedConfigurationType and
 * the button caption are updated. CanCloseCtxMenu is shared between dropDown_Click and
 * ConfigsDropDownOnClosing so that the button toggles the menu open and closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain
{
	internal partial class TopMenuControl : UserControl
	{
		#region Static.

		/// <summary>
		/// Case-insensitive comparer used both to find built-in configuration type names and to
		/// match types in TryChangeCurrentConfigTo.
		/// </summary>
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

		#endregion Static.

		#region Data.

		/// <summary>
		/// False while the menu has been opened by the button, so a closing request made with the
		/// mouse over the button is cancelled; set back to true just before the button hides the
		/// menu itself.
		/// </summary>
		private bool CanCloseCtxMenu = true;

		#endregion Data.

		#region Constructors.

		public TopMenuControl()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it replaces the designer's placeholder menu
			// items with items built from the configurations.
			this.Initialize();
		}

		#endregion Constructors.

		#region Public properties.

		/// <summary>
		/// Delegates are invoked directly instead of through events; a null delegate is skipped by
		/// SafeCall.
		/// </summary>
		internal EventHandler TutorialsClicked { get; set; }
		internal EventHandler ResetToDefaultsClicked { get; set; }
		internal CancelEventHandler SelectedConfigChanging { get; set; }
		internal EventHandler SelectedConfigChanged { get; set; }
		internal EventHandler AddNewItemClicked { get; set; }
		internal EventHandler RemoveItemClicked { get; set; }
		internal EventHandler OpenInBrowserClicked { get; set; }
		/// <summary>
		/// Set only by ConfigItemClick after no SelectedConfigChanging handler cancelled; stays
		/// null until a configuration is selected.
		/// </summary>
		internal string SelectedConfigurationType { get; private set; }

		public bool ResetToDefaultsEnabled
		{
			get { return this.resetToDefaultsButton.Enabled; }
			set { this.resetToDefaultsButton.Enabled = value; }
		}

		public bool OpenInBrowserEnabled
		{
			get { return this.openInBrowserLink.Enabled; }
			set { this.openInBrowserLink.Enabled = value; }
		}

		#endregion Public properties.

		#region Internal methods.

		/// <summary>
		/// Can be called again to rebuild the menu; earlier items are disposed first.
		/// </summary>
		internal void Initialize()
		{
			this.label.Text = Strings.InterfaceTypeLabelText;
			this.resetToDefaultsButton.Text = Web.UI.Configuration.Resources.Strings.ResetToDefaults;
			this.tutorialsLabel.Text = Strings.TutorialsLinkText;

			var bitmap = this.dropDown.Image as Bitmap;
			if (bitmap != null)
				bitmap.MakeTransparent();

			this.configsDropDown.SuspendLayout();

			// Items are copied to a list before disposal, so the Items collection is not modified
			// while it is being enumerated.
			var disposeOldCache = new List<IDisposable>(this.configsDropDown.Items.Count);
			foreach (IDisposable item in this.configsDropDown.Items)
				disposeOldCache.Add(item);

			foreach (var item in disposeOldCache)
				item.Dispose();

			this.configsDropDown.Items.Clear();
			this.configsDropDown.BackColor = Color.FromKnownColor(KnownColor.Control);

			ToolStripMenuItem tempItem;
			string[] forbiddenConfigNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));

			var wicm = WebInterfaceConfigurationManager.Instance;
			var configs = wicm.Configurations.ToArray();
			foreach (WebInterfaceConfiguration config in configs)
			{
				tempItem = CreateItem(config.Title);
				tempItem.Tag = config.ConfigurationType;
				tempItem.Click += this.ConfigItemClick;

				// Configurations whose type equals a WebInterfaceConfigurationType member name,
				// ignoring case, are shown in bold.
				if (forbiddenConfigNames.Contains(config.ConfigurationType, cmp))
					tempItem.Font = new Font(tempItem.Font, tempItem.Font.Style | FontStyle.Bold);

				this.configsDropDown.Items.Add(tempItem);
			}

			ToolStripSeparator separator = new ToolStripSeparator();
			this.configsDropDown.Items.Add(separator);

			tempItem = CreateItem(Web.UI.Configuration.Resources.Strings.NewMenuText);
			tempItem.TextAlign = ContentAlignment.MiddleCenter;
			tempItem.Click += this.AddNewItemClick;
			this.configsDropDown.Items.Add(tempItem);

			tempItem = CreateItem(Strings.RemoveMenuText);
			tempItem.TextAlign = ContentAlignment.MiddleCenter;
			this.configsDropDown.Items.Add(tempItem);

			// With fewer than two configurations the remove item stays disabled and gets no Click
			// handler, so the last configuration cannot be removed.
			if (configs.Length < 2)
			{
				tempItem.Enabled = false;
			}
			else
			{
				tempItem.Click += this.RemoveItemClick;
			}

			// This is very binh method to calculate width of drop down
			this.configsDropDown.ResumeLayout(false);
			this.configsDropDown.PerformLayout();
			this.configsDropDown.AutoSize = true;

			// The size is measured with AutoSize on and then frozen with AutoSize off, so the
			// widths set below are not recalculated.
			Size sz = this.configsDropDown.Size;
			this.configsDropDown.AutoSize = false;

			if (sz.Width < this.dropDown.Width)
				sz.Width = this.dropDown.Width;

			// Notice: next line is important for settings Height
			this.configsDropDown.Size = new Size(sz.Width, sz.Height);

			// Every item except separators is given the same fixed width: the client width less
			// the right padding and two more pixels.
			int itemWidth = this.configsDropDown.ClientRectangle.Width - this.configsDropDown.Padding.Right - 2;
			foreach (ToolStripItem item in this.configsDropDown.Items)
			{
				// node: separator must be with default width, so... do explicit 'is' check.
				if (item is ToolStripSeparator) continue;
				item.AutoSize = false;
				item.Width = itemWidth;
			}

			// here select configuration:
			if (this.configsDropDown.Items.Count > 3)
			{
				// Items[0] is the first configuration. With zero configurations only the
				// separator, new and remove items exist (3 items), so nothing is selected; one
				// configuration gives 4 items and is selected.
				this.ConfigItemClick(this.configsDropDown.Items[0], EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clicks the first enabled menu item whose string Tag matches configType ignoring case, so
		/// SelectedConfigChanging handlers can still cancel; does nothing when no item matches.
		/// </summary>
		internal void TryChangeCurrentConfigTo(string configType)
		{
			foreach (ToolStripItem item in this.configsDropDown.Items)
			{
				if (!item.Enabled) continue;
				if (!(item is ToolStripMenuItem)) continue;
				if (item.Tag == null) continue;
				if (!(item.Tag is string)) continue;

				var itemConfigType = (string)item.Tag;
				if (cmp.Equals(itemConfigType, configType))
				{
					item.PerformClick();
					break;
				}
			}
		}

		#endregion Internal methods.

		#region Private methods.

		private void AddNewItemClick(object sender, EventArgs eventArgs)
		{
			var item = sender as ToolStripMenuItem;
			if (item == null) return;
			if (!item.Enabled) return;

			this.SafeCall(this.AddNewItemClicked);
		}

		private void RemoveItemClick(object sender, EventArgs eventArgs)
		{
			var item = sender as ToolStripMenuItem;
			if (item == null) return;
			if (!item.Enabled) return;

			this.SafeCall(this.RemoveItemClicked);
		}

		/// <summary>
		/// Each SelectedConfigChanging handler is called in turn with the configuration type as
		/// sender and a shared CancelEventArgs; the first handler to cancel stops the rest and
		/// leaves the current selection unchanged.
		/// </summary>
		private void ConfigItemClick(object sender, EventArgs eventArgs)
		{
			var item = sender as ToolStripMenuItem;
			if (item == null) return;
			if (!item.Enabled) return;

			var configType = item.Tag as string;
			if (String.IsNullOrEmpty(configType)) return;

			if (this.SelectedConfigChanging != null)
			{
				var args = new CancelEventArgs(false);
				Delegate[] evs = this.SelectedConfigChanging.GetInvocationList();
				for (int i = 0; i < evs.Length; i++)
				{
					((CancelEventHandler)evs[i])(configType, args);
					if (args.Cancel) return;
				}
			}

			this.SelectedConfigurationType = configType;
			this.dropDown.Text = item.Text;
			// The button takes the item's font, so a built-in configuration also appears bold on
			// the button.
			this.dropDown.Font = item.Font;

			this.SafeCall(this.SelectedConfigChanged);
		}

		/// <summary>
		/// Builds an auto-sized, text-only item using the menu's font; Initialize later switches
		/// AutoSize off and overrides the width.
		/// </summary>
		private ToolStripMenuItem CreateItem(string text)
		{
			return new ToolStripMenuItem(text)
			{
				Font = this.configsDropDown.Font,
				ShowShortcutKeys = false,
				BackgroundImageLayout = ImageLayout.None,

				// Image & text settings
				DisplayStyle = ToolStripItemDisplayStyle.Text,
				ImageScaling = ToolStripItemImageScaling.None,

				Width = this.dropDown.Width * 2,

				// Required by width settings
				AutoSize = true,

				// Text settings
				Text = text,
				TextAlign = ContentAlignment.MiddleLeft,
				TextImageRelation = TextImageRelation.TextAboveImage,
			};
		}

		private void resetToDefaultsButton_Click(object sender, EventArgs e)
		{
			SafeCall(this.ResetToDefaultsClicked, this);
		}

		private void tutorialsLabel_Click(object sender, EventArgs e)
		{
			SafeCall(this.TutorialsClicked, this);
		}

		private void openInBrowserLink_Click(object sender, EventArgs e)
		{
			SafeCall(this.OpenInBrowserClicked, this);
		}

		private void SafeCall(EventHandler handler)
		{
			SafeCall(handler, this);
		}

		private static void SafeCall(EventHandler handler, object sender)
		{
			SafeCall(handler, sender, EventArgs.Empty);
		}

		/// <summary>
		/// All SafeCall overloads end here; the sender defaults to this control and the arguments
		/// to EventArgs.Empty.
		/// </summary>
		private static void SafeCall(EventHandler handler, object sender, EventArgs args)
		{
			if (handler == null) return;
			handler(sender, args);
		}

		private void dropDown_Click(object sender, EventArgs e)
		{
			if (this.configsDropDown.Visible)
			{
				this.CanCloseCtxMenu = true;
				this.configsDropDown.Hide();
				return;
			}

			this.CanCloseCtxMenu = false;
			// Opens the menu one pixel to the right of the button and one pixel above its bottom
			// edge, so it overlaps the button's border.
			this.configsDropDown.Show(this.dropDown, 1, this.dropDown.ClientRectangle.Height - 1);
		}

		/// <summary>
		/// Only a close requested while the pointer is over the button can be cancelled. Cancelling
		/// then keeps the menu visible, so dropDown_Click sees it open and hides it, rather than
		/// the menu closing and the click opening it again.
		/// </summary>
		private void ConfigsDropDownOnClosing(object sender, ToolStripDropDownClosingEventArgs args)
		{
			Point mousePosition = this.dropDown.PointToClient(MousePosition);
			if (!this.dropDown.ClientRectangle.Contains(mousePosition))
				return;

			args.Cancel = !this.CanCloseCtxMenu;
		}

		#endregion Private methods.
	}
}
