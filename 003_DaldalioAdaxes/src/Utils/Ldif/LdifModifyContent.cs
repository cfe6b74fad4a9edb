/*
 * Holds one LDIF modify record as an ordered list of attribute modifications, reported as the
 * Modification content type.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Utils.Ldif
{
	public class LdifModifyContent : LdifContent
	{
		public override LdifContentType ContentType => LdifContentType.Modification;

		/// <summary>
		/// Returns the live list, so callers add modifications through it; it is created with the
		/// object and never null.
		/// </summary>
		public IList<DirectoryAttributeModification> Modifications => modifications;

		private readonly List<DirectoryAttributeModification> modifications = new List<DirectoryAttributeModification>();
	}
}
