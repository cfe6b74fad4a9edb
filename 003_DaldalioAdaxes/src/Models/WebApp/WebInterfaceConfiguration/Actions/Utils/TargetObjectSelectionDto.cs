/*
 * Describes how an action picks its target object: a selection type, a specific object,
 * multi-selection, optional root containers, criteria settings and column customization. It
 * mirrors the group selection shape but uses a different criteria type.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils
{
	public class TargetObjectSelectionDto
	{
		public TargetObjectSelectionType Type { get; set; }

		public DirectoryObjectReferenceDto SpecificObject { get; set; }

		public bool MultipleSelectionEnabled { get; set; }

		public bool RootContainersEnabled { get; set; }

		public DirectoryRootDto[] RootContainers { get; set; }

		public CriteriaSettingsDto CriteriaSettings { get; set; }

		public ColumnsCustomizationDto ColumnsSettings { get; set; }
	}
}
