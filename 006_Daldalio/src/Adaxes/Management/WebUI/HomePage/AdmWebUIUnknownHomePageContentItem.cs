/*
 * Represents a home page content element whose type is not recognised, keeping the original
 * XmlElement. Changes to Enabled and Title update both the base properties and that element's
 * attributes, so the two stay in step.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	internal class AdmWebUIUnknownHomePageContentItem : AdmWebUIHomePageContentItem
	{
		private XmlElement xmlElement;

		public AdmWebUIUnknownHomePageContentItem(bool enabled, string title, XmlElement xmlElement)
			: base(enabled, title)
		{
			this.xmlElement = xmlElement;
		}

		public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
		{
			get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENT_NONE; }
		}

		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				xmlElement.SetAttribute(EnabledAttrName, XmlSerializationHelper.ConvertBoolToStr(value));
			}
		}

		public override string Title
		{
			get
			{
				return base.Title;
			}
			set
			{
				base.Title = value;
				xmlElement.SetAttribute(TitleAttrName, value ?? string.Empty);
			}
		}

		public XmlElement XmlElement
		{
			get { return xmlElement; }
		}

		public static AdmWebUIUnknownHomePageContentItem Create(XmlElement xmlElement)
		{
			Guid id;
			// Missing or malformed attributes fall back to Guid.Empty for the id and false for
			// enabled. GetAttribute returns an empty string for an absent title.
			if (!Guid.TryParse(xmlElement.GetAttribute(IdAttrName), out id))
			{
				id = Guid.Empty;
			}
			bool enabled;
			if (!bool.TryParse(xmlElement.GetAttribute(EnabledAttrName), out enabled))
			{
				enabled = false;
			}
			string title;
			title = xmlElement.GetAttribute(TitleAttrName);

			return new AdmWebUIUnknownHomePageContentItem(enabled, title, xmlElement) { IdInternal = id };
		}
	}
}
