using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents the base class for all supported <see cref="IAdmWebUIHomePageContentItem"/> COM objects.
	/// </summary>
	public abstract class AdmWebUIHomePageContentItem : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageContentItem
	{
		/// <summary>
		/// Null until read. IdInternal then assigns a new Guid, and that Guid is kept and saved.
		/// </summary>
		private Guid? id = null;
		private bool enabled = false;
		private string title;

		/// <summary>
		/// The XML attribute names the items use, shared as constants.
		/// </summary>
		internal const string IdAttrName = "id";
		internal const string EnabledAttrName = "enabled";
		internal const string TitleAttrName = "title";

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUIHomePageContentItem" /> class.
		/// </summary>
		protected AdmWebUIHomePageContentItem()
		{ }

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUIHomePageContentItem"/> class using the specified parameters.
		/// </summary>
		/// <param name="enabled">Initial value for the
		/// <see cref="AdmWebUIHomePageContentItem.Enabled"/> property.</param>
		/// <param name="title">Initial value for the
		/// <see cref="AdmWebUIHomePageContentItem.Title"/> property.</param>
		protected AdmWebUIHomePageContentItem(bool enabled, string title)
		{
			this.enabled = enabled;
			this.title = title;
		}

		/// <summary>
		/// Each subclass returns a fixed value that matches the case in the collection's Create.
		/// </summary>
		public abstract ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType { get; }

		public string Id
		{
			get
			{
				// The "D" format gives hyphens with no braces, and it uses the same Guid that
				// IdInternal creates on first read.
				return this.IdInternal.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether the home page
		/// content item is enabled or not.
		/// </summary>
		/// <value>
		/// True if the item is enabled,
		/// false otherwise.
		/// </value>
		[XmlAttribute("enabled")]
		public virtual bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the title of the home page item.
		/// </summary>
		/// <value>
		/// The item's title.
		/// </value>
		[XmlAttribute("title")]
		public virtual string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		/// <summary>
		/// Serialized as the id attribute. An item read without an id gets a new Guid on first
		/// read, so its id changes from one load to the next until it is saved.
		/// </summary>
		[XmlAttribute("id")]
		public Guid IdInternal
		{
			get
			{
				if (!id.HasValue)
					id = Guid.NewGuid();
				
				return id.Value;
			}
			set
			{
				id = value;
			}
		}
	}
}
