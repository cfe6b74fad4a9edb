/*
 * Holds the scope options for including objects in a report: a directory search scope, a flag
 * saying whether the scope may be changed, and a scope title. It serializes them as attributes of
 * a single XML element through IXmlSerializable. ReadXml requires the reader to be positioned on
 * an element and sets all three properties from its attributes. WriteXml writes a version
 * attribute and then the same three attributes. Objects that are created but not read default to
 * subtree scope, no scope change and an empty title.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports
{

	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportScopeIncludeOptions : AdmMarshalByRefObject, IAdmReportScopeIncludeOptions, IXmlSerializable
	{
		public ADS_SCOPEENUM Scope
		{
			get
			{
				return scope;
			}
			set
			{
				scope = value;
			}
		}

		public bool AllowChangeScope
		{
			get
			{
				return allowChangeScope;
			}
			set
			{
				allowChangeScope = value;
			}
		}

		public string ScopeTitle
		{
			get
			{
				return scopeTitle;
			}
			set
			{
				scopeTitle = value;
			}
		}

		public XmlSchema GetSchema()
		{
			// Returning null is allowed for IXmlSerializable implementations that do not supply a
			// schema.
			return null;
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			if (reader.NodeType != System.Xml.XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			int scopeRaw = XmlSerializationHelper.ReadIntAttribute(reader, XmlAttributeScope, null, true);
			// A cast from int to an enum accepts any number, so the raw value is checked against
			// the defined ADS_SCOPEENUM values first and an out-of-range number fails here rather
			// than being stored.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_SCOPEENUM), scopeRaw);
			Scope = (ADS_SCOPEENUM)scopeRaw;

			AllowChangeScope = XmlSerializationHelper.ReadBoolAttribute(reader, XmlAttributeAllowChangeScope, null, true);
			ScopeTitle = XmlSerializationHelper.ReadStringAttribute(reader, XmlAttributeScopeTitle, null, true);
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);
			XmlSerializationHelper.WriteIntAttribute(writer, XmlAttributeScope, null, (int)Scope);
			XmlSerializationHelper.WriteBoolAttribute(writer, XmlAttributeAllowChangeScope, null, AllowChangeScope);
			writer.WriteAttributeString(XmlAttributeScopeTitle, ScopeTitle);
		}


		/// <summary>
		/// A new instance searches the whole subtree until Scope is set or ReadXml assigns it.
		/// </summary>
		private ADS_SCOPEENUM scope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
		private bool allowChangeScope;
		private string scopeTitle = string.Empty;

		private const string CurrentXmlVersion = "1.0";

		private const string XmlAttributeScope = "scope";
		private const string XmlAttributeAllowChangeScope = "allowChangeScope";
		private const string XmlAttributeScopeTitle = "scopeTitle";
	}
}
