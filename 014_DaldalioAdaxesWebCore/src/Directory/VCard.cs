/*
 * Turns one directory object into vCard 3.0 text. The constructor checks its arguments and calls
 * Parse, which requests a fixed attribute set through the object's ToDto method and copies the
 * results into private fields. Single values take the first value, multi-valued phone and URL
 * attributes become lists, and the photo becomes base64 with a detected format. ToString reads
 * those fields and writes BEGIN, VERSION, each present property in a fixed order, then REV and
 * END, with each property starting after a CRLF. Most text values pass through BuildProperty,
 * which picks UTF-8 tagging with folding or quoted-printable encoding; phone, e-mail and URL lines
 * are only folded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory;

/// <summary>
/// Parse fills the fields once during construction and later code only reads them, except
/// formattedName, which FormattedName may fill lazily.
/// </summary>
public class VCard
{
    private string formattedName;
    private string firstName;
    private string middleName;
    private string personalTitle;
    private string lastName;
    private string company;
    private string department;
    private string title;
    private string postOfficeBox;
    private string office;
    private string streetAddress;
    private string locality;
    private string region;
    private string postalCode;
    private string country;
    private string workPhone;
    /// <summary>
    /// The *Other lists stay null when their attribute is missing or has no values;
    /// AddPropertiesToVCard skips a null list.
    /// </summary>
    private IList<string> workPhoneOther;
    private string fax;
    private IList<string> faxOther;
    private string mobile;
    private IList<string> mobileOther;
    private string homePhone;
    private IList<string> homePhoneOther;
    private string pager;
    private IList<string> pagerOther;
    private string email;
    private string note;
    /// <summary>
    /// Base64 text of the photo bytes; it stays unset when the object had no photo blob, and
    /// ToString then writes no PHOTO property.
    /// </summary>
    private string photo;
    /// <summary>
    /// Format detected from the photo bytes; ToString reads its MimeType through a
    /// null-conditional, so a null format gives an empty TYPE.
    /// </summary>
    private FileFormat photoFormat;
    private string url;
    private IList<string> urlOther;

    /// <summary>
    /// Name of the attribute holding the photo; Parse adds it to the requested attribute list and
    /// reads it back as a binary blob.
    /// </summary>
    private readonly string photoPropertyName;

    /// <summary>
    /// Terminator for every vCard line, and also the marker BuildProperty looks for when deciding
    /// to switch to quoted-printable.
    /// </summary>
    private const string Crlf = "\r\n";
    private const string Version = "3.0";
    /// <summary>
    /// Longest line FoldLine leaves whole; IsNeedFolding reports longer lines for splitting.
    /// </summary>
    private const int MaxCharsPerLine = 75;

    /// <summary>
    /// Parsing happens here, so all fields are populated before ToString can run; a null object
    /// throws ArgumentNullException before anything is read.
    /// </summary>
    public VCard(IDirectoryObject admTopWrapper, string photoPropertyName)
    {
        if (admTopWrapper == null)
        {
            throw new ArgumentNullException(nameof(admTopWrapper));
        }
        // The photo attribute name is checked before Parse puts it into the requested attribute
        // list.
        ExceptionHelper.ThrowIfNullOrEmpty(photoPropertyName, nameof(photoPropertyName));
        this.photoPropertyName = photoPropertyName;
        Parse(admTopWrapper);
    }

    /// <summary>
    /// Falls back to the first, middle and last names joined by single spaces when displayName and
    /// name were both empty, and caches the result in formattedName. For example, first 'F', middle
    /// 'M' and last 'L' give 'F M L'. If all three are empty, the result is empty, the next call
    /// rebuilds it, and ToString omits FN.
    /// </summary>
    private string FormattedName
    {
        get
        {
            if (String.IsNullOrEmpty(this.formattedName))
            {
                var sb = new StringBuilder();
                if (!String.IsNullOrEmpty(firstName))
                {
                    sb.Append(this.firstName);
                }
                if (!String.IsNullOrEmpty(middleName))
                {
                    sb.Append(' ');
                    sb.Append(this.middleName);
                }
                if (!String.IsNullOrEmpty(lastName))
                {
                    sb.Append(' ');
                    sb.Append(this.lastName);
                }
                formattedName = sb.ToString();
            }
            return formattedName;
        }
    }

    /// <summary>
    /// Builds the card afresh on each call from the parsed fields, so repeated calls differ only in
    /// the REV timestamp. Properties whose values are empty are skipped entirely.
    /// </summary>
    public override string ToString()
    {
        var str = new StringBuilder();
        str.Append("BEGIN:VCARD");
        str.Append(Crlf);
        str.Append("VERSION:");
        str.Append(Version);

        // FN is written only when FormattedName is non-empty after its fallback; semicolons are
        // escaped because they separate components in vCard values.
        if (!String.IsNullOrEmpty(FormattedName))
        {
            str.Append(Crlf);
            str.Append(BuildProperty("FN:", EscapeSemicolon(FormattedName)));
        }

        // N needs both first and last names. The value is 'last;first', followed by the middle
        // name and personal title only when present. With no middle name, the title takes the
        // third position, e.g. 'L;F;T'.
        if (!String.IsNullOrEmpty(this.firstName) && !String.IsNullOrEmpty(this.lastName))
        {
            str.Append(Crlf);
            var value = new StringBuilder();
            value.Append(EscapeSemicolon(this.lastName));
            value.Append(';');

            value.Append(EscapeSemicolon(this.firstName));

            if (!String.IsNullOrEmpty(this.middleName))
            {
                value.Append(';');
                value.Append(EscapeSemicolon(this.middleName));
            }

            if (!String.IsNullOrEmpty(this.personalTitle))
            {
                value.Append(';');
                value.Append(EscapeSemicolon(this.personalTitle));
            }
            str.Append(BuildProperty("N:", value.ToString()));
        }

        // ORG is 'company' or 'company;department'; a department without a company is not written.
        if (!String.IsNullOrEmpty(this.company))
        {
            str.Append(Crlf);
            var value = new StringBuilder();
            value.Append(EscapeSemicolon(this.company));
            if (!String.IsNullOrEmpty(this.department))
            {
                value.Append(';');
                value.Append(EscapeSemicolon(this.department));
            }
            str.Append(BuildProperty("ORG:", value.ToString()));
        }

        if (!String.IsNullOrEmpty(this.title))
        {
            str.Append(Crlf);
            str.Append(BuildProperty("TITLE:", EscapeSemicolon(this.title)));
        }

        // BuildWorkAddressAndLabel returns text that already begins with CRLF, or an empty string
        // when no address field is set, so no separator is added here.
        var workAddress = BuildWorkAddressAndLabel();
        if (!String.IsNullOrEmpty(workAddress))
        {
            str.Append(workAddress);
        }

        // Each primary number carries PREF in its TYPE, and each extra number from the matching
        // list is written without it; AddPropertyToVCard skips empty values. For example, a work
        // phone '123' becomes 'TEL;TYPE=WORK,PREF:123'. These values are only folded, without
        // semicolon escaping or a charset tag.
        AddPropertyToVCard("TEL;", "TYPE=WORK,PREF:", workPhone, str);
        AddPropertiesToVCard("TEL;", "TYPE=WORK:", workPhoneOther, str);

        AddPropertyToVCard("TEL;", "TYPE=FAX,WORK,PREF:", fax, str);
        AddPropertiesToVCard("TEL;", "TYPE=FAX:", faxOther, str);

        AddPropertyToVCard("TEL;", "TYPE=CELL,PREF:", mobile, str);
        AddPropertiesToVCard("TEL;", "TYPE=CELL:", mobileOther, str);

        AddPropertyToVCard("TEL;", "TYPE=HOME,PREF:", homePhone, str);
        AddPropertiesToVCard("TEL;", "TYPE=HOME:", homePhoneOther, str);

        AddPropertyToVCard("TEL;", "TYPE=PAGER,PREF:", pager, str);
        AddPropertiesToVCard("TEL;", "TYPE=PAGER:", pagerOther, str);

        // EMAIL is folded directly rather than through BuildProperty, so it gets no CHARSET
        // parameter and is never quoted-printable encoded.
        if (!String.IsNullOrEmpty(this.email))
        {
            str.Append(Crlf);
            var value = new StringBuilder();

            value.Append("EMAIL:");
            value.Append(EscapeSemicolon(this.email));
            str.Append(FoldLine(value.ToString()));
        }

        if (!String.IsNullOrEmpty(this.url))
        {
            // The whole 'URL;TYPE=WORK,PREF:' prefix is passed as the property name with an empty
            // type; Parse has already given the primary URL a scheme through AddHttp.
            AddPropertyToVCard("URL;TYPE=WORK,PREF:", "", EscapeSemicolon(this.url), str);
        }

        // Extra URLs follow with the same prefix minus PREF; a null urlOther writes nothing.
        AddPropertiesToVCard("URL;TYPE=WORK:", "", urlOther, str);

        if (!String.IsNullOrEmpty(this.note))
        {
            str.Append(Crlf);
            // Remove crlf from note
            string notestr = note.Replace(Crlf, "");
            // Lone CR or LF characters in the note are kept. The name 'NOTE;' already ends in a
            // separator, so SetCharsetUtf8 appends CHARSET after it without replacing a colon,
            // giving 'NOTE;CHARSET=utf-8:...'.
            str.Append(BuildProperty("NOTE;", EscapeSemicolon(notestr)));
        }

        // The PHOTO header line is written unfolded, and the base64 data follows on the next line
        // through FoldLine with the leading-space option. When folding is needed, each photo line
        // starts with a space and so continues the header.
        if (!String.IsNullOrEmpty(this.photo))
        {
            str.Append(Crlf);
            var value = new StringBuilder();
            value.Append("PHOTO;ENCODING=BASE64;TYPE=");
            value.Append(this.photoFormat?.MimeType);
            value.Append(':');
            str.Append(value);
            str.Append(Crlf);
            str.Append(FoldLine(this.photo, true));
            str.Append(Crlf);
        }

        // REV uses the local clock in the invariant sortable pattern (year-month-day, 'T',
        // hours:minutes:seconds) with no time zone designator.
        str.Append(Crlf);
        var revision = new StringBuilder();
        revision.Append("REV:");
        revision.Append(DateTime.Now.ToString("s", DateTimeFormatInfo.InvariantInfo));

        str.Append(revision);
        str.Append(Crlf);
        str.Append("END:VCARD");

        return str.ToString();
    }

    /// <summary>
    /// Builds two properties from the address fields. ADR has seven semicolon-separated components:
    /// post office box, office, street, locality, region, postal code and country. LABEL holds
    /// display text. Returns an empty string when no address field is set; otherwise the result
    /// starts with CRLF so ToString can append it directly.
    /// </summary>
    private string BuildWorkAddressAndLabel()
    {
        if (!String.IsNullOrEmpty(postOfficeBox) || !String.IsNullOrEmpty(office) || !String.IsNullOrEmpty(streetAddress) || !String.IsNullOrEmpty(locality) || !String.IsNullOrEmpty(locality) || !String.IsNullOrEmpty(region) || !String.IsNullOrEmpty(postalCode) || !String.IsNullOrEmpty(country))
        {
            var sbAdr = new StringBuilder();
            sbAdr.Append("ADR;");
            sbAdr.Append("TYPE=WORK:");

            var adrValue = new StringBuilder();
            var label = new StringBuilder();

            // An empty component still contributes its ';', which keeps the component positions
            // fixed. Example: with only locality 'X' and country 'Y' set, the ADR value is
            // ';;;X;;;Y' and the label is 'X, Y'.
            if (!String.IsNullOrEmpty(postOfficeBox))
            {
                adrValue.Append(this.postOfficeBox);
                adrValue.Append(';');
            }
            else
            {
                adrValue.Append(';');
            }

            // The label leaves out the post office box and puts the office and the street each on
            // their own CRLF-terminated line.
            if (!String.IsNullOrEmpty(office))
            {
                adrValue.Append(this.office);
                adrValue.Append(';');

                label.Append(this.office);
                label.Append(Crlf);
            }
            else
            {
                adrValue.Append(';');
            }

            // The street goes into ADR with its line breaks intact, which can make BuildProperty
            // choose quoted-printable for ADR. The label copy has CRLF pairs and then any
            // remaining LF characters removed, so the street fills one label line.
            if (!String.IsNullOrEmpty(streetAddress))
            {
                adrValue.Append(EscapeSemicolon(streetAddress));
                adrValue.Append(';');

                string temp = this.streetAddress;
                // Remove crlf from streetAddress.
                temp = temp.Replace(Crlf, "");

                label.Append(temp.Replace("\n", ""));
                label.Append(Crlf);
            }
            else
            {
                adrValue.Append(';');
            }

            // Locality, region and postal code share one label line in the form 'locality, region
            // postal', ended by CRLF only when a postal code is present.
            if (!String.IsNullOrEmpty(this.locality))
            {
                adrValue.Append(EscapeSemicolon(this.locality));
                adrValue.Append(';');

                label.Append(this.locality);

                label.Append(", ");
            }
            else
            {
                adrValue.Append(';');
            }

            if (!String.IsNullOrEmpty(this.region))
            {
                adrValue.Append(EscapeSemicolon(this.region));
                adrValue.Append(';');
                label.Append(this.region);

                label.Append(' ');
            }
            else
            {
                adrValue.Append(';');
            }

            if (!String.IsNullOrEmpty(this.postalCode))
            {
                adrValue.Append(EscapeSemicolon(this.postalCode));
                adrValue.Append(';');

                label.Append(this.postalCode);
                label.Append(Crlf);
            }
            else
            {
                adrValue.Append(';');
            }

            // Country is the last component, so no ';' follows it; in the label it ends the text
            // without a CRLF.
            if (!String.IsNullOrEmpty(this.country))
            {
                adrValue.Append(EscapeSemicolon(this.country));

                label.Append(this.country);
            }

            string addressStr = adrValue.ToString();
            string workAddress = BuildProperty(sbAdr.ToString(), addressStr);

            // The label always goes through quoted-printable encoding, so its CRLF separators
            // become '=0D=0A' and the property stays on one logical line.
            string workLabel = BuildQuotedPrintableEncodedProperty("LABEL;TYPE=WORK;", label.ToString());

            var str = new StringBuilder();
            str.Append(Crlf);
            str.Append(workAddress);
            str.Append(Crlf);
            str.Append(workLabel);

            return str.ToString();
        }
        return String.Empty;
    }

    /// <summary>
    /// Chooses the encoding for a value. Any CRLF in it forces quoted-printable, which encodes the
    /// line break as bytes. Otherwise the name is tagged with CHARSET=utf-8 and the combined line
    /// is folded at 75 characters. Example: 'TITLE:' with 'Manager' gives
    /// 'TITLE;CHARSET=utf-8:Manager'.
    /// </summary>
    private static string BuildProperty(string propertyName, string propertyValue)
    {
        string ret;
        if (propertyValue.Contains(Crlf))
        {
            ret = BuildQuotedPrintableEncodedProperty(propertyName, propertyValue);
        }
        else
        {
            ret = FoldLine(SetCharsetUtf8(propertyName, propertyValue));
        }
        return ret;
    }

    /// <summary>
    /// Turns a name ending in ':' into one ending in ';' so the CHARSET parameter can follow, then
    /// appends ':' and the value. The UTF-8 encode and decode round trip returns the same text for
    /// well-formed strings, while unpaired surrogates come back as replacement characters. The name
    /// must be non-empty, because its last character is read.
    /// </summary>
    private static string SetCharsetUtf8(string propertyName, string propertyValue)
    {
        StringBuilder nameBuilder = new StringBuilder();
        nameBuilder.Append(propertyName);
        if (nameBuilder[nameBuilder.Length - 1].Equals(':'))
        {
            nameBuilder[nameBuilder.Length - 1] = ';';
        }
        nameBuilder.Append("CHARSET=utf-8:");
        byte[] utf8Bytes = Encoding.UTF8.GetBytes(propertyValue);
        nameBuilder.Append(Encoding.UTF8.GetString(utf8Bytes));
        return nameBuilder.ToString();
    }

    /// <summary>
    /// Writes the name with CHARSET=utf-8 and ENCODING=QUOTED-PRINTABLE parameters, then encodes
    /// the value's UTF-8 bytes. lineLength starts at the header length and counts output characters
    /// so that soft line breaks can be inserted.
    /// </summary>
    private static string BuildQuotedPrintableEncodedProperty(string propertyName, string propertyValue)
    {
        var nameBuilder = new StringBuilder();
        nameBuilder.Append(propertyName);
        if (propertyName.EndsWith(':'))
        {
            nameBuilder[nameBuilder.Length - 1] = ';';
        }
        nameBuilder.Append("CHARSET=utf-8;");
        nameBuilder.Append("ENCODING=QUOTED-PRINTABLE:");
        int lineLength = nameBuilder.Length;

        int encodeIndex = 0;
        int limit = Encoding.UTF8.GetByteCount(propertyValue);
        byte[] utf8Bytes = Encoding.UTF8.GetBytes(propertyValue);

        while (encodeIndex < limit)
        {
            int c = utf8Bytes[encodeIndex];
            // Printable ASCII other than '=' (61), plus space and tab, is copied as is; every
            // other byte becomes '=' followed by two uppercase hex digits. For example, CR (13)
            // gives '=0D', and a two-byte UTF-8 character gives two such triplets.
            if (((c >= 33 && c <= 126) && c != 61) || c == 32 || c == 9)
            {
                nameBuilder.Append((char)utf8Bytes[encodeIndex]);
                lineLength += 1;
            }
            else
            {
                nameBuilder.Append('=');
                string hexStr = c.ToString("X", CultureInfo.InvariantCulture);
                // Bytes below 16 produce a single hex digit, so a leading zero keeps each escape
                // at three characters.
                if (hexStr.Length == 1)
                {
                    nameBuilder.Append('0');
                }
                nameBuilder.Append(hexStr);
                lineLength += 3;
            }
            encodeIndex++;

            // Once the line reaches 73 characters, a soft break '=' plus CRLF is added and
            // counting restarts. The check runs only after a whole byte has been written, so an
            // '=XX' escape is never split. A header already longer than 73 characters puts the
            // first break right after the first value byte.
            if (lineLength >= 75 - 2)
            {
                lineLength = 0;
                nameBuilder.Append("=\r\n");
            }
        }
        return nameBuilder.ToString();
    }

    /// <summary>
    /// Escapes ';' as '\;' because it separates vCard components; other characters such as ',' or
    /// '\' are left as they are.
    /// </summary>
    private static string EscapeSemicolon(string propertyValue)
    {
        return propertyValue.Replace(";", "\\;", StringComparison.Ordinal);
    }

    /// <summary>
    /// Requests the listed attributes, plus the configured photo attribute, in one ToDto call and
    /// fills the fields from the returned properties. Single-valued fields take the first value;
    /// the other* attributes go through GetPropertyValues and become lists or null.
    /// </summary>
    private void Parse(IDirectoryObject admTopWrapper)
    {
        var attrs = new[] { "displayName", "name", "sn", "givenName", "initials", "personalTitle", "company", 
            "department", "title", "postOfficeBox",  "physicalDeliveryOfficeName", "streetAddress", "l", "st", "postalCode", 
            "co", "telephoneNumber", "otherTelephone",  "facsimileTelephoneNumber", "otherFacsimileTelephoneNumber", "mobile",
            "otherMobile", "homePhone", "otherHomePhone", "pager", "otherPager", "mail", "description", this.photoPropertyName,
            "wWWHomePage", "Url"};

        var fetchOptions = new FetchThumbnailPhotoInfo();

        var args = new CreateDirectoryObjectDtoParameters(attrs, null, fetchOptions);

        var directoryObject = admTopWrapper.ToDto(args);

        // displayName is preferred for FN, and name is used only when displayName is empty;
        // FormattedName falls back further to the name parts.
        directoryObject.Properties.TryGetFirstValue("displayName", out this.formattedName);

        if (String.IsNullOrEmpty(this.formattedName))
        {
            directoryObject.Properties.TryGetFirstValue("name", out this.formattedName);
        }

        directoryObject.Properties.TryGetFirstValue("sn", out this.lastName);
        directoryObject.Properties.TryGetFirstValue("givenName", out this.firstName);
        directoryObject.Properties.TryGetFirstValue("initials", out this.middleName);
        directoryObject.Properties.TryGetFirstValue("personalTitle", out this.personalTitle);
        directoryObject.Properties.TryGetFirstValue("company", out this.company);
        directoryObject.Properties.TryGetFirstValue("department", out this.department);
        directoryObject.Properties.TryGetFirstValue("title", out this.title);
        directoryObject.Properties.TryGetFirstValue("postOfficeBox", out this.postOfficeBox);
        directoryObject.Properties.TryGetFirstValue("physicalDeliveryOfficeName", out this.office);
        directoryObject.Properties.TryGetFirstValue("streetAddress", out this.streetAddress);
        directoryObject.Properties.TryGetFirstValue("l", out this.locality);
        directoryObject.Properties.TryGetFirstValue("st", out this.region);
        directoryObject.Properties.TryGetFirstValue("postalCode", out this.postalCode);
        directoryObject.Properties.TryGetFirstValue("co", out this.country);
        directoryObject.Properties.TryGetFirstValue("telephoneNumber", out this.workPhone);
        this.workPhoneOther = GetPropertyValues(directoryObject, "otherTelephone");
        directoryObject.Properties.TryGetFirstValue("facsimileTelephoneNumber", out this.fax);
        this.faxOther = GetPropertyValues(directoryObject, "otherFacsimileTelephoneNumber");
        directoryObject.Properties.TryGetFirstValue("mobile", out this.mobile);
        this.mobileOther = GetPropertyValues(directoryObject, "otherMobile");
        directoryObject.Properties.TryGetFirstValue("homePhone", out this.homePhone);
        this.homePhoneOther = GetPropertyValues(directoryObject, "otherHomePhone");
        directoryObject.Properties.TryGetFirstValue("pager", out this.pager);
        this.pagerOther = GetPropertyValues(directoryObject, "otherPager");
        directoryObject.Properties.TryGetFirstValue("mail", out this.email);
        directoryObject.Properties.TryGetFirstValue("description", out this.note);
        // The photo arrives as a binary blob; its bytes decide photoFormat and are stored as
        // base64 for the PHOTO property. Without a blob, photo stays unset.
        directoryObject.Properties.TryGetFirstValue(photoPropertyName, out BinaryBlobPreviewDto photoData);
        if (photoData != null)
        {
            photoFormat = FileFormat.GetFileFormat(photoData.Data);
            this.photo = Convert.ToBase64String(photoData.Data);
        }
        directoryObject.Properties.TryGetFirstValue("wWWHomePage", out this.url);
        this.url = VCard.AddHttp(this.url);
        // Each 'Url' value gets the same prefixing, and empty results are dropped. urlOther is set
        // only when at least one value survives; otherwise it stays null.
        var attrValues = GetPropertyValues(directoryObject, "Url");
        if (attrValues != null)
        {
            IList<string> result = new List<string>();
            foreach (var urlAttr in attrValues)
            {
                var fullUrl = VCard.AddHttp(urlAttr);
                if (!String.IsNullOrEmpty(fullUrl))
                {
                    result.Add(fullUrl);
                }
            }
            if (result.Count > 0)
            {
                this.urlOther = result;
            }
        }
    }

    /// <summary>
    /// Returns null rather than an empty list when the attribute is missing, null or has no values,
    /// so callers can skip it. Each value is cast to string: a null element passes through as null
    /// and AddPropertyToVCard later skips it, while a non-string element throws
    /// InvalidCastException.
    /// </summary>
    private static IList<string> GetPropertyValues(DirectoryObjectDto directoryObject, string attrName)
    {
        if (directoryObject.Properties.TryGetValue(attrName, out object[] propertyValue) && propertyValue != null && propertyValue.Length > 0)
        {
            var result = new List<string>();
            foreach (var value in propertyValue)
            {
                result.Add((string)value);
            }
            return result;
        }
        return null;
    }

    /// <summary>
    /// Writes CRLF and then the folded 'name + type + value' line, only when the value is
    /// non-empty; the value is used as given, without escaping or charset tagging.
    /// </summary>
    private static void AddPropertyToVCard(string propertyName, string type, string value,
        StringBuilder builder)
    {
        if (!String.IsNullOrEmpty(value))
        {
            builder.Append(Crlf);
            var valueBuilder = new StringBuilder();
            valueBuilder.Append(propertyName);
            valueBuilder.Append(type);
            valueBuilder.Append(value);
            builder.Append(FoldLine(valueBuilder.ToString()));
        }
    }

    /// <summary>
    /// Writes one property line per list entry, in list order; a null list writes nothing.
    /// </summary>
    private static void AddPropertiesToVCard(string propertyName, string type, IList<string> values,
        StringBuilder builder)
    {
        if (values != null)
        {
            foreach (var value in values)
            {
                AddPropertyToVCard(propertyName, type, value, builder);
            }
        }
    }

    private static string AddHttp(string urlAddr)
    {
        if (String.IsNullOrEmpty(urlAddr))
        {
            return null;
        }

        // The prefix test is ordinal and case-sensitive.
        if (!urlAddr.StartsWith(Uri.UriSchemeHttp, StringComparison.Ordinal))
        {
            return Uri.UriSchemeHttp + "://" + urlAddr;
        }
        return urlAddr;
    }

    private static bool IsNeedFolding(string line)
    {
        // True only for lines longer than MaxCharsPerLine; a line of exactly 75 characters is left
        // whole.
        return line.Length > MaxCharsPerLine;
    }

    /// <summary>
    /// Performs line folding of vCard content
    /// </summary>
    /// <param name="thisLine">Line to fold</param>
    /// <returns>Line with line folding performed</returns>
    /// <seealso href="http://tools.ietf.org/html/rfc6350#section-3.2">vCard Format Specification RFC 6350, 3.2.  Line Delimiting and Folding</seealso>
    public static string FoldLine(string thisLine)
    {
        // With no delimiter, the first line takes 75 characters, matching a continuation line of a
        // space plus 74 characters.
        return FoldLine(thisLine, null, false);
    }

    /// <summary>
    /// Performs line folding of vCard content with ability to add an addittional character to the first line
    /// </summary>
    /// <param name="thisLine">Line to fold</param>
    /// <param name="addSpaceCharacterToFirstLine">Whether to add an additional character to the first line</param>
    /// <returns>Line with line folding performed</returns>
    public static string FoldLine(string thisLine, bool addSpaceCharacterToFirstLine)
    {
        // Passing true makes the first line also start with a space and hold 74 characters, which
        // suits data placed on its own line after a header, as PHOTO is.
        return FoldLine(thisLine, null, addSpaceCharacterToFirstLine);
    }

    /// <summary>
    /// Performs line folding of vCard content allowing a delimiter to appear at the end of the line, as well as
    /// the ability to add an extra character to the first line
    /// </summary>
    /// <param name="thisLine">Line to fold</param>
    /// <param name="endOfLineDelimiter">Additional delimiter to add to the end of the line</param>
    /// <param name="addSpaceCharacterToFirstLine">Whether to add an additional character to the first line</param>
    /// <returns>Line with line folding performed</returns>
    public static string FoldLine(string thisLine, string endOfLineDelimiter, bool addSpaceCharacterToFirstLine)
    {
        // Lines of 75 characters or fewer are returned unchanged. Otherwise the text is cut into
        // chunks of charsPerLine; the first chunk takes one extra character unless a leading space
        // was requested, and every later chunk is prefixed with a space. Each output line ends
        // with the delimiter, if any, and CRLF, and the final TrimEnd drops the last CRLF.
        if (thisLine == null)
            throw new ArgumentNullException(nameof(thisLine));

        if (!IsNeedFolding(thisLine))
        {
            return thisLine;
        }
        var lineFurther = true;
        var segments = !addSpaceCharacterToFirstLine;
        int lineStart = 0;
        int lineEnd = 0;
        // Reserving one column for the leading space and room for the delimiter keeps each output
        // line at 75 characters before CRLF; for example, a two-character delimiter gives
        // 72-character chunks.
        var charsPerLine = !String.IsNullOrEmpty(endOfLineDelimiter) ? MaxCharsPerLine - 1 - endOfLineDelimiter.Length : MaxCharsPerLine - 1;
        var sb = new StringBuilder();

        // Example with a 200-character line and no options: the first line is characters 0 to 74.
        // The second is a space plus characters 75 to 148. The last pass finds lineEnd 223 past
        // the end and writes a space plus characters 149 to 199.
        while (lineFurther)
        {
            lineStart = lineEnd;
            lineEnd += charsPerLine;

            // When lineEnd equals the length exactly, the else branch writes the last chunk; the
            // next pass finds lineStart at the end and adds nothing more.
            if (lineEnd > thisLine.Length)
            {
                if (lineStart < thisLine.Length)
                {
                    if (!segments)
                    {
                        sb.Append(' ');
                    }
                    sb.Append(thisLine.Substring(lineStart).Trim());
                    if (!String.IsNullOrEmpty(endOfLineDelimiter))
                    {
                        sb.Append(endOfLineDelimiter);
                    }
                    sb.Append(Crlf);
                }
                lineFurther = false;
            }
            else
            {
                if (!segments)
                {
                    sb.Append(' ');
                    sb.Append(thisLine.Substring(lineStart, charsPerLine).Trim());
                }
                else
                {
                    // Without a requested leading space, the first chunk takes charsPerLine + 1
                    // characters and lineEnd advances by one to match, so the next chunk starts
                    // right after it.
                    segments = false;
                    sb.Append(thisLine.Substring(lineStart, charsPerLine + 1).Trim());
                    lineEnd += 1;
                }
                if (!String.IsNullOrEmpty(endOfLineDelimiter))
                {
                    sb.Append(endOfLineDelimiter);
                }
                sb.Append(Crlf);
            }
        }
        // TrimEnd removes the final CRLF along with any trailing whitespace, since callers add
        // their own separators.
        return sb.ToString().TrimEnd();
    }

}
