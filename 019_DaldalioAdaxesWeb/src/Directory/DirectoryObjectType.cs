/*
 * Describes how the web UI handles one directory object type: which viewer, editor, creator and
 * rename controls it uses, whether it appears in the search form, and an icon for each icon type.
 * Apart from the name-only constructor, instances are filled by ReadXml from configuration XML.
 * WriteXml and the instance GetSchema throw. The static GetSchema named in XmlSchemaProvider gives
 * the serializer the shared Adaxes web schema instead. After loading, only SetIcon changes state,
 * and GetIcon returns null for an icon type that was never set.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using System.Xml.Schema;

namespace Daldalio.Adaxes.Web.Directory
{
	/// <summary>
	/// XmlSerializer calls the static GetSchema(XmlSchemaSet) named here to obtain the XSD type for
	/// this class.
	/// </summary>
	[XmlSchemaProvider( "GetSchema" )]
	public class DirectoryObjectType : IXmlSerializable
	{
		const string xsdType = "DirectoryObjectType";
		const string attributeName = "name";
		const string attributeObjectViewer = "objectViewer";
		const string attributeObjectEditor = "objectEditor";
		const string attributeObjectCreator = "objectCreator";
		const string attributeObjectRenameControl = "objectRenameControl";
		const string attributeType = "type";
		const string attributeIcon = "icon";
		const string attributeDisplayInSearchForm = "displayInSearchForm";

		const string elementIcon = "icon";

		string name;
		string objectViewer;
		string objectEditor;
		string objectCreator;
		string objectRenameControl;
		bool displayInSearchForm;

		Dictionary<DirectoryObjectIconType, string> icons = new Dictionary<DirectoryObjectIconType, string>();

		public DirectoryObjectType()
		{
		}

		public DirectoryObjectType( string name )
		{
			ExceptionHelper.ThrowIfNullOrEmpty( name, attributeName );

			this.name = name;
		}

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new NotSupportedException();
			// we don't implement GetSchema method to generate
			// XSD since we attach schema for web.config file manually
		}

		public void ReadXml( System.Xml.XmlReader reader )
		{
			if( reader == null )
			{
				throw new ArgumentNullException( "reader" );
			}

			if( reader.NodeType != XmlNodeType.Element )
			{
				throw new ArgumentException( Strings.ErrorCurrentNodeMustBeElement, "reader" );
			}

			// Attributes are read while the reader still sits on the start tag; ReadStartElement
			// below moves past it, after which they are no longer reachable.
			this.name = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeName, null, true );
			this.objectViewer = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeObjectViewer, null, false );
			this.objectEditor = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeObjectEditor, null, false );
			this.objectCreator = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeObjectCreator, null, false );
			this.objectRenameControl = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeObjectRenameControl, null, false );
			this.displayInSearchForm = XmlSerializationHelper.ReadBoolAttribute( reader, DirectoryObjectType.attributeDisplayInSearchForm, null, false );

			reader.ReadStartElement();

			reader.MoveToContent();
			// Reads consecutive icon child elements in the expected namespace. The loop stops at
			// the first other node, such as this element's closing tag, and leaves that node for
			// the caller.
			while( reader.NodeType == XmlNodeType.Element &&
				reader.LocalName == DirectoryObjectType.elementIcon &&
				reader.NamespaceURI == "http://vendor.example/adaxes/web" )
			{
				string typeString = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeType, null, true );
				// Enum.Parse here is case-sensitive and throws ArgumentException for a type string
				// that is not a DirectoryObjectIconType member name.
				DirectoryObjectIconType type = (DirectoryObjectIconType)Enum.Parse( typeof( DirectoryObjectIconType ), typeString );

				string icon = XmlSerializationHelper.ReadStringAttribute( reader, DirectoryObjectType.attributeIcon, null, true );
				// A repeated icon type overwrites the earlier entry, because SetIcon assigns by
				// key.
				this.SetIcon( type, icon );

				// An empty icon element has no end tag, so only its start tag is read. Otherwise
				// both tags are read, which expects nothing but whitespace between them.
				if( reader.IsEmptyElement )
				{
					reader.ReadStartElement();
				}
				else
				{
					reader.ReadStartElement();
					reader.ReadEndElement();
				}
				reader.MoveToContent();
			}
		}

		public void WriteXml( XmlWriter writer )
		{
			throw new NotSupportedException();
			// for the same reason as GetSchema() throws NotSupportedException
		}

		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			if( schemas == null )
			{
				throw new ArgumentNullException( "schemas" );
			}

			schemas.Add( XmlSerializationInfo.AdaxesWebSchema );

			// The name and namespace must match the complex type declared in the attached schema.
			return new XmlQualifiedName( "DirectoryObjectType", "http://vendor.example/adaxes/web" );
		}

		public bool DisplayInSearchForm
		{
			get { return displayInSearchForm; }
		}

		public string Name
		{
			get { return name; }
		}

		public string ObjectCreator
		{
			get { return objectCreator; }
		}

		public string ObjectEditor
		{
			get { return objectEditor; }
		}

		public string ObjectRenameControl
		{
			get { return objectRenameControl; }
		}

		public string ObjectViewer
		{
			get { return objectViewer; }
		}

		public void SetIcon( DirectoryObjectIconType type, string icon )
		{
			icons[type] = icon;
		}

		public string GetIcon( DirectoryObjectIconType type )
		{
			if( icons.ContainsKey( type ) )
			{
				return icons[type];
			}

			return null;
		}
	}
}
