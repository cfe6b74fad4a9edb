/*
 * Holds restore-object options: two always-apply flags for the original name and the last known
 * location, plus a TargetContainerSelection for the destination container.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
public class RestoreObjectSettings
{
	readonly bool alwaysUseOriginalName;
	readonly bool alwaysRestoreToLastKnownLocation;
	readonly TargetContainerSelection targetContainerSelection;

	public RestoreObjectSettings(bool alwaysUseOriginalName,
		bool alwaysRestoreToLastKnownLocation,
		TargetContainerSelection targetContainerSelection)
	{
		// The container selection is required even when alwaysRestoreToLastKnownLocation is true,
		// because this check runs unconditionally.
		if (targetContainerSelection == null)
			throw new ArgumentNullException("targetContainerSelection");

		this.alwaysUseOriginalName = alwaysUseOriginalName;
		this.alwaysRestoreToLastKnownLocation = alwaysRestoreToLastKnownLocation;
		this.targetContainerSelection = targetContainerSelection;
	}

	public bool AlwaysUseOriginalName
	{
		get { return alwaysUseOriginalName; }
	}

	public bool AlwaysRestoreToLastKnownLocation
	{
		get { return alwaysRestoreToLastKnownLocation; }
	}

	public TargetContainerSelection TargetContainerSelection
	{
		get { return targetContainerSelection; }
	}
}
}
