/*
 * Adds an optional comment attribute to the key/string item it inherits, reading and writing it
 * before handing the rest of the element to the base class.
 */
using System;
using System.Xml;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Management.WebUI
{
	[Serializable]
	public class AdmWebUITranslationItem : AdmWebUIKeyStringItem, Interop.Adsi.Management.WebUI.IAdmWebUITranslationItem
	{
		private string comment;
		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		const string CommentAttrName = "comment";

		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			comment = XmlSerializationHelper.ReadStringAttribute(reader, CommentAttrName, null, false);
			base.ReadXml(reader);  
		}

		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// A null comment writes no attribute, and ReadXml then yields null again through its
			// null default.
			if (comment != null)
				writer.WriteAttributeString(CommentAttrName, comment);

			base.WriteXml(writer);
		}
	}
}
