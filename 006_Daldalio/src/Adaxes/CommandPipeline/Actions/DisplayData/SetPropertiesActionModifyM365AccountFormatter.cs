using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

/// <summary>
/// Formatter for set properties actions that contain M365 account properties,
/// </summary>
internal class SetPropertiesActionModifyM365AccountFormatter : SetPropertiesActionFormatter
{
	#region SetPropertiesActionFormatter

	/// <summary>
	/// Check if the action contains only M365 account properties
	/// </summary>
	public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
	{
		// Accepts only when every changed property is an M365 account setting.
		if (!ContainsOnlyM365AccountProperties(action.AdmPropertyList))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Creates a ModifyM365AccountAction based on the SetPropertiesAction and uses its logic to build display data.
	/// </summary>
	public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
	{
		ModifyM365AccountAction modifyM365AccountAction = new()
		{
			Operation = ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_MODIFY,
			AdmPropertyList = action.AdmPropertyList
		};
		// Reuses the M365 account action's own display logic so both paths produce the same text.
		modifyM365AccountAction.BuildOperationDisplayDataCore(context);
	}

	/// <summary>
	/// M365 Account properties are printed in a separate detail group,
	/// so the main part of the action text should not contain their names.
	/// </summary>
	public override bool CanOperationNameContainAdditionalData() => true;

	#endregion

	#region Private methods

	private static bool ContainsOnlyM365AccountProperties(AdmPropertyList propertyList)
	{
		// An empty property list is rejected and is never treated as M365-only.
		if (propertyList.PropertyCount == 0)
		{
			return false;
		}

		for (int i = 0; i < propertyList.PropertyCount; i++)
		{
			var entry = propertyList.GetEntryWithoutCloning(i);
			if (!m365AccountProperties.Contains(entry.Name))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Property names are compared without regard to case.
	/// </summary>
	private static readonly HashSet<string> m365AccountProperties = new(System.StringComparer.OrdinalIgnoreCase)
	{
		"adm-O365AccountLocation",
		"adm-O365AccountBlocked",
		"adm-O365AccountLicenses",
		"adm-O365AccountInitialPassword"
	};
	#endregion
}
