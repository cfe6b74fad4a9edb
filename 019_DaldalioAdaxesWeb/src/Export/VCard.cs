namespace Daldalio.Adaxes.Web.Export {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using Daldalio.Adaxes.Web.Utils;

	/// <summary>
	/// Contains general info about VCard composition, 
	/// parse IExportDataRecord into VCard
	/// </summary>
	public class VCard {

		#region Constants

		/// <summary>
		/// Carriage-return character and line-feed character
		/// </summary>
		public const string Crlf = "\r\n";

		/// <summary>
		/// Version of vCard
		/// </summary>
		private const string version = "2.1";

		/// <summary>
		/// Maximum chars of vcard line
		/// </summary>
		private const int maxCharsPerLine = 75;

		#endregion

		#region Fields

		/// <summary>
		/// Value of vCard FN property 
		/// (FullName, FormattedName, FormattedName)
		/// </summary>
		private string formattedName;

		/// <summary>
		/// Value of vCard N.GivenName property (FirstName)
		/// </summary>
		private string firstName;

		/// <summary>
		/// Value of vCard N.AdditionalName property
		/// (MiddleName).
		/// </summary>
		private string middleName;

		/// <summary>
		/// Value of vCard N.FamilyName property (LastName)
		/// </summary>
		private string lastName;

		/// <summary>
		/// Value of vCard Org.OrganizationalName property 
		/// (Company name).
		/// </summary>
		private string company;

		/// <summary>
		/// Value of vCard Org.OrganizationalUnit property 
		/// (Department name).
		/// </summary>
		private string department;

		/// <summary>
		/// Value of vCard Title property
		/// </summary>
		private string title;

		/// <summary>
		/// Value of vCard ADR.POBox property
		/// </summary>
		private string postOfficeBox;

		/// <summary>
		/// Value of vCard ADR.Ext property
		/// </summary>
		private string office;

		/// <summary>
		/// Value of vCard ADR.Street property
		/// </summary>
		private string streetAddress;

		/// <summary>
		/// Value of vCard ADR.Locality property
		/// </summary>
		private string locality;

		/// <summary>
		/// Value of vCard ADR.Region property
		/// </summary>
		private string region;

		/// <summary>
		/// Value of vCard ADR.PostCode property
		/// </summary>
		private string postalCode;

		/// <summary>
		/// Value of vCard ADR.Country property
		/// </summary>
		private string country;

		/// <summary>
		/// Value of vCard TelWork property
		/// </summary>
		private string workPhone;

		/// <summary>
		/// Value of vCard TelFax property 
		/// (Fax)
		/// </summary>
		private string fax;

		/// <summary>
		/// Value of vCard TelCell property 
		/// (Mobile)
		/// </summary>
		private string mobile;

		/// <summary>
		/// Value of vCard TelHome property
		/// </summary>
		private string homePhone;

		/// <summary>
		/// Value of vCard EmailInternet property 
		/// (E-Mail)
		/// </summary>
		private string email;

		/// <summary>
		/// Value of vCard Note property 
		/// (Description of object)
		/// </summary>
		private ICollection<string> notes;

		/// <summary>
		/// Value of vCard Photo property 
		/// (Thumbnail)
		/// </summary>
		private string photo;

		/// <summary>
		/// Format of photo. 
		/// Null if format of photo not supported by vCard
		/// Format of _photo.
		/// </summary>
		private FileFormat photoFormat;

		/// <summary>
		/// Value of vCard URL property 
		/// (WebPage)
		/// </summary>
		private string url;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates instance of Vcard class
		/// </summary>
		/// <param name="directoryObjectInfo">Directory object info as ParameterizedDataRecord</param>
		public VCard(IExportDataRecord directoryObjectInfo) {
			this.Parse(directoryObjectInfo);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets value of vCard FN property 
		/// (FullName, FormattedName, FormattedName)
		/// </summary>
		/// <value>value of vCard FN property</value>
		public string FormattedName {
			get {
				// The name attribute wins when present; otherwise FN is built once from given,
				// middle and last names and cached, e.g. "Ann", "", "Lee" gives "Ann Lee". With no
				// first name but a middle name the result starts with a space.
				if (String.IsNullOrEmpty(this.formattedName)) {
					StringBuilder sb = new StringBuilder();
					if (!String.IsNullOrEmpty(this.FirstName)) {
						sb.Append(this.FirstName);
					}
					if (!String.IsNullOrEmpty(this.MiddleName)) {
						sb.Append(" ");
						sb.Append(this.MiddleName);
					}
					if (!String.IsNullOrEmpty(this.LastName)) {
						sb.Append(" ");
						sb.Append(this.LastName);
					}
					this.formattedName = sb.ToString();
				}
				return this.formattedName;
			}
		}

		/// <summary>
		/// Gets value of vCard N.GivenName property 
		/// (FirstName)
		/// </summary>
		/// <value>value of vCard N.GivenName property</value>
		public string FirstName {
			get { return this.firstName; }
		}

		/// <summary>
		/// Gets value of vCard N.AdditionalName property
		/// (MiddleName).
		/// </summary>
		/// <value>value of vCard N.AdditionalName property</value>
		public string MiddleName {
			get { return this.middleName; }
		}

		/// <summary>
		/// Gets value of vCard N.FamilyName property 
		/// (LastName)
		/// </summary>
		/// <value>Value of vCard N.FamilyName property</value>
		public string LastName {
			get { return this.lastName; }
		}

		/// <summary>
		/// Gets value of vCard Org.OrganizationalName property 
		/// (Company name).
		/// </summary>
		/// <value>Value of vCard Org.OrganizationalName property </value>
		public string Company {
			get { return this.company; }
		}

		/// <summary>
		/// Gets value of vCard Org.OrganizationalUnit property 
		/// (Department name).
		/// </summary>
		/// <value>Value of vCard Org.OrganizationalUnit property </value>
		public string Department {
			get { return this.department; }
		}

		/// <summary>
		/// Gets value of vCard Title property
		/// </summary>
		/// <value>Value of vCard Title property</value>
		public string Title {
			get { return this.title; }
		}

		/// <summary>
		/// Gets value of vCard ADR.POBox property
		/// </summary>
		/// <value>Value of vCard ADR.POBox property</value>
		public string PostOfficeBox {
			get { return this.postOfficeBox; }
		}

		/// <summary>
		/// Gets value of vCard ADR.Ext property
		/// </summary>
		/// <value>Value of vCard ADR.Ext property</value>
		public string Office {
			get { return this.office; }
		}

		/// <summary>
		/// Gets value of vCard ADR.Street property
		/// </summary>
		/// <value>Value of vCard ADR.Street property</value>
		public string StreetAddress {
			get { return this.streetAddress; }
		}

		/// <summary>
		/// Gets value of vCard ADR.Locality property
		/// </summary>
		/// <value>Value of vCard ADR.Locality property</value>
		public string Locality {
			get { return this.locality; }
		}

		/// <summary>
		/// Gets value of vCard ADR.Region property
		/// </summary>
		/// <value>Value of vCard ADR.Region property</value>
		public string Region {
			get { return this.region; }
		}

		/// <summary>
		/// Gets a value of vCard ADR.PostCode property
		/// </summary>
		/// <value>Value of vCard ADR.PostCode property</value>
		public string PostalCode {
			get { return this.postalCode; }
		}

		/// <summary>
		/// Gets a value of vCard ADR.Country property
		/// </summary>
		/// <value>Value of vCard ADR.Country property</value>
		public string Country {
			get { return this.country; }
		}

		/// <summary>
		/// Gets a value of vCard TelWork property
		/// </summary>
		/// <value>Value of vCard TelWork property</value>
		public string WorkPhone {
			get { return this.workPhone; }
		}

		/// <summary>
		/// Gets a value of vCard TelFax property 
		/// (Fax)
		/// </summary>
		/// <value>Value of vCard TelFax property</value>
		public string Fax {
			get { return this.fax; }
		}

		/// <summary>
		/// Gets a value of vCard TelCell property 
		/// (Mobile)
		/// </summary>
		/// <value>Value of vCard TelCell property </value>
		public string Mobile {
			get { return this.mobile; }
		}

		/// <summary>
		/// Gets a value of vCard TelHome property
		/// </summary>
		/// <value>Value of vCard TelHome property</value>
		public string HomePhone {
			get { return this.homePhone; }
		}

		/// <summary>
		/// Gets a value of vCard EmailInternet property 
		/// (E-Mail)
		/// </summary>
		/// <value>Value of vCard EmailInternet property </value>
		public string Email {
			get { return this.email; }
		}

		/// <summary>
		/// Gets a value of vCard Note property 
		/// (Description of object)
		/// </summary>
		/// <value>Value of vCard Note property </value>
		public ICollection<string> Notes {
			get { return this.notes; }
		}

		/// <summary>
		/// Gets a value of vCard Photo property 
		/// (Thumbnail)
		/// </summary>
		/// <value>Value of vCard Photo property</value>
		public string Photo {
			get { return this.photo; }
		}

		/// <summary>
		/// If format of image is supported
		/// vCard return it,
		/// in other case return null     
		/// </summary>
		/// <value>Supported format of image or null.</value>
		public FileFormat PhotoFormat {
			get { return this.photoFormat; }
		}

		/// <summary>
		/// Gets a value of vCard URL property 
		/// (WebPage)
		/// </summary>
		/// <value>Value of vCard URL property </value>
		public string Url {
			get { return this.url; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Return vCard string representation
		/// </summary>
		/// <returns>String representation of creates vCard</returns>
		public override string ToString() {
			StringBuilder vCardString = new StringBuilder();

			vCardString.Append("BEGIN:VCARD");
			vCardString.Append(VCard.Crlf);
			vCardString.Append("VERSION:");
			vCardString.Append(VCard.version);
			// FN is written whenever any name part exists, even if N below is skipped.
			if (!String.IsNullOrEmpty(this.FormattedName)) {
				vCardString.Append(VCard.Crlf);
				vCardString.Append(
					VCard.BuildProperty("FN:", VCard.EscapeSemicolon(this.FormattedName)));
			}
			// N is only emitted when both first and last names are present; order is
			// family;given;additional, e.g. "Lee;Ann;B".
			if (!String.IsNullOrEmpty(this.FirstName)
				&& !String.IsNullOrEmpty(this.LastName)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder propertyValue = new StringBuilder();
				propertyValue.Append(VCard.EscapeSemicolon(this.LastName));
				propertyValue.Append(";");
				propertyValue.Append(VCard.EscapeSemicolon(this.FirstName));
				if (!String.IsNullOrEmpty(this.MiddleName)) {
					propertyValue.Append(";");
					propertyValue.Append(VCard.EscapeSemicolon(this.MiddleName));
				}
				vCardString.Append(VCard.BuildProperty("N:", propertyValue.ToString()));
			}
			// Department is only written as the second ORG component when a company exists.
			if (!String.IsNullOrEmpty(this.Company)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder property = new StringBuilder();
				property.Append(VCard.EscapeSemicolon(this.Company));
				if (!String.IsNullOrEmpty(this.Department)) {
					property.Append(";");
					property.Append(VCard.EscapeSemicolon(this.Department));
				}
				vCardString.Append(VCard.BuildProperty("ORG:", property.ToString()));
			}
			if (!String.IsNullOrEmpty(this.Title)) {
				vCardString.Append(VCard.Crlf);
				vCardString.Append(
					VCard.BuildProperty(
						"TITLE:",
						VCard.EscapeSemicolon(this.Title))
					);
			}
			// The returned text already starts with its own line break, so no separator is added
			// here.
			string workAddressWithLabelProperties = this.BuildWorkAddressAndLabel();
			if (!String.IsNullOrEmpty(workAddressWithLabelProperties)) {
				vCardString.Append(workAddressWithLabelProperties);
			}
			// Phone values are written unescaped and without a charset parameter, only folded.
			if (!String.IsNullOrEmpty(this.WorkPhone)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder curLine = new StringBuilder();
				curLine.Append("TEL;");
				curLine.Append("WORK:");
				curLine.Append(this.WorkPhone);
				vCardString.Append(VCard.FoldLine(curLine.ToString()));
			}
			if (!String.IsNullOrEmpty(this.Fax)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder curLine = new StringBuilder();
				curLine.Append("TEL;");
				curLine.Append("FAX:");
				curLine.Append(this.Fax);
				vCardString.Append(VCard.FoldLine(curLine.ToString()));
			}
			if (!String.IsNullOrEmpty(this.Mobile)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder curLine = new StringBuilder();
				curLine.Append("TEL;");
				curLine.Append("CELL:");
				curLine.Append(this.Mobile);
				vCardString.Append(VCard.FoldLine(curLine.ToString()));
			}
			if (!String.IsNullOrEmpty(this.HomePhone)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder curLine = new StringBuilder();
				curLine.Append("TEL;");
				curLine.Append("HOME:");
				curLine.Append(this.HomePhone);
				vCardString.Append(VCard.FoldLine(curLine.ToString()));
			}
			if (!String.IsNullOrEmpty(this.Email)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder curLine = new StringBuilder();
				curLine.Append("EMAIL;INTERNET:");
				curLine.Append(VCard.EscapeSemicolon(this.Email));
				vCardString.Append(VCard.FoldLine(curLine.ToString()));
			}
			if (!String.IsNullOrEmpty(this.Url)) {
				vCardString.Append(VCard.Crlf);
				StringBuilder curLine = new StringBuilder();
				curLine.Append("URL;WORK:");
				curLine.Append(VCard.EscapeSemicolon(this.Url));
				vCardString.Append(VCard.FoldLine(curLine.ToString()));
			}
			// Each description value becomes its own NOTE line; Notes is never null after parsing,
			// so an empty collection simply writes nothing.
			foreach (string note in this.Notes) {
				vCardString.Append(VCard.Crlf);
				vCardString.Append(VCard.BuildProperty("NOTE;", VCard.EscapeSemicolon(note)));
			}
			// Only GIF and JPEG pictures are written; any other detected format leaves the photo
			// out.
			if (!String.IsNullOrEmpty(this.Photo)) {
				if (FileFormat.Gif.Equals(this.photoFormat) 
					|| FileFormat.Jpg.Equals(this.photoFormat)) {
					string format = null;
					if (FileFormat.Gif.Equals(this.photoFormat)) {
						format = "GIF:";
					} else if (FileFormat.Jpg.Equals(this.photoFormat)) {
						format = "JPEG:";
					}
					if (!String.IsNullOrEmpty(format)) {
						vCardString.Append(VCard.Crlf);
						StringBuilder curLine = new StringBuilder();
						// The header line is not folded; the Base64 body goes on following lines,
						// each folded line starting with a space, followed by a blank line.
						curLine.Append("PHOTO;ENCODING=BASE64;TYPE=");
						curLine.Append(format);
						vCardString.Append(curLine.ToString());
						vCardString.Append(VCard.Crlf);
						vCardString.Append(VCard.FoldLine(this.Photo, true));
						vCardString.Append(VCard.Crlf);
					}
				}
			}
			// REV uses local time in the sortable "s" pattern, e.g. 2001-02-03T04:05:06, with no
			// time zone.
			vCardString.Append(VCard.Crlf);
			StringBuilder rev = new StringBuilder();
			rev.Append("REV:");
			rev.Append(System.DateTime.Now.ToString(
				"s", DateTimeFormatInfo.InvariantInfo));
			vCardString.Append(rev.ToString());
			vCardString.Append(VCard.Crlf);
			vCardString.Append("END:VCARD");

			return vCardString.ToString();
		}

		/// <summary>
		/// Creates work address and Label properties with ADR and LABEL tags
		/// </summary>
		private string BuildWorkAddressAndLabel() {
			// Any one non-empty address part is enough to write both ADR and LABEL.
			if (!String.IsNullOrEmpty(this.PostOfficeBox)
				|| !String.IsNullOrEmpty(this.Office)
				|| !String.IsNullOrEmpty(this.StreetAddress)
				|| !String.IsNullOrEmpty(this.Locality)
				|| !String.IsNullOrEmpty(this.Locality)
				|| !String.IsNullOrEmpty(this.Region)
				|| !String.IsNullOrEmpty(this.PostalCode)
				|| !String.IsNullOrEmpty(this.Country)) {
				StringBuilder adr = new StringBuilder();
				adr.Append("ADR;");
				adr.Append("WORK;");
				StringBuilder adrValue = new StringBuilder();
				StringBuilder labelValue = new StringBuilder();
				// ADR keeps all seven positions even when empty, so each missing part still adds
				// its ";", e.g. only a city gives ";;;City;;;".
				if (!String.IsNullOrEmpty(this.PostOfficeBox)) {
					adrValue.Append(this.PostOfficeBox);
					adrValue.Append(";");
				} else {
					adrValue.Append(";");
				}
				// Office is neither escaped in ADR nor folded into the label's line breaks.
				if (!String.IsNullOrEmpty(this.Office)) {
					adrValue.Append(office);
					adrValue.Append(";");
					labelValue.Append(office);
					labelValue.Append(VCard.Crlf);
				} else {
					adrValue.Append(";");
				}
				if (!String.IsNullOrEmpty(this.StreetAddress)) {
					adrValue.Append(VCard.EscapeSemicolon(this.StreetAddress));
					adrValue.Append(";");
					// Line breaks inside the street are stripped for the label so it stays one
					// label line.
					string delimiter =
						this.StreetAddress.Replace(VCard.Crlf, "");
					labelValue.Append(delimiter.Replace("\n", ""));
					labelValue.Append(VCard.Crlf);
				} else {
					adrValue.Append(";");
				}
				if (!String.IsNullOrEmpty(this.Locality)) {
					adrValue.Append(VCard.EscapeSemicolon(this.Locality));
					adrValue.Append(";");
					labelValue.Append(this.Locality);
					labelValue.Append(", ");
				} else {
					adrValue.Append(";");
				}
				if (!String.IsNullOrEmpty(this.Region)) {
					adrValue.Append(VCard.EscapeSemicolon(this.Region));
					adrValue.Append(";");
					labelValue.Append(this.Region);
					labelValue.Append(" ");
				} else {
					adrValue.Append(";");
				}
				if (!String.IsNullOrEmpty(this.PostalCode)) {
					adrValue.Append(VCard.EscapeSemicolon(this.PostalCode));
					adrValue.Append(";");
					labelValue.Append(this.PostalCode);
					labelValue.Append(VCard.Crlf);
				} else {
					adrValue.Append(";");
				}
				// Country is the last ADR component, so no trailing ";" is added.
				if (!String.IsNullOrEmpty(this.Country)) {
					adrValue.Append(VCard.EscapeSemicolon(this.Country));
					labelValue.Append(this.Country);
				}

				string addrProperty = adrValue.ToString();
				string adrLine = VCard.BuildProperty(adr.ToString(), addrProperty);
				// LABEL always uses quoted-printable because it contains CRLF separators between
				// address lines.
				string labelLine = VCard.BuildQuotedPrintableEncodedProperty(
					"LABEL;WORK;", labelValue.ToString());

				StringBuilder adrAndLabelLines = new StringBuilder();
				adrAndLabelLines.Append(VCard.Crlf);
				adrAndLabelLines.Append(adrLine);
				adrAndLabelLines.Append(VCard.Crlf);
				adrAndLabelLines.Append(labelLine);

				return adrAndLabelLines.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Creates string containing property name and value
		/// </summary>
		/// <param name="propertyName">Name of vCard Property</param>
		/// <param name="propertyValue">Value of vCard Property</param>
		private static string BuildProperty(string propertyName, string propertyValue) {
			// Values containing CRLF switch to quoted-printable; all others get CHARSET=utf-8 and
			// plain folding.
			if (propertyValue.IndexOf(VCard.Crlf, StringComparison.Ordinal) != -1) {
				return VCard.BuildQuotedPrintableEncodedProperty(propertyName, propertyValue);
			}

			return VCard.FoldLine(VCard.SetCharsetUtf8(propertyName, propertyValue));
		}

		/// <summary>
		/// Set charset property to "utf-8" 
		/// </summary>
		private static string SetCharsetUtf8(string propertyName, string propertyValue) {
			StringBuilder line = new StringBuilder();
			line.Append(propertyName);
			// Names passed in end with ":" or ";"; a trailing ":" becomes ";" so the charset
			// parameter can follow before the real ":".
			if (line[line.Length - 1] == ':') {
				line[line.Length - 1] = ';';
			}
			line.Append("CHARSET=utf-8:");
			byte[] data = Encoding.UTF8.GetBytes(propertyValue);
			line.Append(Encoding.UTF8.GetString(data));
			return line.ToString();
		}

		/// <summary>
		/// Quoted printable encode propert value
		/// </summary>
		private static string BuildQuotedPrintableEncodedProperty(
			string propertyName, string propertyValue) {
			StringBuilder curLine = new StringBuilder();
			curLine.Append(propertyName);
			if (curLine[curLine.Length - 1] == ':') {
				curLine[curLine.Length - 1] = ';';
			}
			curLine.Append("CHARSET=utf-8;");
			curLine.Append("ENCODING=QUOTED-PRINTABLE:");
			// Counts characters of the header too, so the first encoded line is shorter than later
			// ones.
			int curLineBytes = curLine.Length;
			int curByteIndex = 0;
			int valueBytesCount = Encoding.UTF8.GetByteCount(propertyValue);
			byte[] valueBytes = Encoding.UTF8.GetBytes(propertyValue);
			while (curByteIndex < valueBytesCount) {
				int curByte = valueBytes[curByteIndex];
				// Printable ASCII except "=" plus space and tab pass through; every other byte,
				// including CR, LF and each byte of a multi-byte UTF-8 character, becomes "=XX",
				// e.g. 13 becomes "=0D".
				if ((33 <= curByte && curByte <= 126 && curByte != 61)
						|| (curByte == 32 || curByte == 9))
				{
					curLine.Append((char)valueBytes[curByteIndex]);
					++curLineBytes;
				} else {
					curLine.Append("=");
					string hexValue = curByte.ToString(
						"X", CultureInfo.InvariantCulture);
					// The hex form of bytes below 16 is a single digit and needs a leading zero.
					if (hexValue.Length == 1) {
						curLine.Append("0");
					}
					curLine.Append(hexValue);
					curLineBytes += 3;
				}
				++curByteIndex;
				// A soft break "=" plus CRLF is inserted once the line reaches 73 characters,
				// leaving room for the "=" within the 75-character limit.
				if (curLineBytes >= maxCharsPerLine - 2) {
					curLineBytes = 0;
					curLine.Append(
						"=" + VCard.Crlf);
				}
			}
			return curLine.ToString();
		}

		/// <summary>
		/// Escape "; to "\;"
		/// </summary>
		private static string EscapeSemicolon(string propertyValue) {
			// Only semicolons are escaped; backslashes and commas pass through unchanged.
			return propertyValue.Replace(";", 
				"\\" + ";");
		}

		/// <summary>
		/// Parses data of IExportDataRecord
		/// </summary>
		private void Parse(IExportDataRecord record) {
			// Each single-valued attribute keeps only its first value and becomes an empty string
			// when missing, so the getters never return null.
			this.formattedName = VCard.GetPropertyValue(record.GetFieldValues("name"));
			this.lastName = VCard.GetPropertyValue(record.GetFieldValues("sn"));
			this.firstName = VCard.GetPropertyValue(record.GetFieldValues("givenName"));
			this.middleName = VCard.GetPropertyValue(record.GetFieldValues("initials"));
			this.company = VCard.GetPropertyValue(record.GetFieldValues("company"));
			this.department = VCard.GetPropertyValue(record.GetFieldValues("department"));
			this.title = VCard.GetPropertyValue(record.GetFieldValues("title"));
			this.postOfficeBox = VCard.GetPropertyValue(record.GetFieldValues("postOfficeBox"));
			this.office = VCard.GetPropertyValue(
				record.GetFieldValues("physicalDeliveryOfficeName"));
			this.streetAddress = VCard.GetPropertyValue(record.GetFieldValues("streetAddress"));
			this.locality = VCard.GetPropertyValue(record.GetFieldValues("l"));
			this.region = VCard.GetPropertyValue(record.GetFieldValues("st"));
			this.postalCode = VCard.GetPropertyValue(record.GetFieldValues("postalCode"));
			this.country = VCard.GetPropertyValue(record.GetFieldValues("co"));
			this.workPhone = VCard.GetPropertyValue(record.GetFieldValues("telephoneNumber"));
			this.fax = VCard.GetPropertyValue(record.GetFieldValues("facsimileTelephoneNumber"));
			this.mobile = VCard.GetPropertyValue(record.GetFieldValues("mobile"));
			this.homePhone = VCard.GetPropertyValue(record.GetFieldValues("homePhone"));
			this.email = VCard.GetPropertyValue(record.GetFieldValues("mail"));
			this.notes = VCard.GetPropertyValues(record.GetFieldValues("description"));
			IList photoSourceArray = record.GetFieldValues("thumbnailPhoto");
			if (photoSourceArray != null && photoSourceArray.Count > 0) {
				// The first thumbnail value is assumed to be a byte array; another type would
				// throw here.
				byte[] photoSource = (byte[])photoSourceArray[0];
				// A null format means the bytes were not recognised, and no photo is stored.
				this.photoFormat = FileFormat.GetFileFormat(photoSource);
				if (this.photoFormat != null) {
					if (!FileFormat.Gif.Equals(this.photoFormat) 
						|| !FileFormat.Jpg.Equals(this.photoFormat)) {
						this.photo = Convert.ToBase64String(photoSource);
					}
				}
			}
			string url = VCard.GetPropertyValue(record.GetFieldValues("wWWHomePage"));
			if (!string.IsNullOrEmpty(url) 
				&& !url.StartsWith(Uri.UriSchemeHttp, StringComparison.Ordinal)) {
				this.url = Uri.UriSchemeHttp + "://" + url;
			} else if (!string.IsNullOrEmpty(url)) {
				this.url = url;
			}
		}

		/// <summary>
		/// Gets the value of the string property
		/// </summary>
		private static string GetPropertyValue(IList values) {
			if (values == null || values.Count == 0) {
				return string.Empty;
			} else {
				return values[0].ToString();
			}
		}

		/// <summary>
		/// Gets the value of the string collection properties
		/// </summary>
		private static ICollection<string> GetPropertyValues(IList values) {
			ICollection<string> propertyValues = new System.Collections.ObjectModel.Collection<string>();
			if (values == null || values.Count == 0) {
				return propertyValues;
			}
			// Every value is kept in order, including duplicates and empty strings.
			foreach (object value in values) {
				propertyValues.Add(value.ToString());
			}
			return propertyValues;
		}

		/// <summary>
		/// Returns true if need to fold line
		/// </summary>
		/// <param name="line">Content line,
		/// describes vCard property</param>
		/// <returns>true if string length greater than max number of chars in vCard line</returns>
		private static bool IsNeedFolding(string line) {
			// Length is counted in characters, not bytes, so multi-byte text can exceed 75 octets.
			return line.Length > maxCharsPerLine;
		}

		/// <summary>
		/// Fold content lines contained in parameter_
		/// </summary>
		/// <param name="thisLine">Content line, describes</param>
		/// <returns>Properly folded content line</returns>
		public static string FoldLine(string thisLine) {
			return VCard.FoldLine(thisLine, null, false);
		}

		/// <summary>
		///  Fold content lines contained in parameter_
		/// </summary>
		/// <param name="thisLine">Content line, describes</param>
		/// <param name="addSpaceCharacterToFirstLine">If true,
		/// then VCard.LWSP_CHAR will be added in front of the first line</param>
		/// <returns>Properly folded content line</returns>
		public static string FoldLine(string thisLine, bool addSpaceCharacterToFirstLine) {
			return FoldLine(thisLine, null, addSpaceCharacterToFirstLine);
		}

		/// <summary>
		///  Fold content lines contained in parameter_
		/// </summary>
		/// <param name="thisLine">Content line, describes</param>
		/// <param name="endOfLineDelimiter">End of line
		/// delimiter, like "="</param>
		/// <param name="addSpaceCharacterToFirstLine">If true,
		/// then VCard.LWSP_CHAR will be added in front of the first line</param>
		/// <returns>Properly folded content line</returns>
		public static string FoldLine(
			string thisLine, string endOfLineDelimiter, bool addSpaceCharacterToFirstLine) {
			if (thisLine == null) {
				throw new ArgumentNullException("thisLine");
			}
			if (IsNeedFolding(thisLine) == false) {
				return thisLine;
			}
			bool curLineIsNotLast = true;
			bool curLineIsFirst = !addSpaceCharacterToFirstLine;
			int beginSubStringIndex = 0;
			int endSubStringIndex = 0;
			// Each chunk is 74 characters, minus the delimiter length if one is given, e.g. "="
			// gives 73.
			int curLineLength = !string.IsNullOrEmpty(endOfLineDelimiter) ? 
				maxCharsPerLine - 1 - endOfLineDelimiter.Length : maxCharsPerLine - 1;
			StringBuilder foldedLine = new StringBuilder();
			while (curLineIsNotLast) {
				endSubStringIndex = beginSubStringIndex;
				beginSubStringIndex += curLineLength;
				// The last chunk takes whatever remains; if nothing remains no extra line is
				// written.
				if (beginSubStringIndex > thisLine.Length) {
					if (endSubStringIndex < thisLine.Length) {
						if (curLineIsFirst == false) {
							foldedLine.Append(" ");
						}
						// Trim removes whitespace at chunk edges, so spaces that fall on a fold
						// boundary are lost.
						foldedLine.Append(
							thisLine.Substring(endSubStringIndex).Trim()); 
						if (!string.IsNullOrEmpty(endOfLineDelimiter)) {
							foldedLine.Append(endOfLineDelimiter);
						}
						foldedLine.Append(VCard.Crlf);
					}
					curLineIsNotLast = false;
				} else {
					// Continuation lines start with one space; the first line takes one extra
					// character, e.g. 75 then 74 after the leading space, 75 in total.
					if (curLineIsFirst == false) {
						foldedLine.Append(" ");
						foldedLine.Append(thisLine.Substring(
							endSubStringIndex, curLineLength).Trim());
					} else {
						curLineIsFirst = false;
						foldedLine.Append(thisLine.Substring(
							endSubStringIndex, curLineLength + 1).Trim());
						++beginSubStringIndex;
					}
					if (!string.IsNullOrEmpty(endOfLineDelimiter)) {
						foldedLine.Append(endOfLineDelimiter);
					}
					foldedLine.Append(VCard.Crlf);
				}
			}
			// An empty trim-character array trims whitespace, removing the final CRLF added after
			// the last chunk.
			return foldedLine.ToString().TrimEnd(new char[0]);
		}

		#endregion
	}
}
