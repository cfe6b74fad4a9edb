/*
 * Maps a single raw property pattern item to its web DTO, typed as the base item DTO.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.PropertyPatterns
{
	public interface IPropertyPatternConvert
	{
        PropertyPatternItemBaseDto ConvertItemFromAdsi(IAdmPropertyPatternItemInfo item);
    }
}
