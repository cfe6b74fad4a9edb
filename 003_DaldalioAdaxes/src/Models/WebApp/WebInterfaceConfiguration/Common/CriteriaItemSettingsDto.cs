/*
 * Pairs a compound criteria item with a flag that enables it.
 */
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class CriteriaItemSettingsDto
	{
		public bool Enabled
		{
			get;
			set;
		}

		public CompoundCriteriaItemDto Item
		{
			get;
			set;
		}
	}
}
