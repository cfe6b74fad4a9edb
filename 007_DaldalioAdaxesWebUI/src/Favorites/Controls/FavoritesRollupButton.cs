using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
	/// <summary>
	/// Favorites roll-up button.
	/// </summary>
	public class FavoritesRollupButton : TreeViewRollupButton
	{
		/// <summary>
		/// The 'Manage Favorites' button.
		/// </summary>
		private System.Web.UI.WebControls.Button manageFavoritesButton;

		/// <summary>
		/// The 'Manage Favorites' button click.
		/// </summary>
		public event EventHandler ManageFavorites
		{
			add
			{
				// The button is created only when the footer is populated, so the child controls
				// must exist before a handler is attached or removed.
				EnsureChildControls();
				manageFavoritesButton.Click += value;
			}
			remove
			{
				EnsureChildControls();
				manageFavoritesButton.Click -= value;
			}
		}

		/// <summary>
		/// Gets the favorites tree view of the favorites roll-up button.
		/// </summary>
		/// <value>The favorites tree view of the favorites roll-up button</value>
		public new FavoritesTreeView TreeView
		{
			get
			{
				// Safe to cast because CreateTreeView always builds a FavoritesTreeView.
				return (FavoritesTreeView)base.TreeView;
			}
		}

		/// <summary>
		/// Default caption of the button
		/// </summary>
		/// <value><c>'My Favorites'</c>.</value>
		protected override string DefaultCaption
		{
			get
			{
				return global::Resources.Strings.MyFavorites;
			}
		}

		/// <summary>
		/// Create a <see cref="FavoritesTreeView"/>.
		/// </summary>
		/// <returns>A <see cref="FavoritesTreeView"/>.</returns>
		protected override Common.Controls.TreeView CreateTreeView()
		{
			return new FavoritesTreeView();
		}

		/// <summary>
		/// Gets or sets the cascading style sheet (CSS) class rendered by the Web server control on the client.
		/// </summary>
		/// <value></value>
		/// <returns>The CSS class rendered by the Web server control on the client. The default is <see cref="F:System.String.Empty"/>.</returns>
		[DefaultValue("")]
		public string ManageFavoritesButtonCssClass
		{
			get
			{
				// Every accessor builds the child controls first, because the button field stays
				// null until PopulateFooterPanel runs.
				EnsureChildControls();
				return manageFavoritesButton.CssClass;
			}
			set
			{
				EnsureChildControls();
				manageFavoritesButton.CssClass = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the 'Manage Favorites' button is shown.
		/// </summary>
		/// <value><c>true</c> if the 'Manage Favorites' button is shown; otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		public bool ShowManageFavoritesButton
		{
			get
			{
				EnsureChildControls();
				return manageFavoritesButton.Visible;
			}
			set
			{
				EnsureChildControls();
				manageFavoritesButton.Visible = value;
			}
		}

		/// <summary>
		/// Populate the <see cref="RollUpPanelBase.FooterPanel"/>.
		/// </summary>
		protected override void PopulateFooterPanel()
		{
			base.PopulateFooterPanel();
			manageFavoritesButton = new System.Web.UI.WebControls.Button();
			manageFavoritesButton.ID = "MFBtn";
			manageFavoritesButton.Text = global::Resources.Strings.ManageFavorites;
			// Renders a script postback instead of a submit input, so pressing Enter inside the
			// panel does not fire this button.
			manageFavoritesButton.UseSubmitBehavior = false;
			FooterPanel.Controls.Add(manageFavoritesButton);
			FormSubmitComponent formSubmitComponent = new Web.UI.Common.Controls.FormSubmitComponent();
			// The submit component handles this button's submission, since the button does not
			// submit the form by default.
			formSubmitComponent.SubmitButton = manageFavoritesButton;
			FooterPanel.Controls.Add(formSubmitComponent);
		}
	}
}
