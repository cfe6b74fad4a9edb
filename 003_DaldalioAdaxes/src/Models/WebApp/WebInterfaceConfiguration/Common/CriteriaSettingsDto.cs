/*
 * Criteria settings: a default item, created on construction so it is not null at first, a mode,
 * and per-object-type specific settings.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{

	public class CriteriaSettingsDto
	{
		public CriteriaItemSettingsDto Default
		{
			get;
			set;
		} = new CriteriaItemSettingsDto();

		public CriteriaSettingsMode Mode
		{
			get;
			set;
		}

		public ObjectTypesCriteriaSettingsDto Specific
		{
			get;
			set;
		}
	}
}
