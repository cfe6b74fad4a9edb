namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	using System;
	using System.Text;
	using System.Web.UI;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.Utils;

	/// <summary>
	/// Panel displaying a title and an optional tip.
	/// </summary>
	public class TitlePanel : Panel, ITitlePanel
	{
		/// <summary>
		/// CSS-class that is reflected in static resources.
		/// </summary>
		private const string DefaultCssClass = "titlePanel";

		/// <summary>
		/// CSS-class for the tip label.
		/// </summary>
		private const string TipLabelCssClass = "titlePanel-tip";

		/// <summary>
		/// Label displaying the title.
		/// </summary>
		private Label titleLabel;

		/// <summary>
		/// Label displaying the tip.
		/// </summary>
		private Label tipLabel;

		/// <summary>
		/// Gets or sets the title of the title panel.
		/// </summary>
		/// <value>The panel's title.</value>
		public string Title
		{
			get
			{
				// Creating the labels on first access lets Title be set before the control tree is
				// built, for example from markup or from page code during Init.
				EnsureChildControls();
				return titleLabel.Text;
			}
			set
			{
				EnsureChildControls();
				titleLabel.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the tip of the title panel.
		/// </summary>
		/// <value>The panel's tip.</value>
		public string Tip
		{
			get
			{
				EnsureChildControls();
				return tipLabel.Text;
			}
			set
			{
				EnsureChildControls();
				tipLabel.Text = value;
			}
		}

		/// <summary>
		/// Creates child controls for the current instance of the <see cref="TitlePanel"/> class.
		/// </summary>
		protected override void CreateChildControls()
		{
			titleLabel = new Label();
			Controls.Add(titleLabel);
			tipLabel = new Label();
			Controls.Add(tipLabel);

			// The tip label gets its own CSS class so it can be styled apart from the title label,
			// which keeps the default styling.
			tipLabel.CssClass = TipLabelCssClass;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			EnsureChildControls();

			// The tip label is hidden only when its text is null or empty at PreRender, so a tip
			// set later in the lifecycle is not rendered.
			if (string.IsNullOrEmpty(tipLabel.Text))
			{
				tipLabel.Visible = false;
			}
		}

		/// <summary>
		/// Builds the CSS class.
		/// </summary>
		/// <param name="cssClassBuilder">The CSS class builder.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			// The base classes are added first and the panel's own class is appended after them,
			// so the static stylesheet selector always matches.
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}
	}
}
