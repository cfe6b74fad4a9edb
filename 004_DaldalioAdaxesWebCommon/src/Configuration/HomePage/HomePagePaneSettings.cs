using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
	/// <summary>
	/// Represents a home page pane's settings.
	/// </summary>
	[Serializable]
	public class HomePagePaneSettings
	{
		private readonly bool enabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="Daldalio.Adaxes.Web.Common.Configuration.HomePage.HomePagePaneSettings" /> class.
		/// </summary>
		/// <param name="enabled">The value specifying whether the home page pane is enabled.</param>
		public HomePagePaneSettings(bool enabled)
		{
			this.enabled = enabled;
		}

		/// <summary>
		/// Gets the value specifying whether the pane is enabled.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
		}
	}
}
