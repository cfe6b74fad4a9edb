using System.Web.UI;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// An icon that represents an <see cref="ExchangeTask"/>.
	/// </summary>
	public class ExchangeTaskIcon : SpriteIcon
	{
		/// <summary>
		/// The default CSS class.
		/// </summary>
		public const string DefaultCssClass = "exchangeTaskIcon";
		
		/// <summary>
		/// The default width of the Exchange task icon.
		/// </summary>
		public const int DefaultIconWidth = 16;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExchangeTaskIcon"/> class.
		/// </summary>
		public ExchangeTaskIcon() : base()
		{
			// Sprite cells are laid out at this width, so the task's icon index picks the cell
			// offset; a sheet with other cell sizes would show the wrong images.
			IconWidth = DefaultIconWidth;
		}

		#region Control methods overrides

		#region Rendering

		/// <summary>
		/// Overrides <see cref="System.Web.UI.WebControls.Image.AddAttributesToRender"/>
		/// method to add the default CSS class.
		/// </summary>
		/// <param name="writer">
		/// A <see cref="HtmlTextWriter"/> that represents the output stream to render the HTML content on the client.
		/// </param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// The default class is merged into CssClass on every render, so any class the page
			// sets is kept alongside it.
			this.CssClass = HtmlUtils.AddCssClass(this.CssClass, DefaultCssClass);

			base.AddAttributesToRender(writer);
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the Exchange task represented by the icon.
		/// </summary>
		public ExchangeTask ExchangeTask
		{
			// The task is stored only as the sprite index, so enum values must match the icon
			// order in the sprite sheet.
			get { return (ExchangeTask)IconIndex; }
			set { IconIndex = (int)value; }
		}

		#endregion
	}
}
