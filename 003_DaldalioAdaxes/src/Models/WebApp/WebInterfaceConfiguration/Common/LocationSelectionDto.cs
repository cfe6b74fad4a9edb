/*
 * Location-picker settings: allowed root containers and a default container, each behind its own
 * enable flag, a flag that forces the default container, and criteria and column customizations.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class LocationSelectionDto
	{
		public bool RootContainersEnabled
		{
			get;
			set;
		}

		public DirectoryRootDto[] RootContainers
		{
			get;
			set;
		}

		public bool DefaultContainerEnabled
		{
			get;
			set;
		}

		public DirectoryObjectReferenceDto DefaultContainer
		{
			get;
			set;
		}

		public bool DefaultContainerForceUse
		{
			get;
			set;
		}

		public CriteriaSettingsDto CriteriaSettings
		{
			get;
			set;
		}

		public ColumnsCustomizationDto ColumnsSettings
		{
			get;
			set;
		}
	}
}
