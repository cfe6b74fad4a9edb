using System;
using System.Xml;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
	/// <summary>
	/// Defines a Home page content item with unknown content type.
	/// </summary>
	internal class UnknownHomePageContentItem : HomePageContentItem
	{
		/// <summary>
		/// Keeps the original XML element so content of an unknown type is preserved when the
		/// configuration is saved again.
		/// </summary>
		private readonly XmlElement xmlElement;

		public UnknownHomePageContentItem(bool enabled, string title, XmlElement xmlElement)
			: base(enabled, title)
		{
			this.xmlElement = xmlElement;
		}

		public XmlElement XmlElement
		{
			get { return xmlElement; }
		}

		public static UnknownHomePageContentItem Create(XmlElement xmlElement)
		{
			Guid id;
			// A missing or malformed id becomes Guid.Empty instead of failing the load.
			if (!Guid.TryParse(xmlElement.GetAttribute(IdAttrName), out id))
			{
				id = Guid.Empty;
			}

			bool enabled;
			// A missing or malformed enabled attribute makes the item disabled.
			if (!Boolean.TryParse(xmlElement.GetAttribute(EnabledAttrName), out enabled))
			{
				enabled = false;
			}
			string title = xmlElement.GetAttribute(TitleAttrName);

			return new UnknownHomePageContentItem(enabled, title, xmlElement) { IdInternal = id };
		}

		/// <summary>
		/// Gets the type of content.
		/// </summary>
		public override HomePageContentType ContentType
		{
			get { return HomePageContentType.Unknown; }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the container is enabled and is shown on the Web Interface home page.
		/// </summary>
		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				// Writes the change back into the kept XML element, because that element is what
				// gets saved for an unknown item.
				xmlElement.SetAttribute(EnabledAttrName, XmlSerializationHelper.ConvertBoolToStr(value));
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the container header.
		/// </summary>
		public override String Title
		{
			get { return base.Title; }
			set
			{
				base.Title = value;
				// A null title is stored as an empty attribute, because an XML attribute cannot
				// hold null.
				xmlElement.SetAttribute(TitleAttrName, value ?? String.Empty);
			}
		}

		/// <summary>
		/// Represents this content item as a DTO object.
		/// </summary>
		/// <returns>A <see cref="HomePageContentItemDtoBase" /> that represents this content item.</returns>
		public override HomePageContentItemDtoBase ToDto()
		{
			// Only the base fields are exposed; the unknown content stays in the kept XML element.
			UnknownHomePageContentItemDto dto = new UnknownHomePageContentItemDto
			{
				Id = this.Id,
				Title = this.Title,
				Enabled = this.Enabled,
			};
			return dto;
		}
	}
}
