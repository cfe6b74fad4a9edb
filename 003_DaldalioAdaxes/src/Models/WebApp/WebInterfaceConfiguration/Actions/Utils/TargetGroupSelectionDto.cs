/*
 * Describes how an action picks its target group: a selection type, a specific group,
 * multi-selection, optional root containers, criteria and column settings. Its criteria use the
 * item settings type, unlike object selection.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils
{
	public class TargetGroupSelectionDto
	{
		public TargetGroupSelectionType Type { get; set; }

		public DirectoryObjectReferenceDto SpecificGroup { get; set; }

		public bool MultipleSelectionEnabled { get; set; }

		public bool RootContainersEnabled { get; set; }

		public DirectoryRootDto[] RootContainers { get; set; }

		public CriteriaItemSettingsDto Criteria { get; set; }

		public ColumnsCustomizationDto ColumnsSettings { get; set; }
	}
}
