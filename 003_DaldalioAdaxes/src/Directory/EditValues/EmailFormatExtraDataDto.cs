/*
 * Extra data for an e-mail format property: the format type, a default suffix and an optional
 * array of suffixes.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;

    [Serializable]
    public class EmailFormatExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "EmailFormatData";

        public EmailFormatIdType FormatType { get; set; }

        public string? DefaultSuffix { get; set; }

        public string[]? Suffixes { get; set; }
    }
}
