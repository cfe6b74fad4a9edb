/*
 * Holds attribute-kind record content whose attribute list starts empty and is filled or edited in
 * place through Attributes.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Utils.Ldif
{
	public class LdifAttributeContent : LdifContent
	{
		public override LdifContentType ContentType => LdifContentType.Attribute;

		public IList<DirectoryAttribute> Attributes => attributes;

		private readonly List<DirectoryAttribute> attributes = new List<DirectoryAttribute>();
	}
}
