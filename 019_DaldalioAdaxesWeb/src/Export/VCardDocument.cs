namespace Daldalio.Adaxes.Web.Export {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Collections.ObjectModel;

	/// <summary>
	/// Wrapper that encompassing VCard entries
	/// </summary>
	public class VCardDocument {

		#region Fields
		/// <summary>
		/// Source of collection of IExportDataRecord
		/// </summary>
		private ExportDataRecordCollection source;

		/// <summary>
		/// Collection of VCard instances
		/// </summary>
		private System.Collections.Generic.List<VCard> vCards;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="source">Object source</param>
		public VCardDocument(ExportDataRecordCollection source) {
			if (source == null) {
				// A null source is rejected here so the lazy VCards getter can rely on it.
				throw new ArgumentNullException("source");
			}
			this.source = source;
		}
		#endregion

		#region Property
		/// <summary>
		/// Gets collection of createdVCards with which each object actually corresponds with 
		/// certain Active Directory object
		/// </summary>
		public ICollection<VCard> VCards {
			get {
				// Cards are created once on first access from the source; later changes to the
				// source are not reflected.
				if (this.vCards == null) {
					this.vCards = new List<VCard>(this.source.Count);
					foreach (IExportDataRecord record in source) {
						this.vCards.Add(new VCard(record));
					}
				}
				return this.vCards;
			}
		}
		#endregion

		#region Method

		/// <summary>
		/// Converts wrapped objects to VCard-like string representation
		/// </summary>
		/// <returns>String representation</returns>
		public override string ToString() {
			StringBuilder vCardDocument = new StringBuilder();
			foreach (VCard objVCard in this.VCards) {
				// Cards are separated by one CRLF; an empty source gives an empty string.
				if (vCardDocument.Length != 0) {
					vCardDocument.Append(VCard.Crlf);
				}
				vCardDocument.Append(objVCard.ToString());
			}
			return vCardDocument.ToString();
		}

		#endregion
	}
}
