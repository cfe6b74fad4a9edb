namespace Daldalio.Adaxes.Web.Export {
	using System.IO;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls.GridView;
	using Daldalio.Adaxes.Web.Resources;

	/// <summary>
	/// Provider that exports obtained object collection into VCard format
	/// </summary>
	public class VCardExportProvider : ExportProvider {

		#region Constants

		private const string name = "vCard";
		private const string contentType = "text/x-vCard";
		private const string extension = "vcf";

		#endregion

		#region Constructors

		/// <summary>
		/// A vCard describes a person, so only users and contacts are exported; the properties
		/// are those that <see cref="VCard"/> reads from each record.
		/// </summary>
		public VCardExportProvider()
			: base(new string[] { "user", "contact" }, new string[] {
				"name", "sn", "givenName", "initials", "company", "department", "title",
				"postOfficeBox", "physicalDeliveryOfficeName", "streetAddress", "l", "st",
				"postalCode", "co", "telephoneNumber", "facsimileTelephoneNumber", "mobile",
				"homePhone", "mail", "description", "thumbnailPhoto", "wWWHomePage" }) {
		}

		#endregion

		#region Properties

		protected override string Name { 
			get { return name; } 
		}

		protected override string Title { 
			get { return Strings.VCardProviderTitle; } 
		}

		protected override string ContentType { 
			get { return contentType; } 
		}

		protected override string Extension {
			get { return extension; }
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Exports ExportDataRecord collection to vCard stream, 
		/// encoding in Utf-8
		/// </summary>
		protected override void Export(
			ExportDataRecordCollection source, Stream outStream, IHttpContext httpContext) {
			// The writer is flushed but not disposed, so the caller keeps ownership of outStream;
			// StreamWriter defaults to UTF-8 without a byte order mark, matching the UTF-8 charset
			// in the card lines.
			StreamWriter swNew = new StreamWriter(outStream);
			VCardDocument VCards = new VCardDocument(source);
			// The whole document is built in memory before writing, so memory grows with the
			// number of exported records.
			swNew.Write(VCards.ToString());
			swNew.Flush();
		}

		#endregion Methods

	}
}
