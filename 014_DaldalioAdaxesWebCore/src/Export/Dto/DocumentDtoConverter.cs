/*
 * Chooses the concrete DocumentDto subtype to deserialize from the value of the JSON "Type"
 * property, which the shared base converter reads.
 */
using System;

using Daldalio.Adaxes.Models;

using Daldalio.Adaxes.Web.Core.Export.Dto;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	public class DocumentDtoConverter : AbstractClassConverter<DocumentDto, DocumentType>
	{
		/// <inheritdoc/>
		protected override string PropertyName => "Type";

		/// <inheritdoc/>
		protected override Type TryDetermineType(DocumentType typeId)
		{
			switch (typeId)
			{
			// PDF, HTML and RTF share one extended DTO; CSV and XLSX each get their own.
			case DocumentType.Pdf:
			case DocumentType.Html:
			case DocumentType.Rtf:
				return typeof(DocumentExtendedDto);

			case DocumentType.Csv:
				return typeof(DocumentCsvDto);

			case DocumentType.Xlsx:
				return typeof(DocumentXlsxDto);

			default:
				// Unknown values throw and report the offending value.
				throw new ArgumentOutOfRangeException(nameof(typeId), typeId, null);
			}
		}
	}
}
