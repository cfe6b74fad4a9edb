/*
 * Extra data for DN properties, carrying the parameters for requesting the object requirements of
 * a property value.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using Models.Directory.ObjectRequirements;

    public class DNExtraDataDto : PropertyExtraDataDto
    {
        public new const string TypeName = "DNExtraData";

        public GetRequirementsForPropertyValueParamsDto? ObjectRequirementsParams { get; set; }
    }
}
