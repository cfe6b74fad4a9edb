/*
 * Turns a DirectoryObjectInfo into a grid row. The row is keyed by the object's ADS path string,
 * and every property is copied into Values. Name, icon and type are read through to the wrapped
 * object. The parent path and its display name are derived from the DN; non-DN paths and
 * domain-component leaves have no parent.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class DirectoryGridViewRowDataItem : GridViewObjectRowDataItem
	{
		private DirectoryObjectInfo directoryObject;

		public DirectoryGridViewRowDataItem(DirectoryObjectInfo directoryObject)
		{
			if (directoryObject == null)
			{
				throw new ArgumentNullException("directoryObject");
			}

			// The key is the path string, so other code can rebuild an AdsPath from it.
			Init(directoryObject.Path.ToString());

			foreach (string propName in directoryObject.PropertyNames)
			{
				Values.Add(propName, directoryObject.GetPropertyValue<object>(propName));
			}

			this.directoryObject = directoryObject;
		}

		public override string Icon
		{
			get { return directoryObject.Icons.Small; }
		}

		public override string Name
		{
			get { return directoryObject.Name; }
		}

		public override string ParentDisplayName
		{
			get
			{
				AdsPath parentPathObj = ParentObjectPath;
				if (parentPathObj == null)
				{
					return null;
				}

				// A parent path that is not a DN gives no display name.
				if (parentPathObj.PathType == AdsPathType.DN)
				{
					var parentDN = new DN(parentPathObj.DN);
					return AdsiHelper.GetObjectFullName(parentDN);
				}
				return null;
			}
		}

		public string DirectoryObjectType
		{
			get { return directoryObject.ObjectType; }
		}

		public DirectoryObjectInfo DirectoryObject
		{
			get { return directoryObject; }
		}

		public AdsPath ParentObjectPath
		{
			get
			{
				if (DirectoryObject.Path.PathType != AdsPathType.DN)
				{
					return null;
				}

				var dn = new DN(DirectoryObject.Path.DN);
				// A leaf such as "DC=com" is a domain root, so it has no parent. For
				// "CN=User1,OU=Staff,DC=example,DC=com" the parent is
				// "OU=Staff,DC=example,DC=com", with the same namespace and server.
				if (StringComparer.OrdinalIgnoreCase.Equals("dc", dn.Leaf.Type))
				{
					return null;
				}

				return new AdsPath(DirectoryObject.Path.Namespace, DirectoryObject.Path.Server, dn.Parent.ToString());
			}
		}
	}
}
