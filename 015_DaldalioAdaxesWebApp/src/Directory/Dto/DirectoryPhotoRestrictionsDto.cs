using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns;
using ValueLengthConstraintInfo = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.ValueLengthConstraintInfo;

namespace Daldalio.Adaxes.Web.App.Directory.Dto
{
    /// <summary>
    /// DTO that contains the length restrictions of a directory object photo.
    /// </summary>
    public class DirectoryPhotoRestrictionsDto
    {
        /// <summary>
        /// Gets or sets the maximum length of directory object photo description schema property.
        /// </summary>
        public int SchemaMaxLength { get; set; }
        /// <summary>
        /// Gets or sets the max length of directory object photo description that is allowed by property pattern.
        /// </summary>
        public ValueLengthConstraintInfo PropertyPatternRestriction { get; set; }
    }
}
