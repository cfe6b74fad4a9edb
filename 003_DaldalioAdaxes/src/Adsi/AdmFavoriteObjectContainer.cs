using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// A folder of favorites: its id, name, child folders and favorite objects; the root folder also
	/// remembers the folder last opened. The tree is stored as XML (<see cref="XmlSerializationHelper.SerializeObject(object)"/>);
	/// the search results of the objects are not stored.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public class AdmFavoriteObjectContainer : IAdmFavoriteObjectContainer2, IXmlSerializable
	{
		private const string RootId = "root";

		private const string AttrId = "id";
		private const string AttrName = "name";
		private const string AttrLastContainerId = "lastContainerId";
		private const string ElementContainer = "container";
		private const string ElementObject = "object";
		private const string AttrIdType = "idType";
		private const string IdTypeString = "string";
		private const string IdTypeBinary = "binary";
		private const string IdTypeGuid = "guid";

		private string id;

		private string name;

		private string lastContainerId;

		private AdmFavoriteObjectContainerCollection childContainers;

		private AdmFavoriteObjectCollection objects;

		/// <summary>
		/// For deserialization: the id stays unset until read.
		/// </summary>
		public AdmFavoriteObjectContainer()
		{
			this.childContainers = new AdmFavoriteObjectContainerCollection(this);
			this.objects = new AdmFavoriteObjectCollection();
		}

		/// <summary>
		/// A folder with the given id; a null or empty id gives the folder an id of its own.
		/// </summary>
		public AdmFavoriteObjectContainer(string id)
			: this()
		{
			this.id = string.IsNullOrEmpty(id) ? CreateId() : id;
		}

		/// <summary>
		/// A new, empty root folder.
		/// </summary>
		public static AdmFavoriteObjectContainer CreateRoot()
		{
			return new AdmFavoriteObjectContainer(RootId);
		}

		/// <summary>
		/// Gives a root folder read from older data, which has no id, the id of the root.
		/// </summary>
		public void SetRootId()
		{
			this.id = RootId;
		}

		#region IAdmFavoriteObjectContainer2 Members

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public IAdmFavoriteObjectContainers ChildContainers
		{
			get { return this.childContainers; }
		}

		public IAdmFavoriteObjects Objects
		{
			get { return this.objects; }
		}

		public string Id
		{
			get { return this.id; }
		}

		public string LastContainerId
		{
			get { return this.lastContainerId; }
			set { this.lastContainerId = value; }
		}

		/// <summary>
		/// A copy of the tree without the search results of the objects, as it is stored.
		/// </summary>
		public IAdmFavoriteObjectContainer2 Dry()
		{
			var copy = new AdmFavoriteObjectContainer
			{
				id = this.id,
				name = this.name,
				lastContainerId = this.lastContainerId,
			};

			foreach (IAdmFavoriteObjectContainer child in this.childContainers)
			{
				copy.childContainers.Add(((IAdmFavoriteObjectContainer2)child).Dry());
			}

			foreach (IAdmFavoriteObject item in this.objects)
			{
				copy.objects.Add(new AdmFavoriteObject { Id = item.Id, Name = item.Name });
			}

			return copy;
		}

		#endregion

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads the folder from its element; the reader is left on the end of the element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (reader.NodeType != XmlNodeType.Element)
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

			ReadAttributes(this, reader);
			ReadContent(this, reader);
		}

		/// <summary>
		/// Writes the folder; a folder without an id (from older data) is given one here.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			if (string.IsNullOrEmpty(this.id))
			{
				this.id = CreateId();
			}

			writer.WriteAttributeString(AttrId, this.id);
			if (this.name != null)
			{
				writer.WriteAttributeString(AttrName, this.name);
			}

			if (this.lastContainerId != null)
			{
				writer.WriteAttributeString(AttrLastContainerId, this.lastContainerId);
			}

			foreach (IAdmFavoriteObjectContainer child in this.childContainers)
			{
				writer.WriteStartElement(ElementContainer, XmlSerializationHelper.AdaxesCoreNs);
				((AdmFavoriteObjectContainer)child).WriteXml(writer);
				writer.WriteEndElement();
			}

			foreach (IAdmFavoriteObject item in this.objects)
			{
				writer.WriteStartElement(ElementObject, XmlSerializationHelper.AdaxesCoreNs);
				if (item.Name != null)
				{
					writer.WriteAttributeString(AttrName, item.Name);
				}

				WriteObjectId(writer, item.Id);
				writer.WriteEndElement();
			}
		}

		#endregion

		#region Methods

		private static string CreateId()
		{
			return Guid.NewGuid().ToString("D", CultureInfo.InvariantCulture);
		}

		private static void ReadAttributes(AdmFavoriteObjectContainer container, XmlReader reader)
		{
			container.id = reader.GetAttribute(AttrId);
			container.name = reader.GetAttribute(AttrName);
			container.lastContainerId = reader.GetAttribute(AttrLastContainerId);
		}

		private static void ReadContent(AdmFavoriteObjectContainer container, XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return;
			}

			int depth = reader.Depth;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
				{
					return;
				}

				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}

				if (reader.LocalName == ElementContainer)
				{
					var child = new AdmFavoriteObjectContainer();
					ReadAttributes(child, reader);
					ReadContent(child, reader);
					container.childContainers.Add(child);
				}
				else if (reader.LocalName == ElementObject)
				{
					var item = new AdmFavoriteObject
					{
						Name = reader.GetAttribute(AttrName),
						Id = ReadObjectId(reader),
					};
					container.objects.Add(item);
				}
			}
		}

		/// <summary>
		/// The id of an object is a VARIANT: a string, a GUID or binary data such as the bytes of a
		/// GUID; its kind is written beside it.
		/// </summary>
		private static void WriteObjectId(XmlWriter writer, object objectId)
		{
			if (objectId == null)
			{
				return;
			}

			if (objectId is byte[] bytes)
			{
				writer.WriteAttributeString(AttrIdType, IdTypeBinary);
				writer.WriteAttributeString(AttrId, Convert.ToBase64String(bytes));
			}
			else if (objectId is Guid guid)
			{
				writer.WriteAttributeString(AttrIdType, IdTypeGuid);
				writer.WriteAttributeString(AttrId, guid.ToString("D", CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteAttributeString(AttrIdType, IdTypeString);
				writer.WriteAttributeString(AttrId, Convert.ToString(objectId, CultureInfo.InvariantCulture));
			}
		}

		private static object ReadObjectId(XmlReader reader)
		{
			string value = reader.GetAttribute(AttrId);
			if (value == null)
			{
				return null;
			}

			switch (reader.GetAttribute(AttrIdType))
			{
				case IdTypeBinary:
					return Convert.FromBase64String(value);
				case IdTypeGuid:
					return new Guid(value);
				default:
					return value;
			}
		}

		#endregion
	}
}
