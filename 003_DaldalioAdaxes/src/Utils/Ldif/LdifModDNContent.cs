namespace Daldalio.Adaxes.Utils.Ldif
{
	public class LdifModDNContent : LdifContent
	{
		public override LdifContentType ContentType => LdifContentType.ModDN;

		/// <summary>
		/// The new RDN (newrdn).
		/// </summary>
		public string Rdn { get; set; }

		/// <summary>
		/// Whether the old RDN is deleted (deleteoldrdn).
		/// </summary>
		public bool DeleteOldRdn { get; set; }

		/// <summary>
		/// The DN of the new parent (newsuperior), or null when the object stays where it is.
		/// </summary>
		public string NewParent { get; set; }
	}
}
