/*
 * Reads and writes the general report-document settings held on the object bound at "ReportsRoot".
 * Get maps the stored values to a DTO: the header image becomes Base64 text unless it equals the
 * default image, the integer title color becomes "#rrggbb" text, and an empty footer becomes null.
 * Set converts the DTO back, assigns every field and commits the changes with SetInfo. GetDefault
 * builds fixed defaults without touching the stored object.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Models.ServiceConfiguration;
using Daldalio.Adaxes.Models.ServiceConfiguration.DocumentSettings;

namespace Daldalio.Adaxes.Service;

/// <summary>
/// Implements a <see cref="IDocumentSettingsStore"/> that reads and writes
/// the general settings of report documents.
/// </summary>
internal class DocumentSettingsStore : SettingsStoreBase<DocumentSettingsDto>, IDocumentSettingsStore
{
	private const char hexColorPrefix = '#';
	/// <summary>
	/// This is the largest 24-bit RGB value; stored colors outside 0 to this value are treated as
	/// having no color.
	/// </summary>
	private const uint maxHexColor = 0xffffff;

	public DocumentSettingsStore(ClientContext clientContext)
		: base(clientContext)
	{
	}

	public override DocumentSettingsDto Get()
	{
		IAdmReportDocumentGeneralSettings documentSettings = GetDocumentSettingsObject();

		var headerImageSettings = new DocumentHeaderImageSettingsDto
		{
			Enabled = documentSettings.IsHeaderImageEnabled,
			ImageBase64 = GetImage(documentSettings),
			Alignment = (DocumentHeaderImageAlignment)documentSettings.HeaderImageAlignment
		};
		return new DocumentSettingsDto
		{
			HeaderImage = headerImageSettings,
			Font = documentSettings.FontName,
			TitleColor = GetTitleColor(documentSettings.TitleColor),
			FooterText = GetFooterText(documentSettings.FooterText)
		};
	}

	public override void Set(DocumentSettingsDto value)
	{
		IAdmReportDocumentGeneralSettings documentSettings = GetDocumentSettingsObject();

		documentSettings.IsHeaderImageEnabled = value.HeaderImage.Enabled;
		// A null image writes null. Invalid Base64 throws FormatException before SetInfo is
		// reached.
		documentSettings.HeaderImage = value.HeaderImage.ImageBase64 == null
			? null : Convert.FromBase64String(value.HeaderImage.ImageBase64);
		documentSettings.HeaderImageAlignment = (ADM_DOCUMENTIMAGEALIGNMENT_ENUM)value.HeaderImage.Alignment;
		documentSettings.FontName = value.Font;
		// A missing or malformed color is stored as -1, which Get later reads back as null.
		documentSettings.TitleColor = ParseTitleColor(value.TitleColor);
		documentSettings.FooterText = value.FooterText;

		((IADs)documentSettings).SetInfo();
	}

	public DocumentSettingsDto GetDefault()
	{
		return new DocumentSettingsDto
		{
			HeaderImage = new DocumentHeaderImageSettingsDto
			{
				Enabled = true,
				Alignment = DocumentHeaderImageAlignment.Right
			},
			Font = "Calibri"
		};
	}

	private IAdmReportDocumentGeneralSettings GetDocumentSettingsObject()
	{
		return (IAdmReportDocumentGeneralSettings)BindToObject("ReportsRoot");
	}

	private string GetImage(IAdmReportDocumentGeneralSettings documentSettings)
	{
		Debug.Assert(documentSettings != null);
		byte[] headerImage = documentSettings.HeaderImage;
		// An image identical to the default image reads as null, so callers only see a custom
		// image.
		if (!headerImage.AsSpan().SequenceEqual(documentSettings.DefaultHeaderImage))
		{
			return Convert.ToBase64String(headerImage);
		}
		return null;
	}

	private string GetFooterText(string value)
	{
		if (!string.IsNullOrEmpty(value))
		{
			return value;
		}
		return null;
	}

	private string GetTitleColor(int value)
	{
		// Negative values, including the -1 written for a missing color, give null.
		if (value < 0 || value > maxHexColor)
		{
			return null;
		}
		// The color is formatted as six lowercase hex digits, for example 255 becomes "#0000ff".
		return hexColorPrefix +
			value.ToString("x6", CultureInfo.InvariantCulture);
	}

	private int ParseTitleColor(string value)
	{
		// The text must be exactly "#" followed by six hex digits; for example "#0000ff" gives
		// 255, while "0000ff" or null gives -1.
		if (value is null || value.Length != 7 || value[0] != hexColorPrefix
			|| !int.TryParse(value.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result))
		{
			return -1;
		}
		return result;
	}
}
