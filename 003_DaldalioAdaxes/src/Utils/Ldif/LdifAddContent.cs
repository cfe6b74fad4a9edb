/*
 * Holds the content of an add record: a mutable attribute list plus the controls kept by
 * LdifContent. The constructor copies the given attributes into its own list, or starts with an
 * empty list on null. Modifiers such as FixDNWithUnsafeCharsModifier edit that list in place
 * through Attributes.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;

namespace Daldalio.Adaxes.Utils.Ldif
{
	public class LdifAddContent : LdifContent
	{
		public LdifAddContent(IEnumerable<DirectoryAttribute> attributes)
			: this(attributes, Enumerable.Empty<DirectoryControl>())
		{
		}

		public LdifAddContent(IEnumerable<DirectoryAttribute> attributes, IEnumerable<DirectoryControl> controls)
			: base(controls)
		{
			if (attributes == null)
			{
				this.attributes = new List<DirectoryAttribute>();
			}
			else
			{
				this.attributes = new List<DirectoryAttribute>(attributes);
			}
		}

		public override LdifContentType ContentType => LdifContentType.Add;

		public IList<DirectoryAttribute> Attributes => attributes;

		private readonly List<DirectoryAttribute> attributes;
	}
}
